/*
 * Represents one hardware module placed on the design canvas. The constructor reads a module file
 * through GUIcoder.LoadModule and scales it by the shared static Scale. That file supplies the
 * source size and image, pin ports (PORTList), wire-bundle ports (ZWireList), simulation elements
 * (SimList) and interface links. Drawing is split into Draw1, Draw2, Draw3 and DrawLineIndex, and
 * each returns at once while PackHid is set or isNewTick is nonzero. The mouse handlers turn two
 * port clicks into a link stored as TargetPort on the client-side port, and they drag the module
 * together with other pack members. Rol, SetAngle and Swap rewrite port offsets and directions in
 * place, and GetRealPoint maps pointer offsets back into the unrotated frame for the simulation
 * elements.
 */
using System;
using System.Collections.Generic;
using Graphics = System.Drawing.Graphics;
using System.Drawing;
using System.Drawing.Drawing2D;
using n_MyFileObject;
using n_GUIcoder;
using System.Text.RegularExpressions;
using n_MyObject;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Globalization;


using Debug = n_Debug.Debug;
using SG = n_SG.SG;
using n_UserModule;
using n_SimulateObj;


using n_MainSystemData;
using n_ImagePanel;
using n_Shape;
using n_RA;
using n_GroupList;
using n_MyObjectList;
using n_GUIset;
using n_MyFileObjectPanel;

using MyFileObject = n_MyFileObject.MyFileObject;
using n_FlashForm;

namespace n_HardModule
{
    public class HardModule : MyFileObject
    {
        /// <summary>
        /// Shared by every module, while CScale keeps each instance's copy; a 200 by 120 source at
        /// 0.5 gives a 100 by 60 box, with fractions truncated by the int casts.
        /// </summary>
        public static float Scale = 0.5f;
        /// <summary>
        /// Holds the fractional remainder of half the width, set once in the constructor: 0 for an
        /// even Width and 0.5 for an odd one, e.g. Width 101 gives 50.5 - 50 = 0.5.
        /// </summary>
        public float tmyX;
        public float tmyY;

        /// <summary>
        /// Pin ports in the order the module file lists them, so GetPort("#n") returns entry n.
        /// Their X and Y offsets are rotated about (0,0) by Rol and negated by Swap in place.
        /// </summary>
        public Port[] PORTList;
        /// <summary>
        /// Wire-bundle ports are built like PORTList but with SubPortConfig passed and the last
        /// flag true. They connect under the stricter rules of the second loop in MouseDown1.
        /// </summary>
        public Port[] ZWireList;
        /// <summary>
        /// Unscaled size. It comes from the size declared in the module file when that is not
        /// Size.Empty, otherwise from SourceImage. The constructor, MyScaleChanged and Rol
        /// recompute Width and Height from it.
        /// </summary>
        public int SourceWidth;
        public int SourceHeight;
        public Image SourceImage;

        public String UserName;
        public String ImageList;
        public String DriverFilePath;
        public String Config;
        /// <summary>
        /// When true, the Draw and Mouse*1 overrides here return immediately, so the module is
        /// neither painted nor reacts to the pointer.
        /// </summary>
        public bool PackHid = false;

        /// <summary>
        /// These colours are chosen once in the constructor from SystemData.isBlack, so changing
        /// that flag later does not recolour modules that already exist.
        /// </summary>
        private Pen InterfacePreLinkPen;
        private Pen InterfaceLinkPen;
        private SolidBrush SelectModulebackBrush;
        private SolidBrush MouseOnModulebackBrush;

        public bool isClientModule;              //是客户端模块
        public bool isClientControlPad;              //是客户端控制模块
        public bool isVHRemoModule;              //虚拟硬件设备库中的远程模块
        public bool isYuanJian = false;

        /// <summary>
        /// A non-null value marks a pack member. Remove refuses to delete it, MouseDown1 only lets
        /// the MASTER pins of an SYS_iport member be clicked, and dragging it moves every other
        /// pack member.
        /// </summary>
        public String PackOwner = null;

        //仿真列表
        public SimulateObj[] SimList;

        /// <summary>
        /// Raw initial DataList values from the module file, parsed by ResetSim; null means every
        /// entry starts at 0.
        /// </summary>
        private string InitDataList = null;

        public float CScale;

        /// <summary>
        /// Each constructed module adds its MyScaleChanged to this static delegate, so invoking
        /// ScaleChanged after changing Scale resizes all of them in one call.
        /// </summary>
        public delegate void D_ScaleChanged();
        public static D_ScaleChanged ScaleChanged;
        /// <summary>
        /// Midpoint saved before a size change so that Rol and SetAngle can rebuild SX and SY
        /// around it.
        /// </summary>
        private int Lastmidx = 0;
        private int Lastmidy = 0;

        /// <summary>
        /// Mirror flag toggled by Swap. Draw1 then draws the image, pad shape and selection frame
        /// with a negative width starting from the right edge.
        /// </summary>
        public bool SwapPort = false;

        /// <summary>
        /// Created by Init, and Draw1 uses it for the selection frame, so Init must run before any
        /// selected module is drawn.
        /// </summary>
        private static Pen 组件高亮边框_Pen2;

        /// <summary>
        /// Set by MouseDown1 when the press hit a pin, a wire port or an interface port; while it
        /// is set, MouseMove1 does not drag the module.
        /// </summary>
        private bool PressPort;
        /// <summary>
        /// When true, GetRealPoint uses the free angle s_Angle through RA instead of the
        /// quarter-turn Angle.
        /// </summary>
        public bool s_t_Angle;
        public float s_Angle;

        public static void Init()
        {
            组件高亮边框_Pen2 = new Pen(Color.OrangeRed, 3);
        }

        public HardModule(String ModuleFilePath)
            : base()
        {
            // The subscription keeps this module in step with every later ScaleChanged call, and
            // CScale records the scale in force now.
            ScaleChanged += new D_ScaleChanged(MyScaleChanged);
            CScale = Scale;

            int PortNumber = 0;
            int ZWireNumber = 0;
            BasePort[] portList = null;
            BasePort[] zwireList = null;
            Size SourceImageSize = Size.Empty;
            SourceImage = null;
            String Sim = null;
            PackHid = false;
            string S_Version = null;

            // Fields are cleared so that each ref argument passed to GUIcoder.LoadModule starts
            // from a known value.
            UserName = null;
            ImageList = null;
            DriverFilePath = null;
            Config = null;

            SwapPort = false;

            s_t_Angle = false;

            PackOwner = null;

            DebugBackBrush = new SolidBrush(Color.FromArgb(80, 50, 130, 50));
            DebugTextBrush = new SolidBrush(Color.FromArgb(150, 80, 190, 80));

            InitDataList = null;

            GUIcoder.LoadModule(ModuleFilePath, ref portList, ref zwireList, ref PortNumber, ref ZWireNumber, ref ImageName, ref S_Version, ref SourceImage, ref UserName, ref ImageList, ref DriverFilePath, ref Config, ref SourceImageSize, ref InitDataList, ref Sim, ref isControlModule, ref isClientModule, ref isClientControlPad, ref isClientChannel, ref isVHRemoModule, ref isYuanJian, ref CanSwap, ref Version);

            // A declared size wins over the image. Without one, SourceImage must have been loaded,
            // because its Width and Height are read directly.
            if (SourceImageSize != Size.Empty)
            {
                SourceWidth = SourceImageSize.Width;
                SourceHeight = SourceImageSize.Height;
            }
            else
            {
                SourceWidth = SourceImage.Width;
                SourceHeight = SourceImage.Height;
            }

            Width = (int)(SourceWidth * Scale);
            Height = (int)(SourceHeight * Scale);

            // Has 32 fixed slots, and each '\n'-separated line of Sim becomes one SimulateObj in
            // order, so more than 32 lines overflow the array. A trailing newline still creates an
            // element from an empty line. Unused slots stay null, and every loop over SimList
            // checks for that.
            SimList = new SimulateObj[32];
            if (Sim != null)
            {
                String[] strs = Sim.Split('\n');
                for (int i = 0; i < strs.Length; i++)
                {
                    SimList[i] = new SimulateObj(this);
                    SimList[i].SetValue(strs[i]);
                }
            }

            tmyX = ((float)Width / 2 - Width / 2);
            tmyY = ((float)Height / 2 - Height / 2);

            // Each BasePort from the loader becomes a Port that knows its owner and index. Pins
            // get no SubPortConfig and the false flag, the mirror image of the ZWire loop below.
            PORTList = new Port[PortNumber];

            for (int i = 0; i < PortNumber; i++)
            {
                PORTList[i] = new Port(this, i, portList[i].Name, portList[i].FuncType, portList[i].FuncName, portList[i].Style, null, portList[i].DirType, portList[i].X, portList[i].Y, false, portList[i].ExtValue);
            }

            ZWireList = new Port[ZWireNumber];
            for (int i = 0; i < ZWireNumber; i++)
            {
                ZWireList[i] = new Port(this, i, zwireList[i].Name, zwireList[i].FuncType, zwireList[i].FuncName, zwireList[i].Style, zwireList[i].SubPortConfig, zwireList[i].DirType, zwireList[i].X, zwireList[i].Y, true, zwireList[i].ExtValue);
            }

            // Runs only after Width and Height are set, the same order MyScaleChanged uses.
            ResetPortList();
            if (SystemData.isBlack)
            {
                InterfacePreLinkPen = new Pen(Color.LightGreen, 3);
                InterfacePreLinkPen.DashStyle = DashStyle.Dot;
                InterfaceLinkPen = new Pen(Color.Orange, 3);
            }
            else
            {
                InterfacePreLinkPen = new Pen(Color.Blue, 3);
                InterfacePreLinkPen.DashStyle = DashStyle.Dot;
                InterfaceLinkPen = new Pen(Color.OrangeRed, 3);
            }

            MouseOnModulebackBrush = new SolidBrush(Color.FromArgb(90, Color.White));
            SelectModulebackBrush = new SolidBrush(Color.FromArgb(80, Color.Red));

            // Only these two image names get CanFloat set.
            if (ImageName == "mbb" || ImageName == "SYS_iport")
            {
                CanFloat = true;
            }
        }

        /// <summary>
        /// Reapplies the static Scale. The midpoint is saved first, the size is recomputed from the
        /// unscaled source and the ports are relocated. SetAngle then replays the current Angle
        /// from zero through Rol, so the sides are swapped again at 90 or 270 degrees and SX and SY
        /// are rebuilt around a saved midpoint.
        /// </summary>
        public void MyScaleChanged()
        {
            CScale = Scale;
            Lastmidx = MidX;
            Lastmidy = MidY;
            ResetInterfaceLocation();
            Width = (int)(SourceWidth * Scale);
            Height = (int)(SourceHeight * Scale);
            ResetPortList();

            SetAngle(Angle);
        }

        /// <summary>
        /// Asks every pin and wire port to recompute its location after a scale-driven size change.
        /// </summary>
        private void ResetPortList()
        {
            for (int i = 0; i < PORTList.Length; i++)
            {
                PORTList[i].ResetLocation();
            }
            for (int i = 0; i < ZWireList.Length; i++)
            {
                ZWireList[i].ResetLocation();
            }
        }

        /// <summary>
        /// Restores simulation data before a run. Without InitDataList every DataList entry becomes
        /// 0. Otherwise the first character is dropped and the rest is read as comma-separated
        /// integers, decimal or hex after an 0x prefix. For example "X10,0x1F" gives DataList[0] =
        /// 10 and DataList[1] = 31 and leaves later entries untouched. Each simulation element is
        /// then reset.
        /// </summary>
        public void ResetSim()
        {
            if (InitDataList == null)
            {
                for (int i = 0; i < DataList.Length; i++)
                {
                    DataList[i] = 0;
                }
            }
            else
            {
                String strs0 = InitDataList.Remove(0, 1);
                // A malformed item makes int.Parse throw FormatException, and more items than
                // DataList holds overflow it.
                string[] strs1 = strs0.Split(',');
                for (int i = 0; i < strs1.Length; i++)
                {
                    if (strs1[i].StartsWith("0x"))
                    {
                        DataList[i] = int.Parse(strs1[i].Remove(0, 2), NumberStyles.HexNumber);
                    }
                    else
                    {
                        DataList[i] = int.Parse(strs1[i]);
                    }
                }
            }
            for (int i = 0; i < SimList.Length; i++)
            {
                if (SimList[i] != null)
                {
                    SimList[i].Reset();
                }
            }
        }
        /// <summary>
        /// Closes each non-null simulation element; the SimList slots themselves are kept.
        /// </summary>
        public void StopSim()
        {
            for (int i = 0; i < SimList.Length; i++)
            {
                if (SimList[i] != null)
                {
                    SimList[i].Close();
                }
            }
        }
        /// <summary>
        /// Mirrors the module along its own axis. At 0 or 180 degrees each port's X is negated and
        /// LEFT and RIGHT are exchanged; at 90 or 270 its Y is negated and UP and DOWN are
        /// exchanged. This matches Draw1, which flips the image inside the rotated frame; for
        /// example a pin at X = 12 at 0 degrees moves to X = -12. Calling it twice restores the
        /// ports, and at any other Angle only SwapPort toggles.
        /// </summary>
        public void Swap()
        {
            SwapPort = !SwapPort;

            foreach (Port[] list in new Port[][] { PORTList, ZWireList })
            for (int i = 0; i < list.Length; i++)
            {
                switch (Angle)
                {
                    case 0:
                    case 180:
                        //嵌入式中的交换
                        list[i].X = -list[i].X;
                        switch (list[i].DirType)
                        {
                            case E_DirType.RIGHT:
                                list[i].DirType = E_DirType.LEFT;
                                break;
                            case E_DirType.LEFT:
                                list[i].DirType = E_DirType.RIGHT;
                                break;
                        }
                        break;
                    case 90:
                    case 270:
                        //嵌入式中的交换
                        list[i].Y = -list[i].Y;
                        switch (list[i].DirType)
                        {
                            case E_DirType.UP:
                                list[i].DirType = E_DirType.DOWN;
                                break;
                            case E_DirType.DOWN:
                                list[i].DirType = E_DirType.UP;
                                break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Deleting a pack member is refused with a message box. Otherwise the module leaves the
        /// simulation panel and the mid-port entries held by its own ports are deleted. Every
        /// HardModule in the list then loses links that point at this module or at one of its
        /// ports, together with their mid-port entries, before CommonRemove finishes.
        /// </summary>
        public override void Remove()
        {
            if (PackOwner != null)
            {
                MessageBox.Show("积木组合类扩展板目前暂时不支持删除操作");
                return;
            }

            G.SimBox.SPanel.Remove(this);

            // 删除子模块的关系
            int i = 0;
            for (i = 0; i < PORTList.Length; i++)
            {
                // -1 means the port holds no entry in myMidPortList. It is reset after deleting
                // because the later loop over myObjectList also visits this module and would
                // otherwise delete the same entry again.
                if (PORTList[i].MidPortIndex != -1)
                {
                    G.CGPanel.myMidPortList.Delete(PORTList[i].MidPortIndex);
                    PORTList[i].MidPortIndex = -1;
                }
            }
            for (i = 0; i < ZWireList.Length; i++)
            {
                if (ZWireList[i].MidPortIndex != -1)
                {
                    G.CGPanel.myMidPortList.Delete(ZWireList[i].MidPortIndex);
                    ZWireList[i].MidPortIndex = -1;
                }
            }
            foreach (MyObject ob in myObjectList)
            {
                if (ob is HardModule)
                {
                    HardModule md = (HardModule)ob;
                    for (i = 0; i < md.PORTList.Length; i++)
                    {
                        // Since && binds tighter than ||, a port is cut when its TargetPort
                        // belongs to this module or when its TargetModule is this module; the null
                        // check only guards the first test.
                        if (md.PORTList[i].TargetPort != null && md.PORTList[i].TargetPort.Owner == this || md.PORTList[i].TargetModule == this)
                        {
                            md.PORTList[i].TargetPort = null;
                            md.PORTList[i].TargetModule = null;
                            if (md.PORTList[i].MidPortIndex != -1)
                            {
                                G.CGPanel.myMidPortList.Delete(md.PORTList[i].MidPortIndex);
                                md.PORTList[i].MidPortIndex = -1;
                            }
                        }
                    }
                    for (i = 0; i < md.ZWireList.Length; i++)
                    {
                        if (md.ZWireList[i].TargetPort != null && md.ZWireList[i].TargetPort.Owner == this || md.ZWireList[i].TargetModule == this)
                        {
                            md.ZWireList[i].TargetPort = null;
                            md.ZWireList[i].TargetModule = null;
                            if (md.ZWireList[i].MidPortIndex != -1)
                            {
                                G.CGPanel.myMidPortList.Delete(md.ZWireList[i].MidPortIndex);
                                md.ZWireList[i].MidPortIndex = -1;
                            }
                        }
                    }
                }
            }
            CommonRemove();
        }

        /// <summary>
        /// Returning false means this module never reports a hit through the base-class extra-area
        /// test.
        /// </summary>
        public override bool MouseIsInEX(int mX, int mY)
        {
            return false;
        }

        /// <summary>
        /// Binds still-unlinked link interfaces to their only matching provider. The key is the
        /// second '_' token of the descriptor, e.g. "linkinterface_RFreceive" gives "RFreceive",
        /// and every other MyFileObject's InterfaceList entries are compared by the same token.
        /// With exactly one match, slot 0 records "Name.interface" and the IPort targets the
        /// provider's IPort; zero or several matches leave the entry unlinked. Nothing runs while
        /// ImagePanel.Flash is false, and each key tried is appended to Debug.Message.
        /// </summary>
        public void AutoConnectInterface()
        {
            Debug.Message = "";
            for (int i = 0; ImagePanel.Flash && i < LinkInterfaceList.Length; i++)
            {
                // A non-empty slot 0 already names the linked interface, so that entry is skipped.
                if (LinkInterfaceList[i][0] != "") continue;

                String s0 = LinkInterfaceList[i][1];
                // A descriptor without any '_' makes the [1] index throw IndexOutOfRangeException.
                String s1 = s0.Split('_')[1];

                Debug.Message += s1 + " ";
                int LinkCount = 0;
                string LinkName = null;
                int LinkIndex = 0;
                MyFileObject LinkObj = null;

                // In the module library no search is made, so LinkCount stays 0 and nothing is
                // linked.
                if (!myObjectList.isModuleLib)
                {
                    foreach (MyObject ob in myObjectList)
                    {
                        if (ob is MyFileObject)
                        {
                            if (ob == this) continue;
                            MyFileObject file = (MyFileObject)ob;
                            for (int j = 0; j < file.InterfaceList.Length; j++)
                            {
                                if (s1 == file.InterfaceList[j][1].Split('_')[1])
                                {
                                    LinkCount++;
                                    LinkName = file.Name + "." + file.InterfaceList[j][2];
                                    LinkObj = file;
                                    LinkIndex = j;
                                }
                            }
                        }
                    }
                }
                if (LinkCount == 1)
                {
                    LinkInterfaceList[i][0] = LinkName;
                    // IPortList holds the InterfaceList ports first and then the link ports, so
                    // link entry i sits at InterfaceList.Length + i; with two interfaces, link 0
                    // is IPortList[2].
                    IPortList[InterfaceList.Length + i].TargetIPort = LinkObj.IPortList[LinkIndex];
                }
            }
        }

        /// <summary>
        /// Paints the module body and its texts. Labels stack upward from SY in 18-pixel steps; in
        /// the library the simulation note appears when SimulateType is 0. The image is drawn
        /// inside a saved graphics state after SG.Rotate with MidX, MidY and Angle. That state is
        /// restored in every branch before the hover frame, pins and side notes are drawn.
        /// </summary>
        public override void Draw1(Graphics g)
        {
            if (PackHid) return;

            // isNewTick counts down in MouseMove1 after a module is created, and nothing is drawn
            // until it reaches 0.
            if (isNewTick != 0)
            {
                return;
            }

            Brush brush;
            Brush chipTypeBrush;
            Brush tmyTextBrush;
            if (SystemData.isBlack)
            {
                brush = Brushes.White;
                chipTypeBrush = Brushes.LightBlue;
                tmyTextBrush = Brushes.White;
            }
            else
            {
                brush = Brushes.LightSlateGray;
                chipTypeBrush = Brushes.CornflowerBlue;
                tmyTextBrush = Brushes.Black;
            }

            if (myObjectList.isModuleLib)
            {
                int NameWidth = 0;
                if (SimulateType == 0)
                {
                    g.DrawString("暂不支持仿真", GUIset.ModuleSimNameFont, Brushes.OrangeRed, SX, SY - 18);
                    if (ChipType != "")
                    {
                        g.DrawString(ChipType, GUIset.ModuleSimNameFont, chipTypeBrush, SX, SY - 36);
                        g.DrawString(Name, GUIset.ModuleNameFont, tmyTextBrush, SX + NameWidth, SY - 54);
                    }
                    else
                    {
                        g.DrawString(Name, GUIset.ModuleNameFont, tmyTextBrush, SX + NameWidth, SY - 36);
                    }
                }
                else
                {
                    if (ChipType != "")
                    {
                        g.DrawString(ChipType, GUIset.ModuleSimNameFont, chipTypeBrush, SX, SY - 18);
                        g.DrawString(Name, GUIset.ModuleNameFont, tmyTextBrush, SX + NameWidth, SY - 36);
                    }
                    else
                    {
                        g.DrawString(Name, GUIset.ModuleNameFont, tmyTextBrush, SX + NameWidth, SY - 18);
                    }
                }
            }
            else
            {
                // SYS_iport and SYS_PADSHAP get no labels or debug text, and mbb and SYS_NULL show
                // a name only when they have a chip type.
                if (ImageName != "SYS_iport" && ImageName != "SYS_PADSHAP")
                {
                    if (ChipType != "")
                    {
                        g.DrawString(ChipType, GUIset.ModuleSimNameFont, chipTypeBrush, SX, SY - 18);
                        g.DrawString(Name, GUIset.ModuleNameFont, brush, SX, SY - 36);
                    }
                    else if (ImageName != "mbb" && ImageName != "SYS_NULL")
                    {
                        g.DrawString(Name, GUIset.ModuleNameFont, brush, SX, SY - 18);
                    }
                    DrawDebug(g, SX, SY);
                }
            }

            int xw = Width;
            int xh = Height;
            int xx = SX;
            int xy = SY;
            // At 90 or 270 degrees Rol has already swapped Width and Height, so the unrotated box
            // is rebuilt with its sides exchanged and centred on MidX/MidY. For example, a 100 by
            // 60 module turned 90 degrees has Width 60 and Height 100, and it is drawn as 100 by
            // 60 before rotation.
            if (Angle == 90 || Angle == 270)
            {
                xw = Height;
                xh = Width;
                xx = MidX - (Height / 2);
                xy = MidY - (Width / 2);
            }

            float iw = xw / 2;
            float ih = xh / 2;

            GraphicsState gs = g.Save();
            SG.Rotate(MidX, MidY, Angle);
            // The pad shape is a rounded rectangle path instead of an image. With SwapPort set,
            // the rectangle starts at the right edge with a negative width, like the image below.
            if (ImageName == "SYS_PADSHAP")
            {
                Rectangle rec;
                if (SwapPort)
                {
                    rec = new Rectangle(xx + xw, xy, 0 - xw, xh);
                }
                else
                {
                    rec = new Rectangle(xx, xy, xw, xh);
                }

                GraphicsPath p = Shape.CreateRoundedRectanglePath(rec);
                g.FillPath(Brushes.Gainsboro, p);
                g.DrawPath(Pens.SlateGray, p);
            }
            else
            {
                // A negative width draws the image leftwards from xx + xw, which mirrors it
                // horizontally.
                if (SwapPort)
                {
                    g.DrawImage(SourceImage, xx + xw, xy, 0 - xw, xh);
                }
                else
                {
                    g.DrawImage(SourceImage, xx, xy, xw, xh);
                }
            }
            if (isSelect)
            {
                if (SwapPort)
                {
                    g.DrawRectangle(组件高亮边框_Pen2, xx + xw, xy, 0 - xw, xh);
                }
                else
                {
                    g.DrawRectangle(组件高亮边框_Pen2, xx, xy, xw, xh);
                }
            }

            // Overlays appear only on the canvas in simulation mode, and SimList[0] picks the
            // mode. With SimType 100 every element is drawn. Otherwise an element is drawn when
            // its SimType is nonzero or when DataList[Value1] is nonzero.
            if (!myObjectList.isModuleLib && G.SimulateMode && SimList.Length > 0 && SimList[0] != null)
            {
                if (SimList[0].SimType == 100)
                {
                    for (int i = 0; i < SimList.Length; i++)
                    {
                        if (SimList[i] != null)
                        {
                            SimList[i].Draw(g, MidX, MidY);
                        }
                    }
                    g.Restore(gs);
                }
                else
                {
                    for (int i = 0; i < SimList.Length; i++)
                    {
                        if (SimList[i] != null)
                        {
                            if (SimList[i].SimType != 0 || DataList[SimList[i].Value1] != 0)
                            {
                                // For SimType 0, element i takes its colour from DataList[3 + i],
                                // so element 2 reads DataList[5] and DataList must reach that far.
                                if (SimList[i].SimType == 0)
                                {
                                    SimList[i].SetColor(DataList[3 + i]);
                                }
                                SimList[i].Draw(g, MidX, MidY);
                            }
                        }
                    }
                    g.Restore(gs);
                }
            }
            else
            {
                g.Restore(gs);
            }

            // The hover frame grows the box by 4 pixels on each side plus the ExYHPadding band
            // above and the ExYLPadding band below.
            if (ImageName != "SYS_iport" && ImageName != "SYS_PADSHAP" && !myObjectList.isModuleLib && !G.SimulateMode)
            {
                if (isMouseOnBase)
                {
                    int xxx = SX - 4;
                    int yyy = SY - 4 - ExYHPadding;
                    int iww = Width - 1 + 8;
                    int ihh = Height + ExYHPadding + ExYLPadding - 1 + 8;
                    g.DrawRectangle(GUIset.组件高亮边框_Pen1, xxx, yyy, iww, ihh);
                }
            }

            for (int i = 0; i < PORTList.Length; i++)
            {
                PORTList[i].Draw1(g);
            }
            // The library shows only the image, labels and pins; the variable notes below are
            // drawn only on the canvas.
            if (myObjectList.isModuleLib)
            {
                return;
            }

            // Side notes start level with the first label and move down 20 pixels per line to the
            // right of the box.
            int varMesY = SY - 18;
            int VarNumber = VarList.Length;
            for (int i = 0; i < VarNumber; i++)
            {
                // The function-name column comes from GetLC(). When the '_'-split descriptor has
                // at least four parts, the fourth is appended, e.g. "a_b_c_d" adds "d".
                String FuncName = VarList[i][GetLC()];
                String varName = VarList[i][0];
                String varMes = VarList[i][1];
                string[] strs = varMes.Split('_');
                if (strs.Length >= 4)
                {
                    g.DrawString(FuncName + ": " + varName + " " + strs[3], GUIset.ModuleNameFont, chipTypeBrush, SX + Width + 20, varMesY);
                }
                else
                {
                    g.DrawString(FuncName + ": " + varName, GUIset.ModuleNameFont, chipTypeBrush, SX + Width + 20, varMesY);
                }
                varMesY += 20;
            }
            if (ImageName == "SYS_Keyboard" && ExtendValue != "")
            {
                // A one-character key gets a larger x offset (27) than longer texts (10). TickMesN
                // is divided by 1000 and printed with two decimals, so 1500 shows as 1.50.
                if (KeyMes.Length == 1)
                {
                    g.DrawString(KeyMes, GUIset.Font20, Brushes.DarkSlateGray, SX + 27, SY + 21);
                }
                else
                {
                    g.DrawString(KeyMes, GUIset.Font20, Brushes.DarkSlateGray, SX + 10, SY + 21);
                }
                g.DrawString("监控按键值: " + KeyMes, GUIset.ExpFont, Brushes.OrangeRed, SX + Width + 10, varMesY);
                varMesY += 20;
                g.DrawString("触发间隔: " + ((TickMesN / 1000f).ToString("0.00")) + "秒", GUIset.ExpFont, brush, SX + Width + 10, varMesY);
            }
            else if (ExtendValue != "")
            {
                g.DrawString("变量数据存放在", GUIset.ExpFont, brush, SX + Width + 10, varMesY);
                varMesY += 20;
                g.DrawString(ExtendValue, GUIset.ExpFont, brush, SX + Width + 10, varMesY);
                varMesY += 20;
            }
            if (ExtendValue1 != "")
            {
                g.DrawString("当前时间: " + ExtendValue1, GUIset.ExpFont, brush, SX + Width + 10, varMesY);
            }
        }
        /// <summary>
        /// Second drawing pass. Interface lines come first, then the same unique-match linking as
        /// AutoConnectInterface. Here every candidate also gets a dotted pre-link line, and
        /// painting alone binds a link once only one candidate remains. Port overlays are drawn
        /// next, canvas IPorts are refreshed, and the interface panel appears while the mouse rests
        /// on this module.
        /// </summary>
        public override void Draw2(Graphics g)
        {
            if (PackHid) return;
            if (isNewTick != 0)
            {
                return;
            }

            DrawInterfaceLine(g);

            for (int i = 0; ImagePanel.Flash && i < LinkInterfaceList.Length; i++)
            {
                if (LinkInterfaceList[i][0] != "") continue;

                String s0 = LinkInterfaceList[i][1];
                String s1 = s0.Split('_')[1];
                int LinkCount = 0;
                string LinkName = null;
                int LinkIndex = 0;
                MyFileObject LinkObj = null;
                IPort LinkTargetIPort;

                if (!myObjectList.isModuleLib)
                {
                    foreach (MyObject ob in myObjectList)
                    {
                        if (ob is MyFileObject)
                        {
                            if (ob == this) continue;
                            MyFileObject file = (MyFileObject)ob;
                            for (int j = 0; j < file.InterfaceList.Length; j++)
                            {
                                if (s1 == file.InterfaceList[j][1].Split('_')[1])
                                {
                                    LinkCount++;
                                    LinkName = file.Name + "." + file.InterfaceList[j][2];
                                    LinkObj = file;
                                    LinkIndex = j;
                                    LinkTargetIPort = file.IPortList[j];
                                    Shape.DrawRectangleLine(g, InterfacePreLinkPen, MidX + IPortList[InterfaceList.Length + i].MidX, MidY + IPortList[InterfaceList.Length + i].MidY, file.MidX + file.IPortList[j].MidX, file.MidY + file.IPortList[j].MidY);
                                }
                            }
                        }
                    }
                }

                if (LinkCount == 1)
                {
                    LinkInterfaceList[i][0] = LinkName;
                    IPortList[InterfaceList.Length + i].TargetIPort = LinkObj.IPortList[LinkIndex];
                }
            }

            for (int i = 0; i < PORTList.Length; i++)
            {
                PORTList[i].Draw3(g);
            }
            for (int i = 0; i < ZWireList.Length; i++)
            {
                ZWireList[i].Draw3(g);
            }

            if (!myObjectList.isModuleLib)
            {
                for (int i = 0; i < IPortList.Length; i++)
                {
                    IPortList[i].Refresh();
                }

                if (myObjectList.MouseOnObject == this)
                {
                    DrawInterface(g);
                }
            }
        }

        /// <summary>
        /// Each linked IPort gets a line from the module centre, or from its group's centre when
        /// GroupVisible is false, toward the target owner's centre. Only the middle third of that
        /// span is drawn: from fx = 0 toward a target at 300, the segment runs from 100 to 200. RF
        /// and IR receivers use their own pens, and other links also print the target's name field.
        /// </summary>
        public void DrawInterfaceLine(Graphics g)
        {
            if (PackHid) return;
            if (isNewTick != 0)
            {
                return;
            }

            float fx = MidX;
            float fy = MidY;
            if (!GroupVisible)
            {
                // Assumes FindGroup finds the group named by GroupMes; its result is used without
                // a null check.
                n_GroupList.Group gl = G.CGPanel.mGroupList.FindGroup(GroupMes);
                fx = gl.GetMidX();
                fy = gl.GetMidY();
            }

            for (int i = 0; i < IPortList.Length; i++)
            {
                if (IPortList[i].isLink == false) continue;

                if (IPortList[i].TargetIPort != null)
                {
                    float halfX;
                    float halfY;
                    float halfX1;
                    float halfY1;
                    if (IPortList[i].GetMessage()[1] == "linkinterface_RFreceive")
                    {
                        halfX = (float)(fx + ((IPortList[i].TargetIPort.Owner.MidX - fx) / 3.0f));
                        halfY = (float)(fy + ((IPortList[i].TargetIPort.Owner.MidY - fy) / 3.0f));
                        halfX1 = (float)(fx + ((IPortList[i].TargetIPort.Owner.MidX - fx) * 2.0f / 3.0f));
                        halfY1 = (float)(fy + ((IPortList[i].TargetIPort.Owner.MidY - fy) * 2.0f / 3.0f));
                        g.DrawLine(GUIset.RF_Pen, halfX, halfY, halfX1, halfY1);
                    }
                    else if (IPortList[i].GetMessage()[1] == "linkinterface_IRreceive")
                    {
                        halfX = (float)(fx + ((IPortList[i].TargetIPort.Owner.MidX - fx) / 3.0f));
                        halfY = (float)(fy + ((IPortList[i].TargetIPort.Owner.MidY - fy) / 3.0f));
                        halfX1 = (float)(fx + ((IPortList[i].TargetIPort.Owner.MidX - fx) * 2.0f / 3.0f));
                        halfY1 = (float)(fy + ((IPortList[i].TargetIPort.Owner.MidY - fy) * 2.0f / 3.0f));
                        g.DrawLine(GUIset.IR_Pen, halfX, halfY, halfX1, halfY1);
                    }
                    else
                    {
                        halfX = (float)(fx + ((IPortList[i].TargetIPort.Owner.MidX - fx) / 3.0f));
                        halfY = (float)(fy + ((IPortList[i].TargetIPort.Owner.MidY - fy) / 3.0f));
                        halfX1 = (float)(fx + ((IPortList[i].TargetIPort.Owner.MidX - fx) * 2.0f / 3.0f));
                        halfY1 = (float)(fy + ((IPortList[i].TargetIPort.Owner.MidY - fy) * 2.0f / 3.0f));
                        g.DrawLine(GUIset.NOR_Pen, halfX, halfY, halfX1, halfY1);
                        g.DrawString(IPortList[i].TargetIPort.GetMessage()[2], GUIset.ModuleNameFont, Brushes.SlateGray, halfX - 15, halfY - 20);
                    }
                }
            }
        }
        /// <summary>
        /// Third pass: every pin and wire port draws its part through Port.Draw2 with the whole
        /// object list.
        /// </summary>
        public override void Draw3(Graphics g)
        {
            if (PackHid) return;
            if (isNewTick != 0)
            {
                return;
            }
            for (int i = 0; i < PORTList.Length; i++)
            {
                PORTList[i].Draw2(g, myObjectList);
            }
            for (int i = 0; i < ZWireList.Length; i++)
            {
                ZWireList[i].Draw2(g, myObjectList);
            }
        }

        /// <summary>
        /// Only pins draw line indices; wire ports are not asked here.
        /// </summary>
        public void DrawLineIndex(Graphics g)
        {
            if (PackHid) return;
            if (isNewTick != 0)
            {
                return;
            }
            for (int i = 0; i < PORTList.Length; i++)
            {
                PORTList[i].DrawLineIndex(g, myObjectList);
            }
        }

        /// <summary>
        /// Skipped while the mouse is held, so a dragged module shows no panel. Otherwise it draws
        /// VPanel, which SetUserValue creates, so SetUserValue must run before highlighting.
        /// </summary>
        public override void DrawHighLight(Graphics g)
        {
            if (PackHid) return;
            if (isNewTick != 0)
            {
                return;
            }
            if (isMousePress)
            {
                return;
            }
            int x = SX - 4;
            int y = SY - 4 - ExYHPadding;
            int w = Width - 1 + 8;
            int h = Height - 1 + 8 + (ExYLPadding * 2);

            VPanel.Draw(g);
        }

        /// <summary>
        /// Serialises key bindings as one slot per SimList entry. Key-type elements (SimType 101 or
        /// 102) give their key code, all others give an empty slot, and trailing commas are
        /// trimmed. With keys 65 and 66 in slots 0 and 2 the result is "65,,66"; with no key
        /// elements it is empty.
        /// </summary>
        public string GetBindKeyList()
        {
            String s = "";
            for (int i = 0; i < SimList.Length; i++)
            {
                if (SimList[i] != null)
                {
                    if (SimList[i].SimType == 101 || SimList[i].SimType == 102)
                    {
                        s += ((int)(SimList[i].BindKey)).ToString() + ",";
                    }
                    else
                    {
                        s += ",";
                    }
                }
                else
                {
                    s += ",";
                }
            }
            return s.TrimEnd(',');
        }
        /// <summary>
        /// Reverses GetBindKeyList: item i is parsed into element i's key when that element is a
        /// key type. Items for other elements are ignored, so empty ones are fine there. More than
        /// 32 items overflow SimList, and an empty item at a key element throws FormatException.
        /// </summary>
        public void SetBindKeyList(String[] ss)
        {
            for (int i = 0; i < ss.Length; i++)
            {
                if (SimList[i] != null)
                {
                    if (SimList[i].SimType == 101 || SimList[i].SimType == 102)
                    {
                        SimList[i].BindKey = (Keys)int.Parse(ss[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Keyboard presses go only to key-type elements (SimType 101 or 102), and MyKeyUp below
        /// does the same for releases.
        /// </summary>
        public void MyKeyDown(Keys k)
        {
            for (int i = 0; i < SimList.Length; i++)
            {
                if (SimList[i] != null)
                {
                    if (SimList[i].SimType == 101 || SimList[i].SimType == 102)
                    {
                        SimList[i].MyKeyDown(k);
                    }
                }
            }
        }
        public void MyKeyUp(Keys k)
        {
            for (int i = 0; i < SimList.Length; i++)
            {
                if (SimList[i] != null)
                {
                    if (SimList[i].SimType == 101 || SimList[i].SimType == 102)
                    {
                        SimList[i].MyKeyUp(k);
                    }
                }
            }
        }
        /// <summary>
        /// Handles a press in stages. Simulation elements get it first, and a hit on a key-type
        /// element ends handling. A press outside the module only clears the highlight. Inside, a
        /// pending ",INTERFACE," port is bound to this module. Otherwise the pin and wire loops
        /// turn a first port click into SelectPort and a second into a link. Interface ports are
        /// tried next, and a drag is armed on the base. The result says whether the press was
        /// consumed.
        /// </summary>
        public override bool MouseDown1(int mX, int mY)
        {
            if (PackHid) return false;

            bool isOn = false;
            bool isQuit = false;
            // Offsets are passed relative to MidX/MidY so that GetRealPoint can undo the rotation
            // about the centre.
            SimMouseDown(out isOn, out isQuit, mX - MidX, mY - MidY);
            if (isOn)
            {
                IgnoreHighLight = true;
            }
            if (isQuit)
            {
                return true;
            }
            else if (!MouseIsInside(mX, mY))
            {
                if (isHighLight)
                {
                    isHighLight = false;
                }
                return isOn;
            }
            else
            {
                if (myObjectList.SelectPort != null && myObjectList.SelectPort.FuncName == ",INTERFACE,")
                {
                    //检测是否模块自身
                    if (myObjectList.SelectPort.Owner == this)
                    {
                        G.FlashBox.Run("不允许连接到自身: " + Name);
                        return true;
                    }
                    myObjectList.SelectPort.TargetModule = this;
                    myObjectList.SelectPort = null;
                    return true;
                }

                PressPort = false;

                for (int i = 0; i < PORTList.Length; i++)
                {
                    // Inside a pack, only the MASTER pins of the SYS_iport member can be clicked;
                    // every other pin of a pack member is skipped.
                    if (PackOwner != null && (ImageName != "SYS_iport" || PORTList[i].ClientType != "MASTER"))
                        continue;
                    if (PORTList[i].isMouseInPort(mX, mY))
                    {
                        IgnoreHighLight = true;
                        PressPort = true;
                        // On the first click the port is only remembered, and the link is made on
                        // the next port click.
                        if (myObjectList.SelectPort == null)
                        {
                            myObjectList.SelectPort = PORTList[i];
                            break;
                        }

                        // The checks below break without clearing SelectPort, so after a refused
                        // link the first selection stays active for another try.
                        int colorIndex = myObjectList.SelectPort.ColorIndex;
                        Port SelectP = myObjectList.SelectPort;
                        Port MouseP = PORTList[i];
                        // Normalises the pair so that SelectP is the CLIENT side that stores
                        // TargetPort and MouseP is the MASTER, whatever order the user clicked in.
                        // Between two CLIENT pins, a ",LINE," pin is moved to MouseP.
                        if (SelectP.ClientType == "MASTER" && MouseP.ClientType == "CLIENT")
                        {
                            Port Temp = SelectP;
                            SelectP = MouseP;
                            MouseP = Temp;
                        }
                        if (SelectP.ClientType == "CLIENT" && MouseP.ClientType == "CLIENT")
                        {
                            if (SelectP.FuncName == ",LINE,")
                            {
                                Port Temp = SelectP;
                                SelectP = MouseP;
                                MouseP = Temp;
                            }
                        }

                        if (SelectP.isBus != MouseP.isBus)
                        {
                            G.FlashBox.Run("主从端口的总线类型必须相同:\n" + SelectP.isBus + " " + MouseP.isBus);
                            break;
                        }

                        if (SelectP.Owner == MouseP.Owner && SelectP.Name == MouseP.Name)
                        {
                            G.FlashBox.Run("模块自身的同名端口不允许相连:\n" + SelectP.Name);
                            break;
                        }

                        //上拉电阻
                        if (SelectP.FuncName == ",PULL,")
                        {
                            // A pull-up pin always stores the link itself, whichever side it was
                            // clicked on.
                            SelectP.TargetPort = MouseP;
                        }
                        //电阻
                        else if (MouseP.FuncName == ",PULL,")
                        {
                            MouseP.TargetPort = SelectP;
                        }
                        //悬空
                        else if (SelectP.FuncName == ",LINE,")
                        {
                            // A floating LINE pin links straight to a master. Against another
                            // client, the other pin stores the link and the LINE pin's own target
                            // is cleared, so only one of the two points at the other.
                            if (MouseP.ClientType == "MASTER")
                            {
                                SelectP.TargetPort = MouseP;
                            }
                            else
                            {
                                MouseP.TargetPort = SelectP;
                                SelectP.TargetPort = null;
                            }
                        }
                        else if (MouseP.FuncName == ",LINE,")
                        {
                            if (SelectP.ClientType == "MASTER")
                            {
                                MouseP.TargetPort = SelectP;
                            }
                            else
                            {
                                SelectP.TargetPort = MouseP;
                                MouseP.TargetPort = null;
                            }
                        }
                        else
                        {
                            // Ordinary pins may only join a CLIENT to a MASTER.
                            if (SelectP.ClientType != "CLIENT" || MouseP.ClientType != "MASTER")
                            {
                                G.FlashBox.Run("只能链接主从端口:\n" + SelectP.Owner.Name + " " + SelectP.Name + "\n" + MouseP.Owner.Name + " " + MouseP.Name);
                                break;
                            }

                            // RxD and TxD clients match any master whose name contains ",RxD" or
                            // ",TxD". Otherwise the client's name must occur in the master's name
                            // plus a trailing comma, e.g. ",SDA," fits ",I2C,SDA" because
                            // ",I2C,SDA," contains it. A ",VCC6V-9V," client may also join a
                            // ",VCC," master.
                            bool a = SelectP.FuncName == ",RxD," && MouseP.FuncName.IndexOf(",RxD") != -1;
                            bool b = SelectP.FuncName == ",TxD," && MouseP.FuncName.IndexOf(",TxD") != -1;
                            if (!a && !b && (MouseP.FuncName + ",").IndexOf(SelectP.FuncName) == -1 && (MouseP.FuncName != ",VCC," || SelectP.FuncName != ",VCC6V-9V,"))
                            {
                                G.FlashBox.Run("端口类型不同,无法连接:\n" + SelectP.FuncName + " -> " + MouseP.FuncName);
                                break;
                            }

                            SelectP.TargetPort = MouseP;
                        }

                        // If the first-clicked port was a MASTER with a mid-port path,
                        // normalisation made it MouseP. Its path index then moves to the client
                        // SelectP, which now owns the link, myMidPortList.Swap is called for that
                        // index, and the master drops its index.
                        if (myObjectList.SelectPort.MidPortIndex != -1 && myObjectList.SelectPort.ClientType == "MASTER")
                        {
                            SelectP.MidPortIndex = myObjectList.SelectPort.MidPortIndex;
                            myObjectList.GPanel.myMidPortList.Swap(SelectP.MidPortIndex);
                            myObjectList.SelectPort.MidPortIndex = -1;
                        }
                        // The new link keeps the colour of the first-clicked port.
                        SelectP.ColorIndex = colorIndex;
                        myObjectList.SelectPort = null;

                        //根据LINE端口而设计的算法
                        G.CGPanel.RefreshLinePortName();

                        break;
                    }
                }

                // Wire ports use the same two-click flow with stricter rules: no LINE or PULL
                // cases, different owners, CLIENT to MASTER only, the name containment test, and a
                // compatible SubPortConfig.
                for (int i = 0; i < ZWireList.Length; i++)
                {
                    if (ZWireList[i].isMouseInPort(mX, mY))
                    {
                        PressPort = true;
                        if (myObjectList.SelectPort == null)
                        {
                            myObjectList.SelectPort = ZWireList[i];
                            break;
                        }

                        Port SelectP = myObjectList.SelectPort;
                        Port MouseP = ZWireList[i];

                        if (SelectP.ClientType == "MASTER" && MouseP.ClientType == "CLIENT")
                        {
                            Port Temp = SelectP;
                            SelectP = MouseP;
                            MouseP = Temp;
                        }

                        if (SelectP.isBus != MouseP.isBus)
                        {
                            G.FlashBox.Run("主从端口的总线类型必须相同:\n" + SelectP.isBus + " " + MouseP.isBus);
                            break;
                        }

                        if (SelectP.Owner == MouseP.Owner)
                        {
                            G.FlashBox.Run("不能链接到自身模块:\n" + SelectP.Owner.Name + " " + SelectP.Name + "\n" + MouseP.Owner.Name + " " + MouseP.Name);
                            break;
                        }

                        if (SelectP.ClientType != "CLIENT" || MouseP.ClientType != "MASTER")
                        {
                            G.FlashBox.Run("只能链接主从端口:\n" + SelectP.Owner.Name + " " + SelectP.Name + "\n" + MouseP.Owner.Name + " " + MouseP.Name);
                            break;
                        }

                        if ((MouseP.FuncName + ",").IndexOf(SelectP.FuncName) == -1)
                        {
                            G.FlashBox.Run("端口类型不同,无法连接:\n" + SelectP.FuncName + " -> " + MouseP.FuncName);
                            break;
                        }

                        // Both configs must have the same length, and the client may not need a
                        // line the master lacks. Client "110" against master "100" fails at
                        // position 1, while client "100" against "110" passes. If either config is
                        // null the check is skipped.
                        if (MouseP.SubPortConfig != null && SelectP.SubPortConfig != null)
                        {
                            if (MouseP.SubPortConfig.Length != SelectP.SubPortConfig.Length)
                            {
                                G.FlashBox.Run("端口数目配置不匹配,无法连接:\n" + SelectP.FuncName + " -> " + MouseP.FuncName);
                                break;
                            }

                            bool mismatch = false;
                            for (int j = 0; j < MouseP.SubPortConfig.Length; j++)
                            {
                                if (SelectP.SubPortConfig[j] == '1' && MouseP.SubPortConfig[j] == '0')
                                {
                                    G.FlashBox.Run("端口数目配置不匹配,无法连接:\n" + SelectP.FuncName + " -> " + MouseP.FuncName);
                                    mismatch = true;
                                    break;
                                }
                            }
                            if (mismatch)
                            {
                                break;
                            }
                        }

                        SelectP.TargetPort = MouseP;

                        myObjectList.SelectPort = null;

                        break;
                    }
                }


                // A hit on an interface port also counts as a port press, so MouseMove1 will not
                // drag the module.
                if (IPortListMouseDown(mX, mY))
                {
                    PressPort = true;
                }
                // Dragging starts only when the pointer is on the module base, and Last_mX/Last_mY
                // become the reference for MouseMove1's deltas.
                if (myObjectList.MouseOnObject == this && isMouseOnBase)
                {
                    isMousePress = true;
                    Last_mX = mX;
                    Last_mY = mY;
                }
                return true;
            }
        }

        /// <summary>
        /// Converts the centre-relative point into the unrotated frame and offers it to every
        /// simulation element. on is set by any hit, and Quit only by a hit on a SimType 101 or 102
        /// element; outside simulation mode both stay false.
        /// </summary>
        public void SimMouseDown(out bool on, out bool Quit, int mX, int mY)
        {
            on = false;
            Quit = false;

            if (G.SimulateMode)
            {
                int ox;
                int oy;
                GetRealPoint(mX, mY, out ox, out oy);
                for (int i = 0; i < SimList.Length; i++)
                {
                    if (SimList[i] != null)
                    {
                        int rx = ox;
                        int ry = oy;
                        if (SimList[i].UserMouseDown(rx, ry))
                        {
                            on = true;
                            if (SimList[i].SimType == 101 || SimList[i].SimType == 102)
                            {
                                Quit = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Simulation elements get the release first. The press state is cleared only once the
        /// creation countdown isNewTick has reached 0.
        /// </summary>
        public override void MouseUp1(int mX, int mY)
        {
            if (PackHid) return;
            SimMouseUp();
            if (isNewTick == 0)
            {
                isMousePress = false;
                ignoreHit = false;
            }
        }
        public void SimMouseUp()
        {
            if (G.SimulateMode)
            {
                for (int i = 0; i < SimList.Length; i++)
                {
                    if (SimList[i] != null)
                    {
                        SimList[i].UserMouseUp();
                    }
                }
            }
        }
        /// <summary>
        /// Returns 0 when the pointer neither is over the module nor is dragging it, 1 when it only
        /// hovers or a port was pressed, and 2 when the module moved. While hovering, the last pin,
        /// wire port and IPort under the pointer become MouseOnPort and MouseOnIPort, and
        /// TakeMoIndex/TakePoIndex are reset to -1.
        /// </summary>
        public override int MouseMove1(int mX, int mY)
        {
            if (PackHid) return 0;

            // At isNewTick 3, the first move after creation, the module enters the pressed state
            // and SX/SY become the pointer minus their stored values; pointer 300 with SX 40 gives
            // SX 260. Later moves count isNewTick down to 0, and drawing waits until then.
            if (isNewTick == 3)
            {
                isNewTick--;
                isMousePress = true;
                SX = mX - SX;
                SY = mY - SY;
                RefreshPanelLocation();
                Last_mX = mX;
                Last_mY = mY;
                return 2;
            }
            if (isNewTick > 0)
            {
                isNewTick--;
            }

            SimMouseMove(mX - MidX, mY - MidY);

            if (!MouseIsInside(mX, mY) && !isMousePress)
            {
                return 0;
            }

            G.CGPanel.TakeMoIndex = -1;
            G.CGPanel.TakePoIndex = -1;

            for (int i = 0; i < PORTList.Length; i++)
            {
                if (PORTList[i].isMouseInPort(mX, mY))
                {
                    myObjectList.MouseOnPort = PORTList[i];
                }
            }
            for (int i = 0; i < ZWireList.Length; i++)
            {
                if (ZWireList[i].isMouseInPort(mX, mY))
                {
                    myObjectList.MouseOnPort = ZWireList[i];
                }
            }
            for (int i = 0; i < IPortList.Length; i++)
            {
                if (IPortList[i].isMouseInPort(mX, mY))
                {
                    myObjectList.MouseOnIPort = IPortList[i];
                }
            }

            if (!isMousePress)
            {
                return 1;
            }
            if (PressPort)
            {
                return 1;
            }

            // Dragging adds the pointer delta since the last event; Last_mX 100 with mX 112 moves
            // SX 12 pixels right.
            SX += (mX - Last_mX);
            SY += (mY - Last_mY);

            PackModuleMove(mX - Last_mX, mY - Last_mY);

            Last_mX = mX;
            Last_mY = mY;
            RefreshPanelLocation();
            return 2;

        }

        /// <summary>
        /// When this module is a pack member, every other HardModule with a non-null PackOwner is
        /// shifted by the same delta and marked as moved, whatever its PackOwner value is.
        /// </summary>
        public void PackModuleMove(int mX, int mY)
        {
            if (PackOwner != null)
            {
                foreach (MyObject ob in myObjectList)
                {
                    if (ob == this)
                    {
                        continue;
                    }
                    if (ob is HardModule)
                    {
                        HardModule m = (HardModule)ob;
                        if (m.PackOwner != null)
                        {
                            m.SX += mX;
                            m.SY += mY;
                            m.isMoved = true;
                            m.RefreshPanelLocation();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same conversion as SimMouseDown, but for pointer moves.
        /// </summary>
        public void SimMouseMove(int mX, int mY)
        {
            if (G.SimulateMode)
            {
                int ox;
                int oy;
                GetRealPoint(mX, mY, out ox, out oy);
                for (int i = 0; i < SimList.Length; i++)
                {
                    if (SimList[i] != null)
                    {
                        int rx = ox;
                        int ry = oy;
                        SimList[i].UserMouseMove(rx, ry);
                    }
                }
            }
        }
        /// <summary>
        /// Maps a centre-relative offset into the module's unrotated frame. With s_t_Angle set,
        /// RA.GetR returns r and an angle, s_Angle is added to that angle, and RA.GetXY rebuilds
        /// the point. Otherwise quarter turns are undone by swapping and negating: at 90 degrees
        /// (10, 0) becomes (0, -10), and at 180 both signs flip. Any other Angle yields (0, 0).
        /// </summary>
        private void GetRealPoint(int x, int y, out int ox, out int oy)
        {
            int mX = x;
            int mY = y;

            if (s_t_Angle)
            {
                float ang;
                float r = n_RA.RA.GetR(out ang, mX, mY);
                ang += s_Angle;
                float fx;
                float fy;
                n_RA.RA.GetXY(out fx, out fy, ang, r);
                ox = (int)fx;
                oy = (int)fy;
            }
            else
            {
                switch (Angle)
                {
                    case 0:
                        ox = mX;
                        oy = mY;
                        break;
                    case 90:
                        ox = mY;
                        oy = 0 - mX;
                        break;
                    case 180:
                        ox = 0 - mX;
                        oy = 0 - mY;
                        break;
                    case 270:
                        ox = 0 - mY;
                        oy = mX;
                        break;
                    default:
                        ox = 0;
                        oy = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Applies a saved placement. SetAngle runs before SX/SY are assigned because it overwrites
        /// them, so the saved position wins. Lastmidx/Lastmidy then record the new centre, Swap
        /// mirrors the module if asked, and VPanel is created and positioned last.
        /// </summary>
        public void SetUserValue(String vName, String vGroupMes, String vLanguage, int vX, int vY, int vAngle, bool swap)
        {
            Name = vName;
            GroupMes = vGroupMes;
            Language = vLanguage;
            SetAngle(vAngle);

            SX = vX;
            SY = vY;

            Lastmidx = MidX;
            Lastmidy = MidY;

            if (swap)
            {
                Swap();
            }

            VPanel = new MyFileObjectPanel(this);
            RefreshPanelLocation();
        }

        /// <summary>
        /// Rebuilds the rotation from 0 through Rol: 90 is one forward step, 180 is two, and 270 is
        /// one step back. Any other value leaves Angle at 0. SX/SY are then centred on
        /// Lastmidx/Lastmidy, which Rol refreshes but case 0 leaves as the caller set them.
        /// </summary>
        private void SetAngle(int a)
        {
            Angle = 0;
            switch (a)
            {
                case 0:
                    break;
                case 90:
                    Rol(1);
                    break;
                case 180:
                    Rol(1);
                    Rol(1);
                    break;
                case 270:
                    Rol(-1);
                    break;
            }
            SX = Lastmidx - (Width / 2);
            SY = Lastmidy - (Height / 2);
        }

        /// <summary>
        /// Spreads a function name along a chain of same-named pins. On p's owner, every changeable
        /// pin named like p takes FuncName and becomes CLIENT if it already links somewhere, else
        /// MASTER. Each such pin's PrePort is then handled the same way on its own module, and the
        /// recursion ends only where PrePort is null.
        /// </summary>
        public void RefreshPrePortName(Port p, String FuncName)
        {
            HardModule m = p.Owner;
            for (int i = 0; i < m.PORTList.Length; i++)
            {
                Port pp = m.PORTList[i];

                if (pp.CanChange && pp.Name == p.Name)
                {
                    if (pp.TargetPort != null)
                    {
                        pp.ClientType = "CLIENT";
                    }
                    else
                    {
                        pp.ClientType = "MASTER";
                    }

                    pp.FuncName = FuncName;

                    if (pp.PrePort != null)
                    {
                        RefreshPrePortName(pp.PrePort, FuncName);
                    }
                }
            }
        }
        /// <summary>
        /// Copies clientp's function name onto the still-floating (",LINE,") changeable pins named
        /// like p on p's owner. p itself becomes MASTER and the others become CLIENT. Unlike
        /// RefreshPrePortName, it does not follow PrePort.
        /// </summary>
        private void RefreshTargetPortName(Port p, Port clientp)
        {
            String FuncName = clientp.FuncName;
            HardModule m = p.Owner;
            for (int i = 0; i < m.PORTList.Length; i++)
            {
                Port pp = m.PORTList[i];

                if (pp.CanChange && pp.Name == p.Name && pp.FuncName == ",LINE,")
                {
                    //这里根据前后与悬空的关系,改变MASTER/CLIENTn的类型..
                    if (pp == p)
                    {
                        pp.ClientType = "MASTER";
                    }
                    else
                    {
                        pp.ClientType = "CLIENT";
                    }
                    pp.FuncName = FuncName;
                }
            }
        }

        /// <summary>
        /// Resets all changeable pins named like p to floating CLIENT ",LINE,". If any of them
        /// links to a port, RefreshPrePortName then re-spreads that port's function name from p.
        /// When several link, the last one in PORTList order decides.
        /// </summary>
        private void RefreshTargetPortName1(Port p)
        {
            HardModule m = p.Owner;
            Port ClientPort = null;
            for (int i = 0; i < m.PORTList.Length; i++)
            {
                Port pp = m.PORTList[i];

                if (pp.CanChange && pp.Name == p.Name)
                {
                    //这里根据前后与悬空的关系,改变MASTER/CLIENTn的类型..
                    pp.ClientType = "CLIENT";

                    pp.FuncName = ",LINE,";

                    if (pp.TargetPort != null)
                    {
                        ClientPort = pp.TargetPort;
                    }
                }
            }

            if (ClientPort != null)
            {
                RefreshPrePortName(p, ClientPort.FuncName);
            }
        }

        /// <summary>
        /// Resets the same-named changeable pins to floating CLIENT ",LINE," and repeats this along
        /// each PrePort.
        /// </summary>
        private void ClearPortName(Port p)
        {
            HardModule m = p.Owner;
            for (int i = 0; i < m.PORTList.Length; i++)
            {
                Port pp = m.PORTList[i];

                if (pp.CanChange && pp.Name == p.Name)
                {
                    pp.ClientType = "CLIENT";
                    pp.FuncName = ",LINE,";

                    if (pp.PrePort != null)
                    {
                        ClearPortName(pp.PrePort);
                    }
                }
            }
        }
        /// <summary>
        /// Resolves a port reference. "#n" indexes PORTList only, e.g. "#3" gives PORTList[3];
        /// otherwise pin names are searched before wire names and the first match wins. An unknown
        /// name shows a message box and returns null, while a non-numeric or out-of-range index
        /// after "#" throws.
        /// </summary>
        public Port GetPort(String Name)
        {
            if (Name.StartsWith("#"))
            {
                int idx = int.Parse(Name.Remove(0, 1));
                return PORTList[idx];
            }
            for (int i = 0; i < PORTList.Length; i++)
            {
                if (PORTList[i].Name == Name)
                {
                    return PORTList[i];
                }
            }
            for (int i = 0; i < ZWireList.Length; i++)
            {
                if (ZWireList[i].Name == Name)
                {
                    return ZWireList[i];
                }
            }
            MessageBox.Show("<Module.GetPort> 未定义的端口名称: " + this.Name + "." + Name);
            return null;
        }
        /// <summary>
        /// Turns the module a quarter turn, forward for way 1 and backward for -1, wrapping between
        /// 270 and 0. Width and Height swap at 90 and 270, and every port offset is rotated about
        /// (0,0) with its direction turned. With way 1, a pin at (10, 4) facing UP moves to (-4,
        /// 10) facing RIGHT; with -1 it moves to (4, -10) facing LEFT. SX/SY are then re-centred on
        /// the midpoint saved at entry.
        /// </summary>
        public void Rol(int way)
        {
            Lastmidx = MidX;
            Lastmidy = MidY;
            if (way == 1)
            {
                if (Angle == 270)
                {
                    Angle = 0;
                }
                else
                {
                    Angle += 90;
                }
            }
            else
            {
                if (Angle == 0)
                {
                    Angle = 270;
                }
                else
                {
                    Angle -= 90;
                }
            }

            // The size is recomputed from the unscaled source each time, so repeated turns do not
            // accumulate rounding.
            switch (Angle)
            {
                case 0:
                    Width = (int)(SourceWidth * Scale);
                    Height = (int)(SourceHeight * Scale);
                    break;
                case 90:
                    Width = (int)(SourceHeight * Scale);
                    Height = (int)(SourceWidth * Scale);
                    break;
                case 180:
                    Width = (int)(SourceWidth * Scale);
                    Height = (int)(SourceHeight * Scale);
                    break;
                case 270:
                    Width = (int)(SourceHeight * Scale);
                    Height = (int)(SourceWidth * Scale);
                    break;
            }
            for (int i = 0; i < PORTList.Length; i++)
            {
                float tx = PORTList[i].X;
                // tx keeps the old X, because X is overwritten before Y needs it.
                PORTList[i].X = (0 - way) * PORTList[i].Y;
                PORTList[i].Y = (way) * tx;

                if (way == 1)
                {
                    switch (PORTList[i].DirType)
                    {
                        case E_DirType.UP:
                            PORTList[i].DirType = E_DirType.RIGHT;
                            break;
                        case E_DirType.RIGHT:
                            PORTList[i].DirType = E_DirType.DOWN;
                            break;
                        case E_DirType.DOWN:
                            PORTList[i].DirType = E_DirType.LEFT;
                            break;
                        case E_DirType.LEFT:
                            PORTList[i].DirType = E_DirType.UP;
                            break;
                    }
                }
                else
                {
                    switch (PORTList[i].DirType)
                    {
                        case E_DirType.UP:
                            PORTList[i].DirType = E_DirType.LEFT;
                            break;
                        case E_DirType.RIGHT:
                            PORTList[i].DirType = E_DirType.UP;
                            break;
                        case E_DirType.DOWN:
                            PORTList[i].DirType = E_DirType.RIGHT;
                            break;
                        case E_DirType.LEFT:
                            PORTList[i].DirType = E_DirType.DOWN;
                            break;
                    }
                }
            }
            for (int i = 0; i < ZWireList.Length; i++)
            {
                float tx = ZWireList[i].X;
                ZWireList[i].X = (0 - way) * ZWireList[i].Y;
                ZWireList[i].Y = (way) * tx;

                if (way == 1)
                {
                    switch (ZWireList[i].DirType)
                    {
                        case E_DirType.UP:
                            ZWireList[i].DirType = E_DirType.RIGHT;
                            break;
                        case E_DirType.RIGHT:
                            ZWireList[i].DirType = E_DirType.DOWN;
                            break;
                        case E_DirType.DOWN:
                            ZWireList[i].DirType = E_DirType.LEFT;
                            break;
                        case E_DirType.LEFT:
                            ZWireList[i].DirType = E_DirType.UP;
                            break;
                    }
                }
                else
                {
                    switch (ZWireList[i].DirType)
                    {
                        case E_DirType.UP:
                            ZWireList[i].DirType = E_DirType.LEFT;
                            break;
                        case E_DirType.RIGHT:
                            ZWireList[i].DirType = E_DirType.UP;
                            break;
                        case E_DirType.DOWN:
                            ZWireList[i].DirType = E_DirType.RIGHT;
                            break;
                        case E_DirType.LEFT:
                            ZWireList[i].DirType = E_DirType.DOWN;
                            break;
                    }
                }
            }
            SX = Lastmidx - (Width / 2);
            SY = Lastmidy - (Height / 2);
            RefreshIPortList();
        }
    }
}
