/*
 * Reads the configuration text back into the workbench. ConfigList holds one string array per
 * line, with the tag in element 0. TableConfig and MapConfig consume a section up to its end tag
 * and store the settings on the panel and on SimPanel statics. Each object reader calls
 * ObjectConfig to collect the shared fields into an ObjectMes, then builds its instruction, note
 * or variable, calls its SetUserValue and adds it to the module list. Every reader takes the start
 * index and returns the index of the end tag it stopped on, or ConfigList.Length.
 */
using System;
using System.Drawing;
using n_CondiEndIns;
using n_ElseIns;
using n_EventIns;
using n_ExtIns;
using n_ForeverIns;
using n_FuncIns;
using n_GNote;
using n_GVar;
using n_HardModule;
using n_IfElseIns;
using n_ImagePanel;
using n_LoopIns;
using n_MyObjectList;
using n_SimPanel;
using n_UserFunctionIns;
using n_WaitIns;
using n_WhileIns;

namespace n_GUIcoder
{
	//读取配置信息: 与 VarToText (工作台, 地图) 和 SaveConfig (描述, 变量, 指令) 写入的格式相反
	public static partial class GUIcoder
	{
		//配置项名称之后的内容 (GetConfigFromText 按空格分开的部分重新连起来)
		static string ConfigValue(string[] cConfig)
		{
			// Joins elements 1 to the end with single spaces, so ["[名称]","a","b"] gives "a b"; a
			// line holding only the tag gives an empty string.
			return String.Join(" ", cConfig, 1, cConfig.Length - 1);
		}

		//[工作台]
		static int TableConfig(ImagePanel vGPanel, string[][] ConfigList, int i)
		{
			// The loop starts at i itself, so the opening tag is seen again and passes through its
			// own empty case.
			for (; i < ConfigList.Length; i++) {
				string[] cConfig = ConfigList[i];
				switch (cConfig[0]) {
					case "[工作台]": break;
					case "[语言]": vGPanel.myModuleList.Language = cConfig[1]; break;
					// HardModule.Scale is static, so this value applies to every module, not only
					// this panel's.
					case "[模块放缩]": HardModule.Scale = float.Parse(cConfig[1]); break;
					case "[软件加速]": vGPanel.voffset = int.Parse(cConfig[1]); break;
					case "[分组]": vGPanel.tempGroupMes = ConfigValue(cConfig); break;
					case "[操作系统]": vGPanel.OSPath = ConfigValue(cConfig); break;
					case "[系统信息]": vGPanel.SysMes = ConfigValue(cConfig); break;
					// Undoes the escaping of line breaks and spaces: the text a\sb\nc becomes "a
					// b", a newline and "c".
					case "[用户信息]": vGPanel.UserMes = ConfigValue(cConfig).Replace("\\n", "\n").Replace("\\s", " "); break;
					case "[版本号]": break;
					// The end tag's own index is returned, not the one after it.
					case "[工作台结束]": return i;
					// An unknown tag is reported through ConfigError, and the loop then moves to
					// the next line.
					default: ConfigError("<TableConfig> 未知的配置项: " + cConfig[0]); break;
				}
			}
			// Reached only when no end tag was found; i is then ConfigList.Length.
			return i;
		}

		//[地图] 仿真场景的背景
		static int MapConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
		{
			for (; i < ConfigList.Length; i++) {
				string[] cConfig = ConfigList[i];
				switch (cConfig[0]) {
					case "[地图]": break;
					case "[路径]":
						SimPanel.BackImgFile = ConfigValue(cConfig);
						// An empty path is stored as null rather than as an empty string.
						if (SimPanel.BackImgFile == "") SimPanel.BackImgFile = null;
						break;
					case "[放大]": SimPanel.BackDotNumber = int.Parse(cConfig[1]); break;
					// Three components R G B: "[颜色] 255 255 255" gives opaque white.
					case "[颜色]": SimPanel.myBackColor = Color.FromArgb(int.Parse(cConfig[1]), int.Parse(cConfig[2]), int.Parse(cConfig[3])); break;
					case "[CamMidX]": SimPanel.BackCamMidX = float.Parse(cConfig[1]); break;
					case "[CamMidY]": SimPanel.BackCamMidY = float.Parse(cConfig[1]); break;
					case "[CamAngle]": SimPanel.BackCamAngle = float.Parse(cConfig[1]); break;
					case "[CamScale]": SimPanel.BackCamZ = float.Parse(cConfig[1]); break;
					case "[地图结束]": return i;
					default: ConfigError("<MapConfig> 未知的配置项: " + cConfig[0]); break;
				}
			}
			return i;
		}

		//一个对象的公共配置项
		class ObjectMes
		{
			public string Name;
			public string GroupMes;
			public string Mes;		//[参数] 一行, 或者 [参数]...[参数结束] 的多行内容
			/// <summary>
			/// Width and Height start at -1 so VarConfig can tell whether a width was read; X, Y
			/// and Angle default to 0.
			/// </summary>
			public int X, Y, Width = -1, Height = -1, Angle;
			/// <summary>
			/// Follow and ShunXu stay true when their lines are absent.
			/// </summary>
			public bool Follow = true;	//[展开]
			public bool ShunXu = true;	//[顺序]
			public string Map;			//[映射], 没有时为null
			public bool isConst;		//[常量]
			public string VarType;		//[类型]
			public string StoreType;	//[存储]
		}

		//读取从 ConfigList[i] 开始, 到 End 为止的一个对象
		static int ObjectConfig(string[][] ConfigList, int i, string End, ObjectMes m)
		{
			// The opening tag is kept only to name the object in error messages.
			string Head = ConfigList[i][0];
			// Reading starts after the opening tag, so no case is needed for it.
			for (i++; i < ConfigList.Length; i++) {
				string[] cConfig = ConfigList[i];
				switch (cConfig[0]) {
					case "[名称]": m.Name = ConfigValue(cConfig); break;
					case "[分组]": m.GroupMes = ConfigValue(cConfig); break;
					case "[参数]":
						// A [参数] line with a value is a single-line parameter; a bare [参数] starts
						// a block that runs until a line holding only [参数结束].
						if (cConfig.Length > 1) {
							m.Mes = ConfigValue(cConfig);
							break;
						}
						//多行参数, 每行是原样保存的一行内容
						string v = null;
						// The inner loop leaves i on the [参数结束] line, and the outer loop then
						// steps past it.
						for (i++; i < ConfigList.Length && !(ConfigList[i].Length == 1 && ConfigList[i][0] == "[参数结束]"); i++) {
							// Each block line is rejoined with spaces and the lines are joined
							// with newlines: lines "a b" and "c" give "a b\nc". An empty block
							// gives "" rather than null.
							string line = String.Join(" ", ConfigList[i]);
							v = v == null? line: v + "\n" + line;
						}
						m.Mes = v ?? "";
						break;
					case "[坐标]":
						// Element 1 names the axis and element 3 holds the value, and element 2 is
						// not read; any axis other than X is taken as Y.
						if (cConfig[1] == "X") m.X = int.Parse(cConfig[3]);
						else m.Y = int.Parse(cConfig[3]);
						break;
					case "[尺寸]":
						if (cConfig[1] == "Width") m.Width = int.Parse(cConfig[3]);
						else m.Height = int.Parse(cConfig[3]);
						break;
					case "[角度]": m.Angle = int.Parse(cConfig[1]); break;
					// Flags compare to "True" exactly, so any other text reads as false.
					case "[展开]": m.Follow = cConfig[1] == "True"; break;
					case "[顺序]": m.ShunXu = cConfig[1] == "True"; break;
					case "[映射]": m.Map = ConfigValue(cConfig); break;
					case "[常量]": m.isConst = cConfig[1] == "True"; break;
					case "[类型]": m.VarType = cConfig[1]; break;
					case "[存储]": m.StoreType = ConfigValue(cConfig); break;
					default:
						// Any tag not handled above either ends the object, which returns its
						// index, or is reported as unknown.
						if (cConfig[0] == End) return i;
						ConfigError("<" + Head + "> 未知的配置项: " + cConfig[0]);
						break;
				}
			}
			// Reached only when the end tag is missing.
			return i;
		}

		//[描述] 注释
		static int NoteConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
		{
			ObjectMes m = new ObjectMes();
			i = ObjectConfig(ConfigList, i, "[描述结束]", m);
			GNote n = new GNote();
			// A note takes its width from the shared fields but not its height or angle.
			n.SetUserValue(m.Name, m.GroupMes, m.Mes, m.X, m.Y, m.Width);
			myModuleList.Add(n);
			return i;
		}

		//[变量]
		static int VarConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
		{
			ObjectMes m = new ObjectMes();
			i = ObjectConfig(ConfigList, i, "[变量结束]", m);
			GVar v = new GVar();
			// Width -1 means no width line was read, so the overload without a size is used;
			// otherwise Height is passed as read, which may still be -1.
			if (m.Width != -1) {
				v.SetUserValue(m.Name, m.GroupMes, m.VarType, m.StoreType, m.Mes, m.isConst, m.X, m.Y, m.Width, m.Height);
			}
			else {
				v.SetUserValue(m.Name, m.GroupMes, m.VarType, m.StoreType, m.Mes, m.isConst, m.X, m.Y);
			}
			myModuleList.Add(v);
			return i;
		}

		static int EventInsConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
		{
			ObjectMes m = new ObjectMes();
			i = ObjectConfig(ConfigList, i, "[/EventIns]", m);
			EventIns ins = new EventIns();
			// Events and user functions are the only kinds here that also take the [展开] flag.
			ins.SetUserValue(m.Name, m.GroupMes, m.Mes, m.X, m.Y, m.Angle, m.Follow);
			myModuleList.Add(ins);
			return i;
		}

		static int ForeverInsConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
		{
			ObjectMes m = new ObjectMes();
			i = ObjectConfig(ConfigList, i, "[/ForeverIns]", m);
			ForeverIns ins = new ForeverIns();
			ins.SetUserValue(m.Name, m.GroupMes, m.X, m.Y, m.Angle);
			myModuleList.Add(ins);
			return i;
		}

		static int LoopInsConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
		{
			ObjectMes m = new ObjectMes();
			i = ObjectConfig(ConfigList, i, "[/LoopIns]", m);
			LoopIns ins = new LoopIns();
			ins.SetUserValue(m.Name, m.GroupMes, m.Mes, m.X, m.Y, m.Angle);
			myModuleList.Add(ins);
			return i;
		}

		static int ExtInsConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
		{
			ObjectMes m = new ObjectMes();
			i = ObjectConfig(ConfigList, i, "[/ExtIns]", m);
			ExtIns ins = new ExtIns();
			ins.SetUserValue(m.Name, m.GroupMes, m.Mes, m.X, m.Y, m.Angle);
			// ShunXu is set directly after SetUserValue; no other kind reads it.
			ins.ShunXu = m.ShunXu;
			myModuleList.Add(ins);
			return i;
		}

		//SaveConfig 把 WhileIns 写成 [IfIns]
		static int WhileInsConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
		{
			ObjectMes m = new ObjectMes();
			i = ObjectConfig(ConfigList, i, "[/IfIns]", m);
			WhileIns ins = new WhileIns();
			ins.SetUserValue(m.Name, m.GroupMes, m.Mes, m.X, m.Y, m.Angle);
			myModuleList.Add(ins);
			return i;
		}

		static int IfElseInsConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
		{
			ObjectMes m = new ObjectMes();
			i = ObjectConfig(ConfigList, i, "[/IfElseIns]", m);
			IfElseIns ins = new IfElseIns();
			ins.SetUserValue(m.Name, m.GroupMes, m.Mes, m.X, m.Y, m.Angle);
			myModuleList.Add(ins);
			return i;
		}

		static int ElseInsConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
		{
			ObjectMes m = new ObjectMes();
			i = ObjectConfig(ConfigList, i, "[/ElseIns]", m);
			ElseIns ins = new ElseIns();
			// ElseIns and CondiEndIns take no parameter text.
			ins.SetUserValue(m.Name, m.GroupMes, m.X, m.Y, m.Angle);
			myModuleList.Add(ins);
			return i;
		}

		static int CondiEndInsConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
		{
			ObjectMes m = new ObjectMes();
			i = ObjectConfig(ConfigList, i, "[/CondiEndIns]", m);
			CondiEndIns ins = new CondiEndIns();
			ins.SetUserValue(m.Name, m.GroupMes, m.X, m.Y, m.Angle);
			myModuleList.Add(ins);
			return i;
		}

		static int WaitInsConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
		{
			ObjectMes m = new ObjectMes();
			i = ObjectConfig(ConfigList, i, "[/WaitIns]", m);
			WaitIns ins = new WaitIns();
			ins.SetUserValue(m.Name, m.GroupMes, m.Mes, m.X, m.Y, m.Angle);
			myModuleList.Add(ins);
			return i;
		}

		static int FuncInsConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
		{
			ObjectMes m = new ObjectMes();
			i = ObjectConfig(ConfigList, i, "[/FuncIns]", m);
			FuncIns ins = new FuncIns();
			ins.SetUserValue(m.Name, m.GroupMes, m.Mes, m.X, m.Y, m.Angle);
			myModuleList.Add(ins);
			return i;
		}

		//有 [映射] 的是事件响应函数, 映射的目标在 SetFollowVisible 中按名称连接
		static int UserFunctionInsConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
		{
			ObjectMes m = new ObjectMes();
			i = ObjectConfig(ConfigList, i, "[/UserFunctionIns]", m);
			UserFunctionIns ins = new UserFunctionIns();
			ins.SetUserValue(m.Name, m.GroupMes, m.Mes, m.X, m.Y, m.Angle, m.Follow);
			// Only objects with a [映射] line become events; the literal text "null" marks an event
			// without a target and is stored as null.
			if (m.Map != null) {
				ins.isEvent = true;
				ins.tempTargetName = m.Map == "null"? null: m.Map;
			}
			myModuleList.Add(ins);
			return i;
		}
	}
}
