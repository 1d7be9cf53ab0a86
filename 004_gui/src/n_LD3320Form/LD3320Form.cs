/*
 * Simulates a voice recognition module. Clicking the button copies the chosen sentence index into
 * Data for the simulator to read. Run and the constructor reset Data to -1, and closing only hides
 * the form.
 */
using System;
using System.Windows.Forms;
using n_FormSet;

namespace n_LD3320Form
{
	/// <summary>
	/// 仿真LD3320语音识别模块: 用户点击"识别"即模拟识别出一条语句, 仿真程序读取其序号, 读取后为-1
	/// </summary>
	public class LD3320Form : Form
	{
		public int Data;

		private NumericUpDown numericIndex;

		public LD3320Form()
		{
			Data = -1;
			FormSet.Init(this, "仿真语音识别", 300, 45);
			numericIndex = FormSet.Add(this, new NumericUpDown(), "numericIndex", "语句序号", 10, 10, 280, 25);
			numericIndex.Maximum = 255;
			Button ok = (Button)this.AcceptButton;
			ok.Text = "识别";
			// None keeps the form open after each click, so several sentences can be recognised in
			// a row.
			ok.DialogResult = DialogResult.None;
			ok.Click += new EventHandler(ButtonOKClick);
			this.FormClosing += new FormClosingEventHandler(LD3320FormFormClosing);
		}

		//仿真开始时显示
		public void Run()
		{
			Data = -1;
			this.Show();
		}

		void ButtonOKClick(object sender, EventArgs e)
		{
			Data = (int)numericIndex.Value;
		}

		void LD3320FormFormClosing(object sender, FormClosingEventArgs e)
		{
			this.Visible = false;
			e.Cancel = true;
		}
	}
}
