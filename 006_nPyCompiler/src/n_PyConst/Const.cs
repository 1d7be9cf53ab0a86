/*
 * Walks the parse tree through Parse.DealWith after clearing VarList, and descends into each
 * nested @元件 node by handing 成员列表 back to Parse.Unit as the callback. UnitName is passed by ref to
 * these calls, so they share it.
 */
using System;
using n_PyParse;
using n_PyET;
using n_PyVarList;
using n_PyVarNode;
using n_PyUnitList;
using n_PyParseNet;

namespace n_PyConst
{
	//元件的记录
	public static class Const
	{
		private static string UnitName;
		
		//记录元件
		public static void Record()
		{
			VarList.Clear();
			
			Parse.DealWith(ref UnitName , 成员列表);
		}
		
		//==============================================
		//提供给Parse.DealWith的回调函数
		private static void 成员列表(int Index)
		{
			// Slot 0 of a node holds its tag, so member node indexes, stored as text, start at
			// slot 1.
			for (int i = 1; i < ParseNet.NodeSet[Index].Length; i++)
			{
				int MemberIndex = int.Parse(ParseNet.NodeSet[Index][i]);
				
				//记录元件信息
				if (ParseNet.NodeSet[MemberIndex][0] == "@元件")
				{
					元件(MemberIndex);
				}
				else
				{
				}
			}
		}
		
		//=========================================
		//记录一个元件信息
		private static void 元件(int Index)
		{
			Parse.Unit(ref UnitName , Index , 成员列表);
		}
	}
}
