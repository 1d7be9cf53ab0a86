// STAND-IN for the outside library NPinyin (Chinese characters -> pinyin), which no package
// registry available here serves. GUIcoder.GetPinYin uses it to turn Chinese event names into
// python identifiers. This stand-in knows no pinyin table: it keeps ASCII letters/digits as they
// are and writes every other character as "u" + its hex code, each word separated by a space
// (NPinyin separates the syllables of a phrase by spaces), so the names stay distinct and valid.
using System.Text;

namespace NPinyin
{
	public static class Pinyin
	{
		public static string GetPinyin(string text)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < text.Length; i++) {
				char c = text[i];
				if (c < 128) {
					sb.Append(c);
				}
				else {
					if (sb.Length > 0 && sb[sb.Length - 1] != ' ') sb.Append(' ');
					sb.Append("u" + ((int)c).ToString("x4"));
					if (i < text.Length - 1) sb.Append(' ');
				}
			}
			return sb.ToString();
		}
	}
}
