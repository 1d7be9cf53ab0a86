/*
 * An image button drawn on a shared canvas; the host passes it mouse coordinates and a Graphics to
 * paint on. MouseMove does the hit test and stores the result in isMouseOn, and MouseDown then
 * reads that stored flag, so the host must forward moves before presses for a click to register. A
 * press sets isPress, and the next MouseUp fires MouseUpEvent and clears it. Draw picks the image
 * from the press and hover state and, while the pointer is over the button, writes Text below it.
 */
using System.Drawing;
using n_GUIset;

namespace n_MyScrButton
{
    // 自定义图片按钮.
    public class MyScrButton
    {
        public delegate void D_MouseDownEvent();
        public delegate void D_MouseUpEvent();
        public D_MouseDownEvent MouseDownEvent;
        public D_MouseUpEvent MouseUpEvent;
        public bool isMouseOn; // 通过mouse监测, 如果是在这个区域内, 请设置为true
        public Image BackImage; // 背景图, 非悬挂时显示
        public Image BackImage1; // 背景图, 悬挂时显示
        public string Text; // 左下显示的提示文字
        public string TipText; // 移动到此按钮上, 在下方显示的文字.
        private bool isPress; // 是否按下
        public bool Visible; // 是否可见
        public int X;
        public int Y;
        public int Width;
        public int Height;

        /// <summary>
        /// Both image paths are optional and are loaded as bitmaps from files. Passing width and
        /// height both as 0 sizes the button from BackImage; a single 0 is kept as given.
        /// </summary>
        public MyScrButton(string text, string path, string path1, int width, int height)
        {
            this.Width = width;
            this.Height = height;
            if (path != null)
            {
                this.BackImage = new Bitmap(path);
            }
            if (path1 != null)
            {
                this.BackImage1 = new Bitmap(path1);
            }

            this.isPress = false; // 防止鼠标从上到下竟然穿过后, 会激发.
            this.isMouseOn = false;
            this.Visible = true;
            this.Text = text;
            if (this.Width == 0 && this.Height == 0)
            {
                this.Width = this.BackImage.Width;
                this.Height = this.BackImage.Height;
            }
        }
        // 修改按钮的位置
        public void SetLocation(Point p)
        {
            this.X = p.X;
            this.Y = p.Y;
        }
        public void Draw(Graphics g)
        {
            if (!this.Visible)
            {
                return;
            }
            // While pressed the normal image is drawn, not the hover one, so BackImage1 shows only
            // while the pointer is over the button and no press is in progress.
            if (isPress)
            {
                g.DrawImage(this.BackImage, this.X, this.Y, this.Width, this.Height);
            }
            else if (isMouseOn && this.BackImage1 != null)
            {
                g.DrawImage(this.BackImage1, this.X, this.Y, this.Width, this.Height);
            }
            else
            {
                g.DrawImage(this.BackImage, this.X, this.Y, this.Width, this.Height);
            }
            // Text starts 5 pixels below the bottom edge: with Y 100 and Height 40 it is drawn at
            // y 145.
            if (this.Text != null && isMouseOn)
            {
                g.DrawString(this.Text, GUIset.ExpFont, Brushes.WhiteSmoke, this.X, this.Y + this.Height + 5);
            }
        }
        //鼠标左按下, 返回值代表是否允许画布得到此消息
        public bool MouseDown(int mX, int mY)
        {
            if (!this.Visible)
            {
                return false;
            }
            // The hit result is the isMouseOn flag left by the last MouseMove.
            if (this.isMouseOn)
            {
                if (MouseDownEvent != null)
                {
                    this.MouseDownEvent();
                }
                this.isPress = true;
                return true;
            }
            else
            {
                return false;
            }
        }
        public void MouseUp(int mX, int mY)
        {
            if (!this.Visible)
            {
                return;
            }
            // MouseUpEvent fires whenever the press began on this button, even if the pointer has
            // since left it. It fires only once per press because isPress is cleared.
            if (this.isPress)
            {
                if (MouseUpEvent != null)
                {
                    this.MouseUpEvent();
                }
                this.isPress = false;
            }
        }
        //鼠标移动, 更新鼠标是否在按钮上
        public void MouseMove(int mX, int mY)
        {
            if (!this.Visible)
            {
                return;
            }
            this.isMouseOn = MouseIsInside(mX, mY);
        }
        // 计算鼠标是否点击在按钮上
        private bool MouseIsInside(int mX, int mY)
        {
            // Both edges are inclusive: X 10 and Width 20 match 10 through 30, which is 21 pixel
            // columns.
            if (mX >= X && mX <= X + Width && mY >= Y && mY <= Y + Height)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
