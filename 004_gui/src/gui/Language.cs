/*
 * Static text table for the interface. Each property returns the Chinese or the English string
 * depending on isChinese, which is read on every access. Switching the flag therefore changes all
 * text read afterwards without rebuilding anything. Most properties go through T, and a few return
 * the same text in both languages.
 */
namespace n_Language
{
	//界面文字 (中文/英文)
	public static class Language
	{
		/// <summary>
		/// Chinese by default; strings already fetched and stored elsewhere keep the language they
		/// had when they were read.
		/// </summary>
		public static bool isChinese = true;

		//图标文件夹后缀: var-<UILanguage>
		public static string UILanguage { get { return isChinese ? "ch" : "en"; } }

		static string T(string ch, string en)
		{
			// Chooses at call time; e.g. T("结束", "end") yields "end" once isChinese is false.
			return isChinese ? ch : en;
		}

		//指令的表达式文本 (被代码生成器解析, 必须是合法的指令格式)
		public static string ModuleFunc { get { return "?void"; } }
		public static string FlashTimes { get { return T("?void 新函数", "?void function"); } }
		public static string UserDefine { get { return T("新函数", "function"); } }
		public static string I_Return { get { return T("返回", "return"); } }
		public static string I_Break { get { return T("退出循环", "break"); } }
		public static string I_Continue { get { return T("继续循环", "continue"); } }

		//类型名称
		public static string IntType { get { return T("整数", "int"); } }
		public static string FixType { get { return T("小数", "fix"); } }
		public static string FloatType { get { return T("浮点数", "float"); } }
		public static string BoolType { get { return T("条件", "bool"); } }
		public static string BaseType { get { return T("数值", "value"); } }
		public static string RoleType { get { return T("角色", "module"); } }
		public static string Void { get { return T("函数", "void"); } }
		public static string Int32 { get { return T("整数函数", "int function"); } }
		public static string Bool { get { return T("条件函数", "bool function"); } }
		public static string NewIns { get { return T("新指令", "new"); } }
		public static string Setting { get { return T("设置", "setting"); } }

		//仿真
		public static string SIM_True { get { return T("成立", "true"); } }
		public static string SIM_False { get { return T("不成立", "false"); } }

		//流程指令
		public static string If { get { return T("如果", "if"); } }
		public static string Else { get { return T("否则", "else"); } }
		public static string AddElse { get { return T("添加否则", "add else"); } }
		public static string DelElse { get { return T("删除否则", "delete else"); } }
		public static string End { get { return T("结束", "end"); } }
		public static string Forever { get { return T("反复执行", "forever"); } }
		public static string Loop1 { get { return T("循环", "loop"); } }
		public static string Loop2 { get { return T("次", "times"); } }
		public static string I_While1 { get { return T("如果", "while"); } }
		public static string I_While2 { get { return T("反复执行", "repeat"); } }
		public static string I_Wait { get { return T("等待", "wait until"); } }
		public static string I_SHunXu { get { return T("顺序遍历", "for each"); } }
		public static string I_FanXu { get { return T("逆序遍历", "for each reverse"); } }
		public static string I_List { get { return T("列表", "list"); } }

		//提示信息
		public static string ModuleFuncMes { get { return T("点击这个空白指令, 可以选择需要执行的模块功能", "Click the empty statement to choose a module function"); } }
		public static string IfMes { get { return T("点击如果指令的条件部分, 可以设置判断条件", "Click the condition of the if block to set it"); } }
		public static string I_WhileMes { get { return T("点击条件部分, 可以设置循环条件", "Click the condition to set the loop condition"); } }
		public static string I_IterMes { get { return T("点击列表部分, 可以选择要遍历的模块列表", "Click the list to choose the modules to walk through"); } }
		public static string ForeverMes { get { return T("反复执行指令内部的程序会一直循环运行", "The blocks inside forever run again and again"); } }
		/// <summary>
		/// The question text itself states that Yes means forward order and No means reverse.
		/// </summary>
		public static string I_IterSetMes1 { get { return T("是否按照顺序遍历? (是: 顺序, 否: 逆序)", "Walk in order? (Yes: forward, No: reverse)"); } }
		public static string I_IterSetMes2 { get { return T("遍历顺序设置", "Order"); } }

		//模块属性面板
		public static string MFP_Delete { get { return T("删除", "Delete"); } }
		public static string MFP_Left { get { return T("左转", "Left"); } }
		public static string MFP_Right { get { return T("右转", "Right"); } }
		public static string MFP_Swap { get { return T("翻转", "Swap"); } }
		public static string MFP_Mes { get { return T("说明", "Help"); } }
		public static string MFP_Example { get { return T("示例", "Examples"); } }

		//警告级别提示
		public static string MesLevel1 { get { return T("[级别", "[level "); } }
		public static string MesLevel2 { get { return "] "; } }
	}
}
