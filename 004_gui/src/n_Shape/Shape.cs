/*
 * Drawing helpers for the editor canvas. They draw curved connectors between objects, build
 * rounded-rectangle paths, find the bounding area of objects and groups, and find where a
 * direction from a box centre crosses its edge. Init builds the two dashed event-line pens and
 * must run after GUIset.Init, since the second pen uses GUIset.myBackColor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using n_GUIset;
using n_GroupList;
using n_ImagePanel;
using n_MainSystemData;
using n_MyObject;
using n_MyObjectList;

namespace n_Shape
{
    internal static class Shape
    {
        /// <summary>
        /// LinePen is a theme-colored dash of 10 on, 10 off. LinePen1 uses the same pattern in the
        /// background color, offset by 10, so its dashes fill LinePen's gaps. Drawing both over one
        /// curve gives alternating colored and background segments.
        /// </summary>
        public static void Init()
        {
            AdjustableArrowCap adjustableArrowCap = new AdjustableArrowCap(3f, 4f, true);
            if (SystemData.isBlack)
            {
                Shape.LinePen = new Pen(Color.FromArgb(170, 220, 110), 1f);
            }
            else
            {
                Shape.LinePen = new Pen(Color.FromArgb(230, 130, 65), 1f);
            }
            // The arrow goes on the start cap. DrawEventLine passes the target point first, so the
            // arrowhead sits at the target.
            Shape.LinePen.CustomStartCap = adjustableArrowCap;
            Shape.LinePen.DashStyle = DashStyle.Dash;
            Pen linePen = Shape.LinePen;
            float[] array = new float[2];
            array[0] = 10f;
            array[1] = 10f;
            linePen.DashPattern = array;
            Shape.LinePen1 = new Pen(GUIset.myBackColor, 1f);
            Shape.LinePen1.DashStyle = DashStyle.Dash;
            Pen linePen2 = Shape.LinePen1;
            float[] array2 = new float[2];
            array2[0] = 10f;
            array2[1] = 10f;
            linePen2.DashPattern = array2;
            Shape.LinePen1.DashOffset = 10f;
        }

        /// <summary>
        /// Draws an S-shaped Bezier from below the source to above the target. The control offset
        /// is 80% of the horizontal distance from the source centre to the target's left edge, e.g.
        /// Source.MidX 100 and Target.SX 300 give (200 × 8) / 10 = 160. Larger horizontal gaps
        /// therefore give deeper curves.
        /// </summary>
        public static void DrawEventLine(Graphics g, GroupList mGroupList, MyObject Source, MyObject Target)
        {
            int num = (Target.SX - Source.MidX) * 8 / 10;
            if (num < 0)
            {
                num = 0 - num;
            }
            float num2;
            float num3;
            // When the source sits inside a collapsed group, the line starts 40 below the group's
            // centre instead. This relies on FindGroup returning a group for GroupMes.
            if (Source.GroupMes != null && !Source.GroupVisible)
            {
                Group group = mGroupList.FindGroup(Source.GroupMes);
                num2 = group.GetMidX();
                num3 = group.GetMidY() + 40f;
            }
            else
            {
                // Otherwise the start is at the source's MidX, three quarters of its height below
                // MidY.
                num2 = (float)Source.MidX;
                num3 = (float)(Source.MidY + Source.Height * 3 / 4);
            }
            float num4;
            float num5;
            // A target inside a collapsed group is reached at the group's centre. Otherwise the
            // end is at the target's left X and one full height above its MidY.
            if (Target.GroupMes != null && !Target.GroupVisible)
            {
                Group group = mGroupList.FindGroup(Target.GroupMes);
                num4 = group.GetMidX();
                num5 = group.GetMidY();
            }
            else
            {
                num4 = (float)Target.SX;
                num5 = (float)(Target.MidY - Target.Height);
            }
            PointF pt = new PointF(num2, num3);
            // The start control point is num below the start, and the end control point num above
            // the end. The curve therefore leaves the source going down and enters the target from
            // above.
            PointF pt2 = new PointF(num2 + 0f, num3 + (float)num);
            PointF pt3 = new PointF(num4, num5 - (float)num);
            PointF pt4 = new PointF(num4, num5);
            // The background-dash pen is drawn first, and the colored pen on top.
            g.DrawBezier(Shape.LinePen1, pt4, pt3, pt2, pt);
            g.DrawBezier(Shape.LinePen, pt4, pt3, pt2, pt);
        }

        /// <summary>
        /// Builds a closed rounded-rectangle path with corner radius 4 (8 × 8 arc boxes). It runs
        /// clockwise from the top-left arc, at 180°, 270°, 0° and 90°, with straight edges between
        /// the arcs. A rect under 8 in either dimension makes the arcs overlap.
        /// </summary>
        public static GraphicsPath CreateRoundedRectanglePath(RectangleF rect)
        {
            int num = 4;
            GraphicsPath graphicsPath = new GraphicsPath();
            graphicsPath.AddArc(rect.X, rect.Y, (float)(num * 2), (float)(num * 2), 180f, 90f);
            graphicsPath.AddLine(rect.X + (float)num, rect.Y, rect.Right - (float)num, rect.Y);
            graphicsPath.AddArc(rect.X + rect.Width - (float)(num * 2), rect.Y, (float)(num * 2), (float)(num * 2), 270f, 90f);
            graphicsPath.AddLine(rect.Right, rect.Y + (float)num, rect.Right, rect.Y + rect.Height - (float)num);
            graphicsPath.AddArc(rect.X + rect.Width - (float)(num * 2), rect.Y + rect.Height - (float)(num * 2), (float)(num * 2), (float)(num * 2), 0f, 90f);
            graphicsPath.AddLine(rect.Right - (float)num, rect.Bottom, rect.X + (float)num, rect.Bottom);
            graphicsPath.AddArc(rect.X, rect.Bottom - (float)(num * 2), (float)(num * 2), (float)(num * 2), 90f, 90f);
            graphicsPath.AddLine(rect.X, rect.Bottom - (float)num, rect.X, rect.Y + (float)num);
            graphicsPath.CloseFigure();
            return graphicsPath;
        }

        /// <summary>
        /// Same outline as CreateRoundedRectanglePath, but with radius 15, so the rect needs to be
        /// at least 30 in each dimension.
        /// </summary>
        public static GraphicsPath CreateRoundedRectanglePath1(RectangleF rect)
        {
            int num = 15;
            GraphicsPath graphicsPath = new GraphicsPath();
            graphicsPath.AddArc(rect.X, rect.Y, (float)(num * 2), (float)(num * 2), 180f, 90f);
            graphicsPath.AddLine(rect.X + (float)num, rect.Y, rect.Right - (float)num, rect.Y);
            graphicsPath.AddArc(rect.X + rect.Width - (float)(num * 2), rect.Y, (float)(num * 2), (float)(num * 2), 270f, 90f);
            graphicsPath.AddLine(rect.Right, rect.Y + (float)num, rect.Right, rect.Y + rect.Height - (float)num);
            graphicsPath.AddArc(rect.X + rect.Width - (float)(num * 2), rect.Y + rect.Height - (float)(num * 2), (float)(num * 2), (float)(num * 2), 0f, 90f);
            graphicsPath.AddLine(rect.Right - (float)num, rect.Bottom, rect.X + (float)num, rect.Bottom);
            graphicsPath.AddArc(rect.X, rect.Bottom - (float)(num * 2), (float)(num * 2), (float)(num * 2), 90f, 90f);
            graphicsPath.AddLine(rect.X, rect.Bottom - (float)num, rect.X, rect.Y + (float)num);
            graphicsPath.CloseFigure();
            return graphicsPath;
        }

        /// <summary>
        /// Grows a bounding box over the visible objects and, when GPanel is given, over all of its
        /// groups, including hidden ones. The first item found from either list seeds the four
        /// values through the shared flag. If there are no items, the ref values keep whatever the
        /// caller passed in. For example, objects at (10,20) 30×40 and (50,0) 10×10 give MinX 10,
        /// MinY 0, MaxX 60 and MaxY 60.
        /// </summary>
        public static void GetArea(ImagePanel GPanel, MyObjectList myModuleList, ref float MinX, ref float MinY, ref float MaxX, ref float MaxY)
        {
            bool flag = true;
            foreach (MyObject val in myModuleList)
            {
                if (!val.isVisible())
                {
                    continue;
                }
                if (flag)
                {
                    flag = false;
                    MinX = (float)val.SX;
                    MinY = (float)val.SY;
                    MaxX = (float)(val.SX + val.Width);
                    MaxY = (float)(val.SY + val.Height);
                }
                else
                {
                    if (MinX > (float)val.SX)
                    {
                        MinX = (float)val.SX;
                    }
                    if (MinY > (float)val.SY)
                    {
                        MinY = (float)val.SY;
                    }
                    if (MaxX < (float)(val.SX + val.Width))
                    {
                        MaxX = (float)(val.SX + val.Width);
                    }
                    if (MaxY < (float)(val.SY + val.Height))
                    {
                        MaxY = (float)(val.SY + val.Height);
                    }
                }
            }
            if (GPanel != null)
            {
                foreach (Group group in GPanel.mGroupList)
                {
                    if (flag)
                    {
                        flag = false;
                        MinX = (float)group.SX;
                        MinY = (float)group.SY;
                        MaxX = (float)(group.SX + group.Width);
                        MaxY = (float)(group.SY + group.Height);
                    }
                    else
                    {
                        if (MinX > (float)group.SX)
                        {
                            MinX = (float)group.SX;
                        }
                        if (MinY > (float)group.SY)
                        {
                            MinY = (float)group.SY;
                        }
                        if (MaxX < (float)(group.SX + group.Width))
                        {
                            MaxX = (float)(group.SX + group.Width);
                        }
                        if (MaxY < (float)(group.SY + group.Height))
                        {
                            MaxY = (float)(group.SY + group.Height);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds where a ray from the centre (mX, mY), pointing along (mForceX, mForceY), leaves
        /// the box padded by padding on every side. The +1 on each absolute force avoids dividing
        /// by zero. A ray steeper than the box's aspect ratio hits the top or bottom edge;
        /// otherwise it hits a side. The half sizes use integer division. For a 100×50 box with
        /// force (10, 0): 1/11 &lt; 0.5, so cmX = mX + 50 and cmY = mY − 4, because 50/11 is
        /// truncated to 4. A force of zero on an axis counts as the negative direction.
        /// </summary>
        public static void GetCross(int padding, int mX, int mY, int mWidth, int mHeight, int mForceX, int mForceY, ref int cmX, ref int cmY)
        {
            mWidth += padding * 2;
            mHeight += padding * 2;
            float num = (float)(Math.Abs(mForceX) + 1);
            float num2 = (float)(Math.Abs(mForceY) + 1);
            float num3 = 0f;
            float num4 = 0f;
            if (num2 / num > (float)mHeight / (float)mWidth)
            {
                num3 = num * (float)(mHeight / 2) / num2;
                num4 = (float)(mHeight / 2);
            }
            else
            {
                num3 = (float)(mWidth / 2);
                num4 = num2 * (float)(mWidth / 2) / num;
            }
            if (mForceX > 0)
            {
                cmX = mX + (int)num3;
            }
            else
            {
                cmX = mX - (int)num3;
            }
            if (mForceY > 0)
            {
                cmY = mY + (int)num4;
                return;
            }
            cmY = mY - (int)num4;
        }

        /// <summary>
        /// Draws a three-segment connector: down at AX to the midpoint in Y, across to BX, then
        /// down to BY. Each vertical segment reaches one pixel past the middle one so the joints
        /// meet (e.g. AY 0 and BY 10 give verticals 0–6 and 4–10, with the middle at 5). When BY −
        /// AY is odd, the middle segment's ends differ by 1 in Y.
        /// </summary>
        public static void DrawRectangleLine(Graphics g, Pen LinePen, int AX, int AY, int BX, int BY)
        {
            int num = AX;
            int num2 = AY + (BY - AY) / 2;
            int num3 = BX;
            int num4 = BY - (BY - AY) / 2;
            g.DrawLine(LinePen, AX, AY, num, num2 + 1);
            g.DrawLine(LinePen, num, num2, num3, num4);
            g.DrawLine(LinePen, num3, num4 - 1, BX, BY);
        }

        /// <summary>
        /// A Bezier whose control points lie |BY − AY| below A and above B, so it leaves A heading
        /// down and enters B from above.
        /// </summary>
        public static void DrawRectangleLine1(Graphics g, Pen LinePen, int AX, int AY, int BX, int BY)
        {
            int num = Math.Abs(BY - AY);
            g.DrawBezier(LinePen, (float)AX, (float)AY, (float)AX, (float)(AY + num), (float)BX, (float)(BY - num), (float)BX, (float)BY);
        }

        /// <summary>
        /// Connects two boxes given by centre, width and height with one Bezier. The boxes are
        /// first ordered so that num… is the left box, and flag records that the order was swapped.
        /// Both branches draw from B's edge to A's edge, so a pen's start cap always lands on box
        /// B.
        /// </summary>
        public static void DrawRectangleLine(Graphics g, Pen LinePen, int vAX, int vAY, int vAW, int vAH, int vBX, int vBY, int vBW, int vBH)
        {
            bool flag = false;
            int num;
            int num2;
            int num3;
            int num4;
            int num5;
            int num6;
            int num7;
            int num8;
            if (vAX < vBX)
            {
                num = vAX;
                num2 = vAY;
                num3 = vAW;
                num4 = vAH;
                num5 = vBX;
                num6 = vBY;
                num7 = vBW;
                num8 = vBH;
            }
            else
            {
                num = vBX;
                num2 = vBY;
                num3 = vBW;
                num4 = vBH;
                num5 = vAX;
                num6 = vAY;
                num7 = vAW;
                num8 = vAH;
                flag = true;
            }
            // If the left box's right edge passes the right box's left edge, the boxes overlap
            // horizontally. The curve then joins their facing top and bottom edges, with control
            // points at the middle Y.
            if (num + num3 / 2 > num5 - num7 / 2)
            {
                if (num2 < num6)
                {
                    num2 += num4 / 2;
                    num6 -= num8 / 2;
                }
                else
                {
                    num2 -= num4 / 2;
                    num6 += num8 / 2;
                }
                int num9 = num2 + (num6 - num2) / 2;
                int num10 = num;
                int num11 = num9;
                int num12 = num5;
                int num13 = num9;
                if (flag)
                {
                    g.DrawBezier(LinePen, (float)num, (float)num2, (float)num10, (float)num11, (float)num12, (float)num13, (float)num5, (float)num6);
                    return;
                }
                g.DrawBezier(LinePen, (float)num5, (float)num6, (float)num12, (float)num13, (float)num10, (float)num11, (float)num, (float)num2);
                return;
            }
            else
            {
                // If the Y ranges overlap instead, the curve joins the left box's right edge to
                // the right box's left edge, with control points at the middle X. For example, A
                // at (0,0) and B at (100,10), both 40×20, join x = 20 to x = 80 with controls at x
                // = 50.
                if (num2 + num4 / 2 > num6 - num8 / 2 && num2 - num4 / 2 < num6 + num8 / 2)
                {
                    num += num3 / 2;
                    num5 -= num7 / 2;
                    int num14 = num + (num5 - num) / 2;
                    int num15 = num14;
                    int num16 = num2;
                    int num17 = num14;
                    int num18 = num6;
                    if (flag)
                    {
                        g.DrawBezier(LinePen, (float)num, (float)num2, (float)num15, (float)num16, (float)num17, (float)num18, (float)num5, (float)num6);
                        return;
                    }
                    g.DrawBezier(LinePen, (float)num5, (float)num6, (float)num17, (float)num18, (float)num15, (float)num16, (float)num, (float)num2);
                    return;
                }
                else
                {
                    // When the boxes overlap on neither axis, the larger gap decides the sides: a
                    // wider horizontal gap joins the side edges, otherwise the top and bottom
                    // edges are joined. The gaps are measured from the edges facing each other,
                    // and this branch handles the right box lying below.
                    if (num2 < num6)
                    {
                        if (Math.Abs(num + num3 / 2 - (num5 - num7 / 2)) > Math.Abs(num2 + num4 / 2 - (num6 - num8 / 2)))
                        {
                            num += num3 / 2;
                            num5 -= num7 / 2;
                            int num14 = num + (num5 - num) / 2;
                            int num15 = num14;
                            int num16 = num2;
                            int num17 = num14;
                            int num18 = num6;
                            if (flag)
                            {
                                g.DrawBezier(LinePen, (float)num, (float)num2, (float)num15, (float)num16, (float)num17, (float)num18, (float)num5, (float)num6);
                                return;
                            }
                            g.DrawBezier(LinePen, (float)num5, (float)num6, (float)num17, (float)num18, (float)num15, (float)num16, (float)num, (float)num2);
                            return;
                        }
                        else
                        {
                            num2 += num4 / 2;
                            num6 -= num8 / 2;
                            int num19 = num2 + (num6 - num2) / 2;
                            int num20 = num;
                            int num21 = num19;
                            int num22 = num5;
                            int num23 = num19;
                            if (flag)
                            {
                                g.DrawBezier(LinePen, (float)num, (float)num2, (float)num20, (float)num21, (float)num22, (float)num23, (float)num5, (float)num6);
                                return;
                            }
                            g.DrawBezier(LinePen, (float)num5, (float)num6, (float)num22, (float)num23, (float)num20, (float)num21, (float)num, (float)num2);
                            return;
                        }
                    }
                    else
                    {
                        // The mirror case, with the right box above the left one: the vertical gap
                        // is measured from the left box's top to the right box's bottom.
                        if (Math.Abs(num + num3 / 2 - (num5 - num7 / 2)) > Math.Abs(num2 - num4 / 2 - (num6 + num8 / 2)))
                        {
                            num += num3 / 2;
                            num5 -= num7 / 2;
                            int num14 = num + (num5 - num) / 2;
                            int num15 = num14;
                            int num16 = num2;
                            int num17 = num14;
                            int num18 = num6;
                            if (flag)
                            {
                                g.DrawBezier(LinePen, (float)num, (float)num2, (float)num15, (float)num16, (float)num17, (float)num18, (float)num5, (float)num6);
                                return;
                            }
                            g.DrawBezier(LinePen, (float)num5, (float)num6, (float)num17, (float)num18, (float)num15, (float)num16, (float)num, (float)num2);
                            return;
                        }
                        else
                        {
                            num2 -= num4 / 2;
                            num6 += num8 / 2;
                            int num19 = num2 + (num6 - num2) / 2;
                            int num20 = num;
                            int num21 = num19;
                            int num22 = num5;
                            int num23 = num19;
                            if (flag)
                            {
                                g.DrawBezier(LinePen, (float)num, (float)num2, (float)num20, (float)num21, (float)num22, (float)num23, (float)num5, (float)num6);
                                return;
                            }
                            g.DrawBezier(LinePen, (float)num5, (float)num6, (float)num22, (float)num23, (float)num20, (float)num21, (float)num, (float)num2);
                        }
                    }
                }
            }
        }

        private static Pen LinePen;

        private static Pen LinePen1;
    }
}
