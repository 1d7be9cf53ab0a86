//*************************************Flange++语言**************************************
namespace n_GVar
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    using n_UIModule;
    using n_GUIset;
    using n_Language;
    using n_MainSystemData;
    using n_Shape;
    using n_GUIcoder;
    using n_OS;
    using n_HardModule;
    using n_MesPanel;
    using n_MyFileObject;
    using n_MyObject;
    using n_Debug;
    using n_VarList;
    using n_UserModule;


    //**************************************************************************
    //*
    //*  Flange++, "0.3"
    //*
    //**************************************************************************


    public class GVar : MyObject
    {

        /// <summary>
        /// Type tag that selects the shape Draw1 draws, the simulation decoding and the panel that
        /// SetUserValue creates.
        /// </summary>
        public string VarType;
        public string StoreType;
        public string Value;
        public Boolean isConst;
        /// <summary>
        /// When set, Draw1 shows this bitmap in place of the type-specific shape; bitmap and font
        /// variables read their Width and Height from it.
        /// </summary>
        public Bitmap myImage;

        /// <summary>
        /// Pixel grid size of bitmap and font variables; SetUserValue sets it to 8x8 or 80x50, or
        /// to the caller's values.
        /// </summary>
        public int BitmapWidth;
        public int BitmapHeight;



        //*******************************Shape********************************

        static Pen 组件高亮边框_Pen1;
        /// <summary>
        /// These pens and brushes are static and stay null until Init runs, so Init must come
        /// before any selected or highlighted variable is drawn.
        /// </summary>
        static Pen 组件高亮边框_Pen2;
        static Pen 组件选中边框_Pen1;
        static Pen 组件选中边框_Pen2;

        static SolidBrush SelectModulebackBrush;
        static SolidBrush MouseOnModulebackBrush;

        static public void Init() {

            MouseOnModulebackBrush = new SolidBrush(Color.FromArgb(90, Color.White));
            SelectModulebackBrush = new SolidBrush(Color.FromArgb(80, Color.Red));

            组件高亮边框_Pen1 = new Pen(Color.White, 1);
            组件高亮边框_Pen2 = new Pen(Color.Green, 3);
            组件选中边框_Pen1 = new Pen(Color.White, 2);
            组件选中边框_Pen2 = new Pen(Color.Red, 5);
            
        }


        //*****************************************************************************
        //*
        //*  Function
        //*     有关模块的所有操作
        //*
        //*
        //*
        //*****************************************************************************


        public GVar() {
            // Starting with empty strings keeps Draw1's IndexOf call and its StoreType comparison
            // from meeting null before SetUserValue runs.
            Value = "";
            VarType = "";
            StoreType = "";


            CanFloat = false;

            DebugBackBrush = new SolidBrush(Color.FromArgb(80, 150, 100, 50));
            DebugTextBrush = new SolidBrush(Color.FromArgb(150, 200, 150, 50));

            // Default block size; music variables become 100x100 at draw time, and bitmap and font
            // variables take the image size.
            Width = 130;
            Height = 35;

        }

        /// <summary>
        /// Empties only the slot that holds this object instead of compacting the list, so the
        /// indices of other entries stay the same.
        /// </summary>
        public override void Remove() {
            for (int i = 0; i < myObjectList.MLength; i++) {
                if (myObjectList.ModuleList[i] == null)
                    continue;
                if (myObjectList.ModuleList[i] == this) {
                    myObjectList.ModuleList[i] = null;
                    return;
                }
            }
        }

        //......................................................................................



        private int Addr;
        /// <summary>
        /// Resolves this variable's byte offset in the simulator memory; it must run before the
        /// simulation display in Draw1 reads memory. Addr is 0 until then.
        /// </summary>
        public void ResetSim() {

            // GroupReplace is switched on only around the name lookup and switched off right
            // after.
            MyObject.GroupReplace = true;
            
            int Index;
            // Static variables are looked up under the name prefixed with "#.".
            Index=VarList.GetStaticIndex("#." + Name);

            MyObject.GroupReplace = false;

            string AddrString;

            AddrString = VarList.GetAddr(Index);

            // The address string must be a decimal integer, or int.Parse throws.
            Addr = int.Parse(AddrString);

            
        }
               
        /// <summary>
        /// Always returns false, so no extended hit area is reported for variables.
        /// </summary>
        public override Boolean MouseIsInEX(int mX, int mY) {
            return false;
        }


        public override void Draw1(Graphics g) {
            if (isNewTick != 0)
                return;

            string s;

            // Without an image, one shape is chosen by VarType; any other type draws no shape,
            // although the debug overlay and later parts still run.
            if (myImage == null) {
                s = null;
                if (VarType == "int32")
                {

                    // Outer frame 4 pixels outside the block; the name plate starts 52 pixels in,
                    // which leaves the left part of the frame for the type label.
                    Rectangle r1 = new Rectangle(SX - 4, SY - 4, Width + 8, Height + 8);
                    Rectangle r2 = new Rectangle(SX + 52, SY, Width - 52, Height);
                    GraphicsPath p1 = Shape.CreateRoundedRectanglePath(r1);
                    GraphicsPath p2 = Shape.CreateRoundedRectanglePath(r2);
                    g.FillPath(Brushes.LightSteelBlue, p1);
                    g.DrawPath(Pens.CornflowerBlue, p1);
                    g.FillPath(Brushes.CornflowerBlue, p2);
                    s = Language.IntType;
                    g.DrawString(s, GUIset.ExpFont, Brushes.Black, r1, GUIset.LeftFormat);
                    g.DrawString(Name, GUIset.ExpFont, Brushes.WhiteSmoke, r2, GUIset.MidFormat);
                }
                else if (VarType == "fix")
                {
                    Rectangle r1 = new Rectangle(SX - 4, SY - 4, Width + 8, Height + 8);
                    Rectangle r2 = new Rectangle(SX + 52, SY, Width - 52, Height);
                    GraphicsPath p1 = Shape.CreateRoundedRectanglePath(r1);
                    GraphicsPath p2 = Shape.CreateRoundedRectanglePath(r2);
                    g.FillPath(Brushes.LightSteelBlue, p1);
                    g.DrawPath(Pens.CornflowerBlue, p1);
                    g.FillPath(Brushes.CornflowerBlue, p2);
                    s = Language.FixType;
                    g.DrawString(s, GUIset.ExpFont, Brushes.Black, r1, GUIset.LeftFormat);
                    g.DrawString(Name, GUIset.ExpFont, Brushes.WhiteSmoke, r2, GUIset.MidFormat);
                }
                else if (VarType == "bool")
                {
                    Rectangle r1 = new Rectangle(SX - 4, SY - 4, Width + 8, Height + 8);
                    Rectangle r2 = new Rectangle(SX + 54, SY, Width - 54, Height);
                    // Bool variables use the second rounded-path shape and a 54-pixel label area.
                    GraphicsPath p1 = Shape.CreateRoundedRectanglePath1(r1);
                    GraphicsPath p2 = Shape.CreateRoundedRectanglePath1(r2);
                    g.FillPath(Brushes.PaleGoldenrod, p1);
                    g.DrawPath(Pens.Goldenrod, p1);
                    g.FillPath(Brushes.Goldenrod, p2);
                    s = Language.BoolType;
                    g.DrawString(s, GUIset.ExpFont, Brushes.Black, r1, GUIset.LeftFormat);
                    g.DrawString(Name, GUIset.ExpFont, Brushes.WhiteSmoke, r2, GUIset.MidFormat);
                }
                else if (VarType == "music") {
                    // Forces a square 100x100 block so both ellipses come out as circles.
                    if (Height != Width) {
                        Width = 100;
                        Height = Width;
                    }

                    Rectangle r1 = new Rectangle(SX - 4, SY - 4, Width + 8, Height + 8);
                    Rectangle r2 = new Rectangle(SX + 22, SY + 11, Width - 22, Width - 22);
                    g.FillEllipse(Brushes.Plum, r1);
                    g.DrawEllipse(Pens.MediumOrchid, r1);
                    g.FillEllipse(Brushes.MediumOrchid, r2);
                    s = "♬♩";
                    g.DrawString(s, GUIset.ExpFont, Brushes.Black, r1, GUIset.LeftFormat);
                    g.DrawString(Name, GUIset.ExpFont, Brushes.WhiteSmoke, r2, GUIset.MidFormat);

                }
                else {
                }

            
                //Debug 
                DrawDebug(g, SX, SY);
            
                




                //*************************************************************仿真情况
                if (G.SimulateMode){


                    //先绘制整型。
                    if (VarType == "int32" && Addr >= 0)
                    {

                        long n1;
                        // Rebuilds a 32-bit little-endian value from four bytes, e.g. bytes 01 02
                        // 00 00 give 1 + 2*256 = 513.
                        n1 = UserModule.BASE[Addr] + UserModule.BASE[Addr + 1] * 256u +
                            UserModule.BASE[Addr + 2] * 256u * 256u + UserModule.BASE[Addr + 3] * 256u * 256u * 256u;

                        //负数则高位全1
                        if (( n1 & 0x80000000 ) != 0)
                            n1 = 0 - ((n1 ^ 0xffffffff) + 1);

                        // The value is shown 40 pixels below the block top.
                        g.DrawString(n1.ToString(), GUIset.SimFont, Brushes.Black, SX, SY + 40);
                        // Printable ASCII values are also shown as a character, e.g. 65 adds "( A
                        // )".
                        if (n1 >= 32 && n1 < 128)
                            g.DrawString("( " + (char)n1 + " )", GUIset.SimFont, Brushes.Green, SX + 50, SY + 40);
                    }
                    else if (VarType == "fix" && Addr >= 0)
                    {

                        long n1;
                        // Fix values use the same 32-bit decoding; the bit 31 test below turns,
                        // e.g., FF FF FF FF into -1.
                        n1 = UserModule.BASE[Addr] + UserModule.BASE[Addr + 1] * 256u +
                            UserModule.BASE[Addr + 2] * 256u * 256u + UserModule.BASE[Addr + 3] * 256u * 256u * 256u;

                        //负数则高位全1
                        if (( n1 & 0x80000000 ) != 0)
                            n1 = 0 - ((n1 ^ 0xffffffff) + 1);

                        // Fixed point with 10 fraction bits, e.g. 1536 is shown as 1.500.
                        g.DrawString((n1 / 1024.0f).ToString("0.000"), GUIset.SimFont, Brushes.Black, SX, SY + 40);

                    }
                    else if (VarType == "bool" && Addr >= 0)
                    {
                        // Any non-zero byte counts as true.
                        if (UserModule.BASE[Addr] == 0)
                            g.DrawString(Language.SIM_False, GUIset.SimFont, Brushes.Black, SX, SY + 40);
                        else
                            g.DrawString(Language.SIM_True, GUIset.SimFont, Brushes.Black, SX, SY + 40);
                    }
                    else {

                    }
                }

            }
            else {
                // Image variables draw the bitmap at its top-left corner and the name 20 pixels
                // above it, in a colour that follows the theme.
                g.DrawImage(myImage, SX, SY);
                if(SystemData.isBlack)
                    g.DrawString(Name, GUIset.ExpFont, Brushes.WhiteSmoke, SX, SY - 20);
                else
                    g.DrawString(Name, GUIset.ExpFont, Brushes.Black, SX, SY - 20);
            }


            if (isSelect) {
                // A selected variable is framed with the green 3-pixel pen exactly on its bounds.
                g.DrawRectangle(组件高亮边框_Pen2, SX, SY, Width, Height);
            }

            // When a storage location is set, a label and its value appear below the block.
            if (StoreType != "") {
                g.DrawString("变量数据存放在", GUIset.ExpFont, Brushes.SlateGray, SX, SY + Height + 5);
                g.DrawString(StoreType, GUIset.ExpFont, Brushes.DimGray, SX, SY + Height + 25);
            }



            //background music
            int IndexOfSpace = Value.IndexOf(' ');
            int IndexOfEnter = Value.IndexOf('\n');
            string MusicName;

            // Reads the text between the first space and the first newline, e.g. "x Song\n" with
            // the space at 1 and the newline at 6 gives Substring(2, 5), which is "Song\n".
            if (IndexOfSpace != -1 && IndexOfEnter != -1 && IndexOfEnter > IndexOfSpace) {
                MusicName = Value.Substring(IndexOfSpace + 1, IndexOfEnter - IndexOfSpace);
                if(SystemData.isBlack)
                    g.DrawString("音乐名称: " + MusicName, GUIset.ExpFont, Brushes.WhiteSmoke, SX, SY + Height + 5);
                else
                    g.DrawString("音乐名称: " + MusicName, GUIset.ExpFont, Brushes.Purple, SX, SY + Height + 5);
            }

        }
        /// <summary>
        /// Only the tick check is done; variables draw nothing in this pass or in Draw3.
        /// </summary>
        public override void Draw2(Graphics g) {
            if (isNewTick != 0)
                return;
        }
        public override void Draw3(Graphics g) {
            if (isNewTick != 0)
                return;
        }
        public override void DrawHighLight(Graphics g) {
            if (isNewTick != 0)
                return;

            // No hover frame is drawn while the variable is being dragged.
            if (isMousePress) {
                return;
            }


            // Frame 4 pixels outside the block, wide green pen first and thin white pen on top,
            // then the variable's panel.
            int x1, y1, x2, y2;
            x1 = SX - 4;
            y1 = SY - 4;
            x2 = Width - 1 + 8;
            y2 = Height - 1 + 8;


            g.DrawRectangle(组件高亮边框_Pen2, x1, y1, x2, y2);

            g.DrawRectangle(组件高亮边框_Pen1, x1, y1, x2, y2);
            VPanel.Draw(g);
        }


        /// <summary>
        /// Returns true for any press inside the block, but a drag starts only when the press is on
        /// the base.
        /// </summary>
        public override Boolean MouseDown1(int mX, int mY) {
            if (!MouseIsInside(mX, mY))
                return false;
            if (isMouseOnBase) {
                isMousePress = true;
                Last_mX = mX;
                Last_mY = mY;
            }
            return true;
        }
        public override void MouseUp1(int mX, int mY) {
            // Release is ignored while isNewTick is still counting down after creation, so the
            // initial drag keeps going.
            if (isNewTick == 0) {
                isMousePress = false;
                ignoreHit = false;
            }
        }

        /// <summary>
        /// Returns 0 when the mouse is outside and not dragging, 1 when it hovers without dragging,
        /// and 2 while dragging.
        /// </summary>
        public override int MouseMove1(int mX, int mY) {


            // First move after creation: centers the new variable under the cursor, starts a drag
            // and counts isNewTick down to 2; the following moves lower it to 0, and drawing is
            // suppressed until then.
            if (isNewTick == 3) {
                isNewTick--;

                isMousePress = true;
                SX = mX - Width / 2;
                SY = mY - Height / 2;
                RefreshPanelLocation();

                Last_mX = mX;
                Last_mY = mY;
                return 2;
            }


            if (isNewTick > 0)
                isNewTick--;

            // A drag that is already running continues even when the cursor has left the block.
            if (!MouseIsInside(mX, mY)) {
                if (!isMousePress)
                    return 0;
            }

            if (!isMousePress) {
                return 1;
            }



            // 优化了鼠标拖动模块时鼠标超出Panel背景后容易粘在Panel上的问题
            SX += mX - Last_mX;
            // Moves by the cursor delta, e.g. last (100,100) and now (110,95) shift the block by
            // +10 and -5, then the panel is repositioned.
            SY += mY - Last_mY;
            RefreshPanelLocation();

            Last_mX = mX;
            Last_mY = mY;





            return 2;

        }



        //--------------------------------------------------------
        //--------------------------------------------------------
        //仿真器的变量赋值用函数
        public void SetUserValue(string vName, string vGroupMes, string vType, string vStoreType, string vvalue, Boolean visConst, int vX, int vY) {

            // Simulator form: bitmap and font variables get fixed grid sizes and a bitmap panel,
            // and all other types get a plain VarPanel.
            Name = vName;
            GroupMes = vGroupMes;
            VarType = vType;
            StoreType = vStoreType;
            Value = vvalue;
            isConst = visConst;

            SX = vX;
            SY = vY;


            if (VarType == "bitmap") {
                BitmapWidth = 8;
                BitmapHeight = 8;
                VPanel = new n_VarPanel.VarBitmapPanel(this);
                // myImage must be non-null by this line, because its size becomes the block size.
                Width = myImage.Width;
                Height = myImage.Height;
            }
            else if (VarType == "font") {
                BitmapWidth = 80;
                BitmapHeight = 50;
                VPanel = new n_VarPanel.VarBitmapPanel(this);
                Width = myImage.Width;
                Height = myImage.Height;
            }
            else {
                VPanel = new n_VarPanel.VarPanel(this);
            }
            // Repositions the panel after the position and size have been set.
            RefreshPanelLocation();
        }

        /// <summary>
        /// Same as the shorter overload, but the caller gives the grid size; the parameters named
        /// Width and Height hide the properties, so the code below writes this.Width and
        /// this.Height for the block size.
        /// </summary>
        public void SetUserValue(string vName, string vGroupMes, string vType, string vStoreType, string vvalue, Boolean visConst, int vX, int vY, int Width, int Height) {

            Name = vName;
            GroupMes = vGroupMes;
            VarType = vType;
            StoreType = vStoreType;
            Value = vvalue;
            isConst = visConst;

            SX = vX;
            SY = vY;


            BitmapWidth = Width;
            BitmapHeight = Height;


            if (VarType == "bitmap") {


                // Bitmap values that are non-empty and not in the V1_RightDown form are converted;
                // empty values and values already converted are kept as they are.
                if (!Value.StartsWith("V1_RightDown") && Value != "") {

                    //解析出来

                    string Str = Value;
                    // The first line holds the size, either as "w,h,..." or as
                    // "RightDown,w,h,..."; the remaining lines are kept as pixel data.
                    string[] SA = Str.Split('\n');
                    string[] SA2 = SA[0].Split(',');
                    int w, h;

                    if (SA2[0] != "RightDown") {
                        w = int.Parse(SA2[0]);
                        h = int.Parse(SA2[1]);
                    }
                    else {
                        w = int.Parse(SA2[1]);
                        h = int.Parse(SA2[2]);
                    }

                    // Header example: w = 300 and h = 16 give "V1_RightDown,0,0,44,1,16,0,0,0,0,"
                    // because the width is split into low byte 44 and high byte 1.
                    string newStr = "V1_RightDown,0,0," +
                                     w % 256 + "," + w / 256 + "," + h + ",0,0,0,0,\n";
                    int i;
                    // Appends the data lines back, joined by newlines with no newline after the
                    // last one.
                    for (i = 1; i < SA.Length; i++) {
                        if (i == SA.Length - 1)
                            newStr += SA[i];
                        else
                            newStr += SA[i] + "\n";
                    }

                    this.Value = newStr;


                }


                // The bitmap panel is created after the conversion, so it sees the converted
                // Value, and its image then gives the block size.
                VPanel = new n_VarPanel.VarBitmapPanel(this);
                this.Width = myImage.Width;
                this.Height = myImage.Height;
            }
            else if (VarType == "font") {
                VPanel = new n_VarPanel.VarBitmapPanel(this);
                this.Width = myImage.Width;
                this.Height = myImage.Height;
            }
            else {
                VPanel = new n_VarPanel.VarPanel(this);
            }
            RefreshPanelLocation();
        }







    }

}
