/*
 * A zoomable, pannable dot-matrix editor. PointSet holds the dots as columns indexed [x][y].
 * SetSize allocates it together with a bitmap of Per pixels per cell plus one. Every paint
 * rebuilds that bitmap from PointSet (background, grid, hover cell, dots, border) and draws it
 * through a camera transform built from CamMidX, CamMidY and CamScale. GetWorldPoint inverts that
 * transform so the mouse handlers can map screen positions to cells: left sets a dot, middle
 * clears it, right-drag pans and the wheel zooms around the pointer. The Move, Clear and Reverse
 * methods edit PointSet in place without repainting.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using n_OS;
namespace n_PointPanel
{
    // 建立新组件 PointPanel, 用于显示点阵.
    public class PointPanel : Panel
    {
        public const int ConstPer = 9; // 单个点大小, 目前是9个像素点构成一个方点.
        public delegate void D_Changed();       // 如果此面板被编辑过, 就会激发此事件.
        public D_Changed Changed;                 // 委托句柄
        /// <summary>
        /// SetSize and the drawing code read this value; after changing it, call SetSize so the
        /// bitmap matches the new cell size.
        /// </summary>
        public int Per; // 当前一个方格的大小, 为1, 9, 27等

        /// <summary>
        /// The outer index is the column x, from 0 to WidthN-1; the inner index is the row y.
        /// </summary>
        public bool[][] PointSet; // 点阵集合

        /// <summary>
        /// -1 marks the pointer as off the grid, which CoolOK rejects.
        /// </summary>
        private int MouseOnXN; // 当前鼠标在第几个方格上.
        private int MouseOnYN; // 当前鼠标在第几个方格上.
        private int LatticeXN; // 横向方格数字
        private int LatticeYN; // 纵向方格数.
        private Cursor Cursor1;     // 字库制作器用到的鼠标指针.
        private SolidBrush BackBrush; // 背景画笔
        private Pen CrossPen1;  // 划线笔
        private Pen CrossPen8; // 划线笔
        /// <summary>
        /// Used as divisors in DrawCross, which is why SetTip maps 0 to 1.
        /// </summary>
        public int TipW; // 每隔几个进行划线加粗, 用于在制作字库时提示. 横向
        public int TipH; // 每隔几个进行划线加粗, 用于在制作字库时提示. 纵向

        /// <summary>
        /// Both are created by SetSize and fully redrawn on every OnPaint.
        /// </summary>
        public Graphics g; // 缓存用途的图
        public Bitmap back;// 缓存用途的图

        public int BufferImageWidth; // SetSize时用到.
        public int BufferImageHeight; // SetSize时用到.

        public float CamMidX; // 摄像头X坐标
        public float CamMidY; // 摄像机中心点Y坐标
        /// <summary>
        /// 1 means unscaled; Scale multiplies or divides this by 1.5 per step.
        /// </summary>
        public float CamScale; // 摄像机缩放比例
        /// <summary>
        /// Screen position at the last right-button event; UserMouseMove turns the difference into
        /// pan distance.
        /// </summary>
        private float lastX;    // 上一个鼠标的X坐标, 用于保存数据.
        private float lastY;    // 上一个鼠标的Y坐标, 用于保存数据.
        public Brush DotBrush;  // 当前使用的笔刷

        /// <summary>
        /// SetSize runs here so that g, back and PointSet exist before the first paint.
        /// </summary>
        public PointPanel(int WidthN, int HeightN, bool[][] Set)
        {
            // 双缓冲, 如果不进行这一行设置, 会有很强的闪烁问题.
            this.SetStyle((ControlStyles)(ControlStyles.UserPaint
            | ControlStyles.ResizeRedraw
            | ControlStyles.SupportsTransparentBackColor
            | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer), true);

            this.Dock = DockStyle.Fill;
            this.ImeMode = ImeMode.NoControl;
            this.Per = ConstPer;
            SetSize(WidthN, HeightN, Set);
            MouseOnXN = -1;// 默认鼠标在左上
            MouseOnYN = -1;// 默认鼠标在左上
            this.lastX = 0;
            this.lastY = 0;
            this.TipW = 8;
            this.TipH = 8;
            // 加载自定义鼠标指针.
            Cursor1 = new Cursor(OS.SystemRoot + "Resource" + OS.PATH_S + "FontPointer.cur");
            this.Cursor = this.Cursor1;
            // 绑定事件
            this.MouseMove += this.UserMouseMove;
            this.MouseUp += this.UserMouseUp;
            this.MouseDown += this.UserMouseDown;
            this.MouseWheel += this.UserMouseWheel;
            this.MouseLeave += this.UserMouseLeave;
            // 创建绘图笔, 笔刷.
            this.BackBrush = new SolidBrush(Color.WhiteSmoke);
            this.CrossPen1 = new Pen(Color.FromArgb(200, 195, 190));
            this.CrossPen8 = new Pen(Color.FromArgb(0x14, 0x00, 0x00), 1);

            // 默认笔刷
            this.DotBrush = Brushes.CornflowerBlue;
            ResetScale();
        }
        // 重置镜头, 这样看到的就是顶部正中心.
        public void ResetScale()
        {
            // Integer halves, e.g. Width 301 gives 150. With the centre at the panel midpoint and
            // scale 1, the paint transform is the identity, so the bitmap's top-left corner sits
            // at the panel's top-left corner.
            this.CamMidX = this.Width / 2;
            this.CamMidY = this.Height / 2;
            this.CamScale = 1;
        }
        //设置大小

        public void SetSize(int WidthN, int HeightN, bool[][] Set)
        {
            // Example: 16 cells at Per 9 give 16*9+1 = 145 pixels, room for 17 grid lines at 0, 9,
            // ... 144.
            this.BufferImageWidth = (WidthN) * this.Per + 1;
            this.BufferImageHeight = (HeightN) * this.Per + 1;
            this.back = new Bitmap(this.BufferImageWidth, this.BufferImageHeight);
            this.g = Graphics.FromImage(this.back);  // bufferg绘制对象
            this.g.SmoothingMode = SmoothingMode.HighSpeed;
            this.LatticeXN = WidthN;
            this.LatticeYN = HeightN;
            // Set is reused only when it has exactly WidthN columns and its first column has
            // HeightN rows. In that case PointSet is the caller's array itself, so edits show up
            // in Set as well.
            if (Set == null || Set.Length != WidthN || Set[0].Length != HeightN)
            {
                this.PointSet = new bool[WidthN][];
                for (int i = 0; i < WidthN; ++i)
                {
                    this.PointSet[i] = new bool[HeightN];
                }

                // Only the overlapping corner is copied: an 8x8 Set placed in a 16x16 grid fills
                // cells 0..7 in both directions, and the rest stay false.
                if (Set != null)
                {
                    for (int i = 0; i < this.PointSet.Length && i < Set.Length; ++i)
                    {
                        for (int j = 0; j < this.PointSet[i].Length && j < Set[i].Length; ++j)
                        {
                            this.PointSet[i][j] = Set[i][j];
                        }
                    }
                }
            }
            else
            {
                this.PointSet = Set;
            }
        }
        // 只用于制作软件, 移动
        public void MoveUp()
        {
            // Each column shifts one cell toward lower y; row 0 is lost and the last row becomes
            // false.
            for (int i = 0; i < this.PointSet.Length; ++i)
            {
                for (int j = 0; j < (this.PointSet[i].Length) - 1; ++j)
                {
                    this.PointSet[i][j] = this.PointSet[i][j + 1];
                }
                this.PointSet[i][(this.PointSet[i].Length) - 1] = false;
            }
        }

        // 只用于制作软件, 移动
        public void MoveDown()
        {
            for (int i = 0; i < this.PointSet.Length; ++i)
            {
                // Runs from the bottom so that each value is read before it is overwritten.
                for (int j = (this.PointSet[i].Length) - 1; j > 0; --j)
                {
                    this.PointSet[i][j] = this.PointSet[i][j - 1];
                }
                this.PointSet[i][0] = false;
            }
        }

        // 只用于制作软件, 向左移动 
        public void MoveLeft()
        {
            // Moves whole column arrays rather than values; column 0 is dropped.
            for (int i = 0; i < (this.PointSet.Length) - 1; ++i)
            {
                this.PointSet[i] = this.PointSet[i + 1];
            }
            // After the loop the last two slots point to the same array. A fresh array for the
            // last slot stops them from sharing cells, with its length taken from the old last
            // column.
            this.PointSet[(this.PointSet.Length) - 1] = new bool[(this.PointSet[(this.PointSet.Length) - 1].Length)];
        }

        // 只用于制作软件, 向右移动 
        public void MoveRight()
        {
            // Runs from the right so that each column is moved before its slot is overwritten.
            for (int i = (this.PointSet.Length) - 1; i > 0; --i)
            {
                this.PointSet[i] = this.PointSet[i - 1];
            }
            // Slots 0 and 1 share an array after the loop, so slot 0 gets a fresh, all-false one.
            this.PointSet[0] = new bool[this.PointSet[0].Length];
        }


        // 清空
        public void Clear()
        {
            for (int i = 0; i < this.PointSet.Length; ++i)
            {
                for (int j = 0; j < this.PointSet[i].Length; ++j)
                {
                    this.PointSet[i][j] = false;
                }
            }
        }


        // 反转
        public void Reverse()
        {
            for (int i = 0; i < this.PointSet.Length; ++i)
            {
                for (int j = 0; j < this.PointSet[i].Length; ++j)
                {
                    this.PointSet[i][j] = !this.PointSet[i][j];
                }
            }
        }

        public void SetTip(int w, int h)
        {
            // A zero spacing would make the modulo in DrawCross divide by zero. It becomes 1
            // instead, which emphasises every line.
            if (w == 0)
            {
                w = 1;
            }
            if (h == 0)
            {
                h = 1;
            }
            this.TipW = w;
            this.TipH = h;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The whole buffer is rebuilt from PointSet on every paint, so edits show after the
            // next Invalidate.
            ShowImage();                                                                    // 重新读取图像
            // Nearest-neighbour also keeps each cell a hard-edged block at any zoom.
            e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;               // 最邻近插补, 速度最快, 适合转换摄像机坐标时使用
            e.Graphics.PixelOffsetMode = PixelOffsetMode.Half;                              // 误差减半, 原则: 能省就省
            e.Graphics.SmoothingMode = SmoothingMode.HighSpeed;                             // 高速绘制, 不做反锯齿.
            // Applied last call first, these transforms map world to screen as CamScale*(world -
            // CamMid) + panel centre; GetWorldPoint performs the inverse.
            float midx = this.Width / 2;
            float midy = this.Height / 2;
            e.Graphics.TranslateTransform(midx, midy);                                      // 将视角的原点移动到画面的中心
            e.Graphics.ScaleTransform(CamScale, CamScale);
            e.Graphics.TranslateTransform(-midx, -midy);
            e.Graphics.TranslateTransform(-(CamMidX - midx), -(CamMidY - midy));            // 修正摄像机坐标, 决定绘画时使用的横纵画布坐标
            e.Graphics.DrawImage(back, 0, 0);                                              // 将缓存画布的图画在画布上     
        }
        public void ShowImage()
        {
            g.FillRectangle(BackBrush, 0, 0, BufferImageWidth, BufferImageHeight);
            // At Per 1 each cell is a single pixel and grid lines would cover every pixel, so the
            // grid is skipped.
            if (this.Per != 1)
            {
                DrawCross();
            }
            DrawPointSet();
            g.DrawRectangle(Pens.Gray, 0, 0, this.BufferImageWidth - 1, this.BufferImageHeight - 1);
        }
        //显示点阵组, 此函数会绘制鼠标点击在点阵中所处的位置
        private void DrawPointSet()
        {
            // Dots fill Per-1 pixels starting one pixel in, so grid lines stay visible: with Per
            // 9, cell x 2 fills pixels 19..26, between the lines at 18 and 27. At Per 1 the size
            // would be 0, so it is raised to 1.
            int OnePer = this.Per - 1;
            if (OnePer == 0)
            {
                OnePer = 1;
            }

            // 绘制点击
            if (CoolOK())
            {
                // The hover square is Per+1 wide and covers the cell plus both bordering lines. It
                // is drawn before the dots, so a set dot stays visible on top of it.
                g.FillRectangle(Brushes.Blue, MouseOnXN * Per, MouseOnYN * Per, Per + 1, Per + 1);
            }

            // 绘制本体部分.
            for (int x = 0; x < this.LatticeXN; ++x)
            {
                for (int y = 0; y < this.LatticeYN; ++y)
                {
                    if (this.PointSet[x][y])
                    {
                        g.FillRectangle(this.DotBrush, x * this.Per + 1, y * this.Per + 1, OnePer, OnePer);
                    }
                }
            }
        }
        // 绘制网格线, 每隔TipW/TipH格加粗提示
        private void DrawCross()
        {
            // For Per above 1 these come to WidthN and HeightN, because division drops the extra
            // pixel: 145/9 = 16, so lines run from 0 to 144.
            int row = this.BufferImageWidth / this.Per;
            int col = this.BufferImageHeight / this.Per;

            for (int i = 0; i <= row; ++i)    // 横向线
            {
                int a = i * this.Per;
                g.DrawLine(this.CrossPen1, a, 0, a, (this.BufferImageHeight) - 1);
            }
            for (int i = 0; i <= col; ++i)    // 纵向线
            {
                int a = i * this.Per;
                g.DrawLine(this.CrossPen1, 0, a, (this.BufferImageWidth) - 1, a);
            }
            for (int i = 0; i <= row; ++i)    // 横向线
            {
                int a = i * this.Per;
                if ((i % this.TipW) == 0)
                {
                    g.DrawLine(this.CrossPen8, a, 0, a, (this.BufferImageHeight) - 1);
                }
            }
            for (int i = 0; i <= col; ++i)    // 纵向线
            {
                int a = i * this.Per;
                if (i % this.TipH == 0)
                {
                    g.DrawLine(Pens.Gray, 0, a, (this.BufferImageWidth) - 1, a);
                }
            }
            g.DrawRectangle(Pens.Black, 0, 0, this.BufferImageWidth - 1, this.BufferImageHeight - 1);
        }
        // 验证鼠标指针的范围, 不然画图会有崩溃的危险.
        private bool CoolOK()
        {
            // Also guards the PointSet writes in the mouse handlers, not only the drawing.
            if (this.MouseOnXN >= 0 && this.MouseOnXN < this.LatticeXN &&
                this.MouseOnYN >= 0 && this.MouseOnYN < this.LatticeYN)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public void UserMouseWheel(object sender, MouseEventArgs e)
        {

            // Only the sign of Delta matters; each wheel event is one 1.5x step.
            Scale(e.Delta, e.X, e.Y);
            this.Invalidate();
        }
        /// <summary>
        /// Example: scale goes from 1 to 1.5, panel midpoint and CamMidX are both 100, pointer at
        /// 160. The world x is 160 before and 140 after, so CamMidX grows by 20 to 120, which puts
        /// 160 back under the pointer.
        /// </summary>
        public void Scale(int s, float eX, float eY)
        {
            // 保护现场
            PointF bMouse = GetWorldPoint(eX, eY);
            if (s > 0)
            {
                this.CamScale *= 1.5f;
            }
            else
            {
                // Shrinking stops once the scale is 0.05 or below; growing has no limit.
                if (CamScale > 0.05)
                {
                    this.CamScale /= 1.5f;
                }
            }
            //还原现场
            PointF aMouse = GetWorldPoint(eX, eY);
            this.CamMidX += (bMouse.X - aMouse.X);
            this.CamMidY += (bMouse.Y - aMouse.Y);
        }
        public PointF GetWorldPoint(float mouseX, float mouseY)
        {
            // Example: Width 200, CamScale 2, CamMidX 100 and mouseX 150 give (150-100)/2+100 =
            // 125.
            mouseX -= this.Width / 2;
            mouseY -= this.Height / 2;
            mouseX /= CamScale;
            mouseY /= CamScale;
            double x = mouseX;
            double y = mouseY;
            return new PointF((float)(this.CamMidX + x), (float)(this.CamMidY + y));
        }
        // 鼠标按下
        private void UserMouseDown(object sender, MouseEventArgs e)
        {
            // Focus lets wheel events reach this panel.
            this.Focus();   // 取得控制
            if (e.Button == MouseButtons.Right)
            {
                // Anchor for right-drag panning in UserMouseMove.
                this.lastX = e.X;
                this.lastY = e.Y;
            }

            if (this.CoolOK())
            {
                if (e.Button == MouseButtons.Left)
                {
                    this.PointSet[MouseOnXN][MouseOnYN] = true;
                }
                else if (e.Button == MouseButtons.Middle)
                {
                    this.PointSet[MouseOnXN][MouseOnYN] = false;
                }
                // 修改激发事件
                if (this.Changed != null)
                {
                    this.Changed();
                }
            }
            this.Invalidate();  // 使Panel重新绘画对象
        }

        // 鼠标抬起
        private void UserMouseUp(object sender, MouseEventArgs e)
        {
        }
        // 鼠标移动, 在此函数中计算当前鼠标在字库格子上所处的下标
        private void UserMouseMove(object sender, MouseEventArgs e)
        {
            PointF mouse = GetWorldPoint(e.X, e.Y);
            // Cell index is the world point divided by Per, e.g. world x 40 with Per 9 is cell 4.
            MouseOnXN = (int)mouse.X / this.Per;
            MouseOnYN = (int)mouse.Y / this.Per;

            if (e.Button == MouseButtons.Right)
            {
                // Dividing by CamScale makes the content follow the pointer: at scale 2, a 10 px
                // drag to the right lowers CamMidX by 5 world units, which is 10 screen pixels.
                float x = -(e.X - lastX) / CamScale;
                float y = -(e.Y - lastY) / CamScale;
                double a = x;
                double b = y;
                this.CamMidX += (float)a;
                this.CamMidY += (float)b;
                // The anchor advances on every move, so each step pans only by the latest
                // movement.
                lastX = e.X;
                lastY = e.Y;
            }

            // Holding left or middle while moving paints or erases every cell the pointer passes
            // over.
            if (this.CoolOK())
            {
                if (e.Button == MouseButtons.Left)
                {
                    this.PointSet[MouseOnXN][MouseOnYN] = true;
                }
                if (e.Button == MouseButtons.Middle)
                {
                    this.PointSet[MouseOnXN][MouseOnYN] = false;
                }
            }
            this.Invalidate();
        }

        // 鼠标移出窗口时, 应该将鼠标清空 
        private void UserMouseLeave(object sender, EventArgs e)
        {
            // CoolOK now fails, so the next repaint draws no hover square.
            MouseOnXN = -1;
            MouseOnYN = -1;
        }
    }
}
