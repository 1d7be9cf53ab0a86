/*
 * Applies connector statements to components after UnitList is filled. For each connector it finds
 * the target UnitNode and makes it a link if the connector allows that. It then sets the node's
 * TargetMemberName to the source component's qualified name.
 */
using System;
using n_UnitNode;
using n_UnitList;
using n_ParseNet;
using n_Parse;
using n_ET;

namespace n_UnitLink
{
	/// <summary>
	/// 设置元件的链接目标
	/// </summary>
	public static class UnitLink
	{
		private static string UnitName;
		/// <summary>
		/// 记录链接信息
		/// </summary>
		public static void Record()
		{
			Parse.DealWith(ref UnitName,成员列表);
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
		/// 从连接器节点获取链接信息，添加到存储器节点，若数值型成员需要设定为允许链接。
		/// </summary>
		/// <param name="Index">连接器节点索引</param>
		private static void 连接器(int Index)
		{
			bool CanLink=false;
			// Any field 1 value other than -1 permits turning a non-link target into a link.
			int CanLinkNum=int.Parse(ParseNet.NodeSet[Index][1]);
			if(CanLinkNum!=-1)
			{
				CanLink=true;
			}
			int TargetMemberNameListIndex=int.Parse(ParseNet.NodeSet[Index][2]);
			int TempInt=0;
			string FullTargetMemberName=null;
			Parse.GetMemberNames(UnitName,TargetMemberNameListIndex,ref FullTargetMemberName,ref TempInt);
			
			int SourceMemberNameListIndex=int.Parse(ParseNet.NodeSet[Index][4]);
			int SourceTempInt=0;
			string FullSourceMemberName=null;
			Parse.GetMemberNames(UnitName,SourceMemberNameListIndex,ref FullSourceMemberName,ref SourceTempInt);
			
			// A name not found directly may be a member reached through a linked unit. For A.B.c,
			// if host A.B has TargetMemberName X, then X.c is looked up instead.
			int i= UnitList.GetDirectIndex(FullTargetMemberName);
			if(i==-1)
			{
				//搜索间接成员
				string ObjName=FullTargetMemberName.Remove(0,FullTargetMemberName.LastIndexOf('.')+1);
				string HostUnitName=FullTargetMemberName.Remove(FullTargetMemberName.LastIndexOf('.'));
				int UnitIndex=UnitList.GetDirectIndex(HostUnitName);
				if(UnitIndex!=-1)
				{
					FullTargetMemberName=UnitList.Get(UnitIndex).TargetMemberName+"."+ObjName;
					i= UnitList.GetDirectIndex(FullTargetMemberName);
				}
			}
			if(i!=-1)
			{
				//检查类型是否为link或已设定为可链接
				if(UnitList.Get(i).RealRefType!="link")
				{
					// Without permission the error ends processing, and no target is assigned.
					if(CanLink)
					{
						UnitList.Get(i).RealRefType="link";
					}
					else
					{
						ET.WriteParseError(TempInt,"连接器的左端必须为引用类型成员:"+FullTargetMemberName);
						return;
					}
				}
				//检查元件名是否存在
				if(UnitList.GetDirectIndex(FullSourceMemberName)==-1)
				{
					ET.WriteParseError(SourceTempInt,"未定义的元件: "+FullSourceMemberName);
				}
				//添加到链接目标
				UnitList.Get(i).TargetMemberName=FullSourceMemberName;
				//清空记录
				ParseNet.NodeSet[Index][3]="-1";
			}
		}
	}
}
