/*
 * Modal dialog for six on/off user settings kept in SystemData. Run loads the current values into
 * the check boxes and shows the dialog. Only on OK does it copy all six back. It then sets
 * SystemData.isChanged, which AppContext.Close checks to save the settings on exit. Cancel leaves
 * SystemData untouched.
 */
using System;
using System.Windows.Forms;
using n_FormSet;
using n_MainSystemData;

namespace n_USetForm
{
	/// <summary>
	/// 用户设置窗体: 修改系统设置 SystemData
	/// </summary>
	public class USetForm : Form
	{
		private CheckBox checkBoxBlack;
		private CheckBox checkBoxModuleLibClick;
		private CheckBox checkBoxShowOldModule;
		private CheckBox checkBoxSwitchOldFile;
		private CheckBox checkBoxCreateHEXFile;
		private CheckBox checkBoxCreatTempSimFile;

		public USetForm()
		{
			FormSet.Init(this, "用户设置", 300, 190);
			checkBoxBlack = FormSet.Add(this, new CheckBox(), "checkBoxBlack", null, 10, 10, 280, 25);
			checkBoxBlack.Text = "深色界面 (重启后生效)";
			checkBoxModuleLibClick = FormSet.Add(this, new CheckBox(), "checkBoxModuleLibClick", null, 10, 40, 280, 25);
			checkBoxModuleLibClick.Text = "点击时才展开模块库";
			checkBoxShowOldModule = FormSet.Add(this, new CheckBox(), "checkBoxShowOldModule", null, 10, 70, 280, 25);
			checkBoxShowOldModule.Text = "显示过时模块";
			checkBoxSwitchOldFile = FormSet.Add(this, new CheckBox(), "checkBoxSwitchOldFile", null, 10, 100, 280, 25);
			checkBoxSwitchOldFile.Text = "打开文件时替换旧版模块";
			checkBoxCreateHEXFile = FormSet.Add(this, new CheckBox(), "checkBoxCreateHEXFile", null, 10, 130, 280, 25);
			checkBoxCreateHEXFile.Text = "编译后保存目标文件";
			checkBoxCreatTempSimFile = FormSet.Add(this, new CheckBox(), "checkBoxCreatTempSimFile", null, 10, 160, 280, 25);
			checkBoxCreatTempSimFile.Text = "仿真时保存临时仿真文件";
		}

		//显示设置, 确定时写回SystemData; 返回是否修改了设置
		public bool Run()
		{
			checkBoxBlack.Checked = SystemData.isBlack;
			checkBoxModuleLibClick.Checked = SystemData.ModuleLibClick;
			checkBoxShowOldModule.Checked = SystemData.ShowOldModule;
			checkBoxSwitchOldFile.Checked = SystemData.SwitchOldFile;
			checkBoxCreateHEXFile.Checked = SystemData.CreateHEXFile;
			checkBoxCreatTempSimFile.Checked = SystemData.CreatTempSimFile;
			// Any result other than OK, including closing the window, counts as cancel and returns
			// false.
			if (this.ShowDialog() != DialogResult.OK) {
				return false;
			}
			// All six are written back even when none was toggled.
			SystemData.isBlack = checkBoxBlack.Checked;
			SystemData.ModuleLibClick = checkBoxModuleLibClick.Checked;
			SystemData.ShowOldModule = checkBoxShowOldModule.Checked;
			SystemData.SwitchOldFile = checkBoxSwitchOldFile.Checked;
			SystemData.CreateHEXFile = checkBoxCreateHEXFile.Checked;
			SystemData.CreatTempSimFile = checkBoxCreatTempSimFile.Checked;
			// Set on every OK, so a true return means the dialog was confirmed, not that any value
			// actually differs.
			SystemData.isChanged = true;
			return true;
		}
	}
}
