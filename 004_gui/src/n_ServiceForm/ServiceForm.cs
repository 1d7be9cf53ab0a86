/*
 * Empty centred window titled for services, with no controls or behaviour added.
 */
using System;
using System.Windows.Forms;

namespace n_ServiceForm
{
	/// <summary>
	/// 服务窗体 (G.ServiceBox)
	/// </summary>
	public class ServiceForm : Form
	{
		public ServiceForm()
		{
			this.Text = "服务";
			this.StartPosition = FormStartPosition.CenterScreen;
		}
	}
}
