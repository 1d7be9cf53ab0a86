/*
 * Builds the constant table. It clears VarList, walks the parse tree through Parse.DealWith,
 * descends into nested 元件 nodes, and turns each 常量 node into a const VarNode named Unit.Name. Each
 * accepted non-link constant keeps Value as "I " plus its expression node index, which
 * ConstLink.Record later replaces with the computed value.
 */
using System;
using n_UnitList;
using n_VarList;
using n_VarNode;
using n_VarType;
using n_Parse;
using n_ParseNet;
using n_ET;
using n_WordList;

namespace n_Const
{
	/// <summary>
	/// 记录常量表
	/// </summary>
	public static class Const
	{
		/// <summary>
		/// Passed by ref into Parse.DealWith and Parse.Unit, and read by the member handlers to
		/// qualify names.
		/// </summary>
		private static string UnitName;
		/// <summary>
		/// 记录常量表
		/// </summary>
		public static void Record()
		{
			VarList.Clear();
			Parse.DealWith(ref UnitName,成员列表);
		}
		
		private static void 成员列表(int Index)
		{
			// Entry 0 of a node is its tag, and entries from 1 on are child node indices stored as
			// strings.
			for(int i=1;i<ParseNet.NodeSet[Index].Length;i++)
			{
				int NextIndex=int.Parse(ParseNet.NodeSet[Index][i]);
				if(ParseNet.NodeSet[NextIndex][0]=="@元件")
				{
					元件(NextIndex);
					continue;
				}
				else if(ParseNet.NodeSet[NextIndex][0]=="@常量")
				{
					常量(NextIndex);
					continue;
				}
			}
		}
		private static void 元件(int Index)
		{
			Parse.Unit(ref UnitName,Index,成员列表);
		}
		/// <summary>
		/// 对常量进行语义检查。
		/// 
		/// 检查常量类型是否为基本类型，检查常量的名称是否可被定义。
		/// </summary>
		/// <param name="Index">常量节点索引</param>
		private static void 常量(int Index)
		{
			string ObjName=null;
			string ReferenceType=null;
			
			int TypeIndex =int.Parse(ParseNet.NodeSet[Index][1]);
			Parse.GetMemberType(TypeIndex,ref ObjName,ref ReferenceType);
			
			int NameIndex=int.Parse(ParseNet.NodeSet[Index][4]);
			string Name=WordList.GetWord(NameIndex);
			// The check uses the qualified name, so unit A and name x give A.x.
			if(!VarList.CanDefineStatic(UnitName+"."+Name))
			{
				ET.WriteParseError(NameIndex,"常量名非法:已经定义了同名的成员--"+UnitName+"."+Name);
				return;
			}
			
			int TypeCharIndex=int.Parse(ParseNet.NodeSet[Index][3]);
			string SimpleType=Parse.GetType(UnitName,TypeCharIndex);
			if(SimpleType==null)
			{
				// When Parse.GetType yields null, no constant is added and no further error is
				// written here.
				return;
			}
			if(!VarType.isBase(SimpleType))
			{
				ET.WriteParseError(NameIndex,"常量的类型应为基本类型: "+SimpleType);
				return;
			}
			
			VarNode NewVar=new VarNode();
			NewVar.SetStaticValue(UnitName+"."+Name, SimpleType,ObjName,ReferenceType,true,NameIndex,-1,NameIndex);//设置常量基本信息
			NewVar.isConst=true;
			VarList.Add(NewVar);//加入常量列表
			
			//添加初始化表达式
			if(ReferenceType=="link")
			{
				ET.WriteParseError(NameIndex,"定义常量为链接类型时不可以指定常量值");
			}
			else
				NewVar.Value="I "+ParseNet.NodeSet[Index][6];
		}
	}
}
