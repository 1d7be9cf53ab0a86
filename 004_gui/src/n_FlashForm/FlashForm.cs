/*
 * A modal message dialog laid out with FormSet. Run shows a text in a read-only scrolling box, or
 * drops the message when isShowMes is false.
 */
using System;
using System.Windows.Forms;
using n_FormSet;

namespace n_FlashForm
{
	/// <summary>
	/// 提示信息窗体, 显示一条消息
	/// </summary>
	public class FlashForm : Form
	{
		// 为false时不弹出提示(生成代码保存文件期间)
		public bool isShowMes;

		private TextBox textBoxMes;

		public FlashForm()
		{
			isShowMes = true;
			FormSet.Init(this, "提示", 420, 150);
			textBoxMes = FormSet.Add(this, new TextBox(), "textBoxMes", null, 10, 10, 400, 140);
			textBoxMes.Multiline = true;
			textBoxMes.ReadOnly = true;
			textBoxMes.ScrollBars = ScrollBars.Vertical;
		}

		// 显示一条提示信息
		public void Run(string Mes)
		{
			if (!isShowMes) return;
			// Newlines become CRLF so the box breaks lines; ShowDialog blocks until the dialog is
			// closed.
			textBoxMes.Text = Mes.Replace("\r", "").Replace("\n", "\r\n");
			this.ShowDialog();
		}
	}
}
