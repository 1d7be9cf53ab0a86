using System;
using System.Drawing;
using System.IO;
using n_SG;

//客户端控件(控制板上的按钮,标签等)的画布绘制类, 通过SG绘制到当前画布
namespace n_SG_MyControl
{
    public abstract class MyControl
    {
        public static bool Y_Default;   //true: Y轴从上往下递增
        public static bool EditEnable;

        public int V_StaX, V_StaY;  //左上角坐标
        public int DL_Width, DL_Height;
        public int FontSize;
        public string Text;
        public string ExtendValue;
        public Color BackColor, ForeColor, FrameColor;

        /// <summary>
        /// Resets the two static flags, which are shared by every control.
        /// </summary>
        public static void Init()
        {
            Y_Default = true;
            EditEnable = false;
        }

        protected MyControl(Color back, string text, int fontSize, Color fore, int x, int y, int w, int h)
        {
            BackColor = back;
            Text = text;
            // A zero or negative font size falls back to 9.
            FontSize = fontSize > 0? fontSize: 9;
            ForeColor = fore;
            // Empty means no chosen frame: DrawBack then uses grey and MyPanel draws none.
            FrameColor = Color.Empty;
            ExtendValue = "";
            V_StaX = x;
            V_StaY = y;
            DL_Width = w;
            DL_Height = h;
        }

        public abstract void Draw();

        //绘制底色和边框
        protected void DrawBack()
        {
            SG.MRectangle.Fill(BackColor, V_StaX, V_StaY, DL_Width, DL_Height);
            SG.MRectangle.Draw(FrameColor.IsEmpty? Color.Gray: FrameColor, 1, V_StaX, V_StaY, DL_Width, DL_Height);
        }
        //带标题的功能控件(串口,蓝牙等): 底色, 边框, 居中标题
        protected void DrawTitle(string title)
        {
            DrawBack();
            // The title is centred on the control's midpoint, e.g. x 10, width 100 gives centre x
            // 60.
            SG.MString.DrawAtCenter(title, ForeColor, FontSize, V_StaX + DL_Width / 2, V_StaY + DL_Height / 2);
        }

        //读取图片, 路径可以是绝对路径或相对当前文件的路径
        static string LastPath;
        static Image LastImage;
        protected static Image LoadImage(string path)
        {
            if(path == null || path == "") {
                return null;
            }
            if(path == LastPath) {
                return LastImage;
            }
            string p = path;
            // A path not found as given is tried again prefixed with the current file's FilePath.
            if(!File.Exists(p) && G.ccode != null) {
                p = G.ccode.FilePath + path;
            }
            Image img = null;
            if(File.Exists(p)) {
                try {
                    // The image is copied into a new Bitmap and the loaded one disposed, so
                    // Image.FromFile does not keep the file locked.
                    using(Image t = Image.FromFile(p)) {
                        img = new Bitmap(t);
                    }
                }
                catch {
                    // Any load failure gives null, which DrawImage shows as the placeholder.
                    img = null;
                }
            }
            LastPath = path;
            LastImage = img;
            return img;
        }
        protected void DrawImage(Image img)
        {
            if(img == null) {
                // With no image a purple box with both diagonals marks the area.
                SG.MRectangle.Draw(Color.Purple, 1, V_StaX, V_StaY, DL_Width, DL_Height);
                SG.MLine.Draw(Color.Purple, 1, V_StaX, V_StaY, V_StaX + DL_Width, V_StaY + DL_Height);
                SG.MLine.Draw(Color.Purple, 1, V_StaX + DL_Width, V_StaY, V_StaX, V_StaY + DL_Height);
                return;
            }
            // The image is stretched to the control's size.
            SG.g.DrawImage(img, V_StaX, V_StaY, DL_Width, DL_Height);
        }
    }
}
namespace n_SG_MyPanel
{
    public class MyPanel : n_SG_MyControl.MyControl
    {
        public MyPanel(int x, int y, int w, int h) : base(Color.Black, "", 9, Color.White, x, y, w, h)
        {
        }
        public override void Draw()
        {
            // A non-empty ExtendValue is an image path drawn instead of the fill; a missing file
            // still shows the placeholder.
            if(ExtendValue != "") {
                DrawImage(LoadImage(ExtendValue));
            }
            else {
                SG.MRectangle.Fill(BackColor, V_StaX, V_StaY, DL_Width, DL_Height);
            }
            if(!FrameColor.IsEmpty) {
                SG.MRectangle.Draw(FrameColor, 1, V_StaX, V_StaY, DL_Width, DL_Height);
            }
        }
    }
}
namespace n_SG_MyButton
{
    public class MyButton : n_SG_MyControl.MyControl
    {
        public MyButton(Color back, string text, int fontSize, Color fore, int x, int y, int w, int h) : base(back, text, fontSize, fore, x, y, w, h)
        {
        }
        public override void Draw()
        {
            DrawBack();
            // The white frame sits 1 pixel inside the outer one, e.g. 80x30 gets a 78x28 inner
            // box.
            SG.MRectangle.Draw(Color.White, 1, V_StaX + 1, V_StaY + 1, DL_Width - 2, DL_Height - 2);
            SG.MString.DrawAtCenter(Text, ForeColor, FontSize, V_StaX + DL_Width / 2, V_StaY + DL_Height / 2);
        }
    }
}
namespace n_SG_MyLabel
{
    public class MyLabel : n_SG_MyControl.MyControl
    {
        public MyLabel(Color back, string text, int fontSize, Color fore, int x, int y, int w, int h) : base(back, text, fontSize, fore, x, y, w, h)
        {
        }
        public override void Draw()
        {
            SG.MRectangle.Fill(BackColor, V_StaX, V_StaY, DL_Width, DL_Height);
            // The text is left-aligned and vertically centred; a label has no frame.
            SG.MString.DrawAtLeft(Text, ForeColor, FontSize, V_StaX, V_StaY + DL_Height / 2);
        }
    }
}
namespace n_SG_MyCheckBox
{
    public class MyCheckBox : n_SG_MyControl.MyControl
    {
        public MyCheckBox(Color back, string text, int fontSize, Color fore, int x, int y, int w, int h) : base(back, text, fontSize, fore, x, y, w, h)
        {
        }
        public override void Draw()
        {
            SG.MRectangle.Fill(BackColor, V_StaX, V_StaY, DL_Width, DL_Height);
            // The box side is half the height and it is centred vertically, e.g. height 20 gives a
            // 10-pixel box from y+5; the text starts s+6 pixels in.
            int s = DL_Height / 2;
            SG.MRectangle.Fill(Color.White, V_StaX + 2, V_StaY + s / 2, s, s);
            SG.MRectangle.Draw(ForeColor, 1, V_StaX + 2, V_StaY + s / 2, s, s);
            SG.MString.DrawAtLeft(Text, ForeColor, FontSize, V_StaX + s + 6, V_StaY + DL_Height / 2);
        }
    }
}
namespace n_SG_MyCamera
{
    public class MyCamera : n_SG_MyControl.MyControl
    {
        public MyCamera(Color back, string text, int fontSize, Color fore, int x, int y, int w, int h) : base(back, text, fontSize, fore, x, y, w, h)
        {
        }
        public override void Draw()
        {
            DrawBack();
            // The lens radius is a quarter of the shorter side, e.g. 80x60 gives 15; the caption
            // sits FontSize above the bottom edge.
            int r = Math.Min(DL_Width, DL_Height) / 4;
            SG.MCircle.Draw(ForeColor, 2, V_StaX + DL_Width / 2, V_StaY + DL_Height / 2, r);
            SG.MString.DrawAtCenter(Text == ""? "摄像头": Text, ForeColor, FontSize, V_StaX + DL_Width / 2, V_StaY + DL_Height - FontSize);
        }
    }
}
namespace n_SG_MyNumberBox
{
    public class MyNumberBox : n_SG_MyControl.MyControl
    {
        public int DL_Value;

        public MyNumberBox(Color back, int value, int fontSize, Color fore, int x, int y, int w, int h) : base(back, "", fontSize, fore, x, y, w, h)
        {
            DL_Value = value;
        }
        public override void Draw()
        {
            DrawBack();
            // The value is right-aligned 2 pixels from the right edge.
            SG.MString.DrawAtRight(DL_Value.ToString(), ForeColor, FontSize, V_StaX + DL_Width - 2, V_StaY + DL_Height / 2);
        }
    }
}
namespace n_SG_MyTrackBar
{
    public class MyTrackBar : n_SG_MyControl.MyControl
    {
        public MyTrackBar(Color back, Color fore, int x, int y, int w, int h) : base(back, "", 9, fore, x, y, w, h)
        {
        }
        public override void Draw()
        {
            SG.MRectangle.Fill(BackColor, V_StaX, V_StaY, DL_Width, DL_Height);
            int my = V_StaY + DL_Height / 2;
            // The track is 3 pixels thick and inset 4 pixels at each end.
            SG.MLine.Draw(ForeColor, 3, V_StaX + 4, my, V_StaX + DL_Width - 4, my);
            //滑块在中间
            SG.MRectangle.Fill(ForeColor, V_StaX + DL_Width / 2 - 4, V_StaY + 2, 8, DL_Height - 4);
        }
    }
}
namespace n_SG_MyWaveBox
{
    public class MyWaveBox : n_SG_MyControl.MyControl
    {
        int GridX, GridY;   //网格间距

        public MyWaveBox(Color back, int fontSize, Color fore, int x, int y, int w, int h) : base(back, "", fontSize, fore, x, y, w, h)
        {
            RefreshBaseData();
        }
        //尺寸改变后重新计算网格
        public void RefreshBaseData()
        {
            // The grid has 10 columns and 8 rows, e.g. 200x80 gives steps 20 and 10; the minimum
            // of 1 keeps the loops in Draw advancing on tiny sizes.
            GridX = Math.Max(DL_Width / 10, 1);
            GridY = Math.Max(DL_Height / 8, 1);
        }
        public override void Draw()
        {
            DrawBack();
            // Grid lines start one step in, so the frame edges are not overdrawn; the middle line
            // is drawn last in ForeColor.
            for(int x = V_StaX + GridX; x < V_StaX + DL_Width; x += GridX) {
                SG.MLine.Draw(Color.DimGray, 1, x, V_StaY, x, V_StaY + DL_Height);
            }
            for(int y = V_StaY + GridY; y < V_StaY + DL_Height; y += GridY) {
                SG.MLine.Draw(Color.DimGray, 1, V_StaX, y, V_StaX + DL_Width, y);
            }
            int my = V_StaY + DL_Height / 2;
            SG.MLine.Draw(ForeColor, 1, V_StaX, my, V_StaX + DL_Width, my);
        }
    }
}
namespace n_SG_MyBitmapBox
{
    public class MyBitmapBox : n_SG_MyControl.MyControl
    {
        public const int DotSize = 4;   //每个点的像素尺寸
        public int LineNumber;  //横向点数
        public int AreaNumber;  //纵向8点一个区

        public MyBitmapBox(Color back, Color fore, int x, int y, int w, int h) : base(back, "", 9, fore, x, y, w, h)
        {
            RefreshBaseData();
        }
        //尺寸改变后重新计算点阵大小
        public void RefreshBaseData()
        {
            // Each dot is 4 pixels and a band is 8 dots, i.e. 32 pixels; e.g. 130x70 gives 32 dots
            // across and 2 bands, dropping partial bands.
            LineNumber = DL_Width / DotSize;
            AreaNumber = DL_Height / DotSize / 8;
        }
        public override void Draw()
        {
            SG.MRectangle.Fill(BackColor, V_StaX, V_StaY, DL_Width, DL_Height);
            int h = AreaNumber * 8 * DotSize;
            // Vertical lines come every 8 dots, e.g. 32 dots gives lines at 0, 8, 16, 24 and 32;
            // horizontal lines mark each band edge over the drawn height h.
            for(int i = 0; i <= LineNumber; i += 8) {
                SG.MLine.Draw(ForeColor, 1, V_StaX + i * DotSize, V_StaY, V_StaX + i * DotSize, V_StaY + h);
            }
            for(int j = 0; j <= AreaNumber; j++) {
                SG.MLine.Draw(ForeColor, 1, V_StaX, V_StaY + j * 8 * DotSize, V_StaX + LineNumber * DotSize, V_StaY + j * 8 * DotSize);
            }
        }
    }
}
namespace n_SG_MyImagePanel
{
    public class MyImagePanel : n_SG_MyControl.MyControl
    {
        public MyImagePanel(int x, int y, int w, int h) : base(Color.Black, "", 9, Color.White, x, y, w, h)
        {
        }
        public override void Draw()
        {
            // An empty ExtendValue makes LoadImage return null, so the placeholder is drawn.
            DrawImage(LoadImage(ExtendValue));
        }
    }
}
namespace n_SG_MySprite
{
    public class MySprite : n_SG_MyControl.MyControl
    {
        public int ImageNumber; //当前显示第几张图片(从1开始)
        public int DL_EageHitType;  //边缘碰撞方式

        public MySprite(int x, int y, int w, int h) : base(Color.Black, "", 9, Color.White, x, y, w, h)
        {
            ImageNumber = 1;
        }
        //图片列表: 扩展参数的Image项, 以|分隔
        public string[] GetImageList()
        {
            // ExtendValue is parsed and its Image entry split on |, e.g. "a.png|b.png" gives two
            // entries; a missing or empty entry gives an empty list.
            n_ValueSet.ValueSet.SetValue(ExtendValue);
            string s = n_ValueSet.ValueSet.GetValue("Image");
            return s == null || s == ""? new string[0]: s.Split('|');
        }
        public override void Draw()
        {
            string[] list = GetImageList();
            // An ImageNumber outside 1..count shows the back and text instead, e.g. 3 with two
            // images.
            if(ImageNumber >= 1 && ImageNumber <= list.Length) {
                DrawImage(LoadImage(list[ImageNumber - 1]));
            }
            else {
                DrawBack();
                SG.MString.DrawAtCenter(Text, ForeColor, FontSize, V_StaX + DL_Width / 2, V_StaY + DL_Height / 2);
            }
        }
        //绘制边框和旋转中心
        public void DrawEage()
        {
            SG.MRectangle.Draw(Color.Orange, 1, V_StaX, V_StaY, DL_Width, DL_Height);
            n_ValueSet.ValueSet.SetValue(ExtendValue);
            string rx = n_ValueSet.ValueSet.GetValue("RolX");
            string ry = n_ValueSet.ValueSet.GetValue("RolY");
            // The rotation centre defaults to the middle; RolX and RolY are fractions of the size,
            // e.g. width 100 and RolX 0.25 give x 25. Both must be present to apply.
            float x = DL_Width / 2;
            float y = DL_Height / 2;
            if(rx != null && ry != null) {
                x = (float)(DL_Width * double.Parse(rx));
                y = (float)(DL_Height * double.Parse(ry));
            }
            SG.MCircle.Draw(Color.Orange, 1, V_StaX + x, V_StaY + y, 4);
        }
    }
}
namespace n_SG_MyKeyBoard
{
    public class MyKeyBoard : n_SG_MyControl.MyControl
    {
        public string KeyList;  //绑定的按键列表, 空格分隔

        public MyKeyBoard() : base(Color.White, "", 9, Color.Black, 0, 0, 0, 0)
        {
            KeyList = "";
        }
        //每个按键画成一个琴键
        public override void Draw()
        {
            // Keys are split on spaces or commas with empties dropped. At least one slot is drawn,
            // and each is Width/n wide, e.g. 100 with 3 keys gives 33; labels sit 10 pixels above
            // the bottom.
            string[] keys = KeyList == null? new string[0]: KeyList.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            int n = Math.Max(keys.Length, 1);
            int w = DL_Width / n;
            for(int i = 0; i < n; i++) {
                SG.MRectangle.Fill(BackColor, V_StaX + i * w, V_StaY, w, DL_Height);
                SG.MRectangle.Draw(ForeColor, 1, V_StaX + i * w, V_StaY, w, DL_Height);
                if(i < keys.Length) {
                    SG.MString.DrawAtCenter(keys[i], ForeColor, FontSize, V_StaX + i * w + w / 2, V_StaY + DL_Height - 10);
                }
            }
        }
    }
}
namespace n_SG_MySerialPort
{
    public class MySerialPort : n_SG_MyControl.MyControl
    {
        public MySerialPort(Color back, int fontSize, Color fore, int x, int y, int w, int h) : base(back, "", fontSize, fore, x, y, w, h) {}
        public override void Draw() { DrawTitle("串口"); }
    }
}
namespace n_SG_MyClock
{
    public class MyClock : n_SG_MyControl.MyControl
    {
        public MyClock(Color back, int fontSize, Color fore, int x, int y, int w, int h) : base(back, "", fontSize, fore, x, y, w, h) {}
        /// <summary>
        /// The current time is read on each draw, so the clock advances only when the canvas
        /// repaints.
        /// </summary>
        public override void Draw() { DrawTitle(DateTime.Now.ToString("HH:mm:ss")); }
    }
}
namespace n_SG_MyBle20
{
    public class MyBle20 : n_SG_MyControl.MyControl
    {
        public MyBle20(Color back, int fontSize, Color fore, int x, int y, int w, int h) : base(back, "", fontSize, fore, x, y, w, h) {}
        public override void Draw() { DrawTitle("蓝牙2.0"); }
    }
}
namespace n_SG_MyBle40
{
    public class MyBle40 : n_SG_MyControl.MyControl
    {
        public MyBle40(Color back, int fontSize, Color fore, int x, int y, int w, int h) : base(back, "", fontSize, fore, x, y, w, h) {}
        public override void Draw() { DrawTitle("蓝牙4.0"); }
    }
}
namespace n_SG_MyTelephone
{
    public class MyTelephone : n_SG_MyControl.MyControl
    {
        public MyTelephone(Color back, int fontSize, Color fore, int x, int y, int w, int h) : base(back, "", fontSize, fore, x, y, w, h) {}
        public override void Draw() { DrawTitle("电话"); }
    }
}
namespace n_SG_MyVHTest
{
    public class MyVHTest : n_SG_MyControl.MyControl
    {
        public MyVHTest(Color back, int fontSize, Color fore, int x, int y, int w, int h) : base(back, "", fontSize, fore, x, y, w, h) {}
        public override void Draw() { DrawTitle("VHTest"); }
    }
}
namespace n_SG_MyOpenCV
{
    public class MyOpenCV : n_SG_MyControl.MyControl
    {
        public MyOpenCV(Color back, int fontSize, Color fore, int x, int y, int w, int h) : base(back, "", fontSize, fore, x, y, w, h) {}
        public override void Draw() { DrawTitle("OpenCV"); }
    }
}
//以下控件由UIModule直接绘制图片, 这里只作为类型
namespace n_SG_MyMIDI
{
    public class MyMIDI : n_SG_MyControl.MyControl
    {
        public MyMIDI() : base(Color.Black, "", 9, Color.White, 0, 0, 0, 0) {}
        public override void Draw() {}
    }
}
namespace n_SG_MySound
{
    public class MySound : n_SG_MyControl.MyControl
    {
        public MySound() : base(Color.Black, "", 9, Color.White, 0, 0, 0, 0) {}
        public override void Draw() {}
    }
}
namespace n_SG_MyKeyTrig
{
    public class MyKeyTrig : n_SG_MyControl.MyControl
    {
        public MyKeyTrig() : base(Color.Black, "", 9, Color.White, 0, 0, 0, 0) {}
        public override void Draw() {}
    }
}
