/*
 * Builds and draws the module library tree. Init attaches EnterFolder, LeaveFolder and AddNode to
 * ModuleLibDecoder before calling its Init, so each reported folder or category becomes one
 * 30-pixel row in ItemList. When the mouse moves over a category row, UserMouseMove loads that
 * category's modules with GetModuleList and points ModuleDetail at them beside the tree.
 * GetModuleList caches each list by row index in ModuleDetail.myModuleListSet. Draw paints the
 * rows and Draw1 paints the colour strip along the left edge.
 */
using System.Collections.Generic;
using System.Drawing;

using n_MyObjectList;
using n_HardModule;
using n_GUIcoder;
using n_MainSystemData;
using n_ModuleLibDecoder;
using n_GUIset;
using n_OS;

namespace n_ModuleLibPanel
{
	//模块库的目录树: 文件夹和模块分类, 鼠标移到分类上时在右侧显示该类的模块
	public static class ModuleTree
	{
		//一行: 文件夹标题或者模块分类
		public class ItemView
		{
			public static int PerHeight = 30;

			public string Name;
			public string Path;
			public Color FolderColor;
			public bool isFolder;
			public bool isMouseOn;
			public int Index;
		}

		public static int Width = 210;
		public static int Height = 2000;
		public static int CurrentLine;
		public static ItemView CurrentItemView;

		static List<ItemView> ItemList;
		static Color CurrentColor;
		static Font NameFont;
		static Font FolderFont;
		const int Padding = 25;

		public static void Init()
		{
			ItemList = new List<ItemView>();
			CurrentColor = Color.SlateGray;
			CurrentLine = 0;
			CurrentItemView = null;
			NameFont = new Font("微软雅黑", 11);
			FolderFont = new Font("微软雅黑", 11, FontStyle.Bold);

			ModuleLibDecoder.deleEnterFolder += EnterFolder;
			ModuleLibDecoder.deleLeaveFolder += LeaveFolder;
			ModuleLibDecoder.deleAddNode += AddNode;
			ModuleLibDecoder.Init();

			// Computed after ModuleLibDecoder.Init from the rows counted so far; e.g. 10 rows give
			// 10 * 30 + 20 = 320.
			Height = CurrentLine * ItemView.PerHeight + 20;
		}

		static void EnterFolder(string Name, Color c)
		{
			ItemView v = new ItemView();
			v.Name = Name;
			v.isFolder = true;
			v.FolderColor = c;
			v.Index = ItemList.Count;
			ItemList.Add(v);
			CurrentColor = c;
			CurrentLine++;
		}

		static void LeaveFolder()
		{
			// Categories added after a folder closes get the neutral colour until the next folder
			// starts.
			CurrentColor = Color.SlateGray;
		}

		static void AddNode(string Name, string Path)
		{
			ItemView v = new ItemView();
			v.Name = Name;
			v.Path = Path;
			v.isFolder = false;
			v.FolderColor = CurrentColor;
			v.Index = ItemList.Count;
			ItemList.Add(v);
			CurrentLine++;
		}

		//x, y 是相对于模块库面板左上角的坐标
		public static void UserMouseMove(int mX, int x, int y)
		{
			if(x < 0 || x > Width) {
				return;
			}
			// The y < 0 test is needed because integer division rounds toward zero, so y = -10
			// would still give row 0; y = 75 gives row 2.
			int line = y / ItemView.PerHeight;
			if(y < 0 || line >= ItemList.Count) {
				return;
			}
			ItemView v = ItemList[line];
			// Hovering the same row again does nothing, which avoids reloading and repositioning.
			if(v.isFolder || v == CurrentItemView) {
				return;
			}
			MyObjectList list = GetModuleList(v);
			// If the category yields no modules, the previous highlight and detail stay as they
			// were.
			if(list == null) {
				return;
			}
			if(CurrentItemView != null) {
				CurrentItemView.isMouseOn = false;
			}
			CurrentItemView = v;
			v.isMouseOn = true;

			ModuleDetail.myModuleList = list;
			ModuleDetail.RefreshEage();
			ModuleDetail.HTopX = x - 5;	//提示三角从鼠标处指向右侧模块
			ModuleDetail.HTopY = line * ItemView.PerHeight;
			ModuleDetail.HBottomX = x - 5;
			ModuleDetail.HBottomY = (line + 1) * ItemView.PerHeight;
			ModuleDetail.SX = Width + 60;
			ModuleDetail.SY = line * ItemView.PerHeight;
			ModuleDetail.ShowDetail = true;
		}

		//按列排列一个分类中的模块 (<nextcolumn> 换列)
		static MyObjectList GetModuleList(ItemView v)
		{
			// Cached lists are reused; rows beyond the cache array are rebuilt on every hover.
			if(v.Index < ModuleDetail.myModuleListSet.Length && ModuleDetail.myModuleListSet[v.Index] != null) {
				return ModuleDetail.myModuleListSet[v.Index];
			}
			MyObjectList tmpModuleList = new MyObjectList(null);
			tmpModuleList.isShowWarning = false;
			tmpModuleList.isModuleLib = true;

			int BaseX = 0;
			string[] LineA = v.Path.Trim(',').Split(',');
			List<HardModule> Column = new List<HardModule>();
			int SY = 0;
			int maxWidth = 0;
			// The loop runs one step past the end so the last column is laid out even without a
			// trailing <nextcolumn>.
			for(int i = 0; i <= LineA.Length; i++) {
				if(i == LineA.Length || LineA[i] == "<nextcolumn>") {
					foreach(HardModule m in Column) {
						// Centres each module in its column: widths 60 and 100 give maxWidth 100,
						// SX 20 and 0, and the next column starts at 125.
						m.SX = BaseX + maxWidth / 2 - m.Width / 2;
					}
					BaseX += maxWidth + Padding;
					Column.Clear();
					SY = 0;
					maxWidth = 0;
					continue;
				}
				string p = LineA[i];
				// "var", entries beginning with ":" and empty entries (from doubled commas) are
				// skipped, and a "=90" suffix is cut off before loading.
				if(p == "var" || p.StartsWith(":") || p == "") {
					continue;
				}
				if(p.EndsWith("=90")) {
					p = p.Remove(p.Length - 3);
				}
				HardModule HM = GUIcoder.GetModuleFromMacroFile(OS.ModuleLibPath + p);
				if(HM == null) {
					continue;
				}
				// Falls back to the first language when none matches ModuleLanguage; the display
				// name comes from NameList[2 + that index].
				int ilang = 0;
				for(int j = 0; j < HM.LanguageList.Length; j++) {
					if(HM.LanguageList[j] == SystemData.ModuleLanguage) {
						ilang = j;
						break;
					}
				}
				HM.SetUserValue(HM.NameList[2 + ilang], null, HM.LanguageList[ilang], 0, SY, 0, false);
				tmpModuleList.Add(HM);
				Column.Add(HM);
				SY += HM.Height + Padding;
				if(maxWidth < HM.Width) {
					maxWidth = HM.Width;
				}
			}
			// An empty result is not cached, so the category is tried again on the next hover.
			if(tmpModuleList.MLength == 0) {
				return null;
			}
			if(v.Index < ModuleDetail.myModuleListSet.Length) {
				ModuleDetail.myModuleListSet[v.Index] = tmpModuleList;
			}
			return tmpModuleList;
		}

		//目录树
		public static void Draw(Graphics g, int x, int y)
		{
			g.FillRectangle(GUIset.FormBrush != null ? GUIset.FormBrush : Brushes.WhiteSmoke, x, 0, Width, Height + y);
			for(int i = 0; i < ItemList.Count; i++) {
				ItemView v = ItemList[i];
				int ty = y + i * ItemView.PerHeight;
				if(v.isFolder) {
					g.DrawString(v.Name, FolderFont, Brushes.Black, x + 15, ty + 5);
					continue;
				}
				if(v.isMouseOn) {
					using(SolidBrush b = new SolidBrush(Color.FromArgb(120, v.FolderColor))) {
						g.FillRectangle(b, x + 10, ty, Width - 10, ItemView.PerHeight);
					}
				}
				g.DrawString(v.Name, NameFont, Brushes.DimGray, x + 30, ty + 5);
			}
		}

		//最左边的分类颜色条
		public static void Draw1(Graphics g, int x, int y)
		{
			for(int i = 0; i < ItemList.Count; i++) {
				using(SolidBrush b = new SolidBrush(ItemList[i].FolderColor)) {
					g.FillRectangle(b, x, y + i * ItemView.PerHeight, 8, ItemView.PerHeight);
				}
			}
		}
	}
}
