/*
 * Edits a key name and a repeat interval held together as one space-separated string. Run fills
 * the controls from that string and returns the new string, or null on cancel or when no key is
 * set.
 */
using System;
using System.Windows.Forms;
using n_FormSet;

namespace n_KeyboardForm
{
	/// <summary>
	/// 电脑键盘模块设置窗体: 监控的按键和按住时的触发间隔(毫秒)
	/// 扩展参数格式: "按键 间隔", 如 "A 200"
	/// </summary>
	public class KeyboardForm : Form
	{
		private TextBox textBoxKey;
		private NumericUpDown numericTick;

		public KeyboardForm()
		{
			FormSet.Init(this, "按键设置", 300, 75);
			textBoxKey = FormSet.Add(this, new TextBox(), "textBoxKey", "按键", 10, 10, 280, 25);
			textBoxKey.ReadOnly = true;
			textBoxKey.KeyDown += new KeyEventHandler(TextBoxKeyKeyDown);
			numericTick = FormSet.Add(this, new NumericUpDown(), "numericTick", "间隔(毫秒)", 10, 45, 280, 25);
			numericTick.Maximum = 100000;
		}

		public string Run(string Value)
		{
			string[] cut = Value.Split(' ');
			textBoxKey.Text = cut[0];
			// Without a second part, as in "A", the interval starts at 0.
			numericTick.Value = cut.Length > 1? int.Parse(cut[1]): 0;
			if (this.ShowDialog() != DialogResult.OK || textBoxKey.Text == "") {
				return null;
			}
			return textBoxKey.Text + " " + numericTick.Value;
		}

		//在按键框中按下的键即为监控的按键
		void TextBoxKeyKeyDown(object sender, KeyEventArgs e)
		{
			// Typing is suppressed, so the box holds only the key name, e.g. F5.
			textBoxKey.Text = e.KeyCode.ToString();
			e.SuppressKeyPress = true;
		}
	}
}
