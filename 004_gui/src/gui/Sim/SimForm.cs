/*
 * Window for the simulation: a SimPanel for the scene and a list of object names docked on the
 * right, with selection kept in step both ways. Other code maintains the name list through Clear,
 * Add and Remove. Closing only hides the form, so the same instance and its panel survive to be
 * shown again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using n_SimPanel;

namespace n_SimForm
{
	/// <summary>
	/// 仿真窗体: 左侧是仿真场景面板, 右侧是场景中的对象名称列表
	/// </summary>
	public class SimForm : Form
	{
		public delegate void D_Simlate();
		public static D_Simlate Simlate;	//自动运行模式下首次点击仿真面板时启动仿真

		public SimPanel SPanel;
		private ListBox listBoxObject;

		public SimForm()
		{
			this.Text = "仿真";
			this.ClientSize = new Size(900, 600);
			this.StartPosition = FormStartPosition.CenterScreen;

			listBoxObject = new ListBox();
			listBoxObject.Name = "listBoxObject";
			listBoxObject.Dock = DockStyle.Right;
			listBoxObject.Width = 160;
			listBoxObject.SelectedIndexChanged += new EventHandler(ListBoxObjectSelectedIndexChanged);

			// SimPanel.Init runs before any panel is constructed.
			SimPanel.Init();
			SPanel = new SimPanel(this);
			SPanel.SelObjChanged = new SimPanel.D_SelObjChanged(SelObjChanged);

			this.Controls.Add(SPanel);
			this.Controls.Add(listBoxObject);
			this.FormClosing += new FormClosingEventHandler(SimFormFormClosing);
		}

		//仿真对象名称列表
		public void Clear()
		{
			listBoxObject.Items.Clear();
		}

		public void Add(string Name)
		{
			listBoxObject.Items.Add(Name);
		}

		public void Remove(string Name)
		{
			listBoxObject.Items.Remove(Name);
		}

		//在列表中选中对象时, 场景中也选中它
		void ListBoxObjectSelectedIndexChanged(object sender, EventArgs e)
		{
			string Name = (string)listBoxObject.SelectedItem;
			for (int i = 0; i < SPanel.SLength; i++) {
				// The SelObj comparison stops the two handlers from bouncing. When SelObjChanged
				// sets the list selection, this handler fires, finds the object already selected
				// and does nothing. Null slots are skipped, and the first owner with the name
				// wins.
				if (SPanel.SList[i] != null && SPanel.SList[i].Owner.Name == Name && SPanel.SelObj != SPanel.SList[i]) {
					SPanel.SelObj = SPanel.SList[i];
					SPanel.Invalidate();
					break;
				}
			}
		}

		//在场景中选中对象时, 列表中也选中它
		void SelObjChanged()
		{
			if (SPanel.SelObj != null && SPanel.SelObj.Owner != null) {
				listBoxObject.SelectedItem = SPanel.SelObj.Owner.Name;
			}
		}

		//关闭时只是隐藏
		void SimFormFormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancelling the close keeps the window and its state alive.
			this.Visible = false;
			e.Cancel = true;
		}
	}
}
