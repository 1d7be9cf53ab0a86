/*
 * Modal expression picker that lists every candidate for one instruction parameter of a required
 * type and returns the chosen expression text. Run rebuilds four index-aligned lists through
 * AddItem: shown text, expression, owning module and member inner name. It adds flow items,
 * operator templates, the enclosing function's parameters, canvas variables and module members in
 * that order, filtered by Match. After the dialog, typed constant text wins over the list.
 * Otherwise the list index is reported through sindex, and cM and InnerNameList let the caller
 * find the module member behind the pick.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using n_FormSet;
using n_GVar;
using n_MyFileObject;
using n_MyIns;
using n_MyObject;
using n_UserFunctionIns;

namespace n_scommonEXPForm
{
	/// <summary>
	/// 表达式编辑器: 为指令中的一个参数选择模块的功能/变量, 画布上的变量, 函数参数, 运算符, 流程控制或输入常量.
	/// 返回表达式内容(不含类型), 如 "@WORD 5", "@MFUNC 模块 显示 ( ?int32 )", "@OPER ( ?int32 ) + ( ?int32 )"; 空字符串表示清空; 取消返回null
	/// </summary>
	public class scommonEXPForm : Form
	{
		//最近一次选择的模块 (选择的不是模块成员时为null), 以及列表每一项对应的模块成员内部名称
		public MyFileObject cM;
		/// <summary>
		/// Index-aligned with the list box; null for entries that are not module members.
		/// </summary>
		public string[] InnerNameList;

		private ListBox listBoxItem;
		private TextBox textBoxConst;
		private List<string> ExpList;
		private List<MyFileObject> ModuleList;

		public scommonEXPForm()
		{
			FormSet.Init(this, "表达式编辑", 420, 340);
			listBoxItem = FormSet.Add(this, new ListBox(), "listBoxItem", null, 10, 10, 400, 285);
			listBoxItem.DoubleClick += new EventHandler(ListBoxItemDoubleClick);
			textBoxConst = FormSet.Add(this, new TextBox(), "textBoxConst", "常量", 10, 305, 400, 25);
			textBoxConst.TextChanged += new EventHandler(TextBoxConstTextChanged);
		}

		public string Run(string ReturnType, out int sindex, string NeedType, string ExpType, MyObject owner, string Value, string GroupMes, bool isFix)
		{
			sindex = 0;
			ExpList = new List<string>();
			ModuleList = new List<MyFileObject>();
			List<string> Inner = new List<string>();
			listBoxItem.Items.Clear();
			textBoxConst.Text = "";
			// '*' and '?' both mark a type here, so "*int32" is treated as "?int32".
			NeedType = NeedType.Replace("*", "?");

			// Entry 0 returns an empty string, which the caller takes as clearing the parameter.
			AddItem("(清空)", "", null, null, Inner);

			//流程控制
			if (NeedType == "?void") {
				AddItem("返回", "@FLOW 返回", null, null, Inner);
				AddItem("退出循环", "@FLOW 退出循环", null, null, Inner);
				AddItem("继续循环", "@FLOW 继续循环", null, null, Inner);
			}
			//运算符
			string t = isFix? "?fix": "?int32";
			if (NeedType == "?int32" || NeedType == "?fix") {
				foreach (string o in new string[] { "+", "-", "*", "/" }) {
					AddItem("( ) " + o + " ( )", "@OPER ( " + t + " ) " + o + " ( " + t + " )", null, null, Inner);
				}
			}
			if (NeedType == "?bool") {
				foreach (string o in new string[] { ">", "<", "=", "≠", "≥", "≤" }) {
					AddItem("( ) " + o + " ( )", "@OPER ( " + t + " ) " + o + " ( " + t + " )", null, null, Inner);
				}
				AddItem("( ) 并且 ( )", "@OPER ( ?bool ) 并且 ( ?bool )", null, null, Inner);
				AddItem("( ) 或者 ( )", "@OPER ( ?bool ) 或者 ( ?bool )", null, null, Inner);
				AddItem("不成立 ( )", "@OPER 不成立 ( ?bool )", null, null, Inner);
			}

			//所在函数的参数
			MyIns head = owner as MyIns;
			// Follows PreIns back to the first instruction of the chain; parameters are offered
			// only when that head is a user function.
			while (head != null && head.PreIns != null) {
				head = head.PreIns;
			}
			if (head is UserFunctionIns) {
				string[] vl = ((UserFunctionIns)head).GetVarList(NeedType, new List<string>(), new List<string>());
				if (vl != null) {
					foreach (string v in vl) {
						AddItem("参数 " + v, "@VAR " + v, null, null, Inner);
					}
				}
			}

			if (G.CGPanel != null) {
				foreach (MyObject m in G.CGPanel.myModuleList) {
					//画布上的变量
					if (m is GVar) {
						GVar gv = (GVar)m;
						if (NeedType != "?void" && Match(NeedType, "?" + gv.VarType)) {
							AddItem("变量 " + gv.Name, "@VAR " + gv.Name, null, null, Inner);
						}
						continue;
					}
					//模块的功能和变量
					if (!(m is MyFileObject) || ((MyFileObject)m).ElementList == null) {
						continue;
					}
					MyFileObject f = (MyFileObject)m;
					// Column GetLC()+1 of each element row holds the words shown to the user. Rows
					// too short to have that column, and members whose name starts with OS_, are
					// skipped.
					int lc = f.GetLC() + 1;
					foreach (string[] e in f.ElementList) {
						if (e[2].StartsWith("OS_") || lc >= e.Length) {
							continue;
						}
						// e[1] has the form kind_type, so "function_int32" gives kind @MFUNC and
						// type ?int32 for Match; variable kinds are left out when a ?void
						// statement is needed.
						string[] tp = e[1].Split('_');
						string kind;
						if (tp[0] == "function") kind = "@MFUNC";
						else if ((tp[0] == "var" || tp[0] == "linkvar") && NeedType != "?void") kind = "@MVAR";
						else continue;
						if (tp.Length < 2 || !Match(NeedType, "?" + tp[1])) {
							continue;
						}
						string words = "";
						string show = "";
						// Words are joined by '+' and '#' marks an argument slot: "A+#" in module
						// M shows "M A( )" and yields "@MFUNC M A ( ?int32 )".
						foreach (string w in e[lc].Split('+')) {
							words += w == "#"? " ( ?int32 )": " " + w;
							show += w == "#"? "( )": w;
						}
						AddItem(f.Name + " " + show, kind + " " + f.Name + words, f, e[2], Inner);
					}
				}
			}
			InnerNameList = Inner.ToArray();
			// Reset before showing, so a cancelled or constant result leaves no stale module.
			cM = null;

			if (this.ShowDialog() != DialogResult.OK) {
				return null;
			}
			if (textBoxConst.Text.Trim() != "") {
				// Inner spaces become underscores, so "1 2" returns "@WORD 1_2"; sindex stays 0
				// and cM stays null in this case.
				return "@WORD " + textBoxConst.Text.Trim().Replace(' ', '_');
			}
			if (listBoxItem.SelectedIndex < 0) {
				return null;
			}
			sindex = listBoxItem.SelectedIndex;
			cM = ModuleList[sindex];
			return ExpList[sindex];
		}

		//表达式类型兼容: 相同类型; 新指令可以调用任何功能; 条件可以使用整数
		static bool Match(string NeedType, string Type)
		{
			// ?void accepts any type, so a plain statement may call a function of any return type;
			// ?bool and ?fix also accept ?int32.
			return Type == NeedType || NeedType == "?void" || (NeedType == "?bool" && Type == "?int32") || (NeedType == "?fix" && Type == "?int32");
		}

		void AddItem(string Show, string Exp, MyFileObject m, string InnerName, List<string> Inner)
		{
			listBoxItem.Items.Add(Show);
			ExpList.Add(Exp);
			ModuleList.Add(m);
			Inner.Add(InnerName);
		}

		void ListBoxItemDoubleClick(object sender, EventArgs e)
		{
			if (listBoxItem.SelectedIndex >= 0) {
				this.DialogResult = DialogResult.OK;
			}
		}

		//输入常量时取消列表中的选择
		void TextBoxConstTextChanged(object sender, EventArgs e)
		{
			// Only clears the selection; Run gives the constant priority anyway, so a leftover
			// selection would be ignored.
			if (textBoxConst.Text != "") {
				listBoxItem.ClearSelected();
			}
		}
	}
}
