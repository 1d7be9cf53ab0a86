/*
 * Describes one recorded function. The constructor sets the readonly properties once, while
 * isUsed, isFast, RealRefType, TargetMemberName and InterruptSpaceNumber may be changed by later
 * passes.
 */
using System;
using System.Collections.Generic;

namespace n_PyFunctionNode
{
    public class FunctionNode
    {
        public int InterruptSpaceNumber;
        public bool isUsed;
        public readonly string VisitType;
        public string RealRefType;
        public readonly string InterType;
        public readonly string ReturnType;
        public readonly string FunctionName;
        public string TargetMemberName;
        public readonly int WordIndex;
        public readonly string RefValue;
        public readonly string VarIndexList;
        public bool isFast;
  
        /// <summary>
        /// The mutable fields start as not used, not fast, no target and InterruptSpaceNumber -1.
        /// </summary>
        public FunctionNode(string vVisitType, string vRealRefType, string vInterType, string vReturnType, string vFunctionName, string vVarIndexList, int vWordIndex,string vRefValue)
        {
            VisitType = vVisitType;
            RealRefType = vRealRefType;
            InterType = vInterType;
            ReturnType = vReturnType;

            //不能包含后部分的: 因为后部分可能存在多个
            FunctionName = vFunctionName;
            
            VarIndexList = vVarIndexList;
            WordIndex = vWordIndex;
            TargetMemberName = null;
            isFast = false;
            isUsed = false;
            RefValue = vRefValue;
            InterruptSpaceNumber = -1;
        }
        public override string ToString()
        {
            string str;
            str = "访问类型:" + VisitType + " 函数类型:" + InterType + "\t函数原型:" + ReturnType + " " + FunctionName + "\t形参索引:" + VarIndexList;
            return str;
        }
        /// <summary>
        /// Everything before the last dot of FunctionName, e.g. "a.b.f" gives "a.b"; a name without
        /// a dot makes Remove throw ArgumentOutOfRangeException.
        /// </summary>
        public string UnitName
        {
            get
            {
                return FunctionName.Remove(FunctionName.LastIndexOf("."));
            }
        }
    }
}
