/*
 * Draws and folds the head block of an event handler in a flow-chart style editor. Setting
 * EventEntry splits a "source_type" string into its two displayed parts and measures them to size
 * the head tab and the block. SetUserValue fills the position, label and fold state. A click
 * toggles whether the following instructions are shown, and Draw1 paints the tab, the body, the
 * slanted shoulder between them and, when expanded, a side bar that reaches down to the matching
 * end instruction in InsEnd.
 */
namespace n_EventIns
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    using n_MyFileObject;
    using n_MyIns;
    using n_GUIset;
    using n_Shape;
    using n_CondiEndIns;


    //*****************************************************************************
    //*
    //*  EventIns
    //*
    //*  事件指令类
    //*
    //*
    //*
    //*
    //*
    //*****************************************************************************
    public class EventIns : MyIns
    {
        //*****************************************************************************
        //*  成员变量[1]
        //*
        //*
        //*  OffetWidth             打印时的缩进量
        //*  HeadWidth              Event头部的宽度
        //*  EventSource
        //*  EventType
        //*  owner                  线程指针，事件是会进入线程逻辑链表的
        //*  isDeleted              刚才的链别是不是被删除了，重建后，用这个变量来刷新所有模块链表
        //*  InsEnd                 end指令指针
        //*  vvEventEntry           事件的入口
        //*
        //*
        //*****************************************************************************
        const int OffetWidth = 5;
        /// <summary>
        /// Backing field for EventEntry; only the setter should change it, because the setter also
        /// refreshes the split fields and the widths.
        /// </summary>
        private string vvEventEntry;
        /// <summary>
        /// Measured pixel width of EventSource; it sizes the head tab and offsets the EventType
        /// text.
        /// </summary>
        int HeadWidth;

        public string EventSource;
        public string EventType;
        /// <summary>
        /// Managing thread of the event; while it is null the block is drawn in grey tones.
        /// </summary>
        public MyFileObject owner;
        public Boolean isDeleted;


        /// <summary>
        /// Matching end instruction; Draw1 reads its SY to size the side bar whenever ShowFollow is
        /// true.
        /// </summary>
        public CondiEndIns InsEnd;

        public string EventEntry {
            get { return vvEventEntry; }
            set {
                vvEventEntry = value;
                // The entry must contain at least one '_'; only the first two parts are kept, e.g.
                // "Timer_Tick" gives source "Timer" and type "Tick".
                string[] ss = vvEventEntry.Split('_');
                EventSource = ss[0];
                EventType = ss[1];

                HeadWidth = (int)GUIset.mg.MeasureString(EventSource, GUIset.ExpFont).Width;
                // The block is as wide as the whole entry text plus 13 pixels of margin, so the
                // text following the tab fits inside it.
                Width = (int)GUIset.mg.MeasureString(vvEventEntry, GUIset.ExpFont).Width + 8 + 5;
            }
        }

        /// <summary>
        /// The 200 by 35 size is provisional; SetUserValue resets Height and the EventEntry setter
        /// resets Width.
        /// </summary>
        public EventIns()
            : base() {
            Width = 200;
            Height = 35;
            isDeleted = false;
        }






        //*****************************************************************************
        //*
        //*  Method
        //*
        //*
        //*
        //*  SetUserValue           初始化各种成员变量
        //*  UserMouseClick         鼠标单击的时候折叠带展开
        //*  UserMouseMove          鼠标移动
        //*  Draw1                  指令绘制
        //*****************************************************************************
        public void SetUserValue(string vName, String vGroupMes, string vMes, int vX, int vY, int vAngle, bool sf) {
            Name = vName;
            GroupMes = vGroupMes;
            // Assigning the property rather than the field triggers the split and the width
            // measurement.
            EventEntry = vMes;

            SX = vX;
            SY = vY;
            // The height follows the expression font: font height plus 4 pixels.
            Height = GUIset.ExpFont.Height + 4;
            ExYHPadding = Height / 2;
            ShowFollow = sf;

        }

        /// <summary>
        /// Each click flips the fold state and pushes it to the following instructions through
        /// SetFollowVisible.
        /// </summary>
        public override void UserMouseClick(int mX, int mY) {
            ShowFollow = !ShowFollow;
            SetFollowVisible(ShowFollow);
        }
        public override void UserMouseMove(Boolean isMouseOn, int mX, int mY) {

        }



        public override void Draw1(Graphics g) {

            // Nothing is drawn while isNewTick is non-zero.
            if (isNewTick != 0)
                return;

            //设置绘制事件颜色笔刷
            Brush br = EventBackColor;


            //增加没有管理线程的颜色
            if (owner == null) {
                br = Brushes.Silver;
            }




            //绘制一条辅助线
            if (ShowFollow) {
                // Vertical guide 5 pixels wide from just below the block top down to the end
                // instruction, marking the extent of the event body.
                g.FillRectangle(br, SX, SY + 5, OffetWidth, InsEnd.SY - SY);
            }
            else {
                g.DrawString("点击上方事件框可展开", GUIset.ExpFont, Brushes.DarkSlateGray, SX, SY + 6 + Height);
            }



            //绘制轮廓圆角矩形
            Rectangle r = new Rectangle(SX, SY, Width, Height);
            GraphicsPath p = Shape.CreateRoundedRectanglePath(r);
            g.FillPath(br, p);

            //绘制Event头部
            int headOffset = Height / 2;

            // The head tab rises Height/2 above the block and is HeadWidth + 14 pixels wide, e.g.
            // Height 20 makes it start 10 pixels above SY.
            Rectangle r1 = new Rectangle(SX, SY - headOffset, HeadWidth + 4 + 10, Height + headOffset);

            GraphicsPath p1 = Shape.CreateRoundedRectanglePath(r1);
            g.FillPath(br, p1);

            //绘制箭头
            GraphicsPath p2 = new GraphicsPath();
            p2.Reset();

            // The triangle joins the tab's right edge at its top to the block's top-right corner,
            // forming the slanted shoulder.
            int px1 = SX + HeadWidth + 10 + 1;
            Point p3 = new Point(px1, SY - headOffset);
            Point p4 = new Point(px1, SY + 1);
            Point p5 = new Point(SX + Width, SY + 1);

            Point[] pl2 = new Point[] { p3, p4, p5, };
            p2.AddPolygon(pl2);
            g.FillPath(br, p2);

            //绘制Event头内部
            Rectangle r2 = new Rectangle(SX + 1 + 5, SY + 1, HeadWidth + 2, Height - 2);
            // Inner plate behind the source text, inset by 6 pixels on the left and 1 pixel top
            // and bottom; its colour depends on the owner and then on the dark theme.
            GraphicsPath p21 = Shape.CreateRoundedRectanglePath(r2);


            //增加没有管理线程的颜色
            if (owner == null) {
                g.FillPath(Brushes.Gray, p21);
            }
            else if (n_MainSystemData.SystemData.isBlack)
                g.FillPath(Brushes.ForestGreen, p21);
            else
                g.FillPath(Brushes.BurlyWood, p21);


            //绘制Event头部字符串
            g.DrawString(EventSource, GUIset.ExpFont,
                            EventForeColor,
                            SX + 4 + OffetWidth, SY + 2);

            //绘制Event内部字符串
            g.DrawString(EventType, GUIset.ExpFont,
                            EventForeColor,
                            SX + HeadWidth + 4 + OffetWidth, SY + 2);

            return;

        }

    }


}
