/*
 * Describes a structure type and its members. StructNode holds the type's name, owning unit, visit
 * and reference kind, the member array and its layout fields. Each MemberNode carries its own
 * type, name, 1-based position, size and offset. The StructNode constructor sets Size to -1,
 * StoreType to VarType.VBase, ArrayNumber to -1 and isStruct to true. A MemberNode starts with
 * Size and Offset at -1 and Type null, so these must be filled before GetSubType or GetOffset
 * return useful values.
 */
using System;

namespace n_PyStructNode
{
    public class StructNode
    {
        public readonly string VisitType;//访问类型：类型定义、变量声明
        public readonly string RealRefType;//引用类型：引用要用static关键字，非引用不用
        public readonly string Name;//结构类型名称
        public readonly int WordIndex;//此结构类型的单词序号
        public string TargetMemberName;//真实引用：link则是成员完整名，index-完整结构名

        public int Size;//大小
        public string StoreType;//保存方式 VBase,Vdata,Vx,IDB
        public MemberNode[] MemberList;//构成每一项分量
        public bool isStruct;//是否是结构
        public int ArrayNumber;//数组长度,-1表示不是数组
        public string UnitName;//所属元件的名称

        public StructNode(string vVisitType,//访问类型
                          string vRealRefType,//引用类型
                          string vName,//结构名称
                          MemberNode[] vMemberList,//结构成员信息
                          string vUnitName,//所属元件名称
                          int vWordIndex//对应的单词序号
            )
        {
            VisitType = vVisitType;
            RealRefType = vRealRefType;
            Name = vName;
            WordIndex = vWordIndex;
            MemberList = vMemberList;
            UnitName = vUnitName;
            Size = -1;//无效
            StoreType = n_VarType.VarType.VBase;
            TargetMemberName = null;//结构在解析语法时禁止本语句，因此不需要引用
            isStruct = true;
            ArrayNumber = -1;
        }

        public override string ToString()
        {
            string info = "";
            // Each member becomes a tab-indented, newline-ended line, and the final newline is
            // trimmed; MemberList must not be null here.
            for (int i = 0; i < MemberList.Length; i++) info = info + "\t" + MemberList[i].Type + " " + MemberList[i].Name + "\n";
            return ("访问类型: " + VisitType + " 引用类型: " + RealRefType + " 名称: " + Name + " 大小:" + Size + "\n" + info.TrimEnd('\n'));
        }

        /// <summary>
        /// Linear search by member name: the first match wins, and an unknown name gives null.
        /// </summary>
        public string GetSubType(string SubName)
        {
            for (int i = 0; i < MemberList.Length; i++) if (MemberList[i].Name == SubName) return MemberList[i].Type;
            return null;
        }
        /// <summary>
        /// Returns the Offset of the first member with that name, or -1 if none matches; a member
        /// whose Offset was never set also gives -1.
        /// </summary>
        public int GetOffset(string SubName)
        {
            for (int i = 0; i < MemberList.Length; i++) if (MemberList[i].Name == SubName) return MemberList[i].Offset;
            return -1;
        }
    }

    public class MemberNode
    {
        public string Type;//类型
        public string Name;//名称
        public int Location;//构成位置，1开始
        public int Size;//大小
        public int Offset;//首地址偏移
        public int TypeIndex;//单词对照-类型

        public MemberNode(int vTypeIndex, string vName, int vLocation)
        {
            TypeIndex = vTypeIndex;
            Name = vName;
            Location = vLocation;
            Size = -1;//无效
            Offset = -1;
            Type = null;
        }
    }
}
