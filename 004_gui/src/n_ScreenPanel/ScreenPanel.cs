/*
 * Captures the primary screen into a bitmap and paints it as the panel background, then lets the
 * user drag a rectangle over it; on release the chosen part is put on the clipboard. GetScreen
 * must run first to fill the bitmap. Every exit path ends in the D_Close callback: a normal
 * release, a right click or Escape.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace n_ScreenPanel
{
	//截屏面板: 显示当前屏幕, 用鼠标框选一块区域复制到剪贴板, 右键或 Esc 取消
	public class ScreenPanel : Panel
	{
		public delegate void deleClose();
		/// <summary>
		/// Called on every finish or cancel; nothing happens when it is null.
		/// </summary>
		public deleClose D_Close;

		Bitmap Screen;
		bool isDown;
		/// <summary>
		/// P0 is the press point and P1 the current or release point; either may be the upper-left
		/// corner.
		/// </summary>
		Point P0;
		Point P1;

		public ScreenPanel()
		{
			DoubleBuffered = true;
			Dock = DockStyle.Fill;
			Cursor = Cursors.Cross;
		}

		//截取整个屏幕
		public void GetScreen()
		{
			Rectangle r = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
			Screen = new Bitmap(r.Width, r.Height);
			using(Graphics g = Graphics.FromImage(Screen)) {
				g.CopyFromScreen(r.Location, Point.Empty, r.Size);
			}
			isDown = false;
			Invalidate();
		}

		/// <summary>
		/// Normalises the two corners so width and height are never negative: P0 (50,40) and P1
		/// (10,70) give x 10, y 40, width 40, height 30.
		/// </summary>
		Rectangle SelectRect()
		{
			return new Rectangle(Math.Min(P0.X, P1.X), Math.Min(P0.Y, P1.Y), Math.Abs(P1.X - P0.X), Math.Abs(P1.Y - P0.Y));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if(Screen != null) {
				e.Graphics.DrawImage(Screen, 0, 0);
			}
			if(isDown) {
				e.Graphics.DrawRectangle(Pens.Red, SelectRect());
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Right) {
				Close();
				return;
			}
			isDown = true;
			P0 = P1 = e.Location;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if(isDown) {
				P1 = e.Location;
				Invalidate();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if(!isDown) {
				return;
			}
			isDown = false;
			// Clipping to the bitmap keeps Clone inside it; a bare click gives width 0 and copies
			// nothing.
			Rectangle r = Screen != null ? Rectangle.Intersect(SelectRect(), new Rectangle(Point.Empty, Screen.Size)) : SelectRect();
			if(Screen != null && r.Width > 0 && r.Height > 0) {
				Clipboard.SetImage(Screen.Clone(r, Screen.PixelFormat));
			}
			Close();
		}

		/// <summary>
		/// Claims every key, so Escape reaches OnKeyDown instead of being taken as a dialog key.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			return true;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Escape) {
				Close();
			}
		}

		void Close()
		{
			if(D_Close != null) {
				D_Close();
			}
		}
	}
}
