/*
 * Resolves connector declarations in a second walk over the parse tree. For each connector it
 * looks up the member named by node slot 2; when that member is a function or static variable, it
 * records the member named by slot 4 as its link target. Parse.DealWith drives the walk by calling
 * 成员列表, which descends into units through 元件 and hands connectors to 连接器. A connector on "#.start"
 * sets the start function instead, and Record falls back to "#.main" when no connector did.
 */
using System;
using n_Config;
using n_UnitList;
using n_VarList;
using n_FunctionList;
using n_ET;
using n_Parse;
using n_ParseNet;
using n_WordList;
using n_StructList;
using n_VdataList;
using n_Interrupt;

namespace n_FuncAndVarLink
{
	public static class FuncAndVarLink
	{		
		/// <summary>
		/// Passed by reference to Parse.DealWith and Parse.Unit, and used by 连接器 to qualify both
		/// member names.
		/// </summary>
		private static string UnitName;
		/// <summary>
		/// Cleared at each Record call and set only when a "#.start" connector names a function
		/// that exists.
		/// </summary>
		private static bool StartFuncOK;
		
		/// <summary>
		/// 函数和变量分析
		/// </summary>
		public static void Record()
		{
			StartFuncOK = false;
			Parse.DealWith( ref UnitName, 成员列表 );
			if(!StartFuncOK)Config.AddStartFunction( "#.main" );
		}
		
		private static void 成员列表( int Index )
		{
			int i;
			int member;
			// Slot 0 of a node holds its tag, so children start at slot 1; each child slot holds
			// the index of another node.
			for( i = 1; i < ParseNet.NodeSet[ Index ].Length; i++ )
			{
				member = int.Parse( ParseNet.NodeSet[ Index ][ i ] );
				if( ParseNet.NodeSet[ member ][ 0 ] == "@元件" ) 元件( member );
				else if( ParseNet.NodeSet[ member ][ 0 ] == "@连接器" )  连接器( member );
			}
		}
		
		/// <summary>
		/// 单个芯片定义解析
		/// </summary>
		private static void 元件( int Index )
		{

			Parse.Unit(ref UnitName ,Index,成员列表);
		}
		

		
		private static void 连接器( int Index )
		{
			// A value other than -1 in slot 1 marks a local member, which lets a target that is
			// not "link" be switched to "link" instead of reported.
			bool localmember=false;
			int LM = int.Parse(ParseNet.NodeSet[Index][1]);
			if(LM!=-1)
			{
				localmember=true;
			}
			int _line_1 = int.Parse( ParseNet.NodeSet[ Index ][2]);
			int temp1 = 0;
			string right = null;
			Parse.GetMemberNames( UnitName, _line_1, ref right, ref temp1);
			int end = int.Parse(ParseNet.NodeSet[Index][4]);
			int every=0;
			string left=null;
			Parse.GetMemberNames(UnitName,end,ref left,ref every);
			// A "-1" in slot 3 leaves the connector with no effect.
			if(ParseNet.NodeSet[Index].Length>=3 && ParseNet.NodeSet[Index][3]=="-1")
			{
			}
			else
			{
				// Units, vdata types and structs are accepted silently, with no link recorded.
				int uni = UnitList.GetDirectIndex(right);
				if(uni!=-1)//说明是芯片
				{
					return ;
				}
				uni = VdataList.GetDirectIndex(right);
				if(uni!=-1)
				{
					return ;
				}
				uni = StructList.GetDirectIndex(right);
				if(uni!=-1)
				{
					return ;
				}
				uni = FunctionList.GetDirectIndex(right);
				if(uni!=-1)
				{
					if(FunctionList.Get(uni).RealRefType!="link" )
					{
						if(localmember)
						{
							FunctionList.Get(uni).RealRefType="link";
						}
						else
						{

							ET.WriteParseError(temp1,"连接器的左端必须为引用类型元件:"+right);
							return;
						}
					}
					FunctionList.Get(uni).TargetMemberName=left;
				}
				else
				{
					uni = VarList.GetDirectStaticIndex(right);
					if(uni==-1)
					{
						// When the name is not a static variable, its prefix before the last dot
						// is tried as a unit, and that unit's own TargetMemberName replaces it for
						// a second lookup; e.g. "u.x", with unit u targeting "v", is retried as
						// "v.x".
						string _temp3 = right.Remove( 0 , right.LastIndexOf( '.' ) + 1 );
						string _temp4 = right.Remove( right.LastIndexOf( '.' ) );
						int unitIndex = UnitList.GetDirectIndex(_temp4);
						if( unitIndex != -1 )
						{
							right = UnitList.Get( unitIndex ).TargetMemberName + "." + _temp3;
							uni = VarList.GetDirectStaticIndex( right );
						}
					}
					if(uni!=-1)//说明已经定义了连接器左端
					{
						if(VarList.Get(uni).RealRefType!="link")
						{
							if(localmember)
							{
								VarList.Get(uni).RealRefType="link";
							}
							else
							{
								ET.WriteParseError(temp1,"连接器的左端必须为引用类型属性:"+right);
								return;
							}
						}//如果找到了,直接进入连接器的后续处理
						VarList.Get(uni).TargetMemberName=left;
					}
					else
					{
						// A constant found by the broader lookup ends processing without error;
						// beyond that, only "#.start" is accepted here.
						uni = VarList.GetStaticIndex( right );
						if( uni != -1)
						{
							if( VarList.Get( uni ).isConst  ) return;
						}
						
						//检查起始函数
						if( right == "#.start" )
						{
							int so = FunctionList.GetIndex( left );
							if(so==-1)
							{
								ET.WriteParseError(0,"起始函数未定义: " + left );
							}
							else
							{
								Config.AddStartFunction( left );
								StartFuncOK = true;
							}
						}
						else ET.WriteParseError(temp1, "不支持的链接成员类型: " + right );
					}
				}
			}
		}
	}
}
