/*
 * Models one connection point on a HardModule: where it sits relative to the module's centre,
 * which way its wire leaves, what function it carries, and which port or module it is wired to. A
 * Port is built with its owner, and the static Init must have run first so the shared pens,
 * brushes and font exist before any drawing. Each paint pass calls the layered draw methods. Draw2
 * draws the wire or preview curves, Draw3 draws the port body, DrawHighLight draws the hover
 * marker and label, and DrawLineIndex draws the same wire in a colour that encodes owner and port
 * indices. isMouseInPort and GetArea share one size table, so the hit area of a bus port always
 * matches its drawn rectangle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using n_UserModule;
using n_MainSystemData;
using n_MyObject;
using n_MyObjectList;

namespace n_HardModule
{
    /// <summary>
    /// A Port belongs to exactly one Owner module. X and Y are offsets from that module's centre,
    /// so moving the module moves every port without touching port fields. The direction fields
    /// pick which side the wire's Bezier tangent leaves from.
    /// </summary>
    public class Port
    {
        /// <summary>
        /// Shared by every Port instance. It holds the wire colour index the next non-supply port
        /// will receive. The constructor advances it, so colours vary from port to port, and it
        /// always stays within 0–9.
        /// </summary>
        private static int DefautColorIndex = 0;



        private const int cPortR = 4;
        private const int cPort2R = 8;
        /// <summary>
        /// Unscaled width and height, in pixels, of the rectangle a bus port is drawn as when it
        /// faces UP or DOWN. GetArea and GetArea0 swap the two values for LEFT and RIGHT ports.
        /// </summary>
        private const int DATA_ZWireH = 17;
        private const int DATA_ZWireW = 25;
        private const int POWER_ZWireH = 17;
        private const int POWER_ZWireW = 15;
        private const int MOTOR_ZWireH = 17;
        private const int MOTOR_ZWireW = 15;
        private const int IO3_ZWireH = 17;
        private const int IO3_ZWireW = 21;

        /// <summary>
        /// PortR is half the side of a normal port's square, circle and hit box, and Port2R is the
        /// full side. Both are fixed in the constructor from HardModule.Scale, so later changes to
        /// Owner.CScale do not resize them.
        /// </summary>
        private float PortR;
        private float Port2R;

        public string Name;
        public string ClientType;
        public string FuncName;
        public string Style;
        public E_DirType DirType;   //控制端口引出的方向
        /// <summary>
        /// The direction given at construction. ResetLocation copies it back into DirType, which
        /// user actions may have changed.
        /// </summary>
        public E_DirType SourceDirType;   
        public String ExtValue;

        /// <summary>
        /// Index into the panel's mid-port list that gives the bend points of this wire. A value of
        /// -1 means the wire runs straight from port to port with no bend points.
        /// </summary>
        int v_midPortIndex;

        public float SourceX;       //初始位置
        public float SourceY;       //初始位置

        public float X;             //X偏移量
        public float Y;             //Y偏移量

        /// <summary>
        /// Dereferenced by every drawing and hit-test method, so a port must never outlive or lack
        /// its owner.
        /// </summary>
        public HardModule Owner;
        /// <summary>
        /// Backing field for TargetPort. Assign through the property so the target's PrePort
        /// back-link stays in step.
        /// </summary>
        Port v_TargetPort;
        /// <summary>
        /// When non-null, Draw2 draws a dashed arrow to this module instead of a wire, and
        /// TargetPort is not drawn at all.
        /// </summary>
        public HardModule TargetModule;
        /// <summary>
        /// Set only by another port's TargetPort setter, pointing back at the port whose wire ends
        /// here.
        /// </summary>
        public Port PrePort;
        /// <summary>
        /// A string of '0' and '1' characters compared position by position in Draw2 to decide
        /// whether two bus ports are compatible.
        /// </summary>
        public string SubPortConfig;

        /// <summary>
        /// Bus ports are drawn as rectangles sized by GetArea, are hit-tested against that
        /// rectangle, and also preview links to the ZWireList ports of other modules.
        /// </summary>
        public bool isBus;
        public bool CanChange;//方向可改

        public int Index;       //对象在模块中的索引值
        public bool isDeal;      //周期扫描时用来作标记
        /// <summary>
        /// Index into PortPenList.BackLinePen and ForeLinePen, which supply the pens for this
        /// port's outgoing wire.
        /// </summary>
        public int ColorIndex;

        /// <summary>
        /// All of these static resources stay null until Init runs, so drawing before Init fails on
        /// a null pen or brush.
        /// </summary>
        private static SolidBrush BackBlockBrush = null;
        private static Pen VCCBackLinePen = null;       
        private static Pen VCCForeLinePen = null;       
        private static Pen GNDBackLinePen = null;       
        private static Pen GNDForeLinePen = null;       
        private static Pen DATABackLinePen = null;      
        private static Pen DATAForeLinePen = null;

        /// <summary>
        /// Yellow pens that replace the wire colours while the wire's source port is hovered or is
        /// the panel's taken port.
        /// </summary>
        private static Pen BackLinePenOn = null;
        private static Pen ForLinePenOn = null;

        private static Pen ZDATABackLinePen = null;
        private static Pen ZDATAForeLinePen = null;
        private static Pen INTERFACEBackLinePen = null;

        /// <summary>
        /// Dashed pens for preview curves to candidate ports. PortPreLinkPen's colour is reassigned
        /// on every preview draw, so its colour at any moment is whatever the last preview set.
        /// </summary>
        private static Pen IPortPreLinkPen = null;
        private static Pen PortPreLinkPen = null;

        private static Pen HighLightPortPen = null;
        private static Pen LineIndexPen = null;
        private static Brush bHighLightPortBrush = null;
        private static Brush rHighLightPortBrush = null;
        private static Brush cHighLightPortBrush = null;
        private static Brush mHighLightPortBrush = null;

        private static Brush BlackBrush = null;
        static Pen ADBluePen = null;

        /// <summary>
        /// f is the label font used by DrawHighLight, and R supplies the random step the
        /// constructor uses to pick wire colours.
        /// </summary>
        private static Font f;
        static Random R;

        public int MidPortIndex
        {
            get
            {
                return v_midPortIndex;
            }
            set
            {
                v_midPortIndex = value;
            }
        }

        /// <summary>
        /// Moving a wire here also moves the back-link. The old target's PrePort is cleared before
        /// the new target's PrePort is set to this port. Example: retargeting from port A to port B
        /// leaves A.PrePort null and B.PrePort pointing to this port. Assigning null only detaches
        /// the old target.
        /// </summary>
        public Port TargetPort
        {
            get { return v_TargetPort; }
            set
            {
                if (v_TargetPort != null)
                    v_TargetPort.PrePort = null;

                v_TargetPort = value;

                if (v_TargetPort != null)
                    v_TargetPort.PrePort = this;
            }

        }

        /// <summary>
        /// Builds every shared pen and brush from the current SystemData.isBlack and ColorType.
        /// Because the values are read only here, a theme change shows up in drawing only after
        /// Init runs again.
        /// </summary>
        public static void Init()
        {
            ADBluePen = new Pen(Color.FromArgb(225, 225, 45));

            BackBlockBrush = new SolidBrush(Color.FromArgb(50, 50, 50));

            BackLinePenOn = new Pen(Color.Yellow, 3.0f);
            ForLinePenOn = new Pen(Color.Yellow, 1.0f);

            // Each resource below comes in a dark-theme variant (isBlack) and a light-theme
            // variant. Ground and some brushes also branch on ColorType.
            if (SystemData.isBlack)
            {
                VCCBackLinePen = new Pen(Color.IndianRed, 3.0f);
                VCCForeLinePen = new Pen(Color.White, 1.0f);   
            }
            else
            {
                VCCBackLinePen = new Pen(Color.Salmon, 3.0f);
                VCCForeLinePen = new Pen(Color.DarkRed, 1.0f);   
            }

            if (SystemData.isBlack)
            {
                GNDBackLinePen = new Pen(Color.RoyalBlue, 3.0f);
                GNDForeLinePen = new Pen(Color.White, 1.0f);
            }
            else
            {
                if (SystemData.ColorType == 0)
                {
                    GNDBackLinePen = new Pen(Color.CornflowerBlue, 3.0f);
                    GNDForeLinePen = new Pen(Color.Blue, 1.0f);
                }
                else
                {
                    GNDBackLinePen = new Pen(Color.DimGray, 3.0f);
                    GNDForeLinePen = new Pen(Color.DarkGray, 1.0f);
                }
            }

            if (SystemData.isBlack)
            {
                DATABackLinePen = new Pen(Color.Gray, 3.0f);
                DATAForeLinePen = new Pen(Color.White, 1.0f);
            }
            else
            {
                DATABackLinePen = new Pen(Color.LightSlateGray, 3.0f);
                DATAForeLinePen = new Pen(Color.DarkSlateGray, 1.0f);
            }
                         
            if (SystemData.isBlack)
            {
                ZDATABackLinePen = new Pen(Color.Gray, 5.0f);
                ZDATAForeLinePen = new Pen(Color.LightGray, 3.0f);
            }
            else
            {
                ZDATABackLinePen = new Pen(Color.LightSteelBlue, 5.0f);
                ZDATAForeLinePen = new Pen(Color.SlateGray, 3.0f);
            }

            // Width 5 makes the index-coded wire wider than the 3 px visible back line, so it
            // covers every pixel of the drawn wire. Its colour is set per port in DrawLineIndex.
            LineIndexPen = new Pen(Color.Black, 5.0f);

            if (SystemData.isBlack)
            {
                INTERFACEBackLinePen = new Pen(Color.White, 3.0f);
            }
            else
            {
                INTERFACEBackLinePen = new Pen(Color.Black, 3.0f);
            }

            // The interface pen used for module targets is dashed, starts round and ends in a
            // filled arrowhead, which marks the target end of the link.
            AdjustableArrowCap b = new AdjustableArrowCap(5.0F, 4.0F, true);
            INTERFACEBackLinePen.StartCap = LineCap.Round;
            INTERFACEBackLinePen.CustomEndCap = b;
            INTERFACEBackLinePen.DashStyle = DashStyle.Dash;          


            if (SystemData.isBlack)
            {
                PortPreLinkPen = new Pen(Color.Silver, 1.0f);
                IPortPreLinkPen = new Pen(Color.LightGreen, 2.0f);
            }
            else
            {
                PortPreLinkPen = new Pen(Color.DarkSeaGreen, 1.0f);
                IPortPreLinkPen = new Pen(Color.DarkSeaGreen, 2.0f);
            }

            // Both preview pens are dashed so preview curves read differently from real solid
            // wires.
            IPortPreLinkPen.DashStyle = DashStyle.Dash;
            PortPreLinkPen.DashStyle = DashStyle.Dash;

            HighLightPortPen = new Pen(Color.Yellow, 3.0f);

            if (SystemData.ColorType == 0)
            {
                bHighLightPortBrush = new SolidBrush(Color.FromArgb(0,128,255));
            }
            else
            {
                bHighLightPortBrush = new SolidBrush(Color.DarkSlateGray);
            }

            rHighLightPortBrush = new SolidBrush(Color.Red);
            cHighLightPortBrush = new SolidBrush(Color.Yellow);
            mHighLightPortBrush = new SolidBrush(Color.Yellow);

            if (SystemData.ColorType == 0)
            {
                BlackBrush = new SolidBrush(Color.RoyalBlue);
            }
            else
            { 
                BlackBrush = new SolidBrush(Color.FromArgb(30, 45, 50));
            }

            // Created here rather than per draw, so every label uses this single font instance.
            f = new Font("Courier New", 12);
            R = new Random(DateTime.Now.Millisecond);
        }


        //为自己创建一个端口
        public Port(HardModule vOwner, int i, string vName, string vFuncType, string vFuncName, string vStyle, string vSubPortConfig, E_DirType vDirType, float vX, float vY, bool v_isBus,string vExtValue)
        {
            // X and Y start as the raw unscaled offsets. ResetLocation later multiplies SourceX
            // and SourceY by Owner.CScale, so the two can differ until it is called.
            Owner = vOwner;
            Index = i;

            Name = vName;
            ClientType = vFuncType;
            FuncName = vFuncName;
            Style = vStyle;
            SubPortConfig = vSubPortConfig;
            SourceDirType = vDirType;
            DirType = SourceDirType;
            
            ExtValue = vExtValue;

            SourceX = vX;
            SourceY = vY;
            X = vX;
            Y = vY;

            // Supply and ground ports get fixed colour indices so power wires always look the
            // same. Every other port takes the next value from the shared rotating counter.
            if (FuncName == ",VCC,")
            {
                ColorIndex = 2;
            }
            else if (FuncName == ",VCC6V-9V,")
            {
                ColorIndex = 1;
            }
            else if (FuncName == ",VCC3.3V,")
            {
                ColorIndex = 3;
            }
            else if (FuncName == ",GND,")
            {
                if (SystemData.ColorType == 0)
                {
                    ColorIndex = 6;
                }
                else
                {
                    ColorIndex = 0;
                }
            }
            else
            {
                // Guards against a constructor call before Init, which is otherwise the only place
                // R is created.
                if (R == null)
                {
                    R = new Random(DateTime.Now.Millisecond);
                }

                // The port takes the current counter value, and the counter then moves on by 3 or
                // 4, since R.Next(0,2) returns 0 or 1, modulo 10. If the result lands on 0 or 2,
                // the indices reserved for ground and VCC above, it is pushed on by 4 or 5.
                // Example: counter 7, step 3 gives 10 % 10 = 0, which becomes 4 or 5. The largest
                // value possible after the push is 2+5 = 7, so the counter stays within 0–9.
                ColorIndex = DefautColorIndex;
                DefautColorIndex += 3 + R.Next(0, 2);
                DefautColorIndex %= 10;

                if (DefautColorIndex == 0 || DefautColorIndex == 2)
                {
                    DefautColorIndex += 4 + R.Next(0,2);
                }
            }
            v_midPortIndex = -1;            

            // Only ports whose function is exactly ",LINE," may have their direction changed, and
            // Draw3 draws such ports as outlines only.
            if (FuncName == ",LINE,")
            {
                CanChange = true;
            }
            else
            {
                CanChange = false;
            }

            // Goes through the setter; v_TargetPort is still null, so no PrePort link is touched.
            TargetPort = null;
            isBus = v_isBus;
            isDeal = false;

            // Uses the literal sizes 4 and 8 scaled by the global HardModule.Scale as it stands at
            // construction.
            PortR = 4 * HardModule.Scale;
            Port2R = 8 * HardModule.Scale;
        }

        public void ResetLocation()
        {
            // Recomputes the position from the stored source offsets at the owner's current scale.
            // Example: SourceX 20 with CScale 1.5 gives X = 30.
            X = SourceX * Owner.CScale;
            Y = SourceY * Owner.CScale;
            DirType = SourceDirType;
        }
        #region - Draw -

        /// <summary>
        /// 画背景第一层
        /// </summary>
        /// <param name="g"></param>
        public void Draw1(Graphics g)
        {
            
        }

        /// <summary>
        /// 画背景第二层
        /// </summary>
        /// <param name="g"></param>
        public void Draw2(Graphics g, MyObjectList myObjectList)
        {
            //规定直线永远都起源于输出端


            //目标端口起点
            float x4;
            // Draw2 always starts its curve at this port, the output side, and picks one of three
            // cases. It draws an arrow to TargetModule, a wire to TargetPort, or, with neither
            // set, preview curves to every compatible port while the owner is hovered.
            float y4;

            //源端口起点
            float x2 = Owner.MidX + X;
            // Absolute start point: the owner's centre plus this port's offset.
            float y2 = Owner.MidY + Y;
            //源端口目标起点
            float x3;
            float y3;

            if (TargetModule != null)
            {
                //源端口目标起点
                x3 = TargetModule.MidX;
                y3 = TargetModule.MidY;

                //记录方向的单位向量
                float dx = x3 - x2;
                float dy = y3 - y2;
                // Unit vector from the port to the target module's centre. The pair stemp/ctemp
                // holds its x and y components.
                float az = (float)Math.Sqrt(dx * dx + dy * dy);
                float stemp = dx / az;
                float ctemp = dy / az;

                int w = TargetModule.Width / 2;
                int h = TargetModule.Height / 2;

                float t;

                // The endpoint is pulled back from the module centre along the line by t. If the
                // port's direction shares a bit with the module's Dir, t is half the module width
                // for LEFT and 0 otherwise. In every other case t is 0.618 times the
                // half-diagonal. Example: a 100×60 module gives w=50, h=30, sqrt(3400) ≈ 58.3, so
                // t ≈ 36.
                if ((DirType & TargetModule.Dir) != 0)
                {
                    if (DirType == E_DirType.LEFT)
                    {
                        t = w;
                    }
                    else
                    {
                        t = 0;
                    }
                }
                else
                {
                    t = (float)Math.Sqrt(w * w + h * h) * 0.618f;
                }

                // The pull-back is truncated to whole pixels before it is subtracted.
                x3 -= (int)(t * stemp);
                y3 -= (int)(t * ctemp);

                x4 = Math.Abs((float)(x2 - x3));
                y4 = Math.Abs((float)(y2 - y3));
                az = (float)Math.Sqrt(x4 * x4 + y4 * y4);
                // Tangent length is the straight-line distance times HardModule.BezierRate,
                // applied only at the start. The end control point equals the endpoint, so the
                // curve meets the module without a set tangent.
                float CL = (az * HardModule.BezierRate);

                PointF p11 = new PointF(x2, y2);
                PointF p12 = GetDirPoint(CL, p11, DirType);

                PointF p31 = new PointF((int)x3, (int)y3);
                PointF p32 = new PointF((int)x3, (int)y3);

                g.DrawBezier(INTERFACEBackLinePen, p11, p12, p32, p31);

            }
            else
            {
                if (TargetPort != null)
                {
                    // Ports of a module that sits inside a pack draw no wire here.
                    if (Owner.PackOwner != null)
                    {
                        return;
                    }

                    // Absolute position of the target port, used as the wire's end.
                    x4 = TargetPort.X + TargetPort.Owner.MidX;
                    y4 = TargetPort.Y + TargetPort.Owner.MidY;
                    Pen BackLinePen, ForLinePen;
                    //根据功能名决定颜色
                    if (TargetPort.FuncName == ",VCC," || TargetPort.FuncName == ",VCC3.3V,"
                     || TargetPort.FuncName == ",VCC6V-9V,")
                    {
                        BackLinePen = VCCBackLinePen;
                        ForLinePen = VCCForeLinePen;
                    }
                    else if (TargetPort.FuncName == ",GND,")
                    {
                        BackLinePen = GNDBackLinePen;
                        ForLinePen = GNDForeLinePen;
                    }
                    else
                    {
                        if (isBus)
                        {
                            BackLinePen = ZDATABackLinePen;
                            ForLinePen = ZDATAForeLinePen;
                        }
                        else
                        {
                            BackLinePen = DATABackLinePen;
                            ForLinePen = DATAForeLinePen;
                        }
                    }
                    // The pens actually used come from the per-port colour table indexed by
                    // ColorIndex, so each wire keeps the colour chosen at construction.
                    BackLinePen = PortPenList.BackLinePen[ColorIndex];
                    ForLinePen = PortPenList.ForeLinePen[ColorIndex];

                    // Highlight the wire when this port is under the mouse, or when its owner
                    // index and port index match the panel's taken module and port.
                    if (this == myObjectList.MouseOnPort
                        || ((Owner.Index == G.CGPanel.TakeMoIndex) && Index == G.CGPanel.TakePoIndex))
                    {
                        BackLinePen = BackLinePenOn;
                        ForLinePen = ForLinePenOn;
                    }

                    float x = Math.Abs((float)(x2 - x4));
                    float y = Math.Abs((float)(y2 - y4));
                    float all = (float)Math.Sqrt(x * x + y * y);
                    // Tangent handles are 0.618 of the straight distance, pushed out along each
                    // port's own direction. Example: ports 100 px apart put each control point
                    // 61.8 px out. With bend points the handle is fixed at 50 px.
                    float len = all * 0.618f;

                    if (MidPortIndex != -1)
                    {
                        len = 50;
                    }

                    PointF p11 = new PointF(x2, y2);
                    PointF p12 = GetDirPoint(len, p11, DirType);

                    PointF p31 = new PointF(x4, y4);
                    PointF p32 = GetDirPoint(len, p31, TargetPort.DirType);

                    // The back pen is 3 px wide and the fore pen 1 px, so drawing back then fore
                    // gives a bordered line. The order matters, because the thin line must be
                    // drawn on top.
                    if (MidPortIndex == -1)
                    {
                        g.DrawBezier(BackLinePen, p11, p12, p32, p31);
                        g.DrawBezier(ForLinePen, p11, p12, p32, p31);
                    }
                    else
                    {   
                        // Builds one Bezier path of 4 + 3n points, which is n+1 cubic segments,
                        // the 3k+1 point count DrawBeziers requires. The layout is start, start
                        // handle, then an in-handle, bend point and out-handle for each bend, then
                        // the end handle and end.
                        int n = G.CGPanel.myMidPortList.GetLength(MidPortIndex);                      

                        PointF[] pArray = new PointF[4 + n * 3];
                        pArray[0] = p11;
                        pArray[1] = p12;                        
                        // First pass puts each bend point at index 3+3i. This must finish before
                        // the second pass, which reads the next bend point to shape the handles of
                        // the current one.
                        for (int i = 0; i < n; ++i)
                        {
                            n_MidPortList.MidPort mpp = Owner.myObjectList.GPanel.myMidPortList.GetPoint(MidPortIndex, i);
                            PointF p51 = new PointF(mpp.X, mpp.Y);
                            pArray[2 + i * 3 + 1] = p51;
                        }
                        pArray[2 + n * 3] = p32;
                        pArray[3 + n * 3] = p31;
                        
                        // Second pass sets the handles of bend i to ±1/7 of the vector between its
                        // neighbouring anchors at 3i and 6+3i, which are the previous bend or
                        // start and the next bend or end. Example: neighbours at (0,0) and (70,0)
                        // place the handles 10 px either side of the bend, making the curve smooth
                        // through it.
                        for (int i = 0; i < n; ++i)
                        {
                            n_MidPortList.MidPort mpp = Owner.myObjectList.GPanel.myMidPortList.GetPoint(MidPortIndex, i);
                            PointF p51 = new PointF(mpp.X, mpp.Y);
                            float dX = pArray[2 + i * 3 + 4].X - pArray[2 + i * 3 - 2].X;
                            float dY = pArray[2 + i * 3 + 4].Y - pArray[2 + i * 3 - 2].Y;
                            dX /= 7;
                            dY /= 7;
                            PointF p52 = new PointF(mpp.X - dX, mpp.Y - dY);
                            PointF p53 = new PointF(mpp.X + dX, mpp.Y + dY);
                            pArray[2 + i * 3] = p52;
                            pArray[2 + i * 3 + 2] = p53;
                        }
                        g.DrawBeziers(BackLinePen, pArray);
                        g.DrawBeziers(ForLinePen, pArray);               
                    }
                }
                else
                {
                    // Preview curves appear only for a CLIENT port that is not PULL or UNUSED,
                    // outside the module library view. The owner must be hovered or this port
                    // selected, no other port may be hovered, and one of isBus, a hovered object
                    // or a selected port must hold.
                    if (((isBus || Owner.myObjectList.MouseOnObject != null || Owner.myObjectList.SelectPort != null) && FuncName != ",PULL," && FuncName != ",UNUSED,"
                        && !myObjectList.isModuleLib && (Owner.myObjectList.MouseOnObject == Owner ||
                        Owner.myObjectList.SelectPort == this) && (Owner.myObjectList.MouseOnPort == null
                        || Owner.myObjectList.MouseOnPort == this) && ClientType == "CLIENT"))
                    {
                        // Considers every other HardModule on the panel. Modules inside a pack are
                        // skipped unless their image is SYS_iport.
                        foreach (MyObject xt in myObjectList)
                        {
                            if (!(xt is HardModule))
                            {
                                continue;
                            }

                            HardModule m = (HardModule)xt;

                            if (m == Owner)
                            {
                                continue;
                            }

                            if (m.PackOwner != null && m.ImageName != "SYS_iport")
                            {
                                continue;
                            }

                            Port[] p = m.PORTList;
                            for (int i = 0; i < p.Length; ++i)
                            {
                                // Only MASTER ports are candidates, except that a PULL port may
                                // link to any port.
                                if (p[i].ClientType != "MASTER" && FuncName != ",PULL,")
                                {
                                    continue;
                                }

                                // Candidates offering RxD or TxD are kept only for ports that
                                // themselves mention RxD or TxD, so serial pins are not offered to
                                // plain data ports.
                                if (p[i].FuncName.IndexOf(",RxD,") != -1 || p[i].FuncName.IndexOf(",TxD,") != -1)
                                {
                                    if (FuncName.IndexOf(",RxD,") == -1 && FuncName.IndexOf(",TxD,") == -1)
                                    {
                                        continue;
                                    }
                                }
                                
                                // Function names are comma-delimited lists, so a match on FuncName
                                // as a substring means the candidate lists this function. The RxD
                                // and TxD tests drop the trailing comma. Example: this port
                                // ",RxD," matches a candidate ",RxD1," as well.
                                bool MBonRxD = FuncName == ",RxD,";
                                MBonRxD = MBonRxD && p[i].FuncName.IndexOf(",RxD") != -1;

                                bool MBonTxD = FuncName == ",TxD,";
                                MBonTxD = MBonTxD && p[i].FuncName.IndexOf(",TxD") != -1;
                                if (p[i].FuncName.IndexOf(FuncName) != -1 || FuncName == ",PULL,"
                                    || MBonRxD || MBonTxD)
                                {
                                    x4 = p[i].X + p[i].Owner.MidX;
                                    y4 = p[i].Y + p[i].Owner.MidY;

                                    float x = Math.Abs((float)(x2 - x4));
                                    float y = Math.Abs((float)(y2 - y4));
                                    float all = (float)Math.Sqrt(x * x + y * y);
                                    float len = all * 0.618f;

                                    PointF p11 = new PointF(x2, y2);
                                    PointF p12 = GetDirPoint(len, p11, DirType);

                                    PointF p31 = new PointF(x4, y4);
                                    PointF p32 = GetDirPoint(len, p31, p[i].DirType);

                                    // The preview pen is recoloured by function: coral for
                                    // supplies, blue for ground, green for anything else.
                                    if (FuncName == ",VCC," || FuncName == ",VCC3.3V,"
                                        || FuncName == ",VCC6V-9V,")
                                    {
                                        PortPreLinkPen.Color = Color.Coral;
                                    }
                                    else if (FuncName == ",GND,")
                                    {
                                        PortPreLinkPen.Color = Color.CornflowerBlue;
                                    }
                                    else
                                    {
                                        PortPreLinkPen.Color = Color.MediumSeaGreen;
                                    }
                                    g.DrawBezier(PortPreLinkPen, p11, p12, p32, p31);
                                }
                            }
                            // Bus ports also preview links to MASTER entries in each module's
                            // ZWireList. For non-bus ports the loop condition stops at once.
                            p = m.ZWireList;
                            for (int i = 0; isBus && i < p.Length; ++i)
                            {
                                if (p[i].ClientType != "MASTER")
                                {
                                    continue;
                                }

                                // Config strings are compared only when both exist and have equal
                                // length. Otherwise the candidate counts as matching. A mismatch
                                // is any position where this port has '1' and the candidate '0'.
                                // Example: "110" against "100" fails at position 1, while "100"
                                // against "110" passes.
                                bool configMatch = true;
                                if (p[i].SubPortConfig != null && SubPortConfig != null
                                    && p[i].SubPortConfig.Length == SubPortConfig.Length)
                                {
                                    for (int j = 0; j < SubPortConfig.Length; ++j)
                                    {
                                        if (SubPortConfig[j] == '1' && p[i].SubPortConfig[j] == '0')
                                        {
                                            configMatch = false;
                                            break;
                                        }
                                    }
                                }

                                if (configMatch && p[i].FuncName.IndexOf(FuncName) != -1)
                                {                                 
                                    x4 = p[i].X + p[i].Owner.MidX;
                                    y4 = p[i].Y + p[i].Owner.MidY;

                                    float x = Math.Abs((float)(x2 - x4));
                                    float y = Math.Abs((float)(y2 - y4));
                                    float all = (float)Math.Sqrt(x * x + y * y);
                                    float len = all * 0.618f;

                                    PointF p11 = new PointF(x2, y2);
                                    PointF p12 = GetDirPoint(len, p11, DirType);

                                    PointF p31 = new PointF(x4, y4);
                                    PointF p32 = GetDirPoint(len, p31, p[i].DirType);

                                    g.DrawBezier(IPortPreLinkPen, p11, p12, p32, p31);
                                }
                            }
                        }
                    }
                }
            }
        }

        //画第三层
        public void Draw3(Graphics g)
        {
            // Centre of the owner from its SX/SY position plus half its size. Port offsets are
            // added to this.
            float x = Owner.SX + Owner.Width / 2f;
            float y = Owner.SY + Owner.Height / 2f;

            if (isBus)
            {
                // The bus body is an outer rectangle with an inner one 4 px smaller before
                // scaling, both on the same centre. Only the IO6 style uses a different inner
                // colour, which leaves a visible border. Other styles paint both in one colour.
                Size s0 = GetArea0();
                
                Size s = GetArea();
                Brush b, b0;
                b = null;
                b0 = null;

                if (FuncName == ",POWER,")
                {
                    b = Brushes.Orange;
                    b0 = Brushes.Orange;

                    g.FillRectangle(b, x + X - s.Width / 2,
                        y + Y - s.Height / 2, s.Width, s.Height);
                    g.FillRectangle(b0, x + X - s0.Width / 2,
                        y + Y - s0.Height / 2, s0.Width, s0.Height);
                }
                else if (FuncName == ",MOTOR,")
                {
                    b = Brushes.LightGreen;
                    b0 = Brushes.LightGreen;
                    g.FillRectangle(b, x + X - s.Width / 2,
                        y + Y - s.Height / 2, s.Width, s.Height);
                    g.FillRectangle(b0, x + X - s0.Width / 2,
                        y + Y - s0.Height / 2, s0.Width, s0.Height);
                }
                else if (FuncName == ",IO3,")
                {
                    b = Brushes.SlateBlue;
                    b0 = Brushes.SlateBlue;
                    g.FillRectangle(b, x + X - s.Width / 2,
                        y + Y - s.Height / 2, s.Width, s.Height);
                    g.FillRectangle(b0, x + X - s0.Width / 2,
                        y + Y - s0.Height / 2, s0.Width, s0.Height);
                }
                else
                {
                    if (Style == "IO6")
                    {
                        b = System.Drawing.Brushes.CornflowerBlue;
                        b0 = System.Drawing.Brushes.LightSteelBlue;
                    }
                    else if (Style == "IO3")
                    {
                        b = System.Drawing.Brushes.Silver;
                        b0 = System.Drawing.Brushes.Silver;
                    }
                    else
                    {
                        b = System.Drawing.Brushes.SlateBlue;
                        b0 = System.Drawing.Brushes.SlateBlue;
                    }
                    g.FillRectangle(b, x + X - s.Width / 2,
                        y + Y - s.Height / 2, s.Width, s.Height);
                    g.FillRectangle(b0, x + X - s0.Width / 2,
                        y + Y - s0.Height / 2, s0.Width, s0.Height);
                }
            }
            else
            {
                // Client ports of modules inside a pack are not drawn.
                if (ClientType == "CLIENT" && Owner.PackOwner != null)
                {
                    return;
                }
                Brush b = null;
                Pen p = null;

                // Normal ports are coloured by function: shades of red for the supply voltages,
                // theme-dependent blue or grey for ground, and khaki for analog (",AD,") or green
                // for other signals.
                if (FuncName == ",VCC,")
                {
                    b = System.Drawing.Brushes.Firebrick;
                    p = System.Drawing.Pens.DarkRed;
                }
                else if (FuncName == ",VCC3.3V,")
                {
                    b = System.Drawing.Brushes.IndianRed;
                    p = System.Drawing.Pens.Firebrick;
                }
                else if (FuncName == ",VCC6V-9V,")
                {
                    b = System.Drawing.Brushes.DarkRed;
                    p = System.Drawing.Pens.Maroon;
                }
                else if (FuncName == ",GND,")
                {                    
                    b = BlackBrush;
                    if (SystemData.ColorType == 0)
                    {
                        p = System.Drawing.Pens.MediumBlue;
                    }
                    else
                    {
                        p = System.Drawing.Pens.SlateGray;
                    }
                }
                else if (ClientType == "CLIENT")
                {
                    if (FuncName.IndexOf(",AD,") != -1)
                    {
                        b = System.Drawing.Brushes.DarkKhaki;
                        p = System.Drawing.Pens.Olive;
                    }
                    else
                    {
                        b = System.Drawing.Brushes.MediumSeaGreen;
                        p = System.Drawing.Pens.Green;
                    }
                }
                else
                {
                    if (FuncName.IndexOf(",AD,") != -1)
                    {
                        b = System.Drawing.Brushes.DarkKhaki;
                        p = System.Drawing.Pens.Olive;
                    }
                    else
                    {
                        b = System.Drawing.Brushes.MediumSeaGreen;
                        p = System.Drawing.Pens.Green;
                    }
                }

                // Ports of modules flagged isYuanJian are hidden in simulate mode, and also while
                // the owner is not hovered if the port is a client or a master of a non-control
                // module.
                if (G.SimulateMode || (Owner.myObjectList.MouseOnObject != Owner && (ClientType == "CLIENT" || (ClientType == "MASTER" && !Owner.isControlModule))))
                {
                    if (Owner.isYuanJian)
                    {
                        return;
                    }
                }

                // Changeable ports on "mbb" modules are drawn as outlines only: slate grey for
                // LINE ports and purple while hovered. If neither rule applies, the outline uses
                // the pen chosen above.
                if (CanChange && Owner.ImageName == "mbb")
                {
                    if (FuncName == ",LINE,")
                    {
                        p = System.Drawing.Pens.SlateGray;
                    }

                    if (Owner.myObjectList.MouseOnPort == this)
                    {
                        p = System.Drawing.Pens.Purple;
                    }
                    
                    g.DrawRectangle(p, x + X - PortR,
                        y + Y - PortR, Port2R, Port2R);
                }
                else
                {
                    // A square of side Port2R centred on the port, filled first and then outlined
                    // so the border stays visible.
                    g.FillRectangle(b, x + X - PortR,
                        y + Y - PortR, Port2R, Port2R);

                    g.DrawRectangle(p, x + X - PortR,
                        y + Y - PortR, Port2R, Port2R);
                }

                
            }
        }

        //画行索引
        public void DrawLineIndex(Graphics g, MyObjectList myObjectList)
        {
            //目标端口最后起点
            float x1 = Owner.MidX + X;
            // DrawLineIndex retraces the same curve as Draw2's port-to-port wire, with the same
            // start, handles and bend points, but in a colour that identifies the wire. Only ports
            // with a TargetPort draw anything.
            float y1 = Owner.MidY + Y;
            
            if (TargetPort != null)
            {
                if (Owner.PackOwner != null)
                {
                    return;
                }

                float x2 = TargetPort.X + TargetPort.Owner.MidX;
                float y2 = TargetPort.Y + TargetPort.Owner.MidY;

                float x = Math.Abs((float)(x1 - x2));
                float y = Math.Abs((float)(y1 - y2));
                float all = (float)Math.Sqrt(x * x + y * y);
                float len = all * 0.618f;
                // Must match Draw2's rule exactly, or the index curve would no longer lie under
                // the visible wire.
                if (MidPortIndex != -1)
                {
                    len = 50;
                }

                PointF p11 = new PointF(x1, y1);
                PointF p12 = GetDirPoint(len, p11, DirType);

                PointF p22 = new PointF(x2, y2);
                PointF p21 = GetDirPoint(len, p22, TargetPort.DirType);

                // Red is the owner index mod 256, green the port index mod 256, and blue packs the
                // high parts as (Owner.Index/256)*16 + Index/256. Example: owner 300 and port 5
                // give (44, 5, 16). Color.FromArgb accepts 0–255 per channel, which bounds the
                // indices this encoding can carry.
                LineIndexPen.Color = Color.FromArgb(Owner.Index % 256, Index % 256, Owner.Index / 256 * 16 + Index / 256);
                
                if (MidPortIndex == -1)
                {
                    g.DrawBezier(LineIndexPen, p11, p12, p21, p22);
                }
                else
                {                    
                    // Builds the same 4 + 3n point array as Draw2, with handles at ±1/7 of the
                    // neighbouring-anchor vector.
                    int n = G.CGPanel.myMidPortList.GetLength(MidPortIndex);

                    PointF[] pArray = new PointF[4 + n * 3];
                    pArray[0] = p11;
                    pArray[1] = p12;
                    for (int i = 0; i < n; ++i)
                    {
                        n_MidPortList.MidPort mpp = Owner.myObjectList.GPanel.myMidPortList.GetPoint(MidPortIndex, i);
                        PointF p51 = new PointF(mpp.X, mpp.Y);
                        pArray[2 + i * 3 + 1] = p51;
                    }
                    pArray[2 + n * 3] = p21;
                    pArray[3 + n * 3] = p22;

                    for (int i = 0; i < n; ++i)
                    {
                        n_MidPortList.MidPort mpp = Owner.myObjectList.GPanel.myMidPortList.GetPoint(MidPortIndex, i);
                        PointF p51 = new PointF(mpp.X, mpp.Y);
                        float dX = pArray[2 + i * 3 + 4].X - pArray[2 + i * 3 - 2].X;
                        float dY = pArray[2 + i * 3 + 4].Y - pArray[2 + i * 3 - 2].Y;
                        dX /= 7;
                        dY /= 7;
                        PointF p52 = new PointF(mpp.X - dX, mpp.Y - dY);
                        PointF p53 = new PointF(mpp.X + dX, mpp.Y + dY);
                        pArray[2 + i * 3] = p52;
                        pArray[2 + i * 3 + 2] = p53;
                    }
                    g.DrawBeziers(LineIndexPen, pArray);
                }
            }
        }
        /// <summary>
        /// 画高亮
        /// </summary>
        /// <param name="g"></param>
        public void DrawHighLight(Graphics g)
        {
            // No highlight for client ports inside a pack or for any port of an "mbb" module.
            if (ClientType == "CLIENT" && Owner.PackOwner != null)
            {
                return;
            }
            if (Owner.ImageName == "mbb")
            {
                return;
            }

            // Same centre as Draw3, so the highlight lands on the drawn port body.
            float x = Owner.SX + Owner.Width / 2f;
            float y = Owner.SY + Owner.Height / 2f;
            Brush HighLightPortBrush = null;
            if (isBus)
            {
                if (ClientType == "CLIENT")
                {
                    HighLightPortBrush = Brushes.LightBlue;
                }
                else
                {
                    HighLightPortBrush = Brushes.LightCyan;
                }       
                // Bus ports get a 3 px yellow frame around their GetArea rectangle. The area is
                // recomputed for each argument.
                g.DrawRectangle(HighLightPortPen
                    , x + X - GetArea().Width / 2,
                        y + Y - GetArea().Height / 2, GetArea().Width, GetArea().Height);
            }
            else
            {
                Pen p = Pens.White;
                Brush b = Brushes.White;
                Brush b0;
                if (SystemData.isBlack)
                {
                    b0 = Brushes.DarkGray;
                }
                else
                {
                    b0 = Brushes.DimGray;
                }
                // b0 fills the label bubble: red shades for supplies, the ground brush for ground,
                // and a theme grey otherwise. The dot colour is red for supplies, blue for ground
                // and yellow for signal ports.
                if (FuncName == ",VCC,")
                {
                    HighLightPortBrush = rHighLightPortBrush;
                    b0 = Brushes.Red;
                }
                else if (FuncName == ",VCC3.3V,")
                {
                    HighLightPortBrush = rHighLightPortBrush;
                    b0 = Brushes.Orange;
                }
                else if (FuncName == ",VCC6V-9V,")
                {
                    HighLightPortBrush = rHighLightPortBrush;
                    b0 = Brushes.Firebrick;
                }
                else if (FuncName == ",GND,")
                {
                    HighLightPortBrush = bHighLightPortBrush;
                    b0 = BlackBrush;
                }
                else if (ClientType == "CLIENT")
                {
                    HighLightPortBrush = cHighLightPortBrush;
                }
                else
                {
                    HighLightPortBrush = mHighLightPortBrush;
                }
                // A filled circle on the port, the same size as the square Draw3 drew.
                g.FillEllipse(HighLightPortBrush,
                       x + X - PortR, y + Y - PortR, Port2R, Port2R);

                //画标注 ---开始
                string s = Name + "(" + FuncName + ")" +
                    (ClientType == "MASTER" ? "M" : "C");

                // A connected port adds a second line naming the target module and port, so the
                // bubble grows by one text line.
                if (TargetPort != null)
                {
                    s += "\n" + TargetPort.Owner.Name + ":" +
                        TargetPort.Name;
                }

                // The bubble outline is built around the measured text. Its tip is 5 px from the
                // port and the body starts 20 px out, in the port's direction.
                SizeF m = g.MeasureString(s, f);
                int tX, tY, tX1, tY1;
                tX = (int)(x + X);
                tY = (int)(y + Y);
                tX1 = 0; tY1 = 0;

                Point[] pts = null;

                // RIGHT and LEFT ports use a five-point outline with the tip on the port side. UP
                // and every other direction use seven points, with a notch 11 px either side of
                // the tip.
                if (DirType == E_DirType.RIGHT)
                {
                    pts = new Point[5];
                    pts[0] = new Point(tX + 5, tY);
                    pts[1] = new Point(tX + 20, tY - (int)m.Height / 2);
                    pts[2] = new Point(tX + 20 + (int)m.Width, tY - (int)m.Height / 2);
                    pts[3] = new Point(tX + 20 + (int)m.Width, tY + (int)m.Height / 2);
                    pts[4] = new Point(tX + 20, tY + (int)m.Height / 2);

                    // Text origin is the top-left corner of the bubble body. The 1 px drop nudges
                    // the text inside the top edge.
                    tX1 = (int)(tX + 20);
                    tY1 = (int)(tY - (int)m.Height / 2 + 1);
                }
                else if (DirType == E_DirType.LEFT)
                {
                    pts = new Point[5];
                    pts[0] = new Point(tX - 5, tY);
                    pts[1] = new Point(tX - 20, tY - (int)m.Height / 2);
                    pts[2] = new Point(tX - 20 - (int)m.Width, tY - (int)m.Height / 2);
                    pts[3] = new Point(tX - 20 - (int)m.Width, tY + (int)m.Height / 2);
                    pts[4] = new Point(tX - 20, tY + (int)m.Height / 2);

                    tX1 = tX - (int)m.Width - 20;
                    tY1 = (int)(tY - (int)m.Height / 2 + 1);
                }
                else if (DirType == E_DirType.UP)
                {
                    pts = new Point[7];
                    pts[0] = new Point(tX, tY - 5);
                    pts[1] = new Point(tX - 11, tY - 20);
                    pts[2] = new Point(tX - (int)m.Width / 2, tY - 20);

                    pts[3] = new Point(tX - (int)m.Width / 2, tY - 20 - (int)m.Height);
                    pts[4] = new Point(tX + (int)m.Width / 2, tY - 20 - (int)m.Height);

                    pts[5] = new Point(tX + (int)m.Width / 2, tY - 20);
                    pts[6] = new Point(tX + 11, tY - 20);

                    tX1 = tX - (int)m.Width / 2;
                    tY1 = tY - 20 - (int)m.Height;
                }
                else
                {
                    // Any direction other than RIGHT, LEFT or UP, including NONE, places the
                    // bubble below the port.
                    pts = new Point[7];
                    pts[0] = new Point(tX, tY + 5);
                    pts[1] = new Point(tX - 11, tY + 20);
                    pts[2] = new Point(tX - (int)m.Width / 2, tY + 20);

                    pts[3] = new Point(tX - (int)m.Width / 2, tY + 20 + (int)m.Height);
                    pts[4] = new Point(tX + (int)m.Width / 2, tY + 20 + (int)m.Height);

                    pts[5] = new Point(tX + (int)m.Width / 2, tY + 20);
                    pts[6] = new Point(tX + 11, tY + 20);

                    tX1 = tX - (int)m.Width / 2;
                    tY1 = (int)(tY + 20);
                }
                // A tension of 0.1 makes the closed curve follow the outline almost as straight
                // edges with slightly rounded corners.
                g.FillClosedCurve(b0, pts, System.Drawing.Drawing2D.FillMode.Winding, 0.1F);
                g.DrawClosedCurve(p, pts, 0.1f, System.Drawing.Drawing2D.FillMode.Winding);

                // The label text is drawn in white on top of the filled bubble.
                g.DrawString(s, f, b, (float)tX1, (float)tY1);
                //画标注 ---结束
            }
        }

        #endregion

        /// <summary>
        /// 画选择
        /// </summary>
        /// <param name="g"></param>
        public void DrawSelect(Graphics g)
        {
            // Yellow 3 px circle around the port. It uses MidX and MidY, as Draw2 and the hit test
            // do.
            g.DrawEllipse(HighLightPortPen,
                    Owner.MidX + X - PortR,
                    Owner.MidY + Y - PortR,
                    Port2R, Port2R);
        }

        /// <summary>
        /// 点击位置是否在自己的区域里
        /// </summary>
        /// <param name="mX"></param>
        /// <param name="mY"></param>
        /// <returns></returns>
        public bool isMouseInPort(int mX, int mY)
        {
            // Converts the click to the owner's centre-relative frame, where X and Y are defined.
            int x = mX - Owner.MidX;
            int y = mY - Owner.MidY;

            if (!isBus)
            {
                // Normal ports hit inside a square of half-size PortR around the port, edges
                // included. Example: X=30 and PortR=4 accept relative x from 26 to 34.
                if (x >= X - PortR && x <= X + PortR
                    && y >= Y - PortR && y <= Y + PortR)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Bus ports use the same rectangle Draw3 paints. A direction other than a single
                // UP, DOWN, LEFT or RIGHT gives an empty area, which only hits at the exact
                // centre.
                if (x >= X - GetArea().Width / 2 && x <= X + GetArea().Width / 2
                    && y >= Y - GetArea().Height / 2 && y <= Y + GetArea().Height / 2)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the Bezier control point that lies Power pixels from p in the port's direction.
        /// Example: RIGHT with Power 50 turns (10,20) into (60,20).
        /// </summary>
        public static PointF GetDirPoint(float Power, PointF p, E_DirType dir)
        {

            switch (dir)
            {
                case E_DirType.UP:
                    PointF p1 = new PointF(p.X, p.Y - Power);
                    return p1;
                case E_DirType.DOWN:
                    PointF p2 = new PointF(p.X, p.Y + Power);
                    return p2;
                case E_DirType.LEFT:
                    PointF p3 = new PointF(p.X - Power, p.Y);
                    return p3;
                case E_DirType.RIGHT:
                    PointF p4 = new PointF(p.X + Power, p.Y);
                    return p4;
                // NONE returns p itself, so the curve has no handle at that end.
                case E_DirType.NONE:
                    PointF p5 = new PointF(p.X, p.Y);
                    return p5;
            }
            // Any value not listed above, such as combined flags, returns (0,0) rather than a
            // point near p.
            return Point.Empty;
        }

        private Size GetArea()
        {
            // GetArea returns the scaled outer rectangle of a bus port. The base size depends on
            // the function and the style, and width and height are swapped for horizontal
            // directions.
            Size s = Size.Empty;
            if (FuncName == ",POWER,")
            {
                switch (DirType)
                {
                    case E_DirType.UP:
                        s = new Size(POWER_ZWireW, POWER_ZWireH);
                        break;
                    case E_DirType.DOWN:
                        s = new Size(POWER_ZWireW, POWER_ZWireH);
                        break;
                    case E_DirType.LEFT:
                        s = new Size(POWER_ZWireH, POWER_ZWireW);
                        break;
                    case E_DirType.RIGHT:
                        s = new Size(POWER_ZWireH, POWER_ZWireW);
                        break;
                    default:
                        return Size.Empty;
                }
            }
            else if (FuncName == ",MOTOR," || FuncName == ",SERVO,")
            {
                switch (DirType)
                {
                    case E_DirType.UP:
                        s = new Size(MOTOR_ZWireW, MOTOR_ZWireH);
                        break;
                    case E_DirType.DOWN:
                        s = new Size(MOTOR_ZWireW, MOTOR_ZWireH);
                        break;
                    case E_DirType.LEFT:
                        s = new Size(MOTOR_ZWireH, MOTOR_ZWireW);
                        break;
                    case E_DirType.RIGHT:
                        s = new Size(MOTOR_ZWireH, MOTOR_ZWireW);
                        break;
                    default:
                        return Size.Empty;
                }
            }
            else if (FuncName == ",IO3,")
            {
                switch (DirType)
                {
                    case E_DirType.UP:
                        s = new Size(IO3_ZWireW, IO3_ZWireH);
                        break;
                    case E_DirType.DOWN:
                        s = new Size(IO3_ZWireW, IO3_ZWireH);
                        break;
                    case E_DirType.LEFT:
                        s = new Size(IO3_ZWireH, IO3_ZWireW);
                        break;
                    case E_DirType.RIGHT:
                        s = new Size(IO3_ZWireH, IO3_ZWireW);
                        break;
                    default:
                        return Size.Empty;
                }
            }
            else
            {
                // Data bus ports start from 25×17. IO6 and unknown styles keep that size.
                int t = DATA_ZWireW;
                int t1 = DATA_ZWireH;

                if (Style == "IO6")
                {

                }
                else if (Style == "IO3")
                {
                    // IO3 style narrows and lengthens the port with integer arithmetic: 25*7/10 =
                    // 17 and 17*5/3 = 28, giving 17×28 facing UP and 28×17 facing LEFT.
                    t = t * 7 / 10;
                    t1 = t1 * 5 / 3;
                }
                else
                {

                }                
                switch (DirType)
                {
                    case E_DirType.UP:
                        s = new Size(t, t1);
                        break;
                    case E_DirType.DOWN:
                        s = new Size(t, t1);
                        break;
                    case E_DirType.LEFT:
                        s = new Size(t1, t);
                        break;
                    case E_DirType.RIGHT:
                        s = new Size(t1, t);
                        break;
                    default:
                        return Size.Empty;
                }
            }
            // Scaled by the owner's CScale and truncated. Example: POWER facing UP, 15×17 at
            // CScale 1.5, gives 22×25.
            return new Size((int)(s.Width * Owner.CScale), (int)(s.Height * Owner.CScale));
        }

        private Size GetArea0()
        {   
            // GetArea0 gives the inner rectangle of a bus port, each side 4 px smaller than
            // GetArea before scaling, so the scaled border is about 2·CScale px on every side.
            Size s = Size.Empty;
            if (FuncName == ",POWER,")
            {
                switch (DirType)
                {
                    case E_DirType.UP:
                        // Example: POWER facing UP is 11×13 here against 15×17 outer.
                        s = new Size(POWER_ZWireW - 4, POWER_ZWireH - 4);
                        break;
                    case E_DirType.DOWN:
                        s = new Size(POWER_ZWireW - 4, POWER_ZWireH - 4);
                        break;
                    case E_DirType.LEFT:
                        s = new Size(POWER_ZWireH - 4, POWER_ZWireW - 4);
                        break;
                    case E_DirType.RIGHT:
                        s = new Size(POWER_ZWireH - 4, POWER_ZWireW - 4);
                        break;
                    default:
                        return Size.Empty;
                }
            }
            else if (FuncName == ",MOTOR," || FuncName == ",SERVO,")
            {
                switch (DirType)
                {
                    case E_DirType.UP:
                        s = new Size(MOTOR_ZWireW - 4, MOTOR_ZWireH - 4);
                        break;
                    case E_DirType.DOWN:
                        s = new Size(MOTOR_ZWireW - 4, MOTOR_ZWireH - 4);
                        break;
                    case E_DirType.LEFT:
                        s = new Size(MOTOR_ZWireH - 4, MOTOR_ZWireW - 4);
                        break;
                    case E_DirType.RIGHT:
                        s = new Size(MOTOR_ZWireH - 4, MOTOR_ZWireW - 4);
                        break;
                    default:
                        return Size.Empty;
                }
            }
            else if (FuncName == ",IO3,")
            {
                switch (DirType)
                {
                    case E_DirType.UP:
                        s = new Size(IO3_ZWireW - 4, IO3_ZWireH - 4);
                        break;
                    case E_DirType.DOWN:
                        s = new Size(IO3_ZWireW - 4, IO3_ZWireH - 4);
                        break;
                    case E_DirType.LEFT:
                        s = new Size(IO3_ZWireH - 4, IO3_ZWireW - 4);
                        break;
                    case E_DirType.RIGHT:
                        s = new Size(IO3_ZWireH - 4, IO3_ZWireW - 4);
                        break;
                    default:
                        return Size.Empty;
                }
            }
            else
            {



                // Same style adjustment as GetArea, so for IO3 style the inner size is 13×24
                // facing UP.
                int t = DATA_ZWireW;
                int t1 = DATA_ZWireH;

                if (Style == "IO6")
                {

                }
                else if (Style == "IO3")
                {
                    t = t * 7 / 10;
                    t1 = t1 * 5 / 3;
                }
                else
                {

                }
                switch (DirType)
                {
                    case E_DirType.UP:
                        s = new Size(t - 4, t1 - 4);
                        break;
                    case E_DirType.DOWN:
                        s = new Size(t - 4, t1 - 4);
                        break;
                    case E_DirType.LEFT:
                        s = new Size(t1 - 4, t - 4);
                        break;
                    case E_DirType.RIGHT:
                        s = new Size(t1 - 4, t - 4);
                        break;
                    default:
                        return Size.Empty;
                }
            }
            // Scaled and truncated like the outer size, so the two rectangles shrink and grow
            // together with the owner.
            return new Size((int)(s.Width * Owner.CScale), (int)(s.Height * Owner.CScale));
        }

    }
}
