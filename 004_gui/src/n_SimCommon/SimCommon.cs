/*
 * Builds bitmap fonts for an LCD simulation by drawing each character with a system font onto a
 * small black bitmap and reading back the lit pixels. Results are cached per character, so each
 * glyph is rendered once. ASCII glyphs are 8 wide (one byte per row) and Chinese glyphs 16 wide
 * (two bytes per row), both 16 rows tall.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;

namespace n_SimCommon
{
	//液晶仿真用的点阵字库: 8x16 ASCII 和 16x16 汉字, 由系统字体即时生成
	//每行从左到右, 最高位为最左边的点
	public static class SimCommon
	{
		static Dictionary<char, byte[]> AsciiList = new Dictionary<char, byte[]>();
		static Dictionary<char, byte[]> HzkList = new Dictionary<char, byte[]>();

		//ASCII字符c第row行(0-15)的8个点
		public static byte GetAscii(char c, int row)
		{
			byte[] b;
			if(!AsciiList.TryGetValue(c, out b)) {
				b = Render(c, 8);
				AsciiList[c] = b;
			}
			return b[row];
		}

		//汉字c的第index字节(0-31), 每行2字节: 左半, 右半
		public static byte GetHzk(char c, int index)
		{
			byte[] b;
			if(!HzkList.TryGetValue(c, out b)) {
				b = Render(c, 16);
				HzkList[c] = b;
			}
			return b[index];
		}

		//把字符画到 width x 16 的位图上, 再按行取出点阵
		static byte[] Render(char c, int width)
		{
			int bpr = width / 8;
			byte[] result = new byte[16 * bpr];
			using(Bitmap bmp = new Bitmap(width, 16))
			using(Graphics g = Graphics.FromImage(bmp))
			using(Font f = new Font("宋体", width == 8? 11f: 12f, GraphicsUnit.Pixel)) {
				g.Clear(Color.Black);
				g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
				StringFormat sf = StringFormat.GenericTypographic;
				SizeF sz = g.MeasureString(c.ToString(), f, 100, sf);
				// Centres the glyph in the cell using the measured string size.
				g.DrawString(c.ToString(), f, Brushes.White, (width - sz.Width) / 2, (16 - sz.Height) / 2, sf);
				for(int y = 0; y < 16; y++) {
					for(int x = 0; x < width; x++) {
						if(bmp.GetPixel(x, y).R > 127) {
							// Pixel x goes to byte x/8 of its row at bit 7-(x%8): x=10 in a
							// 16-wide cell sets 0x20 in byte 1 of that row.
							result[y * bpr + x / 8] |= (byte)(0x80 >> (x % 8));
						}
					}
				}
			}
			return result;
		}
	}
}
