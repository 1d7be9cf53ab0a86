/*
 * Parses a list of key=value items into two parallel arrays held in static state, replacing
 * whatever the previous SetValue stored, and looks keys up by exact match.
 */
namespace n_ValueSet
{
	//键值对字符串的读取, 格式: key1=value1,key2=value2,
	public static class ValueSet
	{
		static string[] Keys = new string[0];
		static string[] Values = new string[0];

		public static void SetValue(string text)
		{
			if(text == null) {
				text = "";
			}
			// Commas, semicolons and newlines all separate items. "a=1, b = 2,c" gives keys a, b,
			// c with values "1", "2" and "", since only the first '=' splits and both sides are
			// trimmed.
			string[] items = text.Split(new char[] { ',', ';', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
			Keys = new string[items.Length];
			Values = new string[items.Length];
			for(int i = 0; i < items.Length; i++) {
				int k = items[i].IndexOf('=');
				if(k == -1) {
					Keys[i] = items[i].Trim();
					Values[i] = "";
				}
				else {
					Keys[i] = items[i].Remove(k).Trim();
					Values[i] = items[i].Remove(0, k + 1).Trim();
				}
			}
		}

		//不存在时返回 null
		public static string GetValue(string key)
		{
			// Linear search, so with duplicate keys the first wins; a key written without '='
			// returns "" rather than null.
			for(int i = 0; i < Keys.Length; i++) {
				if(Keys[i] == key) {
					return Values[i];
				}
			}
			return null;
		}
	}
}
