/*
 * Loads an operator precedence table from the pri.lst compile file into OperationList and answers
 * lookups by linear search. Init must run before GetPRI.
 */
using System;
using i_Compiler;
using n_OS;

namespace n_PyParseNet_inside
{
	//运算符优先级获取
	public static class PRI
	{
		private static PRI_Node[] OperationList;
	
		//初始化优先级表
		public static void Init()
		{
			string PriStr = Compiler.OpenCompileFile("py-compiler" + OS.PATH_S + "pri.lst");
			// Everything from the first "\n<end>" on is dropped, and Remove throws if that marker
			// is absent.
			PriStr = PriStr.Remove(PriStr.IndexOf("\n<end>"));
			string[] PriLines = PriStr.Split('\n');
			
			OperationList = new PRI_Node[PriLines.Length];
			for (int PriLines_i = 0; PriLines_i < PriLines.Length; PriLines_i++)
			{
				// Each line is cut at "<<<<" and split on spaces into the operator and its integer
				// level. For example, "+ 5<<<<" gives ("+", 5).
				PriLines[PriLines_i] = PriLines[PriLines_i].Remove(PriLines[PriLines_i].IndexOf("<<<<"));
				string[] LineStr = PriLines[PriLines_i].Split(' ');
				OperationList[PriLines_i] = new PRI_Node(LineStr[0], int.Parse(LineStr[1]));
			}
		}
		
		//得到某运算符的优先级
		public static int GetPRI(string Oper)
		{
			for (int i = 0; i < OperationList.Length; i++)
			{
				if (OperationList[i].Oper == Oper)
				{
					return OperationList[i].Level;
				}
			}
			// -1 means the operator is not in the table.
			return -1;
		}
	}

}
