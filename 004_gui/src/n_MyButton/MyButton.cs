/*
 * Clickable rounded button control. The owning panel passes mouse coordinates to MouseDown,
 * MouseUp and MouseMove, and each one first checks them against the button's rectangle. MouseMove
 * sets the inherited isMouseOn flag. Draw reads that flag to choose the hover or normal brushes,
 * pen and font, so the hover look changes only after a move has been handled. A press or release
 * inside the bounds invokes MyMouseDown or MyMouseUp with the button as sender; key presses and
 * text changes do nothing.
 */
using System;
using System.Drawing;

using n_MyPanel;
using n_GUIset;
using n_Shape;

namespace n_MyButton
{
	/// <summary>
	/// MyButton 的摘要说明。
	/// </summary>
	public class MyButton : n_MyControl.MyControl
	{
		public delegate void deleMouseDown(Object sender);
		public delegate void deleMouseUp(Object sender);
		public deleMouseDown MyMouseDown;
		public deleMouseUp MyMouseUp;

		public MyButton(MyPanel vowner):base(vowner)
		{
			// Replaces the base 50x25 size; it runs after the base constructor, so these values
			// are the ones kept.
			Width = 40;		//自动设定一个长宽
			Height = 20;

			FrameColor    = System.Drawing.Color.DarkBlue;
			hFrameColor    = System.Drawing.Color.Blue;
			BackColor = System.Drawing.Color.LightGray;
			hBackColor = System.Drawing.Color.White;
			ForeColor = System.Drawing.Color.Black;
			hForeColor = System.Drawing.Color.Blue;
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

			//文本框
			System.Drawing.RectangleF MyRectangle =
				new System.Drawing.RectangleF(x+X, y+Y, Width, Height);
			System.Drawing.Drawing2D.GraphicsPath MyPath;
			MyPath = Shape.CreateRoundedRectanglePath(MyRectangle);

			//边框
			g.FillPath(BackB, MyPath);
			g.DrawPath(myPen, MyPath);

			//文本
			g.DrawString(Text , myFont, ForeB, x+X, y+Y);
		}

		public override void MouseDown(float mX, float mY)
		{
			if (! MouseIsInside(mX, mY)) return;

			if (MyMouseDown!=null)
				MyMouseDown(this);
		}

		public override void MouseUp(float mX, float mY)
		{
			if (! MouseIsInside(mX, mY))return;

			if (MyMouseUp!=null)
				MyMouseUp(this);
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
