//单元（元件）节点
namespace n_PyUnitNode
{
    public class UnitNode
    {
        public readonly string VisitType; //访问类型：创建、声明
        /// <summary>
        /// UnitList.GetIndex tests only the strings "real" and "link"; on "link" it follows
        /// TargetMemberName instead of returning this node.
        /// </summary>
        public string RealRefType;    //引用类型：没有链接时为real,有链接为link
        public string TargetMemberName;//真实引用：link时对应的结构类型名或基本类型名
        public readonly string UnitName;
        public readonly int WordIndex;

        public UnitNode(string vVisitType, //访问类型
                        string vRealRefType,//引用类型
                        string vUnitName,//单元名称
                        int vWordIndex//对应的单词序号
            )
        {
            VisitType = vVisitType;
            RealRefType = vRealRefType;
            UnitName = vUnitName;

            // Left null here, but UnitList.GetIndex reads it for link nodes, so a link node needs
            // it filled before any lookup.
            TargetMemberName = null;
            WordIndex = vWordIndex;
        }

        public override string ToString()
        {
            return ("访问类型:" + VisitType + " 引用类型:" + RealRefType + " 名称:" + UnitName);
        }
    }
}
