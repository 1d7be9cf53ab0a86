/*
 * Central store of colors, brushes, pens, fonts and text formats that the GUI's drawing code
 * shares. Init builds them all once and picks the dark or light variant from SystemData.isBlack.
 * GUIbackColor must be assigned before Init, because it feeds myBackColor, BackBrush,
 * HideBackBrush and, through Shape.Init, a connector pen. The GetXxxColor helpers scale one
 * brightness value into tinted RGB colors.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using c_MIDI;
using n_MainSystemData;
using n_OS;
namespace n_GUIset
{
    public static class GUIset
    {
        public static string SoftLabel;
        public static Color myBackColor;
        public static Brush BackBrush;
        public static Pen BackPen;
        public static Brush BackBrushSim;
        public static Color myFreeAreaColor;
        public static Brush FreeAreaBrush;
        public static Color FormColor;
        public static Brush FormBrush;
        public static Color HeadMessageBackColor;
        public static Brush HideBackBrush;
        public static StringFormat MidFormat;
        public static StringFormat LeftFormat;
        public static StringFormat RightFormat;
        public static Color GUIbackColor;
        public static Pen RF_Pen;
        public static Pen IR_Pen;
        public static Pen NOR_Pen;
        public static Font ExpFont;
        public static Font SimFont;
        public static Font ModuleNameFont;
        public static Font ModuleSimNameFont;
        public static Font Font11;
        public static Font Font12;
        public static Font Font14;
        public static Font Font20;
        public static Font DebugFont;
        public static Font FormTextFont;
        public static Font FileDirFont;
        public static Pen WordPen;
        public static Brush WordBrush;
        public static Graphics mg;
        public static Pen 组件高亮边框_Pen1;
        public static Pen 组件高亮边框_Pen2;

        public static void Init()
        {
            // Copies the externally set background color. Every brush and pen derived from
            // myBackColor depends on this assignment coming first.
            GUIset.myBackColor = GUIset.GUIbackColor;
            GUIset.BackBrush = new SolidBrush(GUIset.myBackColor);
            GUIset.BackBrushSim = new SolidBrush(Color.FromArgb(95, 90, 85));
            GUIset.HeadMessageBackColor = SystemData.HeadMessageBackColor;
            GUIset.myFreeAreaColor = Color.FromArgb(240, 240, 240);
            GUIset.FreeAreaBrush = new SolidBrush(GUIset.myFreeAreaColor);
            // In the dark theme the form color is computed: GetBlueColor(80) gives (48, 50, 52).
            if (SystemData.isBlack)
            {
                GUIset.FormColor = GUIset.GetBlueColor(80);
            }
            else
            {
                GUIset.FormColor = SystemData.FormColor;
            }
            GUIset.FormBrush = new SolidBrush(GUIset.FormColor);
            GUIset.BackPen = new Pen(GUIset.FormColor);
            // All fonts use the same face and differ only in size and weight. They live for the
            // whole application.
            GUIset.ModuleNameFont = new Font("微软雅黑", 10f, FontStyle.Regular);
            GUIset.ModuleSimNameFont = new Font("微软雅黑", 9f, FontStyle.Regular);
            GUIset.DebugFont = new Font("微软雅黑", 40f, FontStyle.Bold);
            GUIset.SimFont = new Font("微软雅黑", 15f, FontStyle.Regular);
            GUIset.ExpFont = new Font("微软雅黑", 10f, FontStyle.Regular);
            GUIset.FormTextFont = new Font("微软雅黑", 12f, FontStyle.Regular);
            GUIset.FileDirFont = new Font("微软雅黑", 12f, FontStyle.Regular);
            GUIset.Font11 = new Font("微软雅黑", 11f, FontStyle.Regular);
            GUIset.Font12 = new Font("微软雅黑", 12f, FontStyle.Regular);
            GUIset.Font14 = new Font("微软雅黑", 14f, FontStyle.Regular);
            GUIset.Font20 = new Font("微软雅黑", 20f, FontStyle.Regular);
            GUIset.WordPen = new Pen(Color.Blue, 1f);
            GUIset.WordBrush = new SolidBrush(Color.FromArgb(210, 210, 240));
            // A Graphics for the whole screen (window handle zero), kept in a static field and not
            // disposed here.
            GUIset.mg = Graphics.FromHwnd(IntPtr.Zero);
            // All three formats centre text vertically. They differ only in horizontal alignment:
            // centre, near and far.
            GUIset.MidFormat = new StringFormat();
            GUIset.MidFormat.Alignment = StringAlignment.Center;
            GUIset.MidFormat.LineAlignment = StringAlignment.Center;
            GUIset.LeftFormat = new StringFormat();
            GUIset.LeftFormat.Alignment = StringAlignment.Near;
            GUIset.LeftFormat.LineAlignment = StringAlignment.Center;
            GUIset.RightFormat = new StringFormat();
            GUIset.RightFormat.Alignment = StringAlignment.Far;
            GUIset.RightFormat.LineAlignment = StringAlignment.Center;
            // The thin highlight border contrasts with the theme. The 3-pixel orange-red one is
            // the same in both themes.
            if (SystemData.isBlack)
            {
                GUIset.组件高亮边框_Pen1 = new Pen(Color.White, 1f);
            }
            else
            {
                GUIset.组件高亮边框_Pen1 = new Pen(Color.Black, 1f);
            }
            GUIset.组件高亮边框_Pen2 = new Pen(Color.OrangeRed, 3f);
            // The background color at alpha 210 out of 255, so a mostly opaque cover in the
            // background color.
            GUIset.HideBackBrush = new SolidBrush(Color.FromArgb(210, (int)GUIset.myBackColor.R, (int)GUIset.myBackColor.G, (int)GUIset.myBackColor.B));
            // One filled arrow cap, 3 wide and 2 high, shared as the end cap of the RF, IR and NOR
            // pens.
            AdjustableArrowCap adjustableArrowCap = new AdjustableArrowCap(3f, 2f, true);
            // The dark theme uses brighter RF and IR colors and a thinner (7 instead of 10), more
            // transparent (alpha 150) NOR pen.
            if (SystemData.isBlack)
            {
                GUIset.RF_Pen = new Pen(Color.FromArgb(200, 0, 100, 255), 10f);
                GUIset.RF_Pen.CustomEndCap = adjustableArrowCap;
                GUIset.IR_Pen = new Pen(Color.FromArgb(200, 255, 100, 0), 10f);
                GUIset.IR_Pen.CustomEndCap = adjustableArrowCap;
                GUIset.NOR_Pen = new Pen(Color.FromArgb(150, 200, 200, 200), 7f);
            }
            else
            {
                GUIset.RF_Pen = new Pen(Color.FromArgb(200, 0, 100, 200), 10f);
                GUIset.RF_Pen.CustomEndCap = adjustableArrowCap;
                GUIset.IR_Pen = new Pen(Color.FromArgb(200, 200, 100, 0), 10f);
                GUIset.IR_Pen.CustomEndCap = adjustableArrowCap;
                GUIset.NOR_Pen = new Pen(Color.FromArgb(200, 100, 80, 150), 10f);
            }
            // The NOR pen is dotted and arrow-capped in both themes.
            GUIset.NOR_Pen.DashStyle = DashStyle.Dot;
            GUIset.NOR_Pen.CustomEndCap = adjustableArrowCap;
        }

        /// <summary>
        /// Integer-scales a by 0.60, 0.63 and 0.66, e.g. 100 gives (60, 63, 66). a must be 0 to
        /// 386, or the blue channel passes 255 and FromArgb throws.
        /// </summary>
        public static Color GetBlueColor(int a)
        {
            return Color.FromArgb(a * 60 / 100, a * 63 / 100, a * 66 / 100);
        }

        /// <summary>
        /// Scales a by 0.60, 0.70 and 0.80, e.g. 100 gives (60, 70, 80). a must stay within 0 to
        /// 319 for the blue channel to stay within 255.
        /// </summary>
        public static Color GetBlueColor1(int a)
        {
            return Color.FromArgb(a * 60 / 100, a * 70 / 100, a * 80 / 100);
        }

        /// <summary>
        /// Scales against 255, so a = 255 gives exactly (170, 185, 200).
        /// </summary>
        public static Color GetBlueColor2(int a)
        {
            return Color.FromArgb(a * 170 / 255, a * 185 / 255, a * 200 / 255);
        }

        /// <summary>
        /// Red is a itself, so a must be 0 to 255. For example, 90 gives (90, 60, 40).
        /// </summary>
        public static Color GetRedColor(int a)
        {
            return Color.FromArgb(a, a * 2 / 3, a * 4 / 9);
        }

        public static bool UseOS = true;

        public static bool BlackHead = true;
    }
}
