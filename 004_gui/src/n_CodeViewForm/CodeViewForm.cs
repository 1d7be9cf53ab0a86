/*
 * A read-only, non-wrapping monospaced text box fills the form and shows generated code.
 * SetSysText loads the text and ResetSim scrolls back to the top. Closing the window hides it, so
 * the same instance and its text can be shown again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace n_CodeViewForm
{
	/// <summary>
	/// 显示用户python程序编译后生成的系统代码
	/// </summary>
	public class CodeViewForm : Form
	{
		private TextBox textBoxCode;

		public CodeViewForm()
		{
			this.Text = "生成的代码";
			this.ClientSize = new Size(600, 500);
			this.StartPosition = FormStartPosition.CenterScreen;
			textBoxCode = new TextBox();
			textBoxCode.Name = "textBoxCode";
			textBoxCode.Multiline = true;
			textBoxCode.ReadOnly = true;
			textBoxCode.ScrollBars = ScrollBars.Both;
			textBoxCode.WordWrap = false;
			textBoxCode.Font = new Font(FontFamily.GenericMonospace, 10f);
			textBoxCode.Dock = DockStyle.Fill;
			this.Controls.Add(textBoxCode);
			this.FormClosing += new FormClosingEventHandler(CodeViewFormFormClosing);
		}

		//设置编译后的代码
		public void SetSysText(string Text)
		{
			// Line ends are normalised to CRLF, which the multiline TextBox needs to break lines:
			// "a\r\nb" and "a\nb" both become "a\r\nb".
			textBoxCode.Text = Text.Replace("\r", "").Replace("\n", "\r\n");
		}

		//仿真开始: 回到代码开头, 清除选中
		public void ResetSim()
		{
			textBoxCode.SelectionStart = 0;
			textBoxCode.SelectionLength = 0;
			textBoxCode.ScrollToCaret();
		}

		void CodeViewFormFormClosing(object sender, FormClosingEventArgs e)
		{
			this.Visible = false;
			e.Cancel = true;
		}
	}
}
