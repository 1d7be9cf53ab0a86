/*
 * Loads an operator-to-precedence table from pri.lst in the compiler folder and answers lookups by
 * linear search. Init must run before GetPRI, which reads OperationList.
 */
using System;
using n_OS;
using i_Compiler;

namespace n_ParseNet_inside
{
	/// <summary>
	/// 用于对运算符进行优先级管理的模块。
	/// 
	/// 该模块中的Level数值为形式文法中运算顺序的逆序编号，故其值越大代表该运算符的优先级越高。
	/// </summary>
	public static class PRI
	{
		/// <summary>
		/// 记录运算和优先级的表
		/// </summary>
		private static PRI_Node[] OperationList;
		/// <summary>
		/// 初始化优先级表。。
		/// </summary>
		public static void Init()
		{
			string ListStr=Compiler.OpenCompileFile("compiler"+OS.PATH_S+"pri.lst");
			// Everything from the "\n<end>" line on is dropped, and a file without that line makes
			// Remove throw.
			ListStr=ListStr.Remove(ListStr.IndexOf("\n<end>"));
			
			string []Lines=ListStr.Split('\n');
			OperationList=new PRI_Node[Lines.Length];
			
			for(int i=0;i<Lines.Length;i++)
			{
				// Text from "<<<<" on is cut away, then token 0 is the operator and token 1 its
				// level. For example, "+ 5 <<<<" gives Oper "+" and Level 5, and a line lacking
				// "<<<<" or a number throws.
				Lines[i]=Lines[i].Remove(Lines[i].IndexOf("<<<<"));
				string []Tokens=Lines[i].Split(' ');
				OperationList[i]=new PRI_Node(Tokens[0],int.Parse(Tokens[1]));
			}
		}
		/// <summary>
		/// 取得操作符的优先级
		/// </summary>
		/// <param name="Oper">操作符</param>
		/// <returns>操作符的优先级，未找到时为-1</returns>
		public static int GetPRI(string Oper)
		{
			for(int i=0;i<OperationList.Length;i++)
			{
				// The first match wins if an operator is listed twice.
				if(OperationList[i].Oper==Oper)
				{
					return OperationList[i].Level;
				}
			}
			return -1;
		}
	}

	/// <summary>
	/// 运算优先级节点
	/// </summary>
	public class PRI_Node
	{
		/// <summary>
		/// 操作符
		/// </summary>
		public string Oper;
		/// <summary>
		/// 优先级
		/// </summary>
		public int Level;
		public PRI_Node(string v_Oper, int v_Level)
		{
			Oper=v_Oper;
			Level=v_Level;
		}
	}
}
