/*
 * Empty centred window titled for screen settings; it adds no controls or behaviour of its own.
 */
using System;
using System.Windows.Forms;

namespace n_ScreenSetForm
{
	/// <summary>
	/// 屏幕设置窗体 (G.ScreenSetBox)
	/// </summary>
	public class ScreenSetForm : Form
	{
		public ScreenSetForm()
		{
			this.Text = "屏幕设置";
			this.StartPosition = FormStartPosition.CenterScreen;
		}
	}
}
