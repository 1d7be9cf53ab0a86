/*
 * Keeps settings as public static fields of two static classes and stores them through DataFile as
 * "name value" lines found by reflection. Load reads the file if it exists and sets only fields
 * named in it, so fields without a line keep their defaults. Save writes every public static
 * field. Both skip isChanged and clear it afterwards, and MainForm saves on exit only when it is
 * set.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Text;
using n_OS;

namespace n_MainSystemData
{
	/// <summary>
	/// 软件的系统设置, 保存在 Resource\SystemData.txt, 每行: 名称 值
	/// </summary>
	public static partial class SystemData
	{
		public static bool isChanged;

		public static bool isBlack = false;				//深色界面
		public static Color FormColor = Color.FromArgb(235, 235, 235);
		public static Color HeadMessageBackColor = Color.FromArgb(255, 255, 225);
		public static bool ModuleLibClick = false;		//模块库需要点击才展开
		public static int StartMode = 0;				//0,1: 模块原尺寸; 其他: 缩小一半
		public static bool SwitchOldFile = false;		//打开文件时替换旧版本的模块路径
		public static bool ShowOldModule = false;		//显示"过时模块"目录
		public static int ColorType = 0;				//连线颜色方案
		public static string ModuleLanguage = "chinese";
		public static bool isTouchMode = false;
		public static bool CreateHEXFile = false;		//编译后保存目标文件
		public static int OptimizeFlag = 0;
		public static bool CreatTempSimFile = false;	//仿真时保存临时仿真文件

		public static string FilePath()
		{
			return OS.SystemRoot + "Resource" + OS.PATH_S + "SystemData.txt";
		}

		public static void Load()
		{
			DataFile.Load(typeof(SystemData), FilePath());
			isChanged = false;
		}

		public static void Save()
		{
			DataFile.Save(typeof(SystemData), FilePath());
			isChanged = false;
		}
	}

	/// <summary>
	/// 用户激活信息, 保存在 Resource\UserData.txt
	/// </summary>
	public static class UserData
	{
		public static bool isChanged;

		public static string CPU_ID = "";				//激活时的本机机器码
		public static DateTime StartDate = DateTime.MinValue;	//激活日期
		public static DateTime LastDate = DateTime.MinValue;	//上次使用日期
		public static int TotalTime = 0;				//有效天数

		public static string FilePath()
		{
			return OS.SystemRoot + "Resource" + OS.PATH_S + "UserData.txt";
		}

		public static void Load()
		{
			DataFile.Load(typeof(UserData), FilePath());
			isChanged = false;
		}

		public static void Save()
		{
			DataFile.Save(typeof(UserData), FilePath());
			isChanged = false;
		}
	}

	//按字段名称读写静态类的公共字段 (isChanged 除外)
	static class DataFile
	{
		public static void Load(Type t, string Path)
		{
			if (!VIO.FileExists(Path)) {
				return;
			}
			string[] Lines = VIO.OpenTextFile(Path).Replace("\r", "").Split('\n');
			foreach (string Line in Lines) {
				// Only the first space separates the name from the value, so string values may
				// contain spaces; lines without a space, such as blank ones, are skipped.
				int sp = Line.IndexOf(' ');
				if (sp == -1) {
					continue;
				}
				// An unknown name is ignored, e.g. "isBlack true" sets isBlack, but a misspelled
				// name changes nothing.
				FieldInfo f = t.GetField(Line.Remove(sp), BindingFlags.Public | BindingFlags.Static);
				if (f == null || f.Name == "isChanged") {
					continue;
				}
				string v = Line.Substring(sp + 1);
				object o;
				// A malformed bool or int throws and stops the load, leaving the earlier lines
				// applied. Colours are read as ARGB ints and dates as ticks, matching Save.
				if (f.FieldType == typeof(bool)) o = bool.Parse(v);
				else if (f.FieldType == typeof(int)) o = int.Parse(v);
				else if (f.FieldType == typeof(Color)) o = Color.FromArgb(int.Parse(v));
				else if (f.FieldType == typeof(DateTime)) o = new DateTime(long.Parse(v));
				else o = v;
				f.SetValue(null, o);
			}
		}

		public static void Save(Type t, string Path)
		{
			StringBuilder sb = new StringBuilder();
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Static)) {
				if (f.Name == "isChanged") {
					continue;
				}
				object o = f.GetValue(null);
				string v;
				// Colours are saved as their ARGB int, e.g. white is -1; bools come out as "True"
				// or "False", which bool.Parse accepts.
				if (o is Color) v = ((Color)o).ToArgb().ToString();
				else if (o is DateTime) v = ((DateTime)o).Ticks.ToString();
				else v = Convert.ToString(o, CultureInfo.InvariantCulture);
				sb.Append(f.Name + " " + v + "\n");
			}
			VIO.SaveTextFile(Path, sb.ToString());
		}
	}
}
