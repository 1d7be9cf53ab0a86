/*
 * A translucent rounded box showing two lines of text. It stays hidden until SetMessage supplies
 * the text, after which Draw paints the first line in yellow and the second in white.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using n_GUICommon;
using n_Shape;

namespace n_FloatPanel
{
	public class FloatPanel
	{
		public Color BackColor;
		private Brush BackBrush;
		private Font  f;
		public int SX,SY,Width,Height;
		public bool Visible;
		string Message1,Message2;

		public FloatPanel()
		{
			f=new Font("宋体",11);
			// An alpha of 100 out of 255 lets the content underneath show through.
			BackColor=Color.FromArgb(100,200,200,200);
			BackBrush=new SolidBrush(BackColor);
			Width=90;
			Height=160;
			SY=70;
			Visible=false;
		}

		public void SetMessage(string s1,string s2)
		{
			Message1=s1;
			Message2=s2;
			Visible=true;
		}

		public void Draw(Graphics g)
		{
			if(Visible==false)
			{
				return;
			}

			Rectangle rect=new Rectangle(SX,SY,Width,Height);
			GraphicsPath aPath=Shape.CreateRoundedRectanglePath(rect);
			g.FillPath(BackBrush,aPath);

			g.DrawString(Message1,f,Brushes.Yellow,SX+5,SY+5);
			g.DrawString(Message2,f,Brushes.White,SX+5,SY+23);
		}
	}


}
