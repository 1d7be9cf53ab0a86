/*
 * Drawing helpers for text, rectangles, lines and bitmaps, all drawing on one shared static
 * Graphics. Init must run before any text is drawn, because it creates the font cache and the
 * three alignment formats. SetObject must run before any drawing, since every helper uses g. Text
 * fonts are created on first use and cached by family and size, while brushes and pens are made
 * and disposed on each call.
 */
namespace n_SG
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    // 绘图辅助, 在当前的 Graphics 上绘制.
    public static partial class SG
    {
        /// <summary>
        /// Shared by every nested class and replaced on each SetObject call; it stays null until
        /// the first call.
        /// </summary>
        public static Graphics g;

        public static void Init()
        {
            MString.Init();
        }

        // 设置绘图对象.
        public static void SetObject(Graphics graphics)
        {
            g = graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        }

        // 以 (cx, cy) 为中心缩放.
        public static void Scale(float cx, float cy, float s)
        {
            // Transforms are prepended, so a point is moved by -c, then scaled, then moved back,
            // and (cx, cy) stays fixed. For example, Scale(100, 100, 2) maps (150, 100) through
            // (50, 0) and (100, 0) to (200, 100).
            g.TranslateTransform(cx, cy);
            g.ScaleTransform(s, s);
            g.TranslateTransform(-cx, -cy);
        }

        // 平移.
        public static void Transfer(float dx, float dy)
        {
            // Adds to the transform already on g rather than replacing it.
            g.TranslateTransform(dx, dy);
        }

        // 文字, y 为文字的垂直中心.
        public static partial class MString
        {
            static string DefaultFamily;
            static string OtherFamily;
            static bool UseDefault;
            static Dictionary<string, Font> FontList;
            /// <summary>
            /// The index is the align value: 0 near, 1 center, 2 far; every format is centered
            /// vertically.
            /// </summary>
            static StringFormat[] Format;

            internal static void Init()
            {
                DefaultFamily = FontFamily.GenericSansSerif.Name;
                OtherFamily = FontFamily.GenericSansSerif.Name;
                UseDefault = true;
                FontList = new Dictionary<string, Font>();
                Format = new StringFormat[3];
                StringAlignment[] a = { StringAlignment.Near, StringAlignment.Center, StringAlignment.Far };
                for (int i = 0; i < 3; i++)
                {
                    Format[i] = new StringFormat();
                    Format[i].Alignment = a[i];
                    Format[i].LineAlignment = StringAlignment.Center;
                }
            }

            // 添加字体, isDefault 为真时作为默认字体, 否则作为另一字体.
            public static void AddNewFont(string family, bool isDefault)
            {
                if (isDefault)
                {
                    // Only records the name; the Font itself is created later in GetFont.
                    DefaultFamily = family;
                }
                else
                {
                    OtherFamily = family;
                }
            }

            // 选择默认字体 (true) 或另一字体 (false).
            public static void SetDefultFont(bool isDefault)
            {
                // Takes effect on the next GetFont call. Cache keys include the family, so
                // switching back reuses the fonts already made.
                UseDefault = isDefault;
            }

            public static void DrawAtLeft(string text, Color c, float size, float x, float y)
            {
                Draw(text, c, size, x, y, 0);
            }

            public static void DrawAtCenter(string text, Color c, float size, float x, float y)
            {
                Draw(text, c, size, x, y, 1);
            }

            public static void DrawAtRight(string text, Color c, float size, float x, float y)
            {
                Draw(text, c, size, x, y, 2);
            }

            static void Draw(string text, Color c, float size, float x, float y, int align)
            {
                using (SolidBrush b = new SolidBrush(c))
                {
                    // The cached font is not disposed here, only the brush.
                    g.DrawString(text, GetFont(size), b, x, y, Format[align]);
                }
            }

            internal static Font GetFont(float size)
            {
                string family = UseDefault ? DefaultFamily : OtherFamily;
                // For example, family "Arial" and size 12.5 give the key "Arial/12.5", so each
                // family and size pair gets one Font.
                string key = family + "/" + size;
                Font f;
                if (!FontList.TryGetValue(key, out f))
                {
                    // Nothing in this class removes or disposes cached fonts.
                    f = new Font(family, size);
                    FontList[key] = f;
                }
                return f;
            }
        }

        public static partial class MRectangle
        {
            public static void Fill(Color c, float x, float y, float w, float h)
            {
                using (SolidBrush b = new SolidBrush(c))
                {
                    g.FillRectangle(b, x, y, w, h);
                }
            }

            public static void Draw(Color c, float penW, float x, float y, float w, float h)
            {
                using (Pen p = new Pen(c, penW))
                {
                    g.DrawRectangle(p, x, y, w, h);
                }
            }
        }

        public static partial class MLine
        {
            public static void Draw(Color c, float penW, float x1, float y1, float x2, float y2)
            {
                using (Pen p = new Pen(c, penW))
                {
                    g.DrawLine(p, x1, y1, x2, y2);
                }
            }
        }

        public static partial class MBitmap
        {
            public static void Draw(Bitmap b, float x, float y)
            {
                // Passing the pixel width and height draws the bitmap at its pixel size, whatever
                // its resolution setting.
                g.DrawImage(b, x, y, b.Width, b.Height);
            }
        }
    }
}
