/*
 * Adds drawing helpers to the shared SG canvas g: rotating the canvas about a point, drawing or
 * filling circles given by centre and radius, and measuring or drawing wrapped text. Measuring
 * uses its own off-screen Graphics, so it does not depend on g.
 */
using System;
using System.Drawing;

namespace n_SG
{
    //图形界面(004)用到的SG绘图扩展: 旋转, 圆, 文字区域
    public static partial class SG
    {
        //以(x,y)为中心把当前画布旋转angle度(顺时针)
        public static void Rotate(float x, float y, float angle)
        {
            // Translating, rotating, then translating back makes the rotation pivot on (x,y). The
            // change stays on g until something resets its transform.
            g.TranslateTransform(x, y);
            g.RotateTransform(angle);
            g.TranslateTransform(-x, -y);
        }

        public static class MCircle
        {
            //以(x,y)为圆心, r为半径画圆
            public static void Draw(Color c, float width, float x, float y, float r)
            {
                using(Pen p = new Pen(c, width)) {
                    // Centre and radius become a bounding box: centre (10,10) with r=5 gives the
                    // box (5,5,10,10).
                    g.DrawEllipse(p, x - r, y - r, r * 2, r * 2);
                }
            }
            public static void Fill(Color c, float x, float y, float r)
            {
                using(SolidBrush b = new SolidBrush(c)) {
                    g.FillEllipse(b, x - r, y - r, r * 2, r * 2);
                }
            }
        }

        public static partial class MString
        {
            static Graphics MeasureG;

            //测量字符串在最大宽度MaxWidth内换行后的尺寸
            public static void MeasureSize(string s, float size, int MaxWidth, ref int w, ref int h)
            {
                if(MeasureG == null) {
                    // Created once from a 1×1 bitmap and reused on every later call.
                    MeasureG = Graphics.FromImage(new Bitmap(1, 1));
                }
                SizeF sz = MeasureG.MeasureString(s, GetFont(size), MaxWidth);
                // Both sizes are rounded up, so a width of 12.2 becomes 13.
                w = (int)Math.Ceiling(sz.Width);
                h = (int)Math.Ceiling(sz.Height);
            }
            //在矩形区域内绘制字符串(自动换行)
            public static void DrawAtRectangle(string s, Color c, float size, int x, int y, int w, int h)
            {
                using(SolidBrush b = new SolidBrush(c)) {
                    // The rectangle is one pixel larger than w×h each way, so w=100 gives 101.
                    g.DrawString(s, GetFont(size), b, new RectangleF(x, y, w + 1, h + 1));
                }
            }
        }
    }
}
