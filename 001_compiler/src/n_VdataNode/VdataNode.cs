/*
 * Describes one vdata entry: its owner unit, visibility, reference kind, data and address types,
 * and an address range. Only TargetMemberName, StartAddress and StartAddressConst are writable
 * after construction. StartAddress may be moved later, while StartAddressConst keeps the start
 * address given to the constructor.
 */
namespace n_VdataNode
{
    public class VdataNode
    {
        public readonly string UnitName;   //类型实体属性
        public readonly string VisitType;   //类型实体属性
        public readonly string RealRefType; //类型实体属性
        public string TargetMemberName;     //&属性访问 需在解析结束时回溯确认

        public readonly string VdataName;
        //-----------
        public readonly string TargetUnitName;
        public readonly string DataType;
        public readonly string AddrType;
        /// <summary>
        /// Together with the comments in VdataList, this marks whether the start address is
        /// assigned automatically rather than fixed by hand.
        /// </summary>
        public readonly bool AutoAllot;
        public int StartAddress;
        public int StartAddressConst;
        public readonly int EndAddress;
        //---构造
        public VdataNode(   string vVisitType,string vRealRefType,
                            string vVdataName,string vDataType, string vAddrType,
                            string vTargetUnitName,bool vAutoAllot,
                            int vStartAddress,int vEndAddress, 
                            string vUnitName)
        {
            UnitName = vUnitName;
            VisitType = vVisitType;
            RealRefType = vRealRefType;
            VdataName = vVdataName;
            DataType = vDataType;
            AddrType = vAddrType;
            TargetUnitName=vTargetUnitName;
            AutoAllot = vAutoAllot;
            StartAddress = vStartAddress;
            EndAddress = vEndAddress;
            TargetMemberName = null;
            // Keeps a second copy of the starting address, so the value given at construction
            // stays available after StartAddress changes.
            StartAddressConst = vStartAddress;
        }
        //-----
        public override string ToString()
        {
            return "访问类型:" + VisitType +
                   " 引用类型:" + RealRefType + 
                   " 名称:" + VdataName +
                   " 地址类型:" + AddrType +
                   " 目标:" + TargetMemberName +
                   " 自动分配:" + AutoAllot +
                   " 区间:[" + StartAddress+","+EndAddress+"]";
        }
    }//class VdataNode
}//namespace
