/*
 * Modal pick list that fills itself from the canvas module list according to the requested type
 * and returns the chosen entry prefixed by "@VAR ". Variables match when "?" plus their type
 * equals the request. Modules are listed by name for ?module and ?Time. For ?memory, a default
 * entry comes first, then each module member whose kind contains "memory". Cancel or no selection
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using n_FormSet;
using n_GVar;
using n_MyFileObject;
using n_MyObject;

namespace n_extendEXPForm
{
	/// <summary>
	/// 扩展参数选择窗体: 从画布上选择音乐/图片/字库变量, 模块, 或者变量的存储位置(?memory)
	/// 返回 "@VAR 名称"; ?memory 返回 "@VAR 默认" 或 "@VAR 模块 成员"; 取消返回null
	/// </summary>
	public class extendEXPForm : Form
	{
		private ListBox listBoxItem;

		public extendEXPForm()
		{
			FormSet.Init(this, "选择", 300, 300);
			listBoxItem = FormSet.Add(this, new ListBox(), "listBoxItem", null, 10, 10, 280, 285);
			listBoxItem.DoubleClick += new EventHandler(ListBoxItemDoubleClick);
		}

		public string Run(string NeedType)
		{
			listBoxItem.Items.Clear();
			if (NeedType == "?memory") {
				listBoxItem.Items.Add("默认");
			}
			foreach (MyObject m in G.CGPanel.myModuleList) {
				if (m is GVar) {
					if ("?" + ((GVar)m).VarType == NeedType) {
						listBoxItem.Items.Add(m.Name);
					}
				}
				else if (m is MyFileObject) {
					MyFileObject f = (MyFileObject)m;
					if (NeedType == "?module" || NeedType == "?Time") {
						listBoxItem.Items.Add(f.Name);
					}
					else if (NeedType == "?memory" && f.ElementList != null) {
						//模块提供的存储空间
						foreach (string[] e in f.ElementList) {
							if (e[1].IndexOf("memory") != -1) {
								// The entry is module name, space, member name, so a pick yields
								// "@VAR M X" for member X of module M.
								listBoxItem.Items.Add(f.Name + " " + e[2]);
							}
						}
					}
				}
			}
			if (this.ShowDialog() != DialogResult.OK || listBoxItem.SelectedIndex < 0) {
				return null;
			}
			return "@VAR " + listBoxItem.SelectedItem;
		}

		void ListBoxItemDoubleClick(object sender, EventArgs e)
		{
			if (listBoxItem.SelectedIndex >= 0) {
				// Setting DialogResult on a modal form closes it, so a double-click acts as OK.
				this.DialogResult = DialogResult.OK;
			}
		}
	}
}
