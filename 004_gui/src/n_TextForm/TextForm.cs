/*
 * Modal multiline editor for a variable's initial value that converts line endings in both
 * directions.
 */
using System;
using System.Windows.Forms;
using n_FormSet;

namespace n_TextForm
{
	/// <summary>
	/// 变量初始值编辑窗体
	/// </summary>
	public class TextForm : Form
	{
		private TextBox textBoxValue;

		public TextForm()
		{
			FormSet.Init(this, "设置初始值", 400, 180);
			textBoxValue = FormSet.Add(this, new TextBox(), "textBoxValue", null, 10, 10, 380, 160);
			textBoxValue.Multiline = true;
			textBoxValue.AcceptsReturn = true;
			textBoxValue.ScrollBars = ScrollBars.Vertical;
		}

		// 编辑初始值, 取消时返回null
		public string Run(string Value)
		{
			// Value must not be null. Stored text uses bare \n but the TextBox needs \r\n to show
			// line breaks; the result has every \r removed again, so "a\nb" round-trips unchanged.
			textBoxValue.Text = Value.Replace("\n", "\r\n");
			if (this.ShowDialog() != DialogResult.OK) {
				return null;
			}
			return textBoxValue.Text.Replace("\r", "");
		}
	}
}
