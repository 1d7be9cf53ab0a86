/*
 * Defines an empty centred form titled for push messages.
 */
using System;
using System.Windows.Forms;

namespace n_PushForm
{
	/// <summary>
	/// 推送消息窗体 (G.PushBox)
	/// </summary>
	public class PushForm : Form
	{
		public PushForm()
		{
			this.Text = "推送消息";
			this.StartPosition = FormStartPosition.CenterScreen;
		}
	}
}
