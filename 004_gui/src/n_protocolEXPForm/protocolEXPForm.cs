/*
 * Modal editor for a comma-separated list of byte values, returned as an "@WORD [..]" expression.
 * Run pre-fills the text from the old expression. It keeps reopening the dialog until every item
 * parses in range or the user cancels, which returns null.
 */
using System;
using System.Windows.Forms;
using n_FormSet;

namespace n_protocolEXPForm
{
	/// <summary>
	/// 协议数据编辑窗体: 编辑一组字节数据, 返回 "@WORD [字节,字节,...]"
	/// </summary>
	public class protocolEXPForm : Form
	{
		private TextBox textBoxData;

		public protocolEXPForm()
		{
			FormSet.Init(this, "协议数据", 400, 45);
			textBoxData = FormSet.Add(this, new TextBox(), "textBoxData", "数据(逗号分隔)", 10, 10, 380, 25);
		}

		// Value: 当前参数, 如 "@WORD [1,2,3]", 没有时为null
		public string Run(string Value)
		{
			string old = "";
			if (Value != null && Value.IndexOf('[') != -1) {
				// Keeps what follows the first '[' and strips trailing ']' characters: "@WORD
				// [1,2,3]" gives "1,2,3".
				old = Value.Remove(0, Value.IndexOf('[') + 1).TrimEnd(']');
			}
			textBoxData.Text = old;
			while (this.ShowDialog() == DialogResult.OK) {
				// Spaces are removed and items keep their written form: " 0x1F, 7" returns "@WORD
				// [0x1F,7]". An empty item, such as the middle of "1,,2", fails to parse and is
				// rejected.
				string[] cut = textBoxData.Text.Replace(" ", "").Split(',');
				bool ok = true;
				foreach (string c in cut) {
					int v;
					bool hex = c.StartsWith("0x") || c.StartsWith("0X");
					if (!(hex? int.TryParse(c.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out v): int.TryParse(c, out v)) || v < 0 || v > 255) {
						ok = false;
					}
				}
				if (ok) {
					return "@WORD [" + string.Join(",", cut) + "]";
				}
				MessageBox.Show("每个数据必须是0到255之间的数字, 用逗号分隔");
			}
			return null;
		}
	}
}
