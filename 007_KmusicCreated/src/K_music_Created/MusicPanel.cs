/*
 * Draws a two-part score inside a double-buffered panel and turns mouse input into camera moves
 * and note edits. The camera is CamMidX, CamMidY and CamScale: OnPaint scales around the panel
 * centre and shifts by the camera before both TNodeSets draw, and GetWorldPoint runs the same
 * mapping backwards. UserMouseMove stores the cursor's world position in MousePoint. The down and
 * up handlers reuse that stored point, so node hit tests see the position from the last move
 * event. The static Error and Warning strings, set from outside, are drawn as a bar along the
 * bottom edge.
 */
namespace n_MusicPanel
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using n_Node;
    using n_OS;
    using n_SG;
    using n_TNodeSet;

    public class MusicPanel : Panel
    {
        private System.Drawing.Pen RightLineBackPen;
        private System.Drawing.Pen RightLinePen;
        public bool ShowNetGrid;
        /// <summary>
        /// Fixed to half the width given to the constructor. The volume and speed labels are
        /// right-aligned at twice this minus 10, so they do not follow later resizes.
        /// </summary>
        private int TitleX;
        public string Title;
        public string Version;
        /// <summary>
        /// World point shown at the panel centre and the zoom factor; at scale 1 one world unit is
        /// one pixel.
        /// </summary>
        public float CamMidX;
        public float CamMidY;
        public float CamScale;
        /// <summary>
        /// Screen position of the previous right-drag step, used to turn each mouse move into a pan
        /// delta.
        /// </summary>
        private float lastX;
        private float lastY;
        /// <summary>
        /// Shared by every panel; any non-empty value makes OnPaint draw the orange bar, with Error
        /// on the lower line and Warning above it.
        /// </summary>
        public static string Error;
        public static string Warning;
        /// <summary>
        /// Last cursor position in world coordinates, written only by UserMouseMove.
        /// </summary>
        private System.Drawing.PointF MousePoint;
        private System.Drawing.Bitmap MesImage;
        private bool RightMouseDown;
        /// <summary>
        /// True until the first left click; while true the help image is drawn, and that click only
        /// hides it.
        /// </summary>
        private bool ShowMes;
        /// <summary>
        /// TNodeSet0 holds the constructor's first argument and is shown as the main melody volume
        /// (主旋音量); TNodeSet1 is shown as the accompaniment volume (伴奏音量).
        /// </summary>
        private n_TNodeSet.TNodeSet TNodeSet1;
        private n_TNodeSet.TNodeSet TNodeSet0;

        public MusicPanel(n_TNodeSet.TNodeSet tn1, n_TNodeSet.TNodeSet tn2, int Width, int Height)
        {
            base.BorderStyle = BorderStyle.None;
            // With double buffering and AllPaintingInWmPaint, all drawing happens in OnPaint onto
            // a back buffer, so camera moves do not flicker.
            base.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.MesImage = new System.Drawing.Bitmap(OS.SystemRoot + "Resource" + OS.PATH_S + "MusicBox" + OS.PATH_S + "mes.png");
            this.TNodeSet0 = tn1;
            this.TNodeSet1 = tn2;
            // Resets the shared messages, clearing any text left by an earlier panel.
            Error = "";
            Warning = "";
            this.ShowMes = true;
            this.TitleX = Width / 2;
            this.Width = Width;
            this.Height = Height;
            base.Location = new System.Drawing.Point(0, 0);
            // Dock Fill lets the parent's layout override the size and location set here.
            base.Dock = DockStyle.Fill;
            base.MouseMove += new MouseEventHandler(this.UserMouseMove);
            base.MouseUp += new MouseEventHandler(this.UserMouseUp);
            base.MouseDown += new MouseEventHandler(this.UserMouseDown);
            base.MouseWheel += new MouseEventHandler(this.UserMouseWheel);
            // Taking focus on click lets the panel receive MouseWheel events.
            base.Click += delegate (object b, EventArgs c) {
                base.Focus();
            };
            this.ShowNetGrid = false;
            this.RightLinePen = new System.Drawing.Pen(Color.Black, 3f);
            this.RightLineBackPen = new System.Drawing.Pen(Color.SlateGray, 3f);
            // The camera starts on the centre of the initial size, so world and screen coordinates
            // match at scale 1; Width / 2 is integer division before the float conversion.
            this.CamMidX = Width / 2;
            this.CamMidY = Height / 2;
            this.CamScale = 1f;
            this.RightMouseDown = false;
            this.lastX = 0f;
            this.lastY = 0f;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            // Saved before SG applies the camera, so the help image can later be drawn in plain
            // screen pixels.
            System.Drawing.Drawing2D.GraphicsState gstate = graphics.Save();
            n_SG.SG.SetObject(graphics);
            n_SG.SG.g.Clear(Color.White);
            // Drawn before the scale and shift below, so the bar stays on the bottom edge at any
            // zoom.
            if ((((Error != "") || (Warning != ""))))
            {
                n_SG.SG.MRectangle.Fill(Color.DarkOrange, 0f, (float)(base.Height - 40), (float)base.Width, 40f);
                n_SG.SG.MString.DrawAtLeft(Error, Color.White, 11f, 10f, base.Height - 10);
                n_SG.SG.MString.DrawAtLeft(Warning, Color.White, 11f, 10f, base.Height - 30);
            }
            float X = base.Width / 2;
            float Y = base.Height / 2;
            // Zoom about the panel centre, then move so the camera centre lands there; everything
            // drawn after this is in world coordinates and pans and zooms with the camera.
            n_SG.SG.Scale(X, Y, this.CamScale);
            n_SG.SG.Transfer(-(this.CamMidX - X), -(this.CamMidY - Y));
            n_SG.SG.MString.DrawAtCenter(this.Title, Color.Black, 19f, this.TitleX, 30f);
            n_SG.SG.MString.DrawAtLeft("1=♪" + TNode.DoEqual, Color.Black, 11f, 5f, 30f);
            n_SG.SG.MString.DrawAtRight("主旋音量:" + this.TNodeSet0.Volume, Color.Gray, 10f, this.TitleX * 2 - 10, 15f);
            n_SG.SG.MString.DrawAtRight("伴奏音量:" + this.TNodeSet1.Volume, Color.Gray, 10f, this.TitleX * 2 - 10, 30f);
            n_SG.SG.MString.DrawAtRight("播放速度:" + TNode.TimeTick + "ms", Color.Gray, 10f, this.TitleX * 2 - 10, 45f);
            // PiN over Fen is drawn as a time-signature fraction, with the line at y 30 between
            // them.
            n_SG.SG.MString.DrawAtCenter(TNode.PiN.ToString(), Color.Black, 11f, 80f, 20f);
            n_SG.SG.MString.DrawAtLeft("拍数(每小节)", Color.Gray, 11f, 90f, 20f);
            n_SG.SG.MLine.Draw(Color.Black, 1f, 73f, 30f, 87f, 30f);
            n_SG.SG.MString.DrawAtCenter(TNode.Fen.ToString(), Color.Black, 11f, 80f, 40f);
            n_SG.SG.MString.DrawAtLeft("分音符为一拍", Color.Gray, 11f, 90f, 40f);
            // The font setting is switched for the note sets and switched back afterwards, so the
            // header text on the next paint uses the other setting.
            n_SG.SG.MString.SetDefultFont(false);
            this.TNodeSet0.Draw();
            this.TNodeSet1.Draw();
            n_SG.SG.MString.SetDefultFont(true);
            if (this.ShowMes)
            {
                // Centres the image horizontally, 5 px above the bottom edge. Clamping keeps it on
                // screen when the panel is smaller: a width of 300 with a 400-wide image gives
                // -50, which is raised to 5.
                int dleftx = (this.Width - this.MesImage.Width) / 2;
                int dlefty = (this.Height - this.MesImage.Height) - 5;
                if (dleftx < 5)
                {
                    dleftx = 5;
                }
                if (dlefty < 5)
                {
                    dlefty = 5;
                }
                // Undoes the camera transform so the image is neither zoomed nor panned.
                graphics.Restore(gstate);
                n_SG.SG.MBitmap.Draw(this.MesImage, dleftx, dlefty);
            }
        }

        /// <summary>
        /// Inverse of the paint transform: take the offset from the panel centre, divide by the
        /// zoom and add the camera centre. For example, an 800×600 panel with camera (400, 300) at
        /// scale 2 maps pixel (500, 300) to world (450, 300).
        /// </summary>
        public PointF GetWorldPoint(float mouseX, float mouseY)
        {
            mouseX -= base.Width / 2;
            mouseY -= base.Height / 2;
            mouseX /= (float) this.CamScale;
            mouseY /= (float) this.CamScale;
            double WorldX = mouseX;
            double WorldY = mouseY;
            return new PointF((float) (this.CamMidX + WorldX), (float) (this.CamMidY + WorldY));
        }

        /// <summary>
        /// Same mapping, but centred on a width and height given by the caller instead of the
        /// current size.
        /// </summary>
        public PointF GetWorldPoint(float mouseX, float mouseY, int LastW, int LastH)
        {
            mouseX -= LastW / 2;
            mouseY -= LastH / 2;
            mouseX /= (float) this.CamScale;
            mouseY /= (float) this.CamScale;
            double WorldX = mouseX;
            double WorldY = mouseY;
            return new PointF((float) (this.CamMidX + WorldX), (float) (this.CamMidY + WorldY));
        }

        /// <summary>
        /// In scale mode, zooms by 1.5 per notch while keeping the world point under the cursor
        /// fixed. It records that point, changes CamScale, then shifts the camera by how far the
        /// point moved. Zooming out stops once CamScale is 0.05 or less; zooming in has no limit.
        /// Otherwise the wheel delta goes to the form's UpDown.
        /// </summary>
        private void UserMouseWheel(object sender, MouseEventArgs e)
        {
            if (n_Main.Program.f.radioButtonScale.Checked)
            {
                PointF Old = this.GetWorldPoint((float) e.X, (float) e.Y);
                if (e.Delta > 0)
                {
                    this.CamScale *= 1.5f;
                }
                else if (this.CamScale > 0.05)
                {
                    this.CamScale /= 1.5f;
                }
                PointF New = this.GetWorldPoint((float) e.X, (float) e.Y);
                // At scale 1 with the cursor 100 px right of centre, Old.X is CamMidX+100. After
                // zooming to 1.5, New.X is CamMidX+66.7, so the camera moves 33.3 right and the
                // same point stays under the cursor.
                this.CamMidX += Old.X - New.X;
                this.CamMidY += Old.Y - New.Y;
            }
            else
            {
                n_Main.Program.f.UpDown(e.Delta);
            }
            base.Invalidate();
        }

        private void UserMouseDown(object sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Left) && !this.ShowMes)
            {
                // Hit tests use MousePoint from the last move, not e.X and e.Y. Both sets are
                // always tested: a hit in TNodeSet1 overrides one in TNodeSet0, and a miss in both
                // clears the shared selection.
                n_Node.TNode N1 = this.TNodeSet0.MouseDown(this.MousePoint);
                n_Node.TNode N2 = this.TNodeSet1.MouseDown(this.MousePoint);
                if (N2 != null)
                {
                    N1 = N2;
                }
                if (N1 == null)
                {
                    n_TNodeSet.TNodeSet.SelectedTNode = null;
                }
                else
                {
                    if (N1 != n_TNodeSet.TNodeSet.SelectedTNode)
                    {
                        n_TNodeSet.TNodeSet.SelectedTNode = N1;
                    }
                }
                this.ShowMes = false;
            }
            if (e.Button == MouseButtons.Right)
            {
                // Starts a pan; lastX and lastY anchor the screen deltas that UserMouseMove turns
                // into camera moves.
                this.RightMouseDown = true;
                this.lastX = e.X;
                this.lastY = e.Y;
            }
            // Runs after the selection branch, so the click that hides the help image selects
            // nothing.
            if (this.ShowMes && (e.Button == MouseButtons.Left))
            {
                this.ShowMes = false;
            }
            base.Invalidate();
        }

        private void UserMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Left release is passed to both sets at the stored world point.
                this.TNodeSet0.MouseUp(this.MousePoint);
                this.TNodeSet1.MouseUp(this.MousePoint);
            }
            if (e.Button == MouseButtons.Right)
            {
                this.RightMouseDown = false;
            }
            base.Invalidate();
        }

        private void UserMouseMove(object sender, MouseEventArgs e)
        {
            // Converted before forwarding, so the sets and the later down and up handlers all work
            // in world units.
            this.MousePoint = this.GetWorldPoint((float) e.X, (float) e.Y);
            this.TNodeSet0.MouseMove(this.MousePoint);
            this.TNodeSet1.MouseMove(this.MousePoint);
            if (this.RightMouseDown)
            {
                // Dividing the screen movement by the zoom and negating it moves the camera
                // against the cursor, so the content follows the drag. Dragging 30 px right at
                // scale 2 lowers CamMidX by 15.
                float DX = -(e.X - this.lastX) / ((float) this.CamScale);
                float DY = -(e.Y - this.lastY) / ((float) this.CamScale);
                double tempX = DX;
                double tempY = DY;
                this.CamMidX += (float) tempX;
                this.CamMidY += (float) tempY;
                this.lastX = e.X;
                this.lastY = e.Y;
            }
            // Repaints on every move, not only while dragging.
            base.Invalidate();
        }
    }
}
