/*
 * Walks the parse tree through Parse.DealWith and descends into nested @元件 nodes by handing 成员列表
 * back to Parse.Unit. It records nothing itself and skips other member kinds. Unlike Const.Record,
 * it clears no list first.
 */
using System;
using n_PyUnitList;
using n_PyParse;
using n_PyET;
using n_PyVarList;
using n_PyVarNode;
using n_PyParseNet;

namespace n_PyConstLink
{
	//元件约束部分的分析
	public static class ConstLink
	{
		private static string UnitName;
		
		//记录元件
		public static void Record()
		{
			Parse.DealWith(ref UnitName , 成员列表);
		}
		
		//==============================================
		//提供给Parse.DealWith的回调函数
		private static void 成员列表(int Index)
		{
			for (int i = 1; i < ParseNet.NodeSet[Index].Length; i++)
			{
				int MemberIndex = int.Parse(ParseNet.NodeSet[Index][i]);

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
		private static void 元件(int Index)
		{
			Parse.Unit(ref UnitName , Index , 成员列表);
		}
	}
}
