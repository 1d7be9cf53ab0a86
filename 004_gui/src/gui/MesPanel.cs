/*
 * A panel that paints a scrolling help page for the ModuleMessage in MM: optional images, the
 * module name and description, then each member's name and text. The mouse wheel moves StartY in
 * steps of 50, and dragging with the left button moves it by the pointer's vertical travel.
 * OnPaint shifts all drawing by StartY. Nothing is painted while MM is null, and SetImageList
 * supplies the images.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using n_GUICommon;
using n_OS;
using n_GUIcoder;
using n_GUIset;
using n_Shape;

namespace n_MesPanel
{
	public class MesPanel:Panel
	{
		public int StartY;
		public ModuleMessage MM;
		public static Font extendFont;
		public static Font extendHeadFont;
		private bool LeftPress;
		private int LastY;
		public int GWidth;
		private Image[] ModuleImageList;

		public MesPanel()
		{
			BorderStyle=BorderStyle.None;
			this.BackColor=Color.Black;

			// User painting with double buffering keeps the frequent repaints during dragging and
			// wheel scrolling free of flicker.
			this.SetStyle(
				ControlStyles.UserPaint | 
				ControlStyles.ResizeRedraw |
				ControlStyles.SupportsTransparentBackColor|
				ControlStyles.AllPaintingInWmPaint | 
				ControlStyles.OptimizedDoubleBuffer,true
			);

			this.Dock=DockStyle.Fill;
			this.ImeMode=ImeMode.NoControl;

			this.MouseMove+=new MouseEventHandler(this.UserMouseMove);
			this.MouseUp+=new MouseEventHandler(this.UserMouseUp);
			this.MouseDown+=new MouseEventHandler(this.UserMouseDown);
			this.MouseWheel+=new MouseEventHandler(this.MyMouseWheel);

			// These fonts are static, so each new panel replaces them for every instance.
			extendFont=new Font("微软雅黑",11);
			extendHeadFont=new Font("微软雅黑",12,FontStyle.Bold);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if(MM==null)
			{
				return;
			}
			Graphics g=e.Graphics;

			// Every Y below is offset by the scroll position, and a positive StartY moves the
			// content down.
			g.TranslateTransform(0,StartY);

			g.Clear(Color.WhiteSmoke);

			int Y=20;
			// GWidth is not set here, so the caller must assign it before painting. Text wraps at
			// RealWidth-20.
			int RealWidth=GWidth-20-20;

			int i;

			if(ModuleImageList!=null)
			{
				for(i=0;i<ModuleImageList.Length;i++)
				{
					int W=ModuleImageList[i].Width;
					int H=ModuleImageList[i].Height;
					// An image wider than the panel minus 40 is scaled down with its aspect ratio
					// kept. For example, a 600×300 image in a 440-wide panel is drawn at 400×200.
					if(this.Width-40<W)
					{
						W=this.Width-40;
						H=ModuleImageList[i].Height*W/ModuleImageList[i].Width;
					}
					g.DrawImage(ModuleImageList[i],(this.Width-W)/2,Y,W,H);
					Y=Y+H+10;
				}
				Y=Y+20;
			}

			g.DrawString(MM.UserName+":",extendHeadFont,Brushes.DarkRed,20,Y);
			Y=Y+20;

			SizeF NameSize=n_GUIset.GUIset.mg.MeasureString(MM.ModuleMes,extendFont,RealWidth-20);
			RectangleF aRect=new RectangleF(40,Y,NameSize.Width,NameSize.Height);

			g.DrawString(MM.ModuleMes,extendFont,Brushes.DimGray,aRect);
			Y=Y+(int)NameSize.Height;

			for(i=0;i<MM.MemberMesList.Length;i++)
			{
				// Members whose name starts with "OS_" are not shown.
				if(MM.MemberMesList[i].UserName.StartsWith("OS_"))
				{
					continue;
				}

				Y=Y+5;
				g.DrawString(MM.MemberMesList[i].UserName+":",extendHeadFont,Brushes.Blue,20,Y);

				NameSize=n_GUIset.GUIset.mg.MeasureString(MM.MemberMesList[i].Mes,extendFont,RealWidth-20);

				RectangleF EmphaseSize;
				string s;

				// When Mes starts with ':', the colon is stripped and the text is drawn on the
				// same line after the bold name, and Y advances only 20. Otherwise the text goes
				// on the next line, indented at 40, and Y advances by 20 plus its wrapped height.
				if(MM.MemberMesList[i].Mes.StartsWith(":"))
				{
					int W=(int)n_GUIset.GUIset.mg.MeasureString(MM.MemberMesList[i].UserName+":",extendHeadFont).Width;
					EmphaseSize=new RectangleF(20+W,Y,NameSize.Width,NameSize.Height);
					Y=Y+20;

					s=MM.MemberMesList[i].Mes.Remove(0,1);
				}
				else
				{
					Y=Y+20;
					EmphaseSize=new RectangleF(40,Y,NameSize.Width,NameSize.Height);

					s=MM.MemberMesList[i].Mes;

					Y=Y+(int)NameSize.Height;
				}

				g.DrawString(s,extendFont,Brushes.DimGray,EmphaseSize);
			}
		}

		/// <summary>
		/// FileList holds comma-separated names, each appended directly to BaseName. An empty
		/// string clears the images.
		/// </summary>
		public void SetImageList(string BaseName,string FileList)
		{
			if(FileList!="")
			{
				string[] fileList=FileList.Split(',');

				ModuleImageList=new Image[fileList.Length];

				for(int i=0;i<fileList.Length;i++)
				{
					ModuleImageList[i]=Image.FromFile(BaseName+fileList[i]);
				}

			}
			else
			{
				ModuleImageList=null;
			}
		}

		private void MyMouseWheel(object sender, MouseEventArgs e)
		{
			// A positive delta (wheel up) raises StartY, which shifts the content down.
			if(e.Delta>0)
			{
				StartY=StartY+50;
			}
			else
			{
				StartY=StartY-50;
			}

			this.Invalidate();
		}

		private void UserMouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button==MouseButtons.Left)
			{
				LastY=e.Y;
				LeftPress=true;

			}
			if(e.Button==MouseButtons.Right)
			{
			}

			this.Invalidate();

			this.Focus();
		}

		private void UserMouseUp(object sender,MouseEventArgs e)
		{
			if(e.Button==MouseButtons.Left)
			{		
				LeftPress=false;
			}
			if(e.Button==MouseButtons.Right)
			{			
			}

			this.Invalidate();
		}

		private void UserMouseMove(object sender,MouseEventArgs e)
		{
			if(LeftPress==true)
			{
				// LastY is updated after each step so every move event adds only its own
				// increment.
				StartY=StartY+e.Y-LastY;
				LastY=e.Y;
				this.Invalidate();
			}

		}
	}
}
