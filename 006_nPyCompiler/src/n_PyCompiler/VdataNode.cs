/*
 * Records one variable-data entry of a unit: visit and reference kind, name, data type, address
 * type, target unit, an address range and an auto-allocation flag. VdataList stores these nodes
 * keyed by VdataName. When RealRefType is "link", VdataList follows TargetMemberName to reach the
 * real entry.
 */
using System;

//变量数据节点
namespace n_PyVdataNode
{
    public class VdataNode
    {
        public readonly string UnitName;
        public readonly string VisitType; //访问类型：创建、声明
        public readonly string RealRefType;    //引用类型：没有链接时为real,有链接为link
        /// <summary>
        /// Left null by the constructor, but VdataList.GetIndex recurses on it for link nodes, so
        /// it must be set before such a lookup.
        /// </summary>
        public string TargetMemberName;//仅仅用于RealRefType == link，其他情况无效,也包括常量
        public readonly string VdataName;
        public readonly string TargetUnitName;//常量不使用，其他只用于声明
        public readonly string DataType;//数据类型
        public readonly string AddrType;//地址类型，ram，rom，static
        public readonly Boolean AutoAllot;//自动地址分配
        /// <summary>
        /// StartAddress stays writable while StartAddressConst keeps the constructor value, so the
        /// original start is still known if StartAddress is changed.
        /// </summary>
        public Int32 StartAddress, StartAddressConst;//起始地址区间
        public readonly Int32 EndAddress;//截止地址区间

        public VdataNode(string vVisitType,
                         string vRealRefType,
                         string vVdataName,
                         string vDataType, //变量类型，int,bit,char
                         string vAddrType, //地址类型，ram，rom，static
                         string vTargetUnitName,
                         Boolean vAutoAllot,
                         Int32 vStartAddress,
                         Int32 vEndAddress,
                         string vUnitName
            )
        {
            UnitName = vUnitName;
            VisitType = vVisitType;
            RealRefType = vRealRefType;
            VdataName = vVdataName;
            DataType = vDataType;
            AddrType = vAddrType;
            TargetUnitName = vTargetUnitName;
            AutoAllot = vAutoAllot;
            StartAddress = vStartAddress;
            EndAddress = vEndAddress;
            TargetMemberName = null;
            StartAddressConst = vStartAddress;
        }

        public override string ToString()
        {
            // A TargetMemberName that is still null prints as empty, since string concatenation
            // treats null as an empty string.
            return ("访问类型:" + VisitType + " 引用类型:" + RealRefType + " 名称:" + VdataName +
                 " 地址类型:" + AddrType + " 目标:" + TargetMemberName +
                 " 自动分配:" + AutoAllot + " 区间:[" + StartAddress + "," + EndAddress + "]");
        }
    }
}
