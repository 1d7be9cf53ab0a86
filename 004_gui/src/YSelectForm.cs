/*
 * Modal dialog that picks one of 128 numbered entries (0 to 127) for each of two channels. It
 * returns the two selected item texts joined by '*', or null when cancelled.
 */
using System;
using System.Windows.Forms;
using n_FormSet;

namespace n_YSelectForm
{
	/// <summary>
	/// MIDI音色选择窗体: 为通道1和通道2各选择一个音色 (0-127, 不选表示不设置)
	/// 返回格式: "音色号 名称*音色号 名称"
	/// </summary>
	public class YSelectForm : Form
	{
		private ComboBox comboBox1;
		private ComboBox comboBox2;

		public YSelectForm()
		{
			FormSet.Init(this, "选择音色", 300, 75);
			comboBox1 = FormSet.Add(this, new ComboBox(), "comboBox1", "通道1音色", 10, 10, 280, 25);
			comboBox2 = FormSet.Add(this, new ComboBox(), "comboBox2", "通道2音色", 10, 45, 280, 25);
			comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox2.DropDownStyle = ComboBoxStyle.DropDownList;
			// Index 0 is an empty entry meaning no choice, so the text for number n sits at index
			// n+1.
			comboBox1.Items.Add("");
			comboBox2.Items.Add("");
			for (int i = 0; i < 128; i++) {
				comboBox1.Items.Add(i + " 音色" + i);
				comboBox2.Items.Add(i + " 音色" + i);
			}
			comboBox1.SelectedIndex = 0;
			comboBox2.SelectedIndex = 0;
		}

		public string Run()
		{
			if (this.ShowDialog() != DialogResult.OK) {
				return null;
			}
			// Example: nothing chosen on channel 1 and number 5 on channel 2 gives "*5 音色5".
			return comboBox1.SelectedItem + "*" + comboBox2.SelectedItem;
		}
	}
}
