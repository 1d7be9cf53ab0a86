/*
 * Keeps a tab with one list entry per compile error, plus the raw error lines in a parallel array,
 * so a clicked entry's index finds its raw line. GotoError parses the file index and line,
 * resolves the path through the default or Py file list chosen by CThread.DefaultL, opens the file
 * if needed and highlights the line.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using n_ControlCenter.n_CThread;

namespace n_ErrorListBox
{
	//错误列表: 每行一个编译错误, 点击时打开出错的文件并标出出错的行
	public static class ErrorListBox
	{
		public static ListBox List;
		static TabPage panel;
		static TabControl tab;
		
		//错误行原文, 与列表项一一对应
		static string[] ErrorLines;
		
		public static TabPage Init(TabControl Tab)
		{
			tab=Tab;
			List=new ListBox();
			List.Dock=DockStyle.Fill;
			List.BorderStyle=BorderStyle.None;
			List.ForeColor=Color.DarkRed;
			List.Click+=List_Click;
			
			panel=new TabPage();
			panel.Text="错误列表";
			panel.Controls.Add(List);
			return panel;
		}
		
		public static void Clear()
		{
			List.Items.Clear();
			ErrorLines=new string[0];
		}
		
		//错误行的格式 (ET.Show): "词 文件序号 行 列 长度 ,描述" 或 "行 文件序号 行,描述"
		public static void ShowError(string[] Lines)
		{
			List.Items.Clear();
			ErrorLines=Lines;
			for(int i=0;i<Lines.Length;i++)
			{
				int c=Lines[i].IndexOf(',');
				// Shows only the trimmed text after the first comma; a line without a comma is
				// shown whole.
				List.Items.Add(c==-1? Lines[i]: Lines[i].Remove(0,c+1).Trim(' '));
			}
			tab.SelectTab(panel);
		}
		
		//取得错误所在的文件和行号 (行号从0开始), 不是定位格式时返回 false
		static bool GetPlace(string Line,out int FileIndex,out int LineIndex)
		{
			FileIndex=0;
			LineIndex=0;
			string[] Cut=Line.Split(' ');
			if(Cut.Length<3 || (Cut[0]!="词" && Cut[0]!="行"))
				return false;
			if(!int.TryParse(Cut[1],out FileIndex) || !int.TryParse(Cut[2].Split(',')[0],out LineIndex))
				return false;
			LineIndex--;
			return true;
		}
		
		static void List_Click(object sender,EventArgs e)
		{
			GotoError(List.SelectedIndex);
		}
		
		//跳到第i个错误
		public static void GotoError(int i)
		{
			int FileIndex,LineIndex;
			// SelectedIndex is -1 when nothing is selected.
			if(i<0 || !GetPlace(ErrorLines[i],out FileIndex,out LineIndex))
				return;
			
			string Path;
			try
			{
				if(CThread.DefaultL)
					Path=n_UseFileList.UseFileList.GetPath(FileIndex);
				else
					Path=n_PyUseFileList.UseFileList.GetPath(FileIndex);
			}
			catch
			{
				return;
			}
			// Opens the file only when it is not already the current one.
			if(G.ccode==null || G.ccode.PathAndName!=Path)
			{
				if(!System.IO.File.Exists(Path))
					return;
				AppContext.AddNewFile(Path);
			}
			if(App.Program.ctext!=null && LineIndex>=0 && LineIndex<App.Program.ctext.Lines.Length)
			{
				App.Program.ctext.Focus();
				App.Program.ctext.SelectBackLine(LineIndex);
			}
		}
	}
}
