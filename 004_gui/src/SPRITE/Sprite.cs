/*
 * Models a sprite that a simulated program drives through numbered registers and that the user
 * edits with the mouse in a scene view. DataReceiveError and DataRead convert between integer
 * register values and the sprite's float position, depth, angle and scale, and RunStep sets Event
 * bit 10 once the sprite lies wholly outside the camera view. Draw paints the current frame from
 * an image list, a default image or a crossed box, under camera scaling and two rotations, and
 * adds selection handles. The mouse methods share hover and press flags: LeftMouseMove sets hover
 * state, LeftMouseDown latches it into press state, and later moves rotate, move or resize the
 * sprite until LeftMouseUp clears it. SpriteInit must run before any Sprite is constructed.
 */
using System;
using System.Drawing;
using System.IO;
using n_SOblect;
using n_HardModule;
using n_OS;
using n_SimPanel;
using n_SG;
using n_RA;

namespace n_Sprite
{
    public class Sprite : SObject , ICloneable
    {
        //精灵的状态寄存器是“SYSBool”
		public const int Addr_Sysbool = 12;//12=0x0C
        //精灵的行为寄存器是“SYSMes”
        public const int Addr_Sysmes = 13;//13
        //下面的定义只能用于精灵，不能在用于TEXT
        const int Addr_MidX = 1;//1//中心坐标
        const int Addr_MidY = 2;//2
        const int Addr_MidZ = 3;//3//所处的界,大于200为变透视区(1~200透视区)(201~511侧滚视图)
        /// <summary>
        /// Angle, scale, depth and position registers use fixed point with 1024 per unit, so a
        /// register value of 2048 means 2.0.
        /// </summary>
        const int Addr_Angle = 16;//16=0x10//旋转角度
        const int Addr_Scale = 17;//17=0x11//缩放系数
        const int Addr_Opacity = 18;//18=0x12//透明度
        const int Addr_ImageIndex = 19;//19=0x13//图象号
        /// <summary>
        /// Besides being a register address, this value (20) sets the starting capacity of both
        /// image arrays in the constructor.
        /// </summary>
        const int Addr_IgnoreHit = 20;//20=0x14//是否忽略碰撞
        const int Addr_RunStep = 21;//21//根据方向和步进让该精灵走动

        /// <summary>
        /// Side in pixels of each of the four corner resize squares; drawing and hit testing both
        /// use it.
        /// </summary>
        const int SizeDragWidth = 15;//拖动节点的尺寸

        /// <summary>
        /// ImagePathList and ImageList are parallel arrays, ILength counts the used slots, and
        /// IIndex is the frame Draw shows, valid only from 0 to ILength - 1.
        /// </summary>
        public string[] ImagePathList;
        Bitmap[] ImageList;
        public int ILength;
        public int IIndex;

        private string v_NotHitList;
        public string NotHitList
        {
            get
            {
                return v_NotHitList; 
            }
            set
            {
                // A non-empty value must be a plain integer, since int.Parse throws
                // FormatException otherwise; an empty value leaves NotHitIndex unchanged.
                v_NotHitList = value;
                if (v_NotHitList != "")
                {
                    NotHitIndex = int.Parse(v_NotHitList);
                }
            }
        }
        float Scale;

        /// <summary>
        /// Default image shared by all sprites: it gives new sprites their size and is drawn when
        /// the image list is empty.
        /// </summary>
        private static Bitmap temp;

        /// <summary>
        /// Must run before the first constructor call, because the constructor reads temp.Width and
        /// temp.Height.
        /// </summary>
        public static void SpriteInit()
        {
            temp = new Bitmap(OS.SystemRoot + "game" + OS.PATH_S + "a1.png");
        }


        public Sprite(HardModule o, int idx)
            : base(o, idx)
        {
            Width = temp.Width;
            Height = temp.Height;

            RolX = 0f;
            RolY = 0f;

            // Image rotation starts at 45 degrees, independent of the sprite's own Angle.
            imgAngle = 45f;

            NotHitIndex = -1;
            NotHitList = "";

            Z = 0f;
            Scale = 1f;
            EnableHit = true;

            ImagePathList = new string[Addr_IgnoreHit];
            ImageList = new Bitmap[Addr_IgnoreHit];
            ILength = 0;
            IIndex = 0;

            MouseOnSizeDragIndex = 0;
            DragIndex = 0;
        }
        /// <summary>
        /// MemberwiseClone is shallow, so a clone shares the image and path arrays with its source
        /// until an AddImage on either side grows them.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
        /// <summary>
        /// Joins the used paths with '|' and trims the trailing separator, e.g. ["a.png", "b.png"]
        /// gives "a.png|b.png".
        /// </summary>
        public string GetImagePathList()
        {
            string str = "";
            for (int I = 0; I < ILength; I += 1)
            {
                str += ImagePathList[I] + "\x7c";
            }
            return str.TrimEnd('|');
        }
        /// <summary>
        /// Replaces the list with one entry per '|'-separated piece, empty pieces included, so
        /// passing GetImagePathList output rebuilds the same list.
        /// </summary>
        public void SetImageList(string pathlist)
        {
            ClearImage();
            string[] list = pathlist.Split('|');
            for (int I = 0; I < list.Length; I += 1)
            {
                AddImage(list[I]);
            }
        }
        public void AddImage(string ImagePath)
        {
            // When full, both arrays double together, e.g. 20 slots grow to 40 on the 21st image.
            if (ILength == ImageList.Length)
            {
                Array.Resize(ref ImageList, ILength * 2);
                Array.Resize(ref ImagePathList, ILength * 2);
            }
            if (File.Exists(G.ccode.FilePath + ImagePath))
            {
                // The file is loaded, copied into a new Bitmap and disposed, so the stored image
                // does not keep the file open.
                Bitmap temp = new Bitmap(G.ccode.FilePath + ImagePath);
                ImageList[ILength] = new Bitmap(temp);
                temp.Dispose();
            }
            else
            {
                // A missing file still takes a slot and keeps its path, so indices and
                // GetImagePathList stay aligned; Draw shows such a slot as a purple crossed box.
                ImageList[ILength] = null;
            }
            ImagePathList[ILength] = ImagePath;
            ILength += 1;
        }
        /// <summary>
        /// Only the counters reset; old slots stay allocated and are overwritten by later AddImage
        /// calls.
        /// </summary>
        public void ClearImage()
        {
            ILength = 0;
            IIndex = 0;
        }
        /// <summary>
        /// Advances the frame and wraps to 0 after the last one, e.g. with 3 images 2 goes to 0.
        /// </summary>
        public void NextImage()
        {
            IIndex += 1;
            if (IIndex == ILength)
            {
                IIndex = 0;
            }
        }
        /// <summary>
        /// Applies a register write. Only X and Y writes return the collision flag from XExistHit
        /// or YExistHit; all other writes return false.
        /// </summary>
        public bool DataReceiveError(int addr, int data)
        {
            if (addr == Addr_MidX)
            {
                MidX = data / 1024f;
                return XExistHit;
            }
            if (addr == Addr_MidY)
            {
                // Register Y and MidY have opposite signs; DataRead negates it back.
                MidY = -data / 1024f;
                return YExistHit;
            }
            if (addr == Addr_MidZ)
            {
                Z = data / 1024f;
            }
            if (addr == Addr_Angle)
            {
                Angle = data / 1024f;
            }
            if (addr == Addr_ImageIndex)
            {
                IIndex = data;
            }
            if (addr == Addr_Scale)
            {
                Scale = data / 1024f;
            }
            // Moves the sprite data/1024 units along its current Angle, with RA.GetXY splitting
            // that length into X and Y parts.
            if (addr == Addr_RunStep)
            {
                float len = data / 1024f;
                float dx = 0, dy = 0;
                RA.GetXY(out dx, out dy, Angle, len);
                MidX += dx;
                MidY += dy;
            }
            
            if (addr == Addr_IgnoreHit)
            {
                IgnoreHit = data == 0 ? false : true;
            }
            return false;
        }
        /// <summary>
        /// Inverse of DataReceiveError: floats are multiplied by 1024 and truncated, e.g. MidX 2.5
        /// reads as 2560; unknown addresses read 0.
        /// </summary>
        public int DataRead(int addr)//不同种类的精灵读的数据会不同
        {
            if (addr == Addr_MidX) return (int)(MidX * 1024f);
            if (addr == Addr_MidY) return -(int)(MidY * 1024f);
            if (addr == Addr_MidZ) return (int)(Z * 1024f);
            if (addr == Addr_Angle) return (int)(Angle * 1024f);
            if (addr == Addr_ImageIndex) return IIndex;
            if (addr == Addr_Scale) return (int)(Scale * 1024f);
            // Address 14 returns the raw Event bits, including the out-of-view bit set by RunStep.
            if (addr == 14) return Event;
            if (addr == Addr_IgnoreHit) return IgnoreHit ? 1 : 0;
            return 0;
        }
        public override void ResetSimVar()
        {
            // Copies position and angle into the owner's data list as truncated thousandths, e.g.
            // MidX 1.5 stores 1500.
            Owner.DataList[Addr_MidX] = (int)(MidX * 1000);
            Owner.DataList[Addr_MidY] = (int)(MidY * 1000);
            Owner.DataList[Addr_Angle] = (int)(Angle * 1000);
        }

        public override void RunStep(Bitmap Back, float DotNumber, float ix, float iy)
        {
            if (IgnXY)
            {
            }
            else
            {
                float minX, minY;
                // Maps three camera corners (top-left, top-right, bottom-left) into this sprite's
                // space to get the visible bounds.
                GetWorldTransEage(
                    SimPanel.CamMidX - SimPanel.CamWidth / 2, SimPanel.CamMidY - SimPanel.CamHeight / 2,
                    out minX, out minY
                );
                float maxX, maxY;
                GetWorldTransEage(
                    SimPanel.CamMidX + SimPanel.CamWidth / 2, SimPanel.CamMidY - SimPanel.CamHeight / 2,
                    out maxX, out maxY
                );
                float minX2, maxY2;
                GetWorldTransEage(
                    SimPanel.CamMidX - SimPanel.CamWidth / 2, SimPanel.CamMidY + SimPanel.CamHeight / 2,
                    out minX2, out maxY2
                );
                // The test uses a full Width and Height around the midpoint as margin, so the flag
                // is set only when the sprite is well outside.
                if (MidX + Width < minX || MidX - Width > maxX || MidY + Height < minY || MidY - Height > maxY2)
                {
                    // RunStep only sets this bit and never clears it.
                    Event |= 1 << 10;//1024
                }
            }
        }
        //以xy为中心缩放
        private float Ttrans(float x, float t)
        {
            // Moves x relative to t by the factor 1000 / (Z - CamZ), e.g. a depth gap of 2000
            // halves the distance from t.
            return t + (x - t) * 1000 / (Z - SimPanel.CamZ);
        }
        public override void Draw(Graphics g)
        {
            if (Visible == false) return;
            if (IgnXY) return;
            // Sprites whose depth in front of the camera is less than the focus distance are not
            // drawn.
            if ((Z - SimPanel.CamZ) < SimPanel.CamFocusDis) return;

			System.Drawing.Drawing2D.GraphicsState SaveState0 = g.Save();//以xy为中心缩放
            // Outer frame: camera depth scaling about the camera centre, then rotation about the
            // midpoint by Angle; both are undone by the final Restore.
            SG.Scale(SimPanel.CamMidX, SimPanel.CamMidY, GetFZTrans());
            SG.Rotate(MidX, MidY, -Angle);

            //画图片
            System.Drawing.Drawing2D.GraphicsState SaveState = g.Save();

            // Inner frame rotates the image about its own centre by imgAngle on top of Angle.
            SG.Rotate(SX + Width / 2, SY + Height / 2, -imgAngle);//以图片中心旋转

            // With an empty list the default image is drawn; IIndex is then out of range, so the
            // red crossed box below is drawn over it as well.
            if (ILength == 0)
            {
                g.DrawImage(temp, SX, SY, Width, Height);
            }
            if (IIndex >= 0 && IIndex < ILength)
            {
                if (ImageList[IIndex] == null)
                {
                    g.DrawRectangle(Pens.Purple, SX, SY, Width, Height);
                    g.DrawLine(Pens.Purple, SX, SY, SX + Width, SY + Height);
                    g.DrawLine(Pens.Purple, SX + Width, SY, SX, SY + Height);
                }
                else
                {
                    // Scaled frames stay centred on the box, e.g. Width 100 and Scale 1.5 give pw
                    // 150 drawn from SX - 25.
                    float pw = Width * Scale;
                    float ph = Height * Scale;
                    //pw,ph缩放后的大小
                    g.DrawImage(ImageList[IIndex],
                        SX - (pw - Width) / 2,
                        SY - (ph - Height) / 2,
                        pw,
                        ph
                    );
                }
            }
            else
            {
                g.DrawRectangle(Pens.Red, SX, SY, Width, Height);
                g.DrawLine(Pens.Red, SX, SY, SX + Width, SY + Height);
                g.DrawLine(Pens.Red, SX + Width, SY, SX, SY + Height);
            }

            // Outline and handles are drawn inside the image frame, so they turn with the image;
            // blue marks a hit and wins over the selection colour.
            if (Selected || isMousePress || isMouseOn || isRolOn || isRolPress)
            {
                if (isHit)
                {
                    //鼠标碰到精灵后提示颜色变化
                    g.DrawRectangle(Pens.Blue, SX - 1, SY - 1, Width + 2, Height + 2);
                }
                else if (Selected)
                {
                    g.DrawRectangle(SelectPen, SX, SY, Width, Height);
                }
                else
                {
                    g.DrawRectangle(Pens.SlateGray, SX, SY, Width, Height);
                }
                DrawSizeDrag(g);
                DrawRolXY(g);
            }
            g.Restore(SaveState);

            // After the inner Restore, the coordinate circle and rotation knob follow only Angle,
            // not imgAngle.
            if (Selected || isMousePress || isMouseOn || isRolOn || isRolPress)
            {
                //画精灵自身的坐标系
                DrawCoor(g);
                if (isRolPress)
                {
                    // Rotation knob: a 20-pixel circle just inside the right edge at the
                    // midpoint's height, coloured red when pressed, blue when hovered and grey
                    // otherwise.
                    g.FillEllipse(Brushes.OrangeRed, MidX + Width / 2 - 20, MidY - 10, 20, 20);
                    g.DrawEllipse(Pens.Red, MidX + Width / 2 - 20, MidY - 10, 20, 20);
                }
                else if (isRolOn)
                {
                    g.FillEllipse(Brushes.SlateBlue, MidX + Width / 2 - 20, MidY - 10, 20, 20);
                    g.DrawEllipse(Pens.Blue, MidX + Width / 2 - 20, MidY - 10, 20, 20);
                }
                else
                {
                    g.FillEllipse(Brushes.DarkGray, MidX + Width / 2 - 20, MidY - 10, 20, 20);
                }
            }
            g.Restore(SaveState0);
        }
        private int MouseOnSizeDragIndex;
        /// <summary>
        /// Corner handles are numbered 1 top-left, 2 top-right, 3 bottom-right, 4 bottom-left,
        /// matching GetDragIndex and DragSizeBox; the hovered one is filled.
        /// </summary>
        private void DrawSizeDrag(Graphics g)
        {
            if (MouseOnSizeDragIndex == 1)
            {
                g.FillRectangle(Brushes.Green, SX, SY, SizeDragWidth, SizeDragWidth);
            }
            else
            {
                g.DrawRectangle(Pens.Green, SX, SY, SizeDragWidth, SizeDragWidth);
            }
            if (MouseOnSizeDragIndex == 2)
            {
                g.FillRectangle(Brushes.Green, SX + Width - SizeDragWidth, SY, SizeDragWidth, SizeDragWidth);
            }
            else
            {
                g.DrawRectangle(Pens.Green, SX + Width - SizeDragWidth, SY, SizeDragWidth, SizeDragWidth);
            }
            if (MouseOnSizeDragIndex == 3)
            {
                g.FillRectangle(Brushes.Green, SX + Width - SizeDragWidth, SY + Height - SizeDragWidth, SizeDragWidth, SizeDragWidth);
            }
            else
            {
                g.DrawRectangle(Pens.Green, SX + Width - SizeDragWidth, SY + Height - SizeDragWidth, SizeDragWidth, SizeDragWidth);
            }
            if (MouseOnSizeDragIndex == 4)
            {
                g.FillRectangle(Brushes.Green, SX, SY + Height - SizeDragWidth, SizeDragWidth, SizeDragWidth);
            }
            else
            {
                g.DrawRectangle(Pens.Green, SX, SY + Height - SizeDragWidth, SizeDragWidth, SizeDragWidth);
            }
        }
        private void DrawCoor(Graphics g)
        {
            // Circle of radius a quarter of the shorter side around the midpoint, e.g. 80 by 60
            // gives radius 15.
            float R = Width;
            if (R > Height) R = Height;
            R /= 4;
            g.DrawEllipse(Pens.Black, MidX - R, MidY - R, R * 2, R * 2);
        }
        private void DrawRolXY(Graphics g)
        {
            // Centre circle of radius one eighth of the shorter side for moving RolX and RolY,
            // plus a half-size knob at the top centre for image rotation.
            float R = Width;
            if (R > Height) R = Height;
            R /= 8;
            if (isRolMoveOn || isRolMovePress)
            {
                g.FillEllipse(Brushes.YellowGreen, SX + Width / 2 - R, SY + Height / 2 - R, R * 2, R * 2);
            }
            else
            {
                g.DrawEllipse(Pens.YellowGreen, SX + Width / 2 - R, SY + Height / 2 - R, R * 2, R * 2);
            }
            float r = R / 2;
            if (isImgRolOn || isImgRolPress)
            {
                g.FillEllipse(Brushes.Blue, SX + Width / 2 - r, SY + 0, r * 2, r * 2);
            }
            else
            {
                g.FillEllipse(Brushes.Yellow, SX + Width / 2 - r, SY + 0, r * 2, r * 2);
            }
        }

        /// <summary>
        /// Press state copies hover state, so LeftMouseMove must have run at this position first;
        /// the result is true only for a body or knob press.
        /// </summary>
        public override bool LeftMouseDown(float eX, float eY)//true 说明用鼠标拖动了精灵
        {
            if (Visible == false) return false;
            isMousePress = isMouseOn; //鼠标按下只能选中一个精灵
            isRolPress = isRolOn;
            isRolMovePress = isRolMoveOn;
            isImgRolPress = isImgRolOn;
            if (isMousePress || isRolPress || isRolMovePress)
            {
                Last_mX = eX;
                Last_mY = eY;
            }
            GetWorldTrans(eX, eY, out eX, out eY);//不经过角度变换
            // Starting a resize stores the image-frame mouse point and the original box, and
            // DragSizeBox measures all later moves from this snapshot.
            if (MouseOnSizeDragIndex != 0)
            {
                ImgTrans(eX, eY, out eX, out eY, true);
                DragIndex = MouseOnSizeDragIndex;
                DragX = eX;
                DragY = eY;
                DragSX = SX;
                DragSY = SY;
                DragWidth = Width;
                DragHeight = Height;
            }
            return isMousePress | isRolPress;
        }
        public override void LeftMouseUp(float eX, float eY)
        {
            if (Visible == false) return;
            // Releasing ends any resize and clears every press flag.
            DragIndex = 0;
            isMousePress = false;
            isRolPress = false;
            isRolMovePress = false;
            isImgRolPress = false;
            GetWorldTrans(eX, eY, out eX, out eY);//不经过角度变换
        }
        /// <summary>
        /// Updates hover state, then applies the current press: rotation, image rotation,
        /// rotation-point move or body move, in that priority.
        /// </summary>
        public override bool LeftMouseMove(float eX, float eY, bool MoveAll)
        {
            if (Visible == false) return false;
            float mX, mY;
            GetWorldTrans(eX, eY, out mX, out mY);
            MouseIsInside(mX, mY);//判断鼠标是否在精灵体内

            float mX2, mY2;
            ImgTrans(mX, mY, out mX2, out mY2, true);
            MouseIsInsideRol(mX2, mY2);
            GetDragIndex(mX2, mY2);
            // An active resize consumes the move and returns before Last_mX and Last_mY update.
            if (DragSizeBox(mX2, mY2))
            {
                return true;
            }
            // MoveAll forces hover so the press-driven move below can act when this sprite moves
            // as part of a group.
            isMouseOn |= MoveAll;

            float sx2, sy2, dx, dy, _len, _ang;
            if (isRolPress)  //旋转点
            {
                GetScreenTrans(MidX, MidY, out sx2, out sy2);
                dx = eX - sx2;
                dy = eY - sy2;
                _len = (float)Math.Sqrt(dx * dx + dy * dy);
                if (_len < 0.001f) _len = 0.001f;
                // Acos gives 0 to pi, and the dy > 0 flip extends it to 0-360 counterclockwise on
                // screen, e.g. a mouse straight above the centre gives 90 degrees.
                _ang = (float)Math.Acos(dx / _len);
                if (dy > 0)
                {
                    _ang = 2 * (float)Math.PI - _ang;
                }
                Angle = 180 * _ang / (float)Math.PI;
            }
            else if (isImgRolPress)
            {
                GetScreenTrans(SX + Width / 2f, SY + Height / 2f, out sx2, out sy2);
                dx = eX - sx2;
                dy = eY - sy2;
                _len = (float)Math.Sqrt(dx * dx + dy * dy);
                if (_len < 0.001f) _len = 0.001f;
                // Measured from straight up, e.g. a mouse directly to the right gives 270 degrees;
                // subtracting Angle stores imgAngle relative to the sprite's rotation.
                _ang = (float)Math.Acos(-dy / _len);
                if (dx > 0)
                {
                    _ang = 2 * (float)Math.PI - _ang;
                }
                imgAngle = 180 * _ang / (float)Math.PI;
                imgAngle = imgAngle - Angle;
                if (_ang < 0) _ang += 360;
            }
            else if (isRolMovePress)
            {
                float tmX, tmY, TmX, TmY;
                // Both mouse positions are mapped into world space so RolX and RolY shift by the
                // world distance moved.
                GetWorldTrans(eX, eY, out tmX, out tmY);
                GetWorldTrans(Last_mX, Last_mY, out TmX, out TmY);
                RolX += tmX - TmX;
                RolY += tmY - TmY;
            }
            else if (isMousePress)//移动精灵
            {
                // Screen movement is converted by the depth factor so the sprite follows the
                // cursor at any depth.
                SX += (eX - Last_mX) * GetZTrans();
                SY += (eY - Last_mY) * GetZTrans();
            }
            else
            {
            }
            Last_mX = eX;
            Last_mY = eY;
            return isMousePress | isRolPress;
        }
        private float DragX, DragY, DragSX, DragSY, DragWidth, DragHeight;
        private int DragIndex;
        /// <summary>
        /// Resizing keeps the box centred, so the size changes by twice the mouse travel, e.g.
        /// dragging corner 1 left by 10 widens it by 20.
        /// </summary>
        private bool DragSizeBox(float mX, float mY)
        {
            float dX, dY;
            if (DragIndex == 1)
            {
                dX = mX - DragX;
                dY = mY - DragY;
                Width = DragWidth - dX * 2;
                Height = DragHeight - dY * 2;
            }
            if (DragIndex == 2)
            {
                dX = mX - DragX;
                dY = mY - DragY;
                Width = DragWidth + dX * 2;
                Height = DragHeight - dY * 2;
            }
            if (DragIndex == 3)
            {
                dX = mX - DragX;
                dY = mY - DragY;
                Width = DragWidth + dX * 2;
                Height = DragHeight + dY * 2;
            }
            if (DragIndex == 4)
            {
                dX = mX - DragX;
                dY = mY - DragY;
                Width = DragWidth - dX * 2;
                Height = DragHeight + dY * 2;
            }
            // The 30-pixel minimum applies on every call, even with no drag active.
            if (Width < 30)
            {
                Width = 30;
            }
            if (Height < 30)
            {
                Height = 30;
            }
            return DragIndex != 0;
        }

        /// <summary>
        /// Tests corners in order 1, then 2 and 3, then 4, so when handles overlap on a small box
        /// the earlier number wins; 0 means no handle.
        /// </summary>
        private void GetDragIndex(float mX, float mY)
        {
            MouseOnSizeDragIndex = 0;
            //左上
            if (mX >= SX && mX <= SX + SizeDragWidth && mY >= SY && mY <= SY + SizeDragWidth)
            {
                MouseOnSizeDragIndex = 1;
            }
            else if ( //右
                mX >= (SX + Width - SizeDragWidth) && mX <= SX + Width)
            {
                if (mY >= SY && mY <= SY + SizeDragWidth)
                {
                    MouseOnSizeDragIndex = 2;
                }
                else if (mY >= SY + Height - SizeDragWidth && mY <= SY + Height)
                {
                    MouseOnSizeDragIndex = 3;
                }
            }
            else if (
                //左下
                mX >= SX && mX <= SX + SizeDragWidth && mY >= SY + Height - SizeDragWidth && mY <= SY + Height
            )
            {
                MouseOnSizeDragIndex = 4;
            }
        }
    }
}
