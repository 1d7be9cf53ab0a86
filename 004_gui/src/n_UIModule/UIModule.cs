/*
 * Turns a hardware-module prototype into a movable, resizable GUI component on the design canvas
 * and draws it in several layers. The constructor copies the prototype's properties and then picks
 * a concrete MyControl by the ImageName string. Each Draw1 call pushes the current position, size,
 * colours and text into that control before it is drawn, and then lists the module's variables to
 * its right. MouseDown1 records the start coordinates and which of eight size handles was hit.
 * MouseMove1 then either moves the module through myObjectList.AutoSetLocation or resizes it
 * through AutoSetSize, and MouseUp1 ends the drag. While isNewTick is nonzero nothing is drawn; a
 * value of 3 makes the first mouse move pick the module up at the cursor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using n_GUIset;
using n_OS;
using n_SG;
using n_SG_MyControl;
using n_SG_MyButton;
using n_SG_MyPanel;
using n_SG_MyLabel;
using n_SG_MyNumberBox;
using n_SG_MyTrackBar;
using n_SG_MyCheckBox;
using n_SG_MyImagePanel;
using n_SG_MyKeyBoard;
using n_MainSystemData;
using n_MyFileObject;
using n_MyObject;

using n_SG_MyWaveBox;
using n_SG_MyBitmapBox;
using n_MyFileObjectPanel;

using n_SG_MySerialPort;
using n_SG_MyClock;
using n_SG_MySprite;
using n_SG_MyBle20;
using n_SG_MyBle40;

using n_SG_MyTelephone;
using n_SG_MyVHTest;
using n_SG_MyOpenCV;
using n_SG_MyCamera;

namespace n_UIModule
{
    /// <summary>
    /// The fields below carry drag state from MouseDown1 into MouseMove1, and the type string
    /// returned by GetControlType decides every per-kind branch in this class.
    /// </summary>
    public class UIModule : MyFileObject
    {
        /// <summary>
        /// Tracks the raw, unadjusted position during a move drag by adding mouse deltas. SX/SY
        /// then take whatever position AutoSetLocation returns, so that adjustment never eats into
        /// the accumulated motion.
        /// </summary>
        public int BaseX = 0;  //组件在基础布局系统中的坐标
        public int BaseY = 0;


        /// <summary>
        /// Anchor corner used while resizing. It starts as SX/SY at mouse down and moves only when
        /// the new size on that axis is accepted (above 10). The second switch in MouseMove1
        /// rebuilds SX/SY from it.
        /// </summary>
        public int BSX = 0;  //组件在基础布局系统中的坐标
        public int BSY = 0;

        /// <summary>
        /// Raw width and height during a resize, before AutoSetSize. Comparing them with the final
        /// Width/Height tells MouseMove1 how far to shift SX/SY when a left or top handle is
        /// dragged.
        /// </summary>
        public int BaseWidth = 0;  //组件在通用层初始宽度
        public int BaseHeight = 0; //组件在通用层初始高度

        //交互框参数
        private const int SizePadding = 9;

        /// <summary>
        /// The prototype's source image. It is drawn for the kinds that have no drawing control of
        /// their own (MIDI, Sound, KeyTrig and any unmatched type).
        /// </summary>
        Image BImage;

        //所有组件的高亮背景
        Pen 组件高亮边框_Pen1;
        Pen 组件高亮边框_Pen2;

        Pen 组件选中边框_Pen1;
        Pen 组件选中边框_Pen2;
        //所有组件的高亮背景
        Font f;

        SolidBrush SelectModulebackBrush;

        SolidBrush MouseOnModulebackBrush;

        /// <summary>
        /// Index 0 to 7 of the size handle under the cursor, or -1 for none. MouseMove1 updates it
        /// only for GUI controls. MouseDown1 copies it into MouseSelectSizePort, where -1 means the
        /// drag moves the module and 0 to 7 means it resizes it.
        /// </summary>
        int MouseOnSizePort = -1;
        int MouseSelectSizePort = -1;

        /// <summary>
        /// When true, a move drag shifts every GUI UIModule in the list together, and MouseDown1
        /// does not store this module as LastUIModule.
        /// </summary>
        public bool isClientControlPad = false;  //是否是组件面板

        //所有组件的初始配置信息
        //SG所有组件
        public MyControl myControl=null;
        
        /// <summary>
        /// The order matters. Properties are copied from m first, then the ports are re-owned and
        /// the panel is placed, then myControl is built from Width/Height/SX/SY/colours, and
        /// RefreshIPortList runs last, once the geometry is final.
        /// </summary>
        public UIModule(n_HardModule.HardModule m)
        {
            // Detaches the prototype's handler from the static ScaleChanged event, so later scale
            // changes no longer reach m through this construction path.
            n_HardModule.HardModule.ScaleChanged-=m.MyScaleChanged;  //该模块作为原型，并不会用到缩放功能
            CanFloat = true;
            MouseOnSizePort = -1;
            MouseSelectSizePort = -1;

            //设定输入端口的浮框宽度
            ExXPadding = SizePadding;
            // The same 9-pixel margin is used by MouseIsInEX and by GetRectangleOfSizePort, so the
            // handles that stick out of the body still fall within the extended area.
            ExYLPadding = SizePadding;
            ExYHPadding = SizePadding;


            
            //所有组件的高亮背景初始化，颜色要根据主题确定。
            
            if (SystemData.isBlack)
            {
                // The highlight and selection outline pens take the colour opposite to the theme:
                // white on the dark theme, black on the light one.
                组件高亮边框_Pen1 = new Pen(Color.White, 1);
            }
            else
            {
                组件高亮边框_Pen1 = new Pen(Color.Black, 1);
            }
            
            组件高亮边框_Pen2 = new Pen(Color.Green , 3);

            
            if (SystemData.isBlack)
            {
                组件选中边框_Pen1 = new Pen(Color.White, 2);
            }
            else
            {
                组件选中边框_Pen1 = new Pen(Color.Black, 2);
            }
            
            组件选中边框_Pen2 = new Pen(Color.Pink, 5);


            //设定组件MouseOn时候的浮框底色
            Color back;
            if (SystemData.isBlack)
            {
                back= Color.White;
            }
            else
            {
                back = Color.Black;
            }
            // Alpha 90 and 80 out of 255 give translucent fills that let the module show through.
            MouseOnModulebackBrush = new SolidBrush(Color.FromArgb(90, Color.White));
            SelectModulebackBrush = new SolidBrush(Color.FromArgb(80, Color.Red));

            // Used for the name caption, the MIDI/Sound/KeyTrig labels and the ExtendValue
            // captions drawn with g.DrawString in Draw1.
            f = new Font(  //组件名称字体
                "宋体", 11, FontStyle.Regular);

            //模块的逻辑属性
            this.isNewTick = m.isNewTick;
            this.Name = m.Name;
            this.Language = m.Language;
            this.Angle = m.Angle;
            this.ElementList = m.ElementList;
            this.EventList = m.EventList;
            // VarList is an array of string arrays, shared with m rather than copied. Draw1 reads
            // column 0 as the value, column 1 as an underscore-separated descriptor and column
            // GetLC() as the localized name.
            this.VarList = m.VarList;
            this.InterfaceList = m.InterfaceList;
            this.LinkInterfaceList = m.LinkInterfaceList;
            this.mm = m.mm;
            this.IncPackFilePath = m.IncPackFilePath;
            this.BasePath = m.BasePath;
            this.IncBasePath = m.IncBasePath;

            this.NameList = m.NameList; //多语言名称
            this.LanguageList = m.LanguageList;//多语言名称

            this.ResourceList = m.ResourceList;   //给用户模块使用
            this.UIModuleEXList = m.UIModuleEXList;//为UIModule使用的扩展存储

            this.BackColor = m.BackColor;
            this.FrameColor = m.FrameColor;
            this.ForeColor = m.ForeColor;
            this.Text = m.Text;
            this.TextFont = m.TextFont;
            this.ExtendValue = m.ExtendValue;
            this.MacroFilePath = m.MacroFilePath;
            this.SimulateType = m.SimulateType;
            this.ModuleImageList = m.ModuleImageList;
            this.ChipType = m.ChipType;


            //模块的的图形属性
            this.ImageName = m.ImageName;
            // Width, Height, SX and SY must be set before the control-selection block below,
            // because most controls are constructed from them.
            this.BImage = m.SourceImage;  //该UIModule的原型
            this.Width = m.Width;
            this.Height = m.Height;
            this.SX = m.SX;
            this.SY = m.SY;
            this.isClientControlPad = m.isClientControlPad;
            //移动源设置
            this.isControlModule = m.isControlModule;
            this.isClientChannel = m.isClientChannel;

            //模块的导线属性
            this.IPortList = m.IPortList;  //初始复制输入
            // This must come after the IPortList assignment, because the array is the prototype's
            // own. Re-owning its ports makes them refer to this module rather than to m.
            SetIPortListOwner(this);  //复制输入端口到数组以后更新端口的持有者

            //浮框属性
            this.VPanel = new MyFileObjectPanel(this);
            VPanel.MouseOnPen = Pens.Blue;

            // Places the floating panel from the SX/SY just copied. MouseMove1 repeats this after
            // every move or resize step.
            RefreshPanelLocation();

            //新的GUI硬件组件
            if (this.GetControlType() == "ControlPad")
            {
                // The strings tested here must match those in Draw1, which casts myControl back to
                // the class for the same string. ControlPad and Panel both build a MyPanel. A
                // mismatch would make the cast fail, or leave myControl null.
                this.myControl = new MyPanel(SX, SY, Width, Height);
            }
            if (this.GetControlType() == "Panel")
            {
                this.myControl = new MyPanel(SX, SY, Width, Height);
            }
            if (this.GetControlType() == "Button")
            {
                // Font sizes are truncated to int for every control, so a TextFont.Size of 10.5
                // becomes 10.
                this.myControl = new MyButton(this.BackColor, this.Text, (int)TextFont.Size, this.ForeColor, this.SX, this.SY, this.Width, this.Height);
            }
            if (this.GetControlType() == "Panel")
            {
                this.myControl = new MyPanel(SX, SY, Width, Height);
            }

            if (this.GetControlType() == "Label")
            {
                this.myControl = new MyLabel(this.BackColor, this.Text, (int)this.TextFont.Size, this.ForeColor, this.SX, this.SY, this.Width, this.Height);
            }

            if (this.GetControlType() == "NumberBox")
            {
                // A NumberBox starts at 0. Draw1 replaces the value with the parsed Text on every
                // frame.
                this.myControl = new MyNumberBox(this.BackColor, 0, (int)this.TextFont.Size, this.ForeColor, this.SX, this.SY, this.Width, this.Height);
            }


            if (this.GetControlType() == "TrackBar")
            {
                this.myControl = new MyTrackBar(this.BackColor, this.ForeColor, this.SX, this.SY, this.Width, this.Height);
            }
            if (this.GetControlType() == "CheckBox")
            {
                this.myControl = new MyCheckBox(this.BackColor, this.Text, (int)this.TextFont.Size, this.ForeColor, this.SX, this.SY, this.Width, this.Height);
            }

            if (this.GetControlType() == "WaveBox")
            {
                this.myControl = new MyWaveBox(this.BackColor, (int)this.TextFont.Size, this.ForeColor, this.SX, this.SY, this.Width, this.Height);
            }

            if (this.GetControlType() == "BitmapBox")
            {
                this.myControl = new MyBitmapBox(this.BackColor, this.ForeColor, this.SX, this.SY, this.Width, this.Height);
            }

            if (this.GetControlType() == "ImagePanel")
            {
                this.myControl = new MyImagePanel(this.SX, this.SY, this.Width, this.Height);
            }


            if (this.GetControlType() == "MIDI")
            {
                
                // MIDI, KeyBoard, Sound and KeyTrig controls are built without geometry. Draw1
                // paints MIDI, Sound and KeyTrig from BImage, and gives KeyBoard its geometry on
                // each draw.
                this.myControl = new n_SG_MyMIDI.MyMIDI();
            }

            if (this.GetControlType() == "KeyBoard")
            {

                this.myControl = new MyKeyBoard();
            }
            
            if (this.GetControlType() == "Sound")
            {

                this.myControl = new n_SG_MySound.MySound();
            }

            if (this.GetControlType() == "SerialPort")
            {
                myControl = new MySerialPort(this.BackColor, (int)this.TextFont.Size, this.ForeColor, this.SX, this.SY, this.Width, this.Height);
            }

            if (this.GetControlType() == "Clock")
            {
                myControl = new MyClock(this.BackColor, (int)this.TextFont.Size, this.ForeColor, this.SX, this.SY, this.Width, this.Height);
            }


            if (this.GetControlType() == "KeyTrig")
            {
                myControl = new n_SG_MyKeyTrig.MyKeyTrig();
            }

            if (this.GetControlType() == "Sprite")
            {
                this.myControl = new MySprite(this.SX, this.SY, this.Width, this.Height);
            }

            if (this.GetControlType() == "Ble20")
            {
                myControl = new MyBle20(this.BackColor, (int)this.TextFont.Size, this.ForeColor, this.SX, this.SY, this.Width, this.Height);
            }

            if (this.GetControlType() == "Ble40")
            {
                myControl = new MyBle40(this.BackColor, (int)this.TextFont.Size, this.ForeColor, this.SX, this.SY, this.Width, this.Height);
            }

            if (this.GetControlType() == "Telephone")
            {
                myControl = new MyTelephone(this.BackColor, (int)this.TextFont.Size, this.ForeColor, this.SX, this.SY, this.Width, this.Height);
            }


            if (this.GetControlType() == "VHTest")
            {
                myControl = new MyVHTest(this.BackColor, (int)this.TextFont.Size, this.ForeColor, this.SX, this.SY, this.Width, this.Height);
            }


            if (this.GetControlType() == "OpenCV")
            {
                this.myControl =new MyOpenCV(this.BackColor, (int)this.TextFont.Size, this.ForeColor, this.SX, this.SY, this.Width, this.Height);
            }


            if (this.GetControlType() == "Camera")
            {
                this.myControl = new MyCamera(this.BackColor, this.Text, (int)this.TextFont.Size, this.ForeColor, this.SX, this.SY, this.Width, this.Height);
            }


            // If no branch above matched (for example "MachineArm"), myControl stays null. Draw1's
            // MachineArm branch and its fallback branch do not touch myControl.
            RefreshIPortList();
        }



        /// <summary>
        /// Removal is handed entirely to CommonRemove, so no per-kind cleanup of myControl takes
        /// place here.
        /// </summary>
        public override void Remove()
        {
            CommonRemove();
        }

        /// <summary>
        /// Hit test on the body grown by SizePadding on every side, with strict bounds. With SX=100
        /// and Width=50, mX is accepted from 92 to 158.
        /// </summary>
        public override bool MouseIsInEX(int mX, int mY)
        {
            if (mX < SX + Width + SizePadding && mX > SX - SizePadding)
            {
                if (mY < SY + Height + SizePadding && mY > SY - SizePadding)
                {
                    return true;
                }
            }
            return false;
        }

        //调用硬件组件库的模块
        public string GetControlType()
        {
            // The component kind is the image name itself, so every dispatch in this class is an
            // exact, case-sensitive comparison with this string.
            return this.ImageName;
        }

        /// <summary>
        /// Returns true only for the resizable, placeable kinds listed. MIDI, KeyBoard, Sound,
        /// KeyTrig and unknown names return false, so they get no size handles or resizing, are not
        /// carried along by a control-pad drag, and never become LastUIModule.
        /// </summary>
        public bool isGUIControl()
        {
            if (GetControlType() == "ControlPad"||
                GetControlType() == "Panel"||
                GetControlType() == "Button"||

                GetControlType() == "Panel"||
                GetControlType() == "NumberBox"||

                GetControlType() == "Label"||
                GetControlType() == "TrackBar"||
                GetControlType() == "CheckBox"||
                GetControlType() == "ImagePanel"||

                GetControlType() == "MachineArm" ||
                GetControlType() == "WaveBox"||
                GetControlType() == "BitmapBox" ||
                GetControlType() == "Sprite"||
                GetControlType() == "SerialPort"||

                GetControlType() == "Ble20"||
                GetControlType() == "Ble40"||
                GetControlType() == "Clock" ||
                GetControlType() == "VHTest"||
                GetControlType() == "OpenCV"||
                GetControlType() == "Camera" 
                )
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        //底层在对象列表绘制之前执行
        public override void Draw1(Graphics g)
        {
            // A nonzero isNewTick suppresses this layer and every other draw layer. MouseMove1
            // counts it down to zero.
            if (isNewTick != 0)
            {
                return;
            }

           

            // The ControlPad branch draws the pad through MyPanel, then fills the pad area again
            // with p.BackColor through SG, and draws its rulers and angle cross on top of that
            // fill.
            if (GetControlType() == "ControlPad")
            {
                MyPanel p = (MyPanel)myControl;
                p.V_StaX = SX;
                p.V_StaY = SY;
                p.DL_Width = Width;
                p.DL_Height = Height;
                if (ExtendValue != "")
                {
                    p.ExtendValue = ExtendValue;
                }
                else
                {
                    p.BackColor = BackColor;
                }
                
                
                p.Draw();

                SG.MRectangle.Fill(p.BackColor, p.V_StaX, p.V_StaY, p.DL_Width, p.DL_Height);
                //左下象限画标尺
                int a = 75 * 1;
                // The ruler origin is the pad's bottom-left corner. Screen Y grows downward, so
                // the Y ticks are placed by subtracting from Y.
                int X= p.V_StaX;
                int Y = p.V_StaY + p.DL_Height;
                //X轴
                SG.MLine.Draw(Color.White, 1, X, Y, X + p.DL_Width, Y);
                //Y轴
                SG.MLine.Draw(Color.White, 1, X, Y, X, Y - p.DL_Height);

                //绘制X轴刻度
                for (int i = 0; i <= p.DL_Width / 10; i++)
                {
                    // A tick every 10 pixels. Every tenth tick (each 100 pixels) is longer and
                    // white with a cyan label. A width of 250 gives i from 0 to 25, with labels 0,
                    // 100 and 200.
                    if (i % 10 == 0)
                    {


                        SG.MLine.Draw(Color.White, 1, X + i * 10, Y, X + i * 10, Y + 3);
                        SG.MString.DrawAtCenter((i*10).ToString(), Color.Cyan,9, X + i * 10, Y + 8);
                    }
                    else
                    {
                        // Minor ticks are one pixel long and offset 1 to 2 pixels from the axis,
                        // so they stay shorter than the labelled ticks.
                        SG.MLine.Draw(Color.Silver, 1, X + i * 10, Y + 1, X + i * 10, Y + 2);
                    }
                }

                //绘制Y轴刻度
                for (int j = 0; j <= p.DL_Height / 10; j++)
                {
                    // Same scheme on the Y axis. Labels are drawn right-aligned at the axis X, so
                    // they sit to the left of the pad.
                    if (j % 10 == 0)
                    {


                        SG.MLine.Draw(Color.White, 1, X, Y - j * 10, X - 3, Y - j * 10);
                        SG.MString.DrawAtRight((j * 10).ToString(), Color.Cyan,9, X , Y - j * 10 );
                    }
                    else
                    {
                        SG.MLine.Draw(Color.Silver, 1, X - 1, Y - j * 10, X - 2, Y - j * 10);
                    }
                }


                //绘制黄色基坐标系
                X = X - 20;
                // The yellow reference cross is centred 20 pixels left of and below the pad
                // corner. With a=75 each arm reaches 55 pixels from the centre, and the angle
                // labels sit 8 pixels beyond the arm ends.
                Y = Y + 20;
                SG.MLine.Draw(Color.White, 1, X-a+20, Y, X +a-20, Y);
                SG.MLine.Draw(Color.White, 1, X , Y- a+20, X , Y+a - 20 );
                SG.MCircle.Draw(Color.Yellow, 1,X , Y, 10);

                // Angles run counterclockwise: 0° to the right, 90° up, 180° to the left and 270°
                // down.
                SG.MString.DrawAtCenter("0°", Color.Yellow, 9, X + a - 20, Y - 8);
                SG.MString.DrawAtCenter("90°", Color.Yellow, 9, X , Y - a + 20- 8);
                SG.MString.DrawAtCenter("180°", Color.Yellow, 9, X - a + 20, Y - 8);
                SG.MString.DrawAtCenter("270°", Color.Yellow, 9, X , Y + a - 20+ 8);
            }
            //新的GUI硬件组件
            else if (GetControlType() == "Panel")
            {
                // Panels get FrameColor here, and ControlPad does not. A nonempty ExtendValue is
                // pushed instead of BackColor; when ExtendValue is empty, BackColor is pushed and
                // ExtendValue is left as it was.
                MyPanel p = (MyPanel)myControl;
                p.V_StaX = SX;
                p.V_StaY = SY;
                p.DL_Width = Width;
                p.DL_Height = Height;
                if (ExtendValue != "")
                {
                    p.ExtendValue = ExtendValue;
                }
                else
                {
                    p.BackColor = BackColor;
                }
                
                p.FrameColor = FrameColor;
                p.Draw();
            }
            else if (GetControlType() == "Button")
            {
                // Copying every property on each frame means edits to Text, colours or font show
                // on the next redraw without rebuilding the control. The other control branches
                // follow the same pattern.
                MyButton p = (MyButton)myControl;
                p.Text = Text;
                p.V_StaX = SX;
                p.V_StaY = SY;
                p.DL_Width = Width;
                p.DL_Height = Height;
                p.BackColor = BackColor;
                p.ForeColor = ForeColor;
                p.FontSize = (int)TextFont.Size;
                p.Draw();
            }
            else if (GetControlType() == "Label")
            {
                MyLabel p = (MyLabel)myControl;
                p.Text = Text;
                p.V_StaX = SX;
                p.V_StaY = SY;
                p.DL_Width = Width;
                p.DL_Height = Height;
                p.BackColor = BackColor;
                p.ForeColor = ForeColor;
                p.FontSize = (int)TextFont.Size;
                p.Draw();
            }
            else if (GetControlType() == "NumberBox")
            {
                // Text is parsed on every frame. Anything int.Parse rejects (empty, null, "1.5",
                // out of range) shows 0, while "12" shows 12.
                MyNumberBox p = (MyNumberBox)myControl;
                try
                {
                    p.DL_Value = int.Parse(this.Text);
                }
                catch
                {
                    p.DL_Value = 0;
                }
                p.V_StaX = SX;
                p.V_StaY = SY;
                p.DL_Width = Width;
                p.DL_Height = Height;
                p.BackColor = BackColor;
                p.ForeColor = ForeColor;
                p.FontSize = (int)TextFont.Size;
                p.Draw();
            }

            else if (GetControlType() == "TrackBar")
            {
                MyTrackBar p = (MyTrackBar)myControl;
                p.V_StaX = SX;
                p.V_StaY = SY;
                p.DL_Width = Width;
                p.DL_Height = Height;
                p.BackColor = BackColor;
                p.ForeColor = ForeColor;
                p.Draw();
            }
            else if (GetControlType() == "CheckBox")
            {
                MyCheckBox p = (MyCheckBox)myControl;
                p.Text = Text;
                p.V_StaX = SX;
                p.V_StaY = SY;
                p.DL_Width = Width;
                p.DL_Height = Height;
                p.BackColor = BackColor;
                p.ForeColor = ForeColor;
                p.FontSize = (int)TextFont.Size;
                p.Draw();
            }
            else if (GetControlType() == "ImagePanel")
            {
                // ExtendValue is forwarded only when it is nonempty, so clearing it leaves the
                // control with its previous value.
                MyImagePanel p = (MyImagePanel)myControl;
                p.V_StaX = SX;
                p.V_StaY = SY;
                p.DL_Width = Width;
                p.DL_Height = Height;
                if (ExtendValue != "")
                {
                    p.ExtendValue = ExtendValue;
                }
                p.Draw();
            }

            else if (GetControlType() == "KeyBoard")
            {
                // KeyBoard takes ExtendValue as its KeyList on every frame, including when it is
                // empty.
                MyKeyBoard p = (MyKeyBoard)myControl;
                p.KeyList = ExtendValue;
                p.V_StaX = SX;
                p.V_StaY = SY;
                p.DL_Width = Width;
                p.DL_Height = Height;
                p.Draw();
            }



            else if (GetControlType() == "MachineArm")
            {
                // MachineArm has no control object and is drawn as a bare outline. The -1 keeps
                // the rectangle inside Width by Height.
                g.DrawRectangle(Pens.White, SX, SY, Width - 1, Height - 1);
            }

            else if (GetControlType() == "WaveBox")
            {
                MyWaveBox p = (MyWaveBox)myControl;
                p.V_StaX = SX;
                p.V_StaY = SY;
                // RefreshBaseData runs only when the size actually changed, so a steady frame does
                // not rebuild the wave buffer. Position is updated on every frame.
                if (p.DL_Width != Width || p.DL_Height != Height)
                {
                    p.DL_Width = Width;
                    p.DL_Height = Height;
                    p.RefreshBaseData();
                }

                p.BackColor= BackColor;
                p.ForeColor = ForeColor;
                p.FontSize = (int)TextFont.Size;

                p.Draw();
            }
            else if (GetControlType() == "BitmapBox")
            {
                MyBitmapBox p = (MyBitmapBox)myControl;
                p.V_StaX = SX;
                p.V_StaY = SY;
                if (p.DL_Width != Width || p.DL_Height != Height)
                {
                    p.DL_Width = Width;
                    p.DL_Height = Height;
                    p.RefreshBaseData();
                }
                // BitmapBox also rebuilds its base data when either colour changes, and not only
                // when its size changes.
                if ((p.BackColor != BackColor) || (p.ForeColor != ForeColor))
                {
                    p.BackColor = BackColor;
                    p.ForeColor = ForeColor;
                    p.RefreshBaseData();
                }

                p.BackColor = BackColor;
                p.ForeColor = ForeColor;

                p.Draw();
            }
            else if (GetControlType() == "MIDI")
            {
                // Name caption 30 pixels above, then the prototype image. Up to two '*'-separated
                // names from ExtendValue are drawn below the body at offsets 0 and 20, and empty
                // parts are skipped.
                g.DrawString(Name, f, Brushes.White, SX, SY - 30);
                g.DrawImage(BImage, SX, SY);
                if (ExtendValue != "")
                {
                    string[] names= ExtendValue.Split('*');
                    if (names.Length >= 1)
                    {
                        if (names[0] != "")
                        {
                            g.DrawString(names[0], f, Brushes.White, SX, SY + Height);
                        }
                    }
                    if (names.Length >= 2)
                    {
                        if (names[1] != "")
                        {
                            g.DrawString(names[1], f, Brushes.White, SX, SY + Height + 20);
                        }
                    }
                }
            }
            else if (GetControlType() == "Sound")
            {
                g.DrawString(Name, f, Brushes.White, SX, SY - 30);
                g.DrawImage(BImage, SX, SY);
                if (ExtendValue != "")
                {
                    // Each nonempty '*' part is listed with a 1-based number, 30 pixels apart.
                    // Empty parts keep their slot and number, so "a**c" draws "1: a" at +0 and "3:
                    // c" at +60.
                    string[] names = ExtendValue.Split('*');
                    for (int i = 0; i < names.Length; i++)
                    {
                        if (names[i] != "")
                        {
                            g.DrawString((i + 1) + ":  " + names[i], f, Brushes.LightGray, SX, SY + Height +i*30);
                        }
                    }
                }
            }


            else if (GetControlType() == "SerialPort")
            {
                MySerialPort p = (MySerialPort)myControl;
                p.V_StaX = SX;
                p.V_StaY = SY;
                p.DL_Width = Width;
                p.DL_Height = Height;
                p.BackColor = BackColor;
                p.ForeColor = ForeColor;
                p.FontSize = (int)TextFont.Size;
                p.Draw();
                // For SerialPort, Ble20, Ble40, VHTest and OpenCV, a nonempty ExtendValue is drawn
                // as a grey caption just below the body, after the control itself.
                if(ExtendValue!="")
                {
                    g.DrawString(ExtendValue, f, Brushes.LightGray, SX, SY + Height);
                }
            }

            else if (GetControlType() == "Clock")
            {
                MyClock p = (MyClock)myControl;
                p.V_StaX = SX;
                p.V_StaY = SY;
                p.DL_Width = Width;
                p.DL_Height = Height;
                p.BackColor = BackColor;
                p.ForeColor = ForeColor;
                p.FontSize = (int)TextFont.Size;
                p.Draw();
            }

            else if (GetControlType() == "KeyTrig")
            {
                g.DrawString(Name, f, Brushes.White, SX, SY - 30);
                g.DrawImage(BImage, SX, SY);
            }

            else if (GetControlType() == "Sprite")
            {
                MySprite p = (MySprite)myControl;
                // The designer view always shows sprite image 1, whatever ExtendValue holds.
                p.ImageNumber = 1;
                p.ExtendValue = ExtendValue;
                p.Text = Text;
                p.V_StaX = SX;
                p.V_StaY = SY;
                p.DL_Width = Width;
                p.DL_Height = Height;
                p.BackColor = BackColor;
                p.ForeColor = ForeColor;
                p.FontSize = (int)TextFont.Size;
                p.Draw();
            }


            else if (GetControlType() == "Ble20")
            {
                MyBle20 p = (MyBle20)myControl;
                p.V_StaX = SX;
                p.V_StaY = SY;
                p.DL_Width = Width;
                p.DL_Height = Height;
                p.BackColor = BackColor;
                p.ForeColor = ForeColor;
                p.FontSize = (int)TextFont.Size;
                p.Draw();
                if (ExtendValue != "")
                {
                    g.DrawString(ExtendValue, f, Brushes.LightGray, SX, SY + Height);
                }
            }

            else if (GetControlType() == "Ble40")
            {
                MyBle40 p = (MyBle40)myControl;
                p.V_StaX = SX;
                p.V_StaY = SY;
                p.DL_Width = Width;
                p.DL_Height = Height;
                p.BackColor = BackColor;
                p.ForeColor = ForeColor;
                p.FontSize = (int)TextFont.Size;
                p.Draw();
                if (ExtendValue != "")
                {
                    g.DrawString(ExtendValue, f, Brushes.LightGray, SX, SY + Height);
                }
            }




            else if (GetControlType() == "VHTest")
            {
                MyVHTest p = (MyVHTest)myControl;
                p.V_StaX = SX;
                p.V_StaY = SY;
                p.DL_Width = Width;
                p.DL_Height = Height;
                p.BackColor = BackColor;
                p.ForeColor = ForeColor;
                p.FontSize = (int)TextFont.Size;
                p.Draw();
                if (ExtendValue != "")
                {
                    g.DrawString(ExtendValue, f, Brushes.LightGray, SX, SY + Height);
                }
            }




            else if (GetControlType() == "OpenCV")
            {
                MyOpenCV p = (MyOpenCV)myControl;
                p.V_StaX = SX;
                p.V_StaY = SY;
                p.DL_Width = Width;
                p.DL_Height = Height;
                p.BackColor = BackColor;
                p.ForeColor = ForeColor;
                p.FontSize = (int)TextFont.Size;
                p.Draw();
                if (ExtendValue != "")
                {
                    g.DrawString(ExtendValue, f, Brushes.LightGray, SX, SY + Height);
                }
            }


            else if (GetControlType() == "Camera")
            {
                MyCamera p = (MyCamera)myControl;
                p.Text = Text;
                p.V_StaX = SX;
                p.V_StaY = SY;
                p.DL_Width = Width;
                p.DL_Height = Height;
                p.BackColor = BackColor;
                p.ForeColor = ForeColor;
                p.FontSize = (int)TextFont.Size;
                p.Draw();
            }
            else
            {
                //底板图片绘制
                g.DrawString(Name, f, Brushes.White, SX, SY - 30);
                // Fallback for any kind without its own branch: a name caption 30 pixels above and
                // the prototype image at SX/SY.
                g.DrawImage(BImage, SX,SY);
            }

            //0809 0.2.7-UIModule输出窗口映射
            if (myObjectList.isModuleLib == true) return;//组件库中的部件不予以显示 
            // Variable rows start 25 pixels below the top edge and 5 pixels right of the body, and
            // move down 20 pixels per variable.
            int Line = SY + 25;
            int nCount = this.VarList.Length;

            for (int i = 0; i < nCount; i++)
            {
                string name;
                string value;

                //切换语言
                name = this.VarList[i][GetLC()];

                // Column 0 holds the value shown after the name. The language-dependent column is
                // chosen just above by GetLC().
                value = this.VarList[i][0];

                // When the descriptor in column 1 has at least four '_' fields, the fourth is
                // appended as a description. "a_b_c_pin" shows "name: value pin".
                string[] ss = this.VarList[i][1].Split('_');
                if (ss.Length >= 4)
                {
                    //表达式组件输出的第四个参数作为描述：IO的描述
                    g.DrawString( name + ": " + value+" " + ss[3], GUIset.ModuleNameFont, Brushes.LightBlue, SX + Width + 5, Line);
                }
                else
                {
                    g.DrawString(name + ": " + value, GUIset.ModuleNameFont, Brushes.LightBlue, SX + Width + 5, Line);
                }
                
                //顺次绘制
                Line = Line + 20;
            }
        }
        //中层在对象列表之后绘制
        public override void Draw2(Graphics g)
        {
            // Same isNewTick guard as Draw1, so a module being placed draws nothing in this middle
            // layer.
            if (isNewTick != 0)
            {
                return;
            }

            // Only a Sprite uses the middle layer, to draw its edge over the object list.
            if (GetControlType() == "Sprite")
            {
                MySprite p = (MySprite)myControl;
                p.DrawEage();
                return;
            }
        }
        //高层，在对象列表之后绘制	
        public override void Draw3(Graphics g)
        {
            if (isNewTick != 0)
            {
                return;
            }
            // Ports and connection interface are drawn in the top layer, so they appear above all
            // module bodies.
            DrawInterface(g);
        }

        public override void DrawHighLight(Graphics g)
        {
            if (isNewTick != 0)
            {
                return;
            }

           

            //释放后才显示后面的内容
            if(( (isMousePress == false) || (isMousePress == true && MouseSelectSizePort != -1) ) && isGUIControl())
            {
                //机械手的出入口不需要显示
                if (GetControlType() != "MachineArm")
                {
                    // Handles show while the mouse is up, and during a resize drag, but not during
                    // a move drag. They run 0 to 7 clockwise from the top-left corner, and the
                    // hovered one is orange.
                    for (int i = 0; i < 8; i++)
                    {
                        Rectangle p = GetRectangleOfSizePort(i);
                        if (MouseOnSizePort == i)
                        {
                            // The -1 keeps both fill and outline inside the 9-by-9 handle
                            // rectangle.
                            g.FillRectangle(Brushes.Orange, p.X, p.Y, p.Width - 1, p.Height - 1);
                            g.DrawRectangle(Pens.OrangeRed, p.X, p.Y, p.Width - 1, p.Height - 1);
                        }
                        else
                        {
                            g.FillRectangle(Brushes.LightGreen, p.X, p.Y, p.Width - 1, p.Height - 1);
                            g.DrawRectangle(Pens.Green, p.X, p.Y, p.Width - 1, p.Height - 1);
                        }
                    }
                }
                
            }

            //鼠标按下的时候，不显示下面的内容
            if (isMousePress == true)
            {
                // While the button is held, the floating property panel below is not drawn.
                return;
            }

            int X = SX - 4;
            int Y = SY - 4;
            int x = Width - 1 + 8;
            int y = Height - 1 + 8;

            // Draws the floating panel set up in the constructor and positioned by
            // RefreshPanelLocation.
            VPanel.Draw(g);
        }

        /// <summary>
        /// Returns false only when the point is outside the body, clearing the highlight. Otherwise
        /// it returns true, even when another object is the one under the mouse, after passing the
        /// click to the ports.
        /// </summary>
        public override bool MouseDown1(int mX, int mY)
        {
            //1\没有包含该点的UIModule
            if (MouseIsInside(mX, mY) == false)
            {
                if(this.isHighLight==true)
                {
                    this.isHighLight = false;
                }
                return false;
            }

            // Only the object chosen as MouseOnObject starts a drag, so where modules overlap, the
            // others inside the point merely consume the click.
            if (myObjectList.MouseOnObject == this)
            {
                //设置当前状态下的模块的浮框内容
                RefreshFloatMessage();


                // Captured from the last hover in MouseMove1: -1 selects a move, and 0 to 7
                // selects a resize from that handle.
                MouseSelectSizePort = MouseOnSizePort;

                // isMousePress is set only when the press lands on the base. Without it,
                // MouseMove1 returns 1 and neither moves nor resizes.
                if (isMouseOnBase)
                {
                    isMousePress = true;
                    Last_mX = mX; Last_mY = mY;

                }

                //备份UIModule中组件的当前坐标
                BaseX = SX;
                BaseY = SY;

                // Both anchors start at the same corner. BaseX/BaseY then follow the move drag,
                // while BSX/BSY serve as the resize anchor.
                BSX = SX;
                BSY = SY;

                //备份当前输入对象的宽度，高度转换为基础来布局通用层的宽度和高度
                BaseWidth = Width;
                // A resize computes the new size from these values plus the mouse delta, not from
                // the snapped Width/Height.
                BaseHeight = Height;

                // Tells the object list which kind of drag is starting before the first MouseMove1
                // arrives.
                if (MouseSelectSizePort == -1)
                {
                    myObjectList.ScanLocation(this);
                }
                else
                {
                    myObjectList.ScanSize(this);
                }
                if (isGUIControl() == true)
                {
                    // The control pad itself never becomes LastUIModule; only the components
                    // placed on it can.
                    if (isClientControlPad == false)
                    {
                        myObjectList.LastUIModule = this;
                    }
                }
            }

            //端口被点击
            IPortListMouseDown(mX, mY);
            // The click is always reported as handled once the point is inside, whatever the ports
            // did with it.
            return true;
        }

        public override void MouseUp1(int mX, int mY)
        {
            // Mouse-up is ignored while the module is still being placed, so the press started in
            // MouseMove1 survives until isNewTick reaches zero.
            if (isNewTick != 0)
            {
                return;
            }

            // Ends the drag. The next MouseMove1 returns 1 again, and DrawHighLight shows the
            // floating panel. MouseSelectSizePort is left as it is until the next mouse down
            // overwrites it.
            isMousePress = false;

            ignoreHit = false;

                       
        }
        //1模块自己的坐标收到鼠标的持续影响
        public override int MouseMove1(int mX, int mY)
        {
            // A value of 3 marks a freshly created module. Its first move centres it on the cursor
            // and starts a press, so it follows the mouse. With Width 80 and Height 40 at
            // (300,200), SX becomes 260 and SY becomes 180. Returns 2.
            if(isNewTick==3)
            {
                isNewTick--;

                isMousePress = true;

                SX = mX - Width/2;
                SY = mY - Height /2;

                BaseX = SX;
                BaseY = SY;

                RefreshPanelLocation();
                Last_mX = mX; Last_mY = mY;
                myObjectList.ScanLocation(this);
                return 2;
            }
            // Later moves count isNewTick down to zero, after which all draw layers resume.
            if (isNewTick > 0)
            {
                isNewTick--;
            }


            //高亮驱动
            if (MouseIsInside(mX, mY) == false)
            {
                // Returns 0 only when the cursor is outside and no drag is active. During a drag
                // the module keeps following the cursor after it leaves the body.
                if (isMousePress == false)
                {
                    return 0;
                }
            }

            //各个组件的输出位置发生了改变，坐标更新
            for (int i = 0; i < IPortList.Length; i++)
            {
                // Stores the last port containing the point. This loop never clears MouseOnIPort.
                if(IPortList[i].isMouseInPort(mX,mY)==true)
                {
                    myObjectList.MouseOnIPort = IPortList[i];
                }
            }

            //只有GUI组件执行这个命令
            if (isGUIControl())
            {
                // Non-GUI kinds never update MouseOnSizePort, so it keeps its initial -1 and their
                // drags are always moves.
                MouseOnSizePort = GetNumberOfSizePort(mX, mY);
            }
                
            //无论是移动组件状态还是缩放
            //1光标操作在组件范围之内
            if (isMousePress == false)
            {
                // Return codes: 0 outside, 1 hovering without a drag, 2 while a drag moves or
                // resizes the module.
                return 1;
            }
            else
            {
                // The property tooltip is rebuilt on every drag step so it shows the live
                // coordinates.
                RefreshFloatMessage();


                //UIModule中没有选中的拖放组件通用层统一移动
                if (MouseSelectSizePort == -1)
                {
                    //操作器件移动
                    //如果是控制面板模块的话，整体移动
                    if (isClientControlPad == true && n_ImagePanel.ImagePanel.NewObject==null)
                    {
                        
                        // Dragging the control pad shifts every GUI UIModule by the same delta,
                        // the pad included since ControlPad counts as a GUI control. This keeps
                        // the relative layout, and happens only while no ImagePanel.NewObject is
                        // pending.
                        foreach (MyObject o in myObjectList)
                        {
                            if (o is UIModule)
                            {
                                UIModule m=(UIModule)o;
                                if(m.isGUIControl())
                                {
                                    m.SX =m.SX + (mX - Last_mX);
                                    m.SY = m.SY + (mY - Last_mY);

                                    m.RefreshPanelLocation();
                                }
                            }
                        }
                    }
                    else
                    {
                                               
                        // BaseX/BaseY gather the raw motion. If two +7 moves start from BaseX 100,
                        // BaseX reaches 114 even when AutoSetLocation returned another X in
                        // between.
                        BaseX = BaseX + (mX - Last_mX);
                        BaseY = BaseY + (mY - Last_mY);

                        //自动布局系统，拖拽器件进行器件规整
                        int NewX = 0;
                        int NewY = 0;
                        myObjectList.AutoSetLocation(this, ref NewX, ref NewY);
                        SX = NewX;
                        SY = NewY;
                    }
                    
                    Last_mX = mX;
                    Last_mY = mY;
                }
                else
                {
                    // Each step adds only the delta since Last_mX/Last_mY to the values kept from
                    // the previous accepted step.
                    int SizeWidth = BaseWidth;
                    int SizeHeight = BaseHeight;
                    int NewBSX = BSX;
                    int NewBSY = BSY;
                    // Left-side handles move BSX by the delta and shrink the width by the same
                    // amount, and top handles do the same with BSY and height. Right and bottom
                    // handles only change the size. Handle 0 with dx=-5 gives BSX-5 and width+5.
                    switch (MouseSelectSizePort)
                    {
                        case 0://左上
                            NewBSY = NewBSY + (mY - Last_mY);
                            SizeHeight = SizeHeight - (mY - Last_mY);
                            
                            NewBSX = NewBSX + (mX - Last_mX);
                            SizeWidth = SizeWidth - (mX - Last_mX);
                            
                            break;
                        case 1://上
                            
                            NewBSY = NewBSY + (mY - Last_mY);
                            SizeHeight = SizeHeight - (mY - Last_mY);
                            break;
                        case 2://右上
                            NewBSY = NewBSY + (mY - Last_mY);
                            SizeHeight = SizeHeight - (mY - Last_mY);

                            SizeWidth = SizeWidth + (mX - Last_mX);
                            break;
                        case 3://右
                            SizeWidth = SizeWidth + (mX - Last_mX);
                            break;
                        case 4://右下
                            SizeWidth = SizeWidth + (mX - Last_mX);
                            SizeHeight = SizeHeight + (mY - Last_mY);
                            break;
                        case 5://下
                            SizeHeight = SizeHeight + (mY - Last_mY);
                            break;
                        case 6://左下
                            SizeHeight = SizeHeight + (mY - Last_mY);
                            NewBSX = NewBSX + (mX - Last_mX);
                            SizeWidth = SizeWidth - (mX - Last_mX);
                            break;
                        case 7://左
                            NewBSX = NewBSX + (mX - Last_mX);
                            SizeWidth = SizeWidth - (mX - Last_mX);
                            break;
                    }

            
                    // A size is accepted only above 10. On rejection, Last_mX is not advanced, so
                    // the delta is measured from the last accepted point until the cursor comes
                    // back. With BaseWidth 15, dragging the right handle -6 gives 9, which is
                    // rejected.
                    if (SizeWidth>10)
                    {
                        BaseWidth = SizeWidth;
                        Last_mX = mX;
                        BSX = NewBSX;
                    }

                    if (SizeHeight > 10)
                    {
                        BaseHeight = SizeHeight;
                        Last_mY = mY;
                        BSY = NewBSY;
                    }
                   

                    int NewWidth = 0;
                    int NewHeight = 0;
                    // AutoSetSize returns the final Width and Height, which may differ from
                    // BaseWidth/BaseHeight.
                    myObjectList.AutoSetSize(this, ref NewWidth, ref NewHeight);
                    Width=NewWidth;
                    Height=NewHeight;

                    // Left and top handles keep the opposite edge fixed: SX = BSX - (Width -
                    // BaseWidth), so SX + Width equals BSX + BaseWidth. With BSX 100, BaseWidth 50
                    // and Width 60, SX is 90 and the right edge stays at 150.
                    switch (MouseSelectSizePort)
                    {
                        case 0://左上
                            SX = BSX - (Width - BaseWidth); ;
                            SY = BSY - (Height - BaseHeight);
                            break;
                        case 1://上
                            SX = BSX;
                            SY = BSY - (Height - BaseHeight);
                            break;
                        case 2://右上
                            SX = BSX;
                            SY = BSY - (Height - BaseHeight);
                            break;
                        case 3://右
                            SX = BSX;
                            SY = BSY;
                            break;
                        case 4://右下
                            SX = BSX;
                            SY = BSY;
                            break;
                        case 5://下
                            SX = BSX;
                            SY = BSY;
                            break;
                        case 6://左下
                            SX = BSX - (Width - BaseWidth);
                            SY = BSY;
                            break;
                        case 7://左
                            SX = BSX - (Width - BaseWidth);
                            SY = BSY;
                            break;
                    }

                    // Port positions depend on the new size, so they are refreshed after every
                    // resize step. A plain move does not call this.
                    RefreshIPortList();
                }

               
                RefreshPanelLocation();

                return 2;
            }
        }

        //计算点p沿dir方向移动Power后的坐标
        public static Point GetDirPoint(int Power, Point p, n_UserModule.E_DirType dir)
        {
            // Screen Y grows downward, so UP subtracts Power. Any other direction value returns
            // Point.Empty, that is (0,0).
            switch (dir)
            {
                case n_UserModule.E_DirType.UP:
                    {
                        Point p1 = new Point(p.X, p.Y - Power);

                        return p1;
                    }
                case n_UserModule.E_DirType.DOWN:
                    {
                        Point p1 = new Point(p.X, p.Y + Power);

                        return p1;
                    }
                case n_UserModule.E_DirType.LEFT:
                    {
                        Point p1 = new Point(p.X - Power, p.Y);

                        return p1;
                    }
                case n_UserModule.E_DirType.RIGHT:
                    {
                        Point p1 = new Point(p.X + Power, p.Y);

                        return p1;
                    }
                default:
                    {
                        return Point.Empty;
                    }
            }

        }
        //代表8个端口的布局点
        private int GetNumberOfSizePort(int mX,int mY)
        {
            //机械手没有缩放模式
            if (GetControlType() == "MachineArm")
            {

                // MachineArm never reports a handle, so it can only be moved.
                return -1;
            }

            // Returns the lowest handle index whose rectangle contains the point, or -1.
            for (int i = 0; i < 8; i++)
            {
                if (GetRectangleOfSizePort(i).Contains(mX,mY))
                {
                    return i;
                }
            }
            return -1;
        }
        private Rectangle GetRectangleOfSizePort(int Index)
        {
            // Each handle is a 9-by-9 square outside the body. Corner handles touch the body's
            // corners, and the edge handles are centred on MidX/MidY using SizePadding/2 = 4. With
            // SY=50 and MidX 140, handle 1 lies at (136,41).
            switch(Index)
            {
                case 0:
                    return new Rectangle(SX - SizePadding, SY - SizePadding, SizePadding, SizePadding);
                case 1:

                    return new Rectangle(MidX - SizePadding / 2, SY - SizePadding, SizePadding, SizePadding);
                case 2:
                    return new Rectangle(SX + Width, SY - SizePadding, SizePadding, SizePadding);

                case 3:
                    return new Rectangle(SX + Width, MidY - SizePadding / 2, SizePadding, SizePadding);

                case 4:
                    return new Rectangle(SX + Width, SY + Height, SizePadding, SizePadding);
                case 5:
                    return new Rectangle(MidX - SizePadding / 2, SY + Height, SizePadding, SizePadding);
                case 6:
                    return new Rectangle(SX - SizePadding, SY + Height, SizePadding, SizePadding);
                case 7:
                    return new Rectangle(SX - SizePadding, MidY - SizePadding / 2, SizePadding, SizePadding);
                default:
                    // Indices outside 0 to 7 return an empty rectangle, which contains no point.
                    return Rectangle.Empty;
            }
            
        }

        //UIModule输出浮动窗体用于设定拖拽时用户鼠标周围的文字提示
        private void RefreshFloatMessage()
        {
            // Without a client pad there is no origin to measure from, so no tooltip is set.
            if (myObjectList.ClientPad == null)
            {
                return;
            }

            string str;
            

            //y递增属性从下往上
            if (MyControl.Y_Default == true)
            {

                // In this branch coordinates are relative to the pad's top-left corner, with Y
                // growing downward. A pad at SX 20 and a module at SX 120 give left X 100.
                str = "中心X: " + (MidX - myObjectList.ClientPad.SX) + "\n" +
                "中心Y: " + (MidY - myObjectList.ClientPad.SY) + "\n" +
                "左边X: " + (SX - myObjectList.ClientPad.SX) + "\n" +
                "上方Y: " + (SY - myObjectList.ClientPad.SY) + "\n" +
                "右边X: " + (SX + Width - myObjectList.ClientPad.SX) + "\n" +
                "下边Y: " + (SY + Height - myObjectList.ClientPad.SY) + "\n" +
                "宽度: " + (Width) + "\n" +
                "高度: " + (Height);

                G.CGPanel.GHead.myFloatPanel.SetMessage(this.Name, str);
            }
            else
            {

                //y递增属性从上往下
                str = "中心X: " + (MidX - myObjectList.ClientPad.SX) + "\n" +
                "中心Y: " + (myObjectList.ClientPad.SY + myObjectList.ClientPad.Height - MidY) + "\n" +
                "左边X: " + (SX - myObjectList.ClientPad.SX) + "\n" +
                "上边Y: " + (myObjectList.ClientPad.SY + myObjectList.ClientPad.Height - SY) + "\n" +
                "右边X: " + (SX + Width - myObjectList.ClientPad.SX) + "\n" +
                "下边Y: " + (myObjectList.ClientPad.SY + myObjectList.ClientPad.Height - SY - Height) + "\n" +
                "宽度: " + (Width) + "\n" +
                "高度: " + (Height);

                // In this branch Y is measured upward from the pad's bottom edge. With the pad at
                // SY 10 and Height 300, a module at SY 60 has top Y 250, and its bottom Y is that
                // value minus Height.
                G.CGPanel.GHead.myFloatPanel.SetMessage(this.Name, str);
            }
        }
    }

}
