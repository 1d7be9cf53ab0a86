/*
 * Records the component table. It clears UnitList, walks the parse tree, and for every 元件 node
 * stores a UnitNode before recursing into its members through Parse.Unit. Each name is qualified
 * with the enclosing UnitName, or taken from the rename node when one exists. A declared connector
 * target is saved as the node's TargetMemberName.
 */
using System;
using n_UnitNode;
using n_UnitList;
using n_ParseNet;
using n_Parse;
using n_ET;
using n_WordList;


namespace n_Unit
{
	/// <summary>
	/// 对可执行文件进行语法分析并记录元件列表
	/// </summary>
	public static class Unit
	{
		private static string UnitName;
		/// <summary>
		/// 记录元件列表
		/// </summary>
		public static void Record()
		{
			UnitList.Clear();
			Parse.DealWith(ref UnitName, 成员列表);
		}
		
		private static void 成员列表(int Index)
		{
			for(int i=1;i<ParseNet.NodeSet[Index].Length;i++)
			{
				int NextIndex=int.Parse(ParseNet.NodeSet[Index][i]);
				if(ParseNet.NodeSet[NextIndex][0]=="@元件")
				{
					// Runs before the recursion, so the name is built from the enclosing unit's
					// UnitName.
					记录元件信息(NextIndex);
					元件(NextIndex);
					continue;
				}
			}
		}
		private static void 元件(int Index)
		{
			Parse.Unit(ref UnitName,Index,成员列表);
		}
		/// <summary>
		/// 记录元件的全名，索引，类型，元件名及链接类型使用的元件
		/// </summary>
		/// <param name="Index">元件节点索引</param>
		private static void 记录元件信息(int Index)
		{
			string UType=null,RType=null;
			string Name=null;
			int LineNum=0;
			int Line=int.Parse(ParseNet.NodeSet[Index][3]);
			
			int RenameIndex=int.Parse(ParseNet.NodeSet[Index][1]);
			// A value of -1 in field 1 means no rename, and the name comes from the word at field
			// 4.
			if(RenameIndex==-1)
			{
				//记录没重命名的元件
				int CodeIndex=int.Parse(ParseNet.NodeSet[Index][2]);
				Parse.GetMemberType(CodeIndex,ref UType,ref RType);
				LineNum=int.Parse(ParseNet.NodeSet[Index][4]);
				Name=UnitName+"."+WordList.GetWord(LineNum);
			}
			else
			{
				//记录重命名的元件的信息Name,UType,RType
				LineNum=Parse.GetRename(RenameIndex,UnitName,ref UType,ref RType ,ref Name);
			}
			
			
			// A duplicate is reported but still added to the list.
			if(UnitList.isExist(Name))
			{
				ET.WriteParseError(LineNum,"已经定义了同名元件: "+Name);
			}
			int RefIndex=int.Parse(ParseNet.NodeSet[Index][6]);
			// A member-list node with at least one child entry conflicts with a link type.
			if (ParseNet.NodeSet[RefIndex].Length>=2 && RType=="link" )
			{
				ET.WriteParseError(LineNum,"元件类型为链接类型时不可以包含成员列表");
			}
			UnitNode NewUnit=new UnitNode(UType,RType,Name,Line);
			UnitList.Add(NewUnit);
			
			int TargetNameListIndex=int.Parse(ParseNet.NodeSet[Index][8]);
			if(TargetNameListIndex!=-1)
			{
				int TargetMemberIndex=int.Parse(ParseNet.NodeSet[TargetNameListIndex][2]);
				int TempInt=0;
				string FullTargetMemberName=null;
				Parse.GetMemberNames(UnitName,TargetMemberIndex,ref FullTargetMemberName,ref TempInt);
				// The target name is stored even when this error is written.
				if(RType!="link")
				{
					ET.WriteParseError(int.Parse(ParseNet.NodeSet[Index][4]),"连接器的左端必须为引用类型成员:"+UnitName);
				}
				NewUnit.TargetMemberName=FullTargetMemberName;
			}
		}
	}
}
