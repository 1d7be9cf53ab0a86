/*
 * Dialog for a user function's signature. Run splits the current signature into the fields and
 * shows the form again after each invalid OK, until the input passes or the user cancels. It then
 * rebuilds a space-separated string.
 */
using System;
using System.Windows.Forms;
using n_FormSet;

namespace n_UserFuncEXPForm
{
	/// <summary>
	/// 自定义函数编辑窗体: 返回类型, 函数名称和参数 (每个参数: 类型 名称)
	/// 返回 "返回类型 名称 参数类型 参数名 ...", 作为事件响应函数时前面加 "*"; 取消返回null
	/// </summary>
	public class UserFuncEXPForm : Form
	{
		private ComboBox comboBoxType;
		private TextBox textBoxName;
		private TextBox textBoxArgs;
		private CheckBox checkBoxEvent;

		public UserFuncEXPForm()
		{
			FormSet.Init(this, "自定义函数", 400, 140);
			comboBoxType = FormSet.Add(this, new ComboBox(), "comboBoxType", "返回类型", 10, 10, 380, 25);
			comboBoxType.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxType.Items.AddRange(new object[] { "?void", "?int32", "?bool", "?fix" });
			textBoxName = FormSet.Add(this, new TextBox(), "textBoxName", "函数名称", 10, 40, 380, 25);
			textBoxArgs = FormSet.Add(this, new TextBox(), "textBoxArgs", "参数", 10, 70, 380, 25);
			checkBoxEvent = FormSet.Add(this, new CheckBox(), "checkBoxEvent", null, 10, 105, 380, 25);
			checkBoxEvent.Text = "作为事件响应函数";
		}

		// UserName: "返回类型 名称 参数类型 参数名 ..."
		public string Run(string UserName)
		{
			string[] cut = UserName.Split(' ');
			// An unknown or "*"-prefixed type leaves no selection, so the first entry, "?void", is
			// used.
			comboBoxType.SelectedItem = cut[0];
			if (comboBoxType.SelectedIndex < 0) comboBoxType.SelectedIndex = 0;
			textBoxName.Text = cut.Length > 1? cut[1]: "";
			// The remaining words are the parameters: "?int32 f ?bool a" gives name f and
			// arguments "?bool a".
			textBoxArgs.Text = cut.Length > 2? string.Join(" ", cut, 2, cut.Length - 2): "";
			checkBoxEvent.Checked = false;
			while (this.ShowDialog() == DialogResult.OK) {
				string name = textBoxName.Text.Trim();
				string[] args = textBoxArgs.Text.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				// Valid when the name is non-empty with no inner space and the parameters form
				// type–name pairs whose types start with "?". For example, "?int32 a b" fails
				// because the count is odd.
				bool ok = name != "" && name.IndexOf(' ') == -1 && args.Length % 2 == 0;
				for (int i = 0; i < args.Length; i += 2) {
					ok &= args[i].StartsWith("?");
				}
				if (ok) {
					string r = comboBoxType.SelectedItem + " " + name + (args.Length > 0? " " + string.Join(" ", args): "");
					// A leading "*" marks the event option; the check box is reset on every Run
					// because a "*" in the input is not read back.
					return checkBoxEvent.Checked? "*" + r: r;
				}
				MessageBox.Show("请输入函数名称; 参数写成 \"类型 名称\" 的形式, 如: ?int32 数值");
			}
			return null;
		}
	}
}
