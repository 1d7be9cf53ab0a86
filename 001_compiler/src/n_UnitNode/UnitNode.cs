/*
 * One entry in UnitList: a unit's name, visibility, reference kind and defining word index. When
 * RealRefType is not "real", TargetMemberName names the entry it stands for, and UnitList.GetIndex
 * follows it.
 */
namespace n_UnitNode
{
    public class UnitNode
    {
        public readonly string VisitType;   //类型实体属性
        public string RealRefType;          //类型实体属性
        
        /// <summary>
        /// Starts null and is the only field assigned after construction besides RealRefType.
        /// </summary>
        public string TargetMemberName;//&属性访问 需在解析结束时回溯确认

        //------------------
        public readonly string UnitName;
        public readonly int WordIndex;
        public UnitNode(string vVisitType,string vRealRefType, 
                        string vUnitName, int vWordIndex)
        {
            VisitType    = vVisitType;
            RealRefType  = vRealRefType;
            UnitName     = vUnitName;
            TargetMemberName = null;
            WordIndex = vWordIndex;
        }
        //----------------------------------
        public override string ToString()
        {
            return "访问类型:" + VisitType +
                   " 引用类型:" + RealRefType + 
                   " 名称:" + UnitName;
        }
    }//class UnitNode
}//namespace
