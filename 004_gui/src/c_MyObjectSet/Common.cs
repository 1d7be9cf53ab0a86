/*
 * Converts a Font to the text "name size style" and back. The size uses the invariant culture so
 * the decimal point is a dot in every locale.
 */
using System.Drawing;
using System.Globalization;

namespace c_MyObjectSet
{
	//字体和字符串互相转换, 格式: 字体名称 字号 样式编号
	public static class Common
	{
		public static string GetStringFromFont(Font f)
		{
			return f.Name + " " + f.Size.ToString(CultureInfo.InvariantCulture) + " " + (int)f.Style;
		}

		public static Font GetFontFromString(string s)
		{
			s = s.Trim();
			// Splitting at the last two spaces lets font names contain spaces: "Courier New 10.5
			// 1" gives name "Courier New", size 10.5 and style 1.
			int i2 = s.LastIndexOf(' ');
			int i1 = s.LastIndexOf(' ', i2 - 1);
			string name = s.Remove(i1);
			float size = float.Parse(s.Substring(i1 + 1, i2 - i1 - 1), CultureInfo.InvariantCulture);
			FontStyle style = (FontStyle)int.Parse(s.Remove(0, i2 + 1));
			return new Font(name, size, style);
		}
	}
}
