/*
 * Walks the same tree a second time and resolves each @连接器 against the units already in UnitList,
 * so they must be recorded there first. For each connector it finds both end names and stores the
 * right end as the left unit's TargetMemberName, turning the left unit into a link when the left
 * end is declared with a type.
 */
using System;
using n_PyUnitList;
using n_PyParse;
using n_PyUnit;
using n_PyET;
using n_PyParseNet;

namespace n_PyUnitLink
{
	//元件约束部分的分析
	public static class UnitLink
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
				else if (ParseNet.NodeSet[MemberIndex][0] == "@连接器")
				{
					连接器(MemberIndex);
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

		//=========================================
		//记录元件名称
		// @连接器 ::= @连接元件 连接器符号 @被连接元件 eos
		private static void 连接器(int Index)
		{
			bool BeLink = false;
			//@连接器约束 ::= RefName boolop RefName eos
			//得到左端的引用名称
			//@连接元件 ::= RefType RefName @赋值
			//@连接元件 ::= return
			int Link_RefNameIndex = int.Parse(ParseNet.NodeSet[Index][1]);
			// Slot 1 is -1 unless the left end is declared with a type, and only a typed end may
			// turn a non-link unit into a link.
			if (Link_RefNameIndex != -1)
			{
				BeLink = true;
			}
			
			//@连接元件 ::= RefName ConstLink 
			int Link2_RefNameIndex = int.Parse(ParseNet.NodeSet[Index][2]);

			int Temp1 = 0;
			string LinkRefName = null;
			Parse.GetMemberNames(UnitName , Link2_RefNameIndex ,
			                                ref LinkRefName , ref Temp1);

			//被连接元件
			
			//@连接元件 ::= RefType RefName @赋值
			int LinkTarget_RefNameIndex = int.Parse(ParseNet.NodeSet[Index][4]);
			//得到右端的引用名称
			int Temp2 = 0;
			string LinkTargetRefName = null;
			Parse.GetMemberNames(UnitName , LinkTarget_RefNameIndex ,
			                                ref LinkTargetRefName , ref Temp2);
			
			// When the full name is not a unit, the part before the last dot is looked up instead.
			// If that part is a unit, its target replaces it: "a.b.c" with "a.b" targeting "x.y"
			// becomes "x.y.c".
			int LinkRef_Index = UnitList.GetDirectIndex(LinkRefName);
			
			//需要对连接名特殊处理
			if (LinkRef_Index == -1)
			{
				//对于连接器中间的
				string LinkName_After = LinkRefName.Remove(0 , LinkRefName.LastIndexOf('.') + 1);
				string LinkName_Before = LinkRefName.Remove(LinkRefName.LastIndexOf('.'));
				
				int Index2 = UnitList.GetDirectIndex(LinkName_Before);
				
				if (Index2 != -1)
				{
					LinkRefName = UnitList.Get(Index2).TargetMemberName + "." + LinkName_After;
					LinkRef_Index = UnitList.GetDirectIndex(LinkRefName);
				}

			}
			
			// If the left end is still not found, nothing is linked and no error is reported.
			if (LinkRef_Index != -1)
			{
				if (UnitList.Get(LinkRef_Index).RealRefType != "link")
				{
					if (BeLink)
					{
						UnitList.Get(LinkRef_Index).RealRefType = "link";
					}
					else
					{
						//报错
						ET.WriteParseError(Temp1 , "连接器的左端必须为引用类型成员:" + LinkRefName);
						// Returning here skips linking for this connector only.
						return;
					}
				}
				
				// An undefined target is reported, yet the link is still stored, and slot 3 of the
				// connector node is then overwritten with "-1".
				if (UnitList.GetDirectIndex(LinkTargetRefName) == -1)
				{
					ET.WriteParseError(Temp2 , "未定义的元件: " + LinkTargetRefName);
				}
				
				//创建连接关系
				UnitList.Get(LinkRef_Index).TargetMemberName = LinkTargetRefName;
				
				//涂掉这里的节点信息
				ParseNet.NodeSet[Index][3] = "-1";
			}
		}
	}
}
