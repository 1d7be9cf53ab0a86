/*
 * A form titled for code output and centred on screen; it adds no controls of its own.
 */
using System;
using System.Windows.Forms;

namespace n_CodeOutForm
{
	/// <summary>
	/// 代码输出窗体 (G.CodeBox)
	/// </summary>
	public class CodeForm : Form
	{
		public CodeForm()
		{
			this.Text = "代码输出";
			this.StartPosition = FormStartPosition.CenterScreen;
		}
	}
}
