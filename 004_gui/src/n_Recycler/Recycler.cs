/*
 * Represents a round drop target for deleting items. isInside tests its bounding square, edges
 * included. Draw fills a circle, red while isMouseOn is set, with a centred label. Y stays 0 until
 * set.
 */
using System.Drawing;
using n_GUIset;

namespace n_Recycler
{
	//垃圾箱: 把指令拖到这里即删除 (屏幕坐标)
	public class Recycler
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;
		public bool isMouseOn;

		public Recycler()
		{
			X = 20;
			Width = 70;
			Height = 70;
		}

		public bool isInside(float x, float y)
		{
			return x >= X && x <= X + Width && y >= Y && y <= Y + Height;
		}

		public void Draw(Graphics g)
		{
			Brush b = isMouseOn ? Brushes.IndianRed : Brushes.Silver;
			g.FillEllipse(b, X, Y, Width, Height);
			g.DrawString("回收站", GUIset.ExpFont, Brushes.White, new RectangleF(X, Y, Width, Height), GUIset.MidFormat);
		}
	}
}
