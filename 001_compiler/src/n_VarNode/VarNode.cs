using System;
using System.Collections.Generic;
using n_ET;
using n_CodeData;
using n_VarType;
using n_OS;
using n_Deploy;

namespace n_VarNode
{
    /// <summary>
    /// Mutable record for one variable, filled after construction by exactly one of three setters
    /// that fix its storage kind as "static", "local" or "temp". VarList keeps these records and
    /// reads Name, FunctionIndex, Level, IsExist, RealRefType, TargetMemberName and Address for
    /// lookup, scoping and address rewriting. Address may hold a literal address or a symbolic
    /// "&amp;index"/"&amp;unitoffset" form that VarList.GetAddr rewrites.
    /// </summary>
    public class VarNode
    {
        string name;
        /// <summary>
        /// Read by VarList.GetStaticIndex whenever RealRefType is not "real".
        /// </summary>
        public string TargetMemberName;       //link! 当它是link时使用
        public bool EnableWrite;              //常量定义时(没有全初始化)false
        string type;
        string activeType;
        string visitType;
        public string RealRefType;
        public bool isConst;
        /// <summary>
        /// ToString shows Value only when isConst is true.
        /// </summary>
        public string Value;
        int functionIndex;
        int location;
        /// <summary>
        /// Scope depth compared by VarList.ClearUselessVar. Statics use 0 and the constructor
        /// leaves -1.
        /// </summary>
        int level;
        /// <summary>
        /// Starts true. VarList clears it when the variable's scope closes and sets it again in
        /// ResetAllVar.
        /// </summary>
        bool isExist;
        string address;
        bool isComp;
        bool isOut;
        bool ignoreWriteError;

        int chipIndex;

        public int WordIndex;
        //-----------------------
        public VarNode() //for local 变量初始化
        {
            name = null;
            type = null;
            activeType = null;
            visitType = null;
            functionIndex = -1;
            location = -1;
            level = -1;
            isExist = true;
            address = null;
            isComp = false;
            ignoreWriteError = false;
            isConst = false;
            // Goes through the property, so the chip index starts at -1 until a setter assigns it.
            ChipIndex = -1;
            TargetMemberName = null;
        }

        //=================初始化使用
        public void SetStaticValue(string Name, string Type,string VisitType, string vRealRefType,bool IsOut,int Location, int ChipIndex, int vWordIndex)
        {
            activeType = "static";
            name = Name;
            type = Type;
            visitType = VisitType;
            RealRefType = vRealRefType;
            level = 0;
            isOut = IsOut;
            location = Location;
            chipIndex = ChipIndex;
            WordIndex = vWordIndex;
            EnableWrite = true;
        }
        //--------
        public void SetLocalValue(string Name, string Type, int Level, int FunctionIndex, int Location, int ChipIndex)
        {
            activeType = "local";
            name = Name;
            type = Type;
            level = Level;
            functionIndex = FunctionIndex;
            location = Location;
            chipIndex = ChipIndex;
        }
        //------
        public void SetTempValue(string Type, int Level, int Location)
        {
            activeType = "temp";
            type = Type;
            level = Level;
            location = Location;
            chipIndex = Deploy.ChipIndex;
        }
        //----------------------------------
        public override string ToString()
        {
            return " 函数:" + functionIndex +
                   " 可见:" + visitType +
                   " 存储:" + activeType +
                   " 类型:" + type +                   
                   " 名称:" + name +
                   " 层数:" + level +
                   " 地址:" + address +
                   " 链接:" + RealRefType +
                   " 芯片: "+chipIndex+" "+
                   (isConst ? "常量值:" + Value : "");
        }
        //------------------分离出来的属性
        public string Name
        {
            get { return name; }
        }
        /// <summary>
        /// Everything before the last dot, so "A.B.v" gives "A.B". VarList.GetVarNames compares
        /// this with the requested unit.
        /// </summary>
        public string UnitName
        {
            get { return name.Remove(name.LastIndexOf(".")); }
        }
        
        public string Type
        {
            get { return type; }
            set { type = value; }
        }
        public string ActiveType
        {
            get { return activeType; }
            set { activeType = value; }//仅用于extern->static
        }
        public string VisitType
        {
            get { return visitType; }
        }
        public int FunctionIndex
        {
            get { return functionIndex; }
        }
        public int Location
        {
            get { return location; }
            set { location = value; }
        }
        public int Level
        {
            get { return level; }
        }
        public bool IsExist
        {
            get { return isExist; }
            set { isExist = value; }
        }


        public string Address
        {
            get { return address; }
            set { address = value; }
        }
        public bool IsComp
        {
            get { return isComp; }
            set {  isComp = value;}
        }
        public bool IsOut
        {
            get { return isOut; }
            set { isOut=value;}
        }
        public bool IgnoreWriteError
        {
            get { return ignoreWriteError; }
            set { ignoreWriteError = value; }
        }
        public int ChipIndex
        {
            get { return chipIndex; }
            set { chipIndex = value; }
        }
    }//class VarNode
}//namespace
