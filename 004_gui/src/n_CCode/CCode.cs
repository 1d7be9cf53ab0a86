/*
 * Holds one open program file. The constructor splits the path and, if the file exists, reads it
 * with carriage returns removed. In graphical mode (A.isGForm) GUIcoder.CodeSplit divides the text
 * into user program and GUI configuration; otherwise all of it is user text. Save writes the user
 * text back, and in graphical mode it appends GUIcoder.VarToText of the current panel. When the
 * file is the start file, Save first asks for a new location.
 */
using System;
using System.IO;
using System.Windows.Forms;
using n_GUIcoder;
using n_OS;
using n_StartFile;

namespace n_CCode
{
	/// <summary>
	/// 当前打开的程序文件: 文件开头是用户的文本程序, 后面是图形界面的配置信息
	/// </summary>
	public partial class CCode
	{
		public string FilePath;		//文件所在目录, 以路径分隔符结尾
		public string FileName;		//文件名称, 不含扩展名
		public string PathAndName;	//完整路径
		public string UserText;		//用户文本程序部分
		public string GUIText;		//图形界面配置部分, 打开文件时交给 GUIcoder.TextToVar
		public bool isChanged;
		public bool isStartFile;	//是默认起始文件, 保存时需要另选位置

		//打开一个文件
		public CCode(string vPathAndName)
		{
			SetPath(vPathAndName);
			isStartFile = (vPathAndName == StartFile.SFile);
			isChanged = false;
			UserText = "";
			GUIText = null;
			// A missing file gives an empty program with GUIText null.
			if (!VIO.FileExists(vPathAndName)) {
				return;
			}
			if (!A.isGForm) {
				UserText = VIO.OpenTextFile(vPathAndName).Replace("\r", "");
				return;
			}
			string UText = "";
			string GText = null;
			GUIcoder.CodeSplit(VIO.OpenTextFile(vPathAndName).Replace("\r", ""), ref UText, ref GText);
			UserText = UText;
			GUIText = GText;
		}

		void SetPath(string vPathAndName)
		{
			PathAndName = vPathAndName;
			// FilePath keeps its trailing separator so FilePath + FileName + suffix names a
			// sibling file; with no separator LastIndexOf gives -1 and FilePath becomes empty.
			FilePath = vPathAndName.Remove(vPathAndName.LastIndexOf(OS.PATH_S) + 1);
			FileName = Path.GetFileNameWithoutExtension(vPathAndName);
		}

		//保存: 用户程序 + 当前图形界面生成的配置; 起始文件先选择保存位置
		public bool Save()
		{
			if (isStartFile) {
				SaveFileDialog sf = new SaveFileDialog();
				sf.Filter = "linkboy文件|*." + OS.LinkboyFile;
				// Cancelling keeps the old path and start-file flag and reports false, leaving
				// isChanged as it was.
				if (sf.ShowDialog() != DialogResult.OK) {
					return false;
				}
				SetPath(sf.FileName);
				isStartFile = false;
			}
			VIO.SaveTextFile(PathAndName, A.isGForm? UserText + GUIcoder.VarToText(G.CGPanel): UserText);
			isChanged = false;
			OnSaved();
			return true;
		}
		//保存之后 (文本编辑器的部分通知标签页)
		partial void OnSaved();

		//保存仿真用的临时程序文件
		public void SaveSim(string Source)
		{
			// For a file named demo in directory D this writes D + "demo_sim.txt".
			VIO.SaveTextFile(FilePath + FileName + "_sim.txt", Source);
		}

		//用户文本程序部分是否有python程序
		public bool ExistPython()
		{
			// Text made only of whitespace counts as no program.
			return UserText != null && UserText.Trim() != "";
		}
	}
}
