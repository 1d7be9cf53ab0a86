/*
 * Shows a module's description in a MesPanel. Run picks a ModuleMessage, points the panel at it
 * and makes the form visible without blocking. Closing only hides the form, so the same instance
 * can be shown again. SearchHeight measures the same text to size such drawings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using n_GUIcoder;
using n_GUIset;
using n_MesPanel;
using n_MyFileObject;

namespace n_DescriptionForm
{
	/// <summary>
	/// 模块说明窗体: 显示模块及其各个成员的说明信息
	/// </summary>
	public class DescriptionForm : Form
	{
		private MesPanel MPanel;

		public DescriptionForm()
		{
			this.Text = "模块说明";
			this.ClientSize = new Size(500, 500);
			this.StartPosition = FormStartPosition.CenterScreen;
			MPanel = new MesPanel();
			this.Controls.Add(MPanel);
			this.FormClosing += new FormClosingEventHandler(DescriptionFormFormClosing);
		}

		//显示模块当前语言的说明
		public void Run(MyFileObject m)
		{
			ModuleMessage mm = null;
			if (m.mm != null) {
				foreach (ModuleMessage t in m.mm) {
					// The first non-null message is kept as a fallback and replaced by any with
					// the module's language, so with messages [zh, en] and language en, the en
					// message wins.
					if (t != null && (mm == null || t.Language == m.Language)) {
						mm = t;
					}
				}
			}
			this.Text = mm == null? "此模块没有说明信息": "模块说明 - " + m.Name;
			MPanel.MM = mm;
			MPanel.GWidth = this.ClientSize.Width;
			MPanel.StartY = 0;
			MPanel.Invalidate();
			this.Visible = true;
		}

		//按给定宽度绘制说明信息时所需的高度 (与ModuleDetail, EnginePair的绘制方式一致)
		public static int SearchHeight(ModuleMessage mm, int Width)
		{
			// Each block adds 25 plus its text height wrapped to Width - 50, and members whose
			// names start with OS_ are skipped; e.g. Width 500, module text 40 high and one member
			// 20 high give 25+40+25+20+10 = 120.
			float h = 5 + 20 + GUIset.mg.MeasureString(mm.ModuleMes, MesPanel.extendFont, Width - 50).Height;
			for (int i = 0; i < mm.MemberMesList.Length; i++) {
				if (mm.MemberMesList[i].UserName.StartsWith("OS_")) {
					continue;
				}
				h += 5 + 20 + GUIset.mg.MeasureString(mm.MemberMesList[i].Mes, MesPanel.extendFont, Width - 50).Height;
			}
			return (int)h + 10;
		}

		void DescriptionFormFormClosing(object sender, FormClosingEventArgs e)
		{
			this.Visible = false;
			e.Cancel = true;
		}
	}
}
