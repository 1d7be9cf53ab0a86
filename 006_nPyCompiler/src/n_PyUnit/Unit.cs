/*
 * Builds UnitList from the parse tree: Record clears the list, then Parse.DealWith walks the tree
 * with 成员列表 as its callback. Each @元件 member is recorded as a UnitNode first, and then its own
 * member list is walked through Parse.Unit with the same callback, so nested units are recorded as
 * well. UnitName is shared by ref with Parse and serves as the prefix for the names built here.
 */
using System;
using n_PyParse;
using n_PyET;
using n_PyVarList;
using n_PyWordList;
using n_PyUnitList;
using n_PyUnitNode;
using n_PyParseNet;

namespace n_PyUnit
{
	//元件的记录
	public static class Unit
	{
		private static string UnitName;
		
		//记录元件
		public static void Record()
		{
			UnitList.Clear();
			
			Parse.DealWith(ref UnitName , 成员列表);
		}
		
		//==============================================
		//提供给Parse.DealWith的回调函数
		private static void 成员列表(int Index)
		{
			for (int i = 1; i < ParseNet.NodeSet[Index].Length; i++)
			{
				int MemberIndex = int.Parse(ParseNet.NodeSet[Index][i]);
				
				//记录元件信息
				if (ParseNet.NodeSet[MemberIndex][0] == "@元件")
				{
					// Recording comes before descending, so a parent is added to UnitList ahead of
					// its nested units.
					记录元件信息(MemberIndex);
					
					//记录该元件中的成员列表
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

		//=========================================
		//记录元件名称
		// @元件:<变量名回溯> ::= @元件
		// @元件:<变量名回溯> ::= @元件 ::= RefType RefName ident eos 成员列表 end-unit eos
		// @元件:<变量名回溯> ::= @元件 ::= TargetMemberName @重新命名 = RefType RefName 成员列表 eos
		private static void 记录元件信息(int Index)
		{
			string RefType = null , RealRefType = null , Name = null;
			int NameIndex = 0;
			
			//得到第二个域与第三个域的值
			int RefNameIndex = int.Parse(ParseNet.NodeSet[Index][3]);
			// Slot 1 is -1 for the plain declaration form; otherwise it points to a rename node.
			int RenameIndex = int.Parse(ParseNet.NodeSet[Index][1]);

			//如果为@元件 ::= RefType RefName ident eos 成员列表 end-unit eos
			if (RenameIndex == -1)
			{
				int RefTypeIndex = int.Parse(ParseNet.NodeSet[Index][2]);

				Parse.GetMemberType(RefTypeIndex , ref RefType , ref RealRefType);
				
				//得到名称
				NameIndex = int.Parse(ParseNet.NodeSet[Index][4]);
				// For example, UnitName "a" and the identifier "b" give "a.b".
				Name = UnitName + "." + WordList.GetWord(NameIndex);
			}
			
			//重命名
			else
			{
				//重命名
				NameIndex = Parse.GetRename(RenameIndex , UnitName , ref RefType , ref RealRefType , ref Name);
			}
			
			// A duplicate is reported but is still added below.
			if (UnitList.isExist(Name))
			{
				//如果已经定义了同名元件
				ET.WriteParseError(NameIndex , "已经定义了同名元件: " + Name);
			}
			
			int MemberListIndex = int.Parse(ParseNet.NodeSet[Index][6]);
			// A length of at least 2 means the member list has an entry beyond its tag, and a
			// link-typed unit may not have one.
			if (ParseNet.NodeSet[MemberListIndex].Length >= 2 && RealRefType == "link")
			{
				ET.WriteParseError(NameIndex , "元件类型为链接类型时不可以包含成员列表");
			}
			
			UnitNode Node = new UnitNode(RefType , RealRefType , Name , RefNameIndex);
			UnitList.Add(Node);
			
			//如果有ConstLink的约束 
			int ConstLinkBodyIndex = int.Parse(ParseNet.NodeSet[Index][8]);
			// Slot 8 is -1 when no constraint follows. Otherwise, its slot 2 names the target
			// member, which is stored as TargetMemberName.
			if (ConstLinkBodyIndex != -1)
			{
				//@ConstLink ::= RefType RefName boolop ConstLink_RefName eos
				int ConstLinkRefNameIndexIndex = int.Parse(ParseNet.NodeSet[ConstLinkBodyIndex][2]);

				//得到目标引用
				int Temp1 = 0;
				string Member = null;
				Parse.GetMemberNames(UnitName , ConstLinkRefNameIndexIndex ,
				                                ref Member , ref Temp1);
				
				if (RealRefType != "link")
				{
					ET.WriteParseError(int.Parse(ParseNet.NodeSet[Index][4]) , "连接器的左端必须为引用类型成员:" + UnitName);
				}
				
				Node.TargetMemberName = Member;
			}
		}
	}
}
