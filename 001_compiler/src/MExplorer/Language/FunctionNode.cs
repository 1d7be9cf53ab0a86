/*
 * Describes one declared function: its access, reference and interface kinds, return type, dotted
 * name, chip and word position, and its parameters as a space-separated list of VarList indices.
 * The properties derive from those fields on each read: VarTypeList looks every index up in
 * VarList and joins the types with commas, VarSize sums VarType.GetSize over the same types, and
 * UnitName is the name before the last dot. RealRefType and TargetMemberName stay writable so a
 * reference entry can be pointed at its target after construction.
 */
using System;

using n_VarList;
using n_UnitList;

namespace n_FunctionNode
{
    public class FunctionNode
    {
        public int InterruptSpaceNumber = -1;
        public bool isUsed;//记录当前函数另外一个函数调用过，否则不会分配代码，不会从代码当中将它清除
        //的，只会在最后进行有限的清除，也指下次优化时候清除
        public readonly string VisitType;
        public string RealRefType;
        public readonly string InterType;
        public readonly string ReturnType;
        public readonly string FunctionName;
        public string TargetMemberName;//当类型的引用类型为ref时，这里记录ref成的目标类型:目标元件名称.类型名称，存储时只应该保存名称
        public readonly int ChipIndex;//此函数的元件序号
        public readonly int WordIndex;
        public readonly string RefValue;
        public readonly string VarIndexList;

        public bool isFast;
        public bool UserSpace;

        public FunctionNode(string vVisitType,string vRealRefType,string vInterType,string vReturnType,string vFunctionName,string vVarIndexList,int vChipIndex,int vWordIndex,string vRefValue)
        {
            VisitType=vVisitType;
            RealRefType=vRealRefType;
            InterType=vInterType;
            ReturnType=vReturnType;
            FunctionName=vFunctionName;
            VarIndexList=vVarIndexList;

            ChipIndex=vChipIndex;
            WordIndex=vWordIndex;

            // Starts unset; FunctionList.GetIndex follows it only when RealRefType is not "real".
            TargetMemberName=null;
            isFast=false;
            isUsed=false;

            RefValue=vRefValue;
        }

        public override string ToString()
        {
            string fReturn=null;
            fReturn="访问类型:"+VisitType+" 函数类型:"+InterType+"\t函数原型:"+ReturnType+" "+FunctionName+"("+VarTypeList+")\t形参索引:"+VarIndexList+" 芯片: "+ChipIndex;
            return fReturn;
        }

        public string VarTypeList
        {
            get
            {
                string sReturn=null;
                if(VarIndexList!=null)
                {
                    string[] fIndexList=VarIndexList.Split(' ');
                    for(int i=0;i<fIndexList.Length;i++)
                    {
                        // int.Parse needs exactly one space between indices; a doubled or edge
                        // space gives an empty entry and throws. With indices "3 7" whose
                        // variables have types A and B, the result is "A,B".
                        int fVarIndex=int.Parse(fIndexList[i]);
                        sReturn+=VarList.Get(fVarIndex).Type+",";
                    }
                    sReturn=sReturn.TrimEnd(',');
                }
                return sReturn;
            }
        }

        public int VarSize
        {
            get
            {
                if(VarIndexList==null)
                {
                    return 0;
                }
                else
                {
                    int sReturn=0;
                    string[] fIndexList=VarIndexList.Split(' ');
                    for(int i=0;i<fIndexList.Length;i++)
                    {
                        int fVarIndex=int.Parse(fIndexList[i]);
                        string fTypeName=VarList.Get(fVarIndex).Type;
                        sReturn+=n_VarType.VarType.GetSize(fTypeName);
                    }
                    return sReturn;
                }
            }
        }

        public string UnitName
        {
            get
            {
                // Throws when the name has no dot, since LastIndexOf then returns -1; for "m.f" it
                // gives "m".
                return FunctionName.Remove(FunctionName.LastIndexOf("."));
            }
        }
    }
}
