/*
 * A rounded, translucent popup panel that holds a growable list of MyControl children. It paints
 * its own background and border, then each visible child on top. Mouse down, up and move are
 * passed to every visible child, with coordinates shifted so the panel's top-left corner becomes
 * the origin.
 */
using System.Drawing;

using n_MyControl;
using n_Shape;

namespace n_MyPanel
{
	//组件属性弹出面板的基类 (画在画布上, 承载若干 MyControl 控件)
	public class MyPanel
	{
		public float X;
		public float Y;
		public int Width;
		public int Height;
		public bool Visible;
		public Brush BackBrush;
		public Pen MouseOnPen;

		/// <summary>
		/// Backing array grows by doubling when full; only the first ControlLength slots hold
		/// controls.
		/// </summary>
		MyControl[] ControlList;
		int ControlLength;

		public MyPanel()
		{
			Visible = true;
			BackBrush = new SolidBrush(Color.FromArgb(200, 200, 200, 200));
			MouseOnPen = Pens.DimGray;
			ControlList = new MyControl[50];
			ControlLength = 0;
		}

		public void AddControl(MyControl c)
		{
			// Example: adding a 51st control finds 50 == 50, copies into a new 100-slot array,
			// then stores the control at index 50.
			if(ControlLength == ControlList.Length) {
				MyControl[] t = new MyControl[ControlLength * 2];
				ControlList.CopyTo(t, 0);
				ControlList = t;
			}
			ControlList[ControlLength] = c;
			ControlLength++;
		}

		public bool MouseIsInside(float mX, float mY)
		{
			// All four edges count as inside.
			return mX >= X && mX <= X + Width && mY >= Y && mY <= Y + Height;
		}

		public void Draw(Graphics g)
		{
			if(!Visible) {
				return;
			}
			RectangleF r = new RectangleF(X, Y, Width, Height);
			System.Drawing.Drawing2D.GraphicsPath p = Shape.CreateRoundedRectanglePath(r);
			g.FillPath(BackBrush, p);
			g.DrawPath(MouseOnPen, p);
			for(int i = 0; i < ControlLength; i++) {
				if(ControlList[i].Visible) {
					ControlList[i].Draw(g);
				}
			}
		}

		//控件坐标相对于面板左上角
		public void MouseDown(float mX, float mY)
		{
			// Every visible child gets the event whether or not the pointer is over it, so each
			// child does its own hit test.
			for(int i = 0; i < ControlLength; i++) {
				if(ControlList[i].Visible) {
					ControlList[i].MouseDown(mX - X, mY - Y);
				}
			}
		}

		public void MouseUp(float mX, float mY)
		{
			for(int i = 0; i < ControlLength; i++) {
				if(ControlList[i].Visible) {
					ControlList[i].MouseUp(mX - X, mY - Y);
				}
			}
		}

		public void MouseMove(float mX, float mY)
		{
			for(int i = 0; i < ControlLength; i++) {
				if(ControlList[i].Visible) {
					ControlList[i].MouseMove(mX - X, mY - Y);
				}
			}
		}
	}
}
