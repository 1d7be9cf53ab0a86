/*
 * Static text control. Draw writes Text at the owner-relative position in the normal brush and
 * font and paints no background or frame. MouseMove still tracks isMouseOn and so raises the
 * inherited enter and leave delegates, but the drawing ignores that state. Clicks and keys have no
 * effect.
 */
using System;
using System.Drawing;

using n_MyPanel;
using n_GUIset;
using n_Shape;

namespace n_MyLabel
{
	/// <summary>
	/// MyLabel 的摘要说明。
	/// </summary>
	public class MyLabel: n_MyControl.MyControl
	{
		public MyLabel(MyPanel vowner, String vText):base(vowner)
		{
			// Goes through the Opacity-based setter. The Text assignment that follows calls the
			// empty TextChanged.
			BackColor = System.Drawing.Color.Green;
			Text = vText;
		}

		public override void TextChanged(){}

		public override void KeyPress(Char c){}

		public override void Draw(System.Drawing.Graphics g)
		{
			float x = owner.X;
			float y = owner.Y;

			System.Drawing.Brush BackB;
			System.Drawing.Brush ForeB;
			System.Drawing.Pen myPen;
			System.Drawing.Font myFont;

			if (isMouseOn)
			{
				BackB = hBackBrush;
				ForeB = hForeBrush;
				myPen = hFramePen;
				myFont = hFont;

			}
			else
			{
				BackB = BackBrush;
				ForeB = ForeBrush;
				myPen = FramePen;
				myFont = Font;
			}

			BackB = BackBrush;
			ForeB = ForeBrush;
			myPen = FramePen;
			myFont = Font;

			//文本框
			System.Drawing.RectangleF MyRectangle =
				new System.Drawing.RectangleF(x+X, y+Y, Width, Height);
			System.Drawing.Drawing2D.GraphicsPath MyPath;
			MyPath = Shape.CreateRoundedRectanglePath(MyRectangle);

			//文本
			g.DrawString(Text , myFont, ForeB, x+X, y+Y);
		}

		public override void MouseDown(float mX, float mY)
		{
			if (! MouseIsInside(mX, mY))return;
		}

		public override void MouseUp(float mX, float mY)
		{
		}

		public override void MouseMove(float mX, float mY)
		{
			if (MouseIsInside(mX, mY))
			{
				isMouseOn = true;
			}
			else
			{
				isMouseOn = false;
			}
		}
	}
}
