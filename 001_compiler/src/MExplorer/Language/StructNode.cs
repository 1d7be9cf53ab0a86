/*
 * Models a declared struct type as a list of MemberNode entries plus layout data. The constructor
 * leaves Size and ArrayNumber at -1 and StoreType at VarType.VBase, and each MemberNode starts
 * with a null Type and -1 Size and Offset, so these values must be assigned before they mean
 * anything. GetSubType and GetOffset scan the members by name and return the first match.
 */
using System;

using n_VarType;

namespace n_StructNode
{
    public class StructNode
    {
        public readonly string VisitType;//类型访问类型
        public readonly string RealRefType;//此类型的实引用类型
        public readonly string Name;//此类型实体的名称
        public readonly int WordIndex;

        public string TargetMemberName;//实体为ref类型时其对应的目标名称类型

        public int Size;//此类型所占芯片内的存储区的个数
        public string StoreType;//此类型存储的虚拟存储区

        public MemberNode[] MemberList;//成员列表

        public bool isStruct;//当存储类型是multi multi顶层类型时，需要判断multi.Base*指针的类型

        public int ArrayNumber;//记录数组的长度
        public string UnitName;//记录元件的名称

        public StructNode(string vVisitType,string vRealRefType,string vName,MemberNode[] vMemberList,string vUnitName,int vWordIndex)
        {
            VisitType=vVisitType;
            RealRefType=vRealRefType;
            Name=vName;
            WordIndex=vWordIndex;
            MemberList=vMemberList;
            UnitName=vUnitName;
            // -1 until a size is assigned.
            Size=-1;
            StoreType=VarType.VBase;
            TargetMemberName=null;
            isStruct=true;
            ArrayNumber=-1;
        }

        public override string ToString()
        {
            string fReturn="";
            for(int i=0;i<MemberList.Length;i++)
            {
                fReturn+="\t"+MemberList[i].Type+" "+MemberList[i].Name+"\n";
            }
            return "访问类型: "+VisitType+" 引用类型: "+RealRefType+" 名称: "+Name+" 大小:"+Size+"\n"+fReturn.TrimEnd('\n');
        }

        public string GetSubType(string SubName)
        {
            for(int i=0;i<MemberList.Length;i++)
            {
                if(MemberList[i].Name==SubName)
                {
                    return MemberList[i].Type;
                }
            }
            return null;
        }

        public int GetOffset(string SubName)
        {
            for(int i=0;i<MemberList.Length;i++)
            {
                if(MemberList[i].Name==SubName)
                {
                    return MemberList[i].Offset;
                }
            }
            // -1 comes back both for a name not in the list and for a member whose Offset is still
            // at its initial -1.
            return -1;
        }
    }

    public class MemberNode
    {
        public string Type;
        public string Name;//成员的名称，从结构实体类型.成员名称分离之后的
        public int Location;

        public int Size;//类型成员的大小
        public int Offset;//类型成员的偏移量

        public int TypeIndex;//类型的下标

        /// <summary>
        /// Built from a type index; the Type name string is left null here and must be filled
        /// separately for GetSubType to return it.
        /// </summary>
        public MemberNode(int vTypeIndex,string vName,int vLocation)
        {
            TypeIndex=vTypeIndex;
            Name=vName;
            Location=vLocation;
            Size=-1;
            Offset=-1;
            Type=null;
        }
    }
}
