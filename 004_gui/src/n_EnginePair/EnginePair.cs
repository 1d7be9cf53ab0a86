/*
 * Shows a floating palette of hardware modules that are loaded from a comma-separated list of
 * macro files and laid out in columns. Init resets the shared static state and subscribes AddNode
 * to the module-library decoder. The decoder then calls AddNode, which builds myModuleList through
 * LoadItemModule. UserMouseMove recomputes the padded bounds of the palette and forwards hover
 * events in palette-local coordinates. Draw uses those bounds for the background and, when a
 * module is hovered, calls DrawExtendMes to show its description. UserMouseUp and Draw return at
 * once unless isTest is true.
 */
namespace n_EnginePair
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    using n_UIModule;
    using n_ModuleLibDecoder;
    using n_GUIcoder;
    using n_OS;
    using n_HardModule;
    using n_GUIset;
    using n_DescriptionForm;
    using n_MesPanel;
    using n_Debug;
    using n_MyIns;
    using n_Shape;
    using n_Language;
    using n_MyFileObject;
    using n_MainSystemData;
    using n_MyObjectList;
    using n_MyObject;


    /// <summary>
    /// Everything is static, so there is one palette per process; its screen origin is (SX, SY),
    /// and module coordinates inside myModuleList are relative to that origin.
    /// </summary>
    public static class EnginePair
    {
        //*****************************************************************************
        //*
        //*  Init
        //*
        //*  加载所有的引擎对，给出所有引擎的信息
        //*
        //*
        //*
        //*
        //*****************************************************************************




        //*****************************************************************************
        //*
        //*  Engine member
        //*
        //*
        //*  Padding 引擎对两端补的空白
        //*
        //*  isTest  读取所有引擎的标签，显示出来。
        //*
        //*  myModuleList  引擎对中的模块链表,自动布局完成后其中模块以SX、SY给出自己的坐标
        //*
        //*  ModuleMesBackBrush  鼠标放在引擎块上时显示该引擎的介绍信息用的背景色笔刷
        //*
        //*
        //*
        //*
        //*
        //*
        //*****************************************************************************
        public const int Padding = 70;

        /// <summary>
        /// Gates both UserMouseUp and Draw; Init sets it to false.
        /// </summary>
        static bool isTest = false;
        /// <summary>
        /// True while the palette and its hover details may be shown; UserMouseUp clears it after a
        /// module has been picked.
        /// </summary>
        public  static bool ShowDetail = false;
        /// <summary>
        /// Screen offset of the palette; mouse coordinates are reduced by it before reaching the
        /// list, and drawing adds it back.
        /// </summary>
        public static int SX;
        public static int SY;

        public static bool isMouseOn = false;
        /// <summary>
        /// Stays null until AddNode receives the matching node, so UserMouseMove checks for null
        /// before touching it.
        /// </summary>
        public static MyObjectList myModuleList=null;

        /// <summary>
        /// Padded bounding box of the modules, refreshed on every UserMouseMove; Draw reuses
        /// whatever values the last move left here.
        /// </summary>
        static float MinX = 0f;
        static float MaxX = 0f;
        static float MinY = 0f;
        static float MaxY = 0f;

        static Brush ModuleMesBackBrush;

        /// <summary>
        /// Raised from UserMouseUp with the hovered module and the list's MouseOn base coordinates.
        /// </summary>
        public delegate void myModuleSelectEventHandler(MyObject m, int x, int y);
        public static myModuleSelectEventHandler myModuleSelect;

        /// <summary>
        /// Must run before ModuleLibDecoder raises its node events, otherwise AddNode is never
        /// attached and the palette stays empty.
        /// </summary>
        public static void Init() {
            
            //按流程初始化引擎链表
            isTest = false;
            ShowDetail = true;
            // Starting origin of (20, -600), which places the palette's top well above the visible
            // area until SX/SY are changed.
            SX = 20;
            SY =-600;

            MinX = 0f;
            MaxX = 0f;
            MinY = 0f;
            MaxY = 0f;

            isMouseOn = false;
            myModuleList=null;

            // Translucent blue fill shared by the description pointer and the description panel in
            // DrawExtendMes.
            ModuleMesBackBrush = new SolidBrush(GUIset.GetBlueColor(110));

            // Each call adds one more subscription of AddNode to the decoder's node event.
            ModuleLibDecoder.deleAddNode += new ModuleLibDecoder.DeleAddNode(AddNode);
        }


        /// <summary>
        /// Reacts only to the node whose name matches the literal below; its Path is the
        /// comma-separated file list that LoadItemModule parses.
        /// </summary>
        private static void AddNode(string Name, string Path) {
            if (Name == "引擎类") {
                myModuleList = LoadItemModule(Path);
            }
        }




        /// <summary>
        /// Always reports the press as unhandled, so the palette never consumes mouse-down events.
        /// </summary>
        public static Boolean UserMouseDown(int mX, int mY) {
            return false;
        }
        public static void UserMouseUp(int mX, int mY) {
            if (!isTest)
                return;
            
            // Picking happens on release: the hovered module is handed to myModuleSelect, then the
            // details are hidden and the hover is cleared so the next Draw shows nothing.
            if (ShowDetail && myModuleList.MouseOnObject!=null) {

                myModuleSelect(myModuleList.MouseOnObject, myModuleList.MouseOnBaseX, myModuleList.MouseOnBaseY);
                ShowDetail = false;
                myModuleList.MouseOnObject = null;
            }
        }
        public static void UserMouseMove(int mX, int mY) {

            if (myModuleList == null)
                return;

            // The bounds are recomputed on each move because the list can change, and the hit test
            // below plus Draw both depend on them.
            Shape.GetArea(null, myModuleList, ref MinX, ref MinY, ref MaxX, ref MaxY);
            // Example: modules spanning x 70..300 become 0..370 after padding; with SX = 20, the
            // mouse is accepted for screen x from 20 to 390.
            MinX -= Padding;
            MaxX += Padding;
            MinY -= Padding;
            MaxY += Padding;

            // Only moves inside the padded box reach the list, translated into palette-local
            // coordinates.
            if (mX >= SX + MinX && mX <= SX + MaxX && mY >= SY + MinY && mY <= SY + MaxY) {
                myModuleList.UserMouseMove(mX - SX, mY - SY);
            }

        }







        //*****************************************************************************
        //*
        //*  LoadItemModule
        //*
        //*  Input Path  需要装入的.mac文件的路径，文件中是要装载的模块
        //*  Output      myObjectList  一行排列的模块链表
        //*
        //*  1.加载.mac文件，构建硬件模块链表
        //*
        //*
        //*****************************************************************************
        static MyObjectList LoadItemModule(String Path) {
            // A null path and the literal "var," both give no list; the temporary list built in
            // between is discarded.
            if (Path == null) return null;

            MyObjectList tmpModuleList = new MyObjectList(null);
            // Marks the list as a library palette and turns off its warnings, unlike a normal user
            // module list.
            tmpModuleList.isShowWarning = false;
            tmpModuleList.isModuleLib = true;

            if (Path == "var,")
                return null;
            
            // Left edge of the first column; each later column starts maxWidth + 20 to the right
            // of the previous one.
            int BaseX = 70;
            // Path holds macro file names relative to OS.ModuleLibPath, and "<nextcolumn>" entries
            // split them into columns; outer commas are trimmed first so no empty first or last
            // entry appears.
            string[] LineA = Path.Trim(',').Split(',');
            // Scratch buffer for the modules of the current column; nCur restarts at 0 per column,
            // so one array sized to the whole list is enough.
            HardModule[] HMA = new HardModule[LineA.Length];

            // The inner loop shares i with this loop: it stops on "<nextcolumn>", and this loop's
            // i++ then steps past that marker into the next column.
            for (int i = 0; i < LineA.Length; i++) {
                // This local SY shadows the static palette origin and is only the running vertical
                // position inside the current column, starting at Padding.
                int SY = Padding;
                int maxWidth = 0;

                int nCur = 0;
                for (; i < LineA.Length; i++) {

                    if (LineA[i] == "<nextcolumn>")
                        break;

                    string mFilePath = OS.ModuleLibPath + LineA[i];

                    HardModule HM = GUIcoder.GetModuleFromMacroFile(mFilePath);
                    // Files that give no module are skipped without taking a slot or vertical
                    // space.
                    if (HM == null) continue;

                    HMA[nCur++] = HM;
                    if (maxWidth < HM.Width)
                        maxWidth = HM.Width;


                    //初始化也使用正常硬件模块的格式
                    int ilang = 0;
                    // Picks the index of the current system module language, falling back to 0
                    // when no language matches.
                    for (int j = 0; j < HM.LanguageList.Length; j++)
                        if (HM.LanguageList[j] == SystemData.ModuleLanguage) {
                            ilang = j;
                            break;
                        }

                    // Display names begin at index 2 of NameList, one per language, in the same
                    // order as LanguageList.
                    string HName = HM.NameList[2 + ilang];
                    // X is passed as 0 because the horizontal position is only known after the
                    // widest module of the column has been seen.
                    HM.SetUserValue(HName, null, HM.LanguageList[ilang], 0, SY, 0, false);



                    tmpModuleList.Add(HM);
                    // Stacks modules with a 50-pixel gap, e.g. a module at y 70 with height 80
                    // puts the next one at y 200.
                    SY += HM.Height + 50;

                }
                int j1;
                for (j1 = 0; j1 < nCur; j1++) {
                    // Centers each module in the column, e.g. with BaseX 70 and maxWidth 100, a
                    // 60-wide module gets SX = 70 + 50 - 30 = 90.
                    HMA[j1].SX = BaseX + maxWidth / 2 - HMA[j1].Width / 2;
                }
                BaseX += maxWidth + 20;
            }


            return tmpModuleList;
        }


        //*****************************************************************************
        //*
        //*  Draw
        //*
        //*  1.仅当测试模式下起作用，
        //*  2.绘制背景色块
        //*  3.绘制底层模块链表
        //*
        //*****************************************************************************
        public static void Draw(Graphics g) {

            // The palette is drawn only in test mode and while details are enabled.
            if (!isTest)
                return;

            if (ShowDetail == false)
                return;


            //背景色块
            //左上角 (MinX + SX, MinY + SY)
            //大小   (MaxX - MinX, MaxY - MinY)
            RectangleF bRect = new RectangleF(SX + MinX, SY + MinY, MaxX - MinX, MaxY - MinY);
            // The rounded background covers the padded bounds computed by the last UserMouseMove,
            // shifted by the palette origin.
            GraphicsPath path = Shape.CreateRoundedRectanglePath(bRect);

            g.FillPath(GUIset.BackBrush, path);

            //绘制每一个模块
            //  SX、SY坐标用鼠标MouseMove修改
            myModuleList.DrawImage(g);

            // The description is drawn after the modules so that it overlays them.
            if (myModuleList.MouseOnObject != null) {
                DrawExtendMes(g, SX, SY);
            }
        }




        //*****************************************************************************
        //*
        //*  DrawExtendMes
        //*
        //*
        //*
        //*  在pair块正下方给出介绍文字，当鼠标停留在某个模块时显示
        //*  2015/04/24 取消内部接口的显示
        //*
        //*****************************************************************************
        public static void DrawExtendMes(Graphics g, int StartX, int StartY) {
            // The caller must ensure a hovered object exists; Draw checks for this before calling.
            MyObject mo = myModuleList.MouseOnObject;

            ModuleMessage mm = null;

            // The highlight frame sits 4 pixels outside the module on every side; the wide pen is
            // drawn first and the thin pen on top of it.
            int sx = StartX + mo.SX - 4;
            int sy = StartY + mo.SY - 4;
            int w = mo.Width - 1 + 8;
            int h = mo.Height - 1 + 8;
            g.DrawRectangle(GUIset.组件高亮边框_Pen2, sx, sy, w, h);
            g.DrawRectangle(GUIset.组件高亮边框_Pen1, sx, sy, w, h);

            // The message is selected by the object's current language index; HardModule and
            // UIModule each keep their own mm array.
            if (mo is HardModule) {
                HardModule hm = (HardModule)mo;
                int i = hm.GetLIndex();
                mm = hm.mm[i];
            }
            if (mo is UIModule) {
                UIModule um = (UIModule)mo;
                int i = um.GetLIndex();
                mm = um.mm[i];
            }

            if (mm == null)
                return;

            // Bottom edge of the hovered module in screen coordinates; the panel starts 20 pixels
            // below it.
            int y2 = StartY + mo.SY + mo.Height;

            int MesBgWidth = 700;
            // Centers the 700-pixel panel under the module, e.g. StartX 20 and MidX 150 give midx
            // 170 and a left edge of -180.
            int x1 = StartX + mo.MidX - MesBgWidth / 2;

            int ShowY = y2 + 20;
            int offset = 10;
            int hOffset = offset + 10;
            int pOffset = offset + 40;
            int hOffset2 = offset + 10;
            int pOffset2 = offset + 40;

            int midx = StartX + mo.MidX;

            Point[] pl;
            // Small triangle whose tip is 15 pixels above the panel top, pointing up at the
            // module.
            pl = new Point[] { new Point(midx, ShowY - 15), new Point(midx - 10, ShowY + 5),
                                          new Point(midx + 10, ShowY + 5)};


            g.FillPolygon(ModuleMesBackBrush, pl);

            // The panel height is computed in advance from the same message and width, so the
            // background box matches the text laid out below.
            int n = DescriptionForm.SearchHeight(mm, MesBgWidth);

            Rectangle r = new Rectangle(x1, ShowY, MesBgWidth, n);
            GraphicsPath p = Shape.CreateRoundedRectanglePath(r);

            g.FillPath(ModuleMesBackBrush, p);

            ShowY += 5;


            g.DrawString(mm.UserName + ":", MesPanel.extendHeadFont, Brushes.Orange, x1 + hOffset, ShowY);
            ShowY += 20;
            // Text is measured on the shared GUIset.mg surface and wrapped to the panel width
            // minus the 50-pixel indent.
            SizeF s2 = GUIset.mg.MeasureString(mm.ModuleMes, MesPanel.extendFont, MesBgWidth - pOffset);
            RectangleF rf = new RectangleF(x1 + pOffset, ShowY, s2.Width, s2.Height);

            g.DrawString(mm.ModuleMes, MesPanel.extendFont, Brushes.LightGray, rf);
            ShowY += (int)s2.Height;

            // Each member adds 5 + 20 pixels plus its wrapped text height; members whose name
            // starts with "OS_" are left out.
            for (int k = 0; k < mm.MemberMesList.Length; k++) {
                if (mm.MemberMesList[k].UserName.StartsWith("OS_"))
                    continue;
                ShowY += 5;
                g.DrawString(mm.MemberMesList[k].UserName + ":", MesPanel.extendHeadFont, Brushes.WhiteSmoke, x1 + hOffset2, ShowY);
                ShowY += 20;
                SizeF s3 = GUIset.mg.MeasureString(mm.MemberMesList[k].Mes, MesPanel.extendFont, MesBgWidth - pOffset2);
                RectangleF rf2 = new RectangleF(x1 + pOffset2, ShowY, s3.Width, s3.Height);

                g.DrawString(mm.MemberMesList[k].Mes, MesPanel.extendFont, Brushes.LightGray, rf2);
                ShowY += (int)s3.Height;
            }
        }


    }

}
