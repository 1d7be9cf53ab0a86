/*
 * Second pass over constants, run after Const.Record, because it reads the const VarNodes and
 * their "I <index>" markers. It first attaches connector targets to constants, then evaluates
 * pending expressions in repeated passes until all resolve. A constant that depends on one
 * resolved later settles in a following pass. Looping stops early on any recorded error or after
 * 500 extra passes.
 */
using System;
using n_VarList;
using n_VarNode;
using n_ConstString;
using n_UnitList;
using n_ParseNet;
using n_Parse;
using n_ET;

namespace n_ConstLink
{
	/// <summary>
	/// 复制引用型常量的类。
	/// </summary>
	public static class ConstLink
	{
		private static string UnitName;
		/// <summary>
		/// 记录常量表的引用型常量的链接目标，计算所有数值赋值式常量的值
		/// </summary>
		public static void Record()
		{
			Parse.DealWith(ref UnitName,成员列表);
			int LoopCount=0;
			while(!CompleteExpressionValue())//若有未计算完的常量则继续计算
			{
				LoopCount++;
				
				if(ET.isErrors())//如果检测到错误，则退出
					return;
				// Bounds the retries so constants that never resolve cannot loop forever.
				if(LoopCount>500)//检察常量计算循环计数器
				{
					ET.WriteLineError(0,0,"常量计算循环过大");
					return;
				}
			}
		}
		
		private static void 成员列表(int Index)
		{
			for(int i=1;i<ParseNet.NodeSet[Index].Length;i++)
			{
				int NextIndex=int.Parse(ParseNet.NodeSet[Index][i]);
				if(ParseNet.NodeSet[NextIndex][0]=="@元件")
				{
					元件(NextIndex);
					continue;
				}
				else if(ParseNet.NodeSet[NextIndex][0]=="@连接器")
				{
					连接器(NextIndex);
					continue;
				}
			}
		}
		private static void 元件(int Index)
		{
			Parse.Unit(ref UnitName,Index,成员列表);
		}
		/// <summary>
		/// 从连接器节点获取链接信息，添加到存储器节点，若常量型成员需要设定为允许链接。
		/// </summary>
		/// <param name="Index">连接器节点索引</param>
		private static void 连接器(int Index)
		{
			int SourceMemberNameListIndex=int.Parse(ParseNet.NodeSet[Index][2]);
			int TempInt=0;
			string FullSourceMemberName=null;
			Parse.GetMemberNames(UnitName,SourceMemberNameListIndex,ref FullSourceMemberName,ref TempInt);
			
			int TargetMemberNameListIndex=int.Parse(ParseNet.NodeSet[Index][4]);
			int TargetTempInt=0;
			string FullTargetMemberName=null;
			Parse.GetMemberNames(UnitName,TargetMemberNameListIndex,ref FullTargetMemberName,ref TargetTempInt);
			
			// Only static variables are handled here, and a source name not in VarList is skipped
			// without error.
			int i= VarList.GetStaticIndex(FullSourceMemberName);
			if(i!=-1)
			{
				//常量设定为可链接
				if(VarList.Get(i).isConst)
				{
					// Any constant named on a connector's left side becomes a link, so the next
					// check passes for it.
					VarList.Get(i).RealRefType="link";
				}
				if(VarList.Get(i).RealRefType!="link")
				{
					ET.WriteParseError(TempInt,"连接器的左端必须为引用类型常量:"+FullSourceMemberName);
				}
				else
					VarList.Get(i).TargetMemberName=FullTargetMemberName;
			}
		}
		
		
		/// <summary>
		/// 计算所有数值赋值式常量的值
		/// 
		/// 遍历常量数组，计算尚未求值的常量表达式，
		/// 全部计算完成时返回true，否则返回false
		/// </summary>
		private static bool CompleteExpressionValue()
		{
			bool isComplete=true;
			for(int i=0;i<VarList.length;i++)
			{
				VarNode vn=VarList.Get(i);
				if(vn.isConst&&vn.Value.StartsWith("I "))
				{
					// Strips the two-character "I " prefix to get the expression node index, so "I
					// 57" gives 57.
					int index=int.Parse(vn.Value.Remove(0,2));
					// Keeps the unit part of the qualified name, so A.B.x gives A.B.
					string unitName=vn.Name.Remove(vn.Name.LastIndexOf("."));
					string result=ConstExpression.GetExpressionValue(index,unitName);
					// A null result means the value cannot be computed yet. The marker stays in
					// place and the loop in Record runs another pass.
					if(result==null)
						isComplete=false;
					else
					{
						vn.Value=result;
					}
				}
			}
			return isComplete;
		}
	}
}
