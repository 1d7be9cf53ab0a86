/*
 * Dialog that edits one picture path: Run shows it modally and returns the trimmed text, or null
 * on cancel, and the browse button fills the text box. The protected constructor lets subclasses
 * such as the picture-box form reuse it with another title.
 */
using System;
using System.Windows.Forms;
using n_FormSet;

namespace n_ControlSetForm
{
	/// <summary>
	/// 控制面板设置窗体: 选择背景图片文件 (图片在当前文件目录下时保存相对路径)
	/// </summary>
	public class ControlSetForm : Form
	{
		private TextBox textBoxFile;

		public ControlSetForm() : this("控制面板背景图片")
		{
		}

		protected ControlSetForm(string Title)
		{
			FormSet.Init(this, Title, 420, 45);
			textBoxFile = FormSet.Add(this, new TextBox(), "textBoxFile", "图片文件", 10, 10, 320, 25);
			Button buttonOpen = FormSet.Add(this, new Button(), "buttonOpen", null, 340, 9, 70, 27);
			buttonOpen.Text = "浏览...";
			buttonOpen.Click += new EventHandler(ButtonOpenClick);
		}

		//返回图片文件路径, 空字符串表示不使用图片, 取消时返回null
		public string Run(string Value)
		{
			textBoxFile.Text = Value;
			if (this.ShowDialog() != DialogResult.OK) {
				return null;
			}
			return textBoxFile.Text.Trim();
		}

		void ButtonOpenClick(object sender, EventArgs e)
		{
			OpenFileDialog f = new OpenFileDialog();
			f.Filter = "图片文件|*.png;*.jpg;*.bmp;*.gif|所有文件|*.*";
			if (G.ccode != null && !G.ccode.isStartFile) {
				f.InitialDirectory = G.ccode.FilePath;
			}
			if (f.ShowDialog() != DialogResult.OK) {
				return;
			}
			string name = f.FileName;
			// A file under the current document's folder is stored relative to that folder, e.g.
			// folder C:\work\ and choice C:\work\img\a.png give img\a.png.
			if (G.ccode != null && !G.ccode.isStartFile && name.StartsWith(G.ccode.FilePath)) {
				name = name.Remove(0, G.ccode.FilePath.Length);
			}
			textBoxFile.Text = name;
		}
	}
}
