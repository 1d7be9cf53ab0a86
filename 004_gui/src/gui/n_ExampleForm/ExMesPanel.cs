/*
 * Scrollable list of example files for one module. The caller fills LibList and calls SetMes with
 * a module path; the panel then paints the matching file names and scrolls them through StartY by
 * wheel or drag. A click without a drag starts another instance of this program with the example's
 * path as its argument. GetIndex maps a y position to a row for both hover and click.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using n_OS;

namespace n_ExMesPanel
{
	//模块用法示例列表面板
	//示例索引 (example.txt) 每行: 模块路径,示例文件1,示例文件2,...
	//示例文件路径相对于 PrePath (默认 example 文件夹)
	public class ExMesPanel : Panel
	{
		public string[] LibList;
		public string PrePath;
		public string[] ModList;
		public int StartY;
		public int GWidth;
		//打开示例后保持示例窗口显示
		public bool NewFormOpen;

		const int LineHeight = 30;
		Font f;
		int MouseOnIndex;
		bool LeftPress;
		bool isMoved;
		int LastY;

		public ExMesPanel()
		{
			BorderStyle = BorderStyle.None;
			BackColor = Color.WhiteSmoke;
			DoubleBuffered = true;
			Dock = DockStyle.Fill;
			f = new Font("微软雅黑", 11);
			MouseOnIndex = -1;
			NewFormOpen = true;
			PrePath = null;

			MouseMove += UserMouseMove;
			MouseUp += UserMouseUp;
			MouseDown += UserMouseDown;
			MouseWheel += MyMouseWheel;
		}

		//找出指定模块的所有示例
		public void SetMes(string flag)
		{
			// ModList is cleared first, so an unknown module or a missing LibList shows the
			// no-example text. All lines for the module are merged and blank fields dropped:
			// "m,x.txt,,y.txt" gives x.txt and y.txt.
			ModList = null;
			if(LibList == null) {
				return;
			}
			List<string> list = new List<string>();
			foreach(string line in LibList) {
				string[] s = line.Trim().Split(',');
				if(s[0] != flag) {
					continue;
				}
				for(int i = 1; i < s.Length; i++) {
					if(s[i].Trim() != "") {
						list.Add(s[i].Trim());
					}
				}
			}
			if(list.Count != 0) {
				ModList = list.ToArray();
			}
			MouseOnIndex = -1;
		}

		string GetPath(int i)
		{
			// Names are appended directly, so a PrePath that is set must end with a path
			// separator.
			string pre = PrePath != null ? PrePath : OS.SystemRoot + "example" + OS.PATH_S;
			return pre + ModList[i];
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(Color.WhiteSmoke);
			if(ModList == null) {
				g.DrawString("此模块暂无示例", f, Brushes.DimGray, 20, 20);
				return;
			}
			// StartY shifts every row; it is not limited here, so rows can scroll out of view in
			// either direction.
			g.TranslateTransform(0, StartY);
			for(int i = 0; i < ModList.Length; i++) {
				int y = 10 + i * LineHeight;
				if(i == MouseOnIndex) {
					g.FillRectangle(Brushes.LightSteelBlue, 10, y, Math.Max(GWidth - 40, 100), LineHeight - 4);
				}
				g.DrawString((i + 1) + ". " + ModList[i], f, Brushes.Black, 20, y + 3);
			}
		}

		int GetIndex(int y)
		{
			if(ModList == null) {
				return -1;
			}
			// With StartY -60, y 45 gives (45+60-10)/30 = 3. The separate sign test is needed
			// because integer division rounds toward zero, so -5/30 would otherwise give row 0.
			int i = (y - StartY - 10) / LineHeight;
			if(y - StartY - 10 < 0 || i >= ModList.Length) {
				return -1;
			}
			return i;
		}

		void MyMouseWheel(object sender, MouseEventArgs e)
		{
			// Each wheel event moves the list 50 pixels, whatever the size of Delta.
			StartY += e.Delta > 0 ? 50 : -50;
			Invalidate();
		}

		void UserMouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left) {
				LastY = e.Y;
				LeftPress = true;
				isMoved = false;
			}
			Focus();
		}

		//单击 (未拖动) 打开示例
		void UserMouseUp(object sender, MouseEventArgs e)
		{
			if(e.Button != MouseButtons.Left) {
				return;
			}
			LeftPress = false;
			int i = GetIndex(e.Y);
			// Any vertical movement during the press, even one pixel, counts as a drag and cancels
			// the open.
			if(isMoved || i == -1) {
				return;
			}
			string path = GetPath(i);
			if(!VIO.FileExists(path)) {
				MessageBox.Show("示例文件不存在: " + path);
				return;
			}
			// The path is quoted so spaces in it stay one argument.
			System.Diagnostics.Process.Start(Application.ExecutablePath, "\"" + path + "\"");
			if(!NewFormOpen && FindForm() != null) {
				FindForm().Visible = false;
			}
		}

		void UserMouseMove(object sender, MouseEventArgs e)
		{
			if(LeftPress) {
				if(e.Y != LastY) {
					isMoved = true;
				}
				// Dragging moves the list with the pointer.
				StartY += e.Y - LastY;
				LastY = e.Y;
			}
			MouseOnIndex = GetIndex(e.Y);
			Invalidate();
		}
	}
}
