/*
 * Turns each parsed control statement into intermediate instructions made of labels, jumps and
 * false-jumps. Every label carries the statement's number, so nested statements never share a
 * label. 控制语句 is the single entry point. It raises the variable level, bumps the statement number,
 * wraps the generated code in the level markers and dispatches on the node's tag. Handlers read
 * child node indexes through Node and evaluate expressions through Expression. Nested statement
 * lists go back to Deploy.语句列表: loops and switch pass their own number N, while if and if-else
 * forward the enclosing one.
 */
using System;

using n_ET;
using n_ParseNet;
using n_VarList;
using n_VarNode;
using n_VarType;
using n_Deploy;
using n_Expression;

//控制语句的代码生成
//生成的中间指令:
//   #语句层加 / #语句层减        控制语句的开始和结束 (SuperASM 据此回收语句块中的局部变量)
//   #标号 head_N / continue_N / end_N / else_N / case_N_i      N 为控制语句编号 (head, continue, end 是 Deploy.跳转 的目标)
//   #跳转 标号
//   否定跳转 #标号 v               bool 变量 v 为假时跳转到标号
//   loop 和 switch 另用普通的表达式指令 (= 常量赋值 != - ==) 操作本语句的局部变量
namespace n_ControlSence
{
	public static class ControlSence
	{
		//分别针对不同的控制语句进行计算
		public static void 控制语句(int Index, int LastControlIndex)
		{
			//每条控制语句都会增加一层变量的层数,出来之后就停止它
			Deploy.VarLevel += 1;
			//控制语句的编号加一
			Deploy.SenceNumber += 1;
			// This marker is emitted before dispatch and its partner after it. Handlers that
			// return early on an error still fall through to the closing marker, so the two always
			// pair up.
			Expression.AddIns("#语句层加");

			switch (ParseNet.NodeSet[Index][0])
			{
				case "@如果语句":       if语句(Index, LastControlIndex); break;
				case "@如果否则语句":   ifelse语句(Index, LastControlIndex); break;
				case "@while语句":      while语句(Index); break;
				case "@dowhile语句":    dowhile语句(Index); break;
				case "@迭代语句":       迭代语句(Index); break;
				case "@多分支如果语句": switch语句(Index, LastControlIndex); break;
				default: ET.ShowError("<控制语句> 未定义的控制语句: " + ParseNet.NodeSet[Index][0]); break;
			}

			Expression.AddIns("#语句层减");
			//语句块中定义的变量到此失效
			VarList.ClearUselessVar(Deploy.VarLevel - 1);
			Deploy.VarLevel -= 1;
		}

		//@如果语句: [2] 条件 [5] 语句列表
		private static void if语句(int Index, int ControlIndex)
		{
			// N is copied once because nested statements inside 语句列表 increment SenceNumber again,
			// and this statement's labels must keep using its own number.
			int N = Deploy.SenceNumber;
			// When the condition fails or is not bool, the error is already reported and no body
			// or end label is generated.
			if (!条件为假跳转(Node(Index, 2), "end_" + N)) return;
			语句列表(Node(Index, 5), ControlIndex);
			Expression.AddIns("#标号 end_" + N);
		}

		//@如果否则语句: [2] 条件 [5] 为真语句列表 [10] 为假语句列表
		private static void ifelse语句(int Index, int ControlIndex)
		{
			int N = Deploy.SenceNumber;
			// A false condition jumps to else_N. A true one runs the first list and then jumps to
			// end_N, past the else list.
			if (!条件为假跳转(Node(Index, 2), "else_" + N)) return;
			语句列表(Node(Index, 5), ControlIndex);
			Expression.AddIns("#跳转 end_" + N);
			Expression.AddIns("#标号 else_" + N);
			语句列表(Node(Index, 10), ControlIndex);
			Expression.AddIns("#标号 end_" + N);
		}

		//@while语句: [2] 条件 [5] 语句列表
		private static void while语句(int Index)
		{
			int N = Deploy.SenceNumber;
			// head and continue mark the same spot, so both lead back to the condition test on
			// every pass.
			Expression.AddIns("#标号 head_" + N);
			Expression.AddIns("#标号 continue_" + N);
			if (!条件为假跳转(Node(Index, 2), "end_" + N)) return;
			语句列表(Node(Index, 5), N);
			Expression.AddIns("#跳转 head_" + N);
			Expression.AddIns("#标号 end_" + N);
		}

		//@dowhile语句: [3] 语句列表 [7] 条件
		private static void dowhile语句(int Index)
		{
			int N = Deploy.SenceNumber;
			// The body comes first, so it runs once before any test.
			Expression.AddIns("#标号 head_" + N);
			语句列表(Node(Index, 3), N);
			// continue sits after the body and just before the test, so it skips the rest of the
			// body but still checks the condition.
			Expression.AddIns("#标号 continue_" + N);
			if (!条件为假跳转(Node(Index, 7), "end_" + N)) return;
			Expression.AddIns("#跳转 head_" + N);
			Expression.AddIns("#标号 end_" + N);
		}

		//@迭代语句: [1] forever/loop [2] 次数表达式 (forever 时为 -1) [5] 语句列表
		private static void 迭代语句(int Index)
		{
			int N = Deploy.SenceNumber;
			// Counter stays -1 for forever, and then no counting code is emitted at all.
			int Counter = -1;
			if (Node(Index, 2) != -1)
			{
				//loop(次数): 次数放入本语句的计数变量
				Deploy.ExpLevel = 1;
				int Count = 取值(Expression.表达式(Node(Index, 2)));
				if (Count == -1) return;
				// Only the part of the type before the first comma is kept. The value's own type
				// is narrowed to match before it is copied.
				string Type = VarList.Get(Count).Type.Split(',')[0];
				if (!VarType.BaseType.isUint(Type))
				{
					ET.WriteParseError(VarList.Get(Count).Location, "loop 的次数应为无符号整数: " + Type);
					return;
				}
				VarList.Get(Count).Type = Type;
				// The count is copied into a named local @loop_N at the statement's level, so it
				// can be read and rewritten on every pass and is cleared when the statement ends.
				Counter = 局部变量("@loop_" + N, Type, Count);
				Expression.赋值运算(Counter, Count);
			}
			Expression.AddIns("#标号 head_" + N);
			Expression.AddIns("#标号 continue_" + N);
			if (Counter != -1)
			{
				//计数为 0 时结束, 否则减一
				string Type = VarList.Get(Counter).Type;
				// Trace for loop(3): the test sees 3, which is not 0, so it decrements to 2 and
				// runs the body. It then sees 2 and 1 in the same way. On the fourth test the
				// counter is 0 and control jumps to end_N, so the body runs exactly Count times,
				// and zero times for a count of 0.
				int NotZero = Expression.双目解析运算("!=", Counter, 常量(Type, 0, Counter));
				if (NotZero == -1) return;
				Expression.AddIns("否定跳转 #end_" + N + " " + NotZero);
				int Next = Expression.双目解析运算("-", Counter, 常量(Type, 1, Counter));
				if (Next == -1) return;
				Expression.赋值运算(Counter, Next);
			}
			语句列表(Node(Index, 5), N);
			Expression.AddIns("#跳转 head_" + N);
			Expression.AddIns("#标号 end_" + N);
		}

		//@多分支如果语句: [3] 选择 [6] 分支列表 (分支: [2] 表达式 [4] 语句列表) [9] default 语句列表
		//break 跳出本语句
		private static void switch语句(int Index, int ControlIndex)
		{
			int N = Deploy.SenceNumber;
			Deploy.ExpLevel = 1;
			// The selection expression is evaluated once, before any branch is tested.
			int Select = 取值(Expression.表达式(Node(Index, 3)));
			if (Select == -1) return;
			string Type = VarList.Get(Select).Type.Split(',')[0];
			VarList.Get(Select).Type = Type;
			//选择值放入本语句的变量 (临时变量只能读一次)
			int MidVar = 局部变量("@switch_" + N, Type, Select);
			Expression.赋值运算(MidVar, Select);

			int BranchList = Node(Index, 6);
			// i starts at 1 because element 0 of a node is its tag. A missing branch list (-1)
			// skips straight to the default list.
			for (int i = 1; BranchList != -1 && i < ParseNet.NodeSet[BranchList].Length; i++)
			{
				int Branch = int.Parse(ParseNet.NodeSet[BranchList][i]);
				Deploy.ExpLevel = 1;
				int CaseVar = 取值(Expression.表达式(Node(Branch, 2)));
				if (CaseVar == -1) return;
				int BoolVar = Expression.双目解析运算("==", MidVar, CaseVar);
				if (BoolVar == -1) return;
				// When branch i does not match, control jumps to case_N_i, which is placed just
				// after this branch's body, so the test for branch i+1 comes next. A matched body
				// jumps to end_N, so there is no fall-through. The default list runs only when no
				// case matched.
				Expression.AddIns("否定跳转 #case_" + N + "_" + i + " " + BoolVar);
				语句列表(Node(Branch, 4), N);
				Expression.AddIns("#跳转 end_" + N);
				Expression.AddIns("#标号 case_" + N + "_" + i);
			}
			语句列表(Node(Index, 9), N);
			Expression.AddIns("#标号 end_" + N);
		}

		//控制语句自用的局部变量
		private static int 局部变量(string Name, string Type, int LocationVar)
		{
			VarNode v = new VarNode();
			// The variable is placed at the current VarLevel, so the level cleanup in 控制语句 removes
			// it. Its source location is borrowed from LocationVar so that errors point at the
			// user's expression.
			v.SetLocalValue(Name, Type, Deploy.VarLevel, Deploy.FunctionIndex, VarList.Get(LocationVar).Location, Deploy.ChipIndex);
			return VarList.Add(v);
		}

		//常量值装入临时变量
		private static int 常量(string Type, int Value, int LocationVar)
		{
			VarNode v = new VarNode();
			v.SetTempValue(Type, Deploy.VarLevel, VarList.Get(LocationVar).Location);
			int Index = VarList.Add(v);
			// The constant is written as '#' followed by its decimal value, for example "常量赋值 12
			// #0".
			Expression.AddIns("常量赋值 " + Index + " #" + Value);
			return Index;
		}

		//计算条件表达式, 为假时跳转到标号 (ExpLevel 从 1 开始: 条件的顶层运算不回写)
		private static bool 条件为假跳转(int ExpIndex, string Label)
		{
			Deploy.ExpLevel = 1;
			int BoolVar = 取值(Expression.表达式(ExpIndex));
			if (BoolVar == -1) return false;
			string Type = VarList.Get(BoolVar).Type;
			// The type must be exactly "bool", so no other type is accepted as a condition.
			if (Type != "bool")
			{
				ET.WriteParseError(VarList.Get(BoolVar).Location, "条件表达式应为bool类型: " + Type);
				return false;
			}
			// The method returns true only after the jump has been emitted, and every caller stops
			// generating on false.
			Expression.AddIns("否定跳转 #" + Label + " " + BoolVar);
			return true;
		}

		//读出表达式的值
		private static int 取值(int VarIndex)
		{
			// Callers treat a result of -1 as an error that has already been reported, and stop at
			// that point.
			return Expression.读取方法(Expression.读取宏变量(VarIndex));
		}

		private static void 语句列表(int ListIndex, int ControlIndex)
		{
			// -1 marks an absent list, such as a missing default part, and then nothing is
			// generated.
			if (ListIndex != -1)
			{
				Deploy.语句列表(ListIndex, ControlIndex);
			}
		}

		private static int Node(int Index, int i)
		{
			// An index past the end of the node gives -1, just like an absent child, so callers
			// handle both cases the same way.
			if (i >= ParseNet.NodeSet[Index].Length) return -1;
			return int.Parse(ParseNet.NodeSet[Index][i]);
		}
	}
}
