/*
 * Keeps a static table of FunctionNode entries with a name-to-index dictionary and resolves names
 * against it. Init must run before Clear or Add, because both touch the dictionary it creates.
 * Lookups go in three layers: GetDirectIndex matches the stored name exactly, GetSurfaceIndex
 * retries by rewriting the unit part of a dotted name through UnitList, and GetIndex follows
 * non-real entries along their TargetMemberName until it reaches a real one or fails with -1.
 * GetFunctionNames uses GetIndex to print parameter signatures for one unit.
 */
using System;
using System.Collections.Generic;

using n_UnitList;
using n_FunctionNode;
using n_VarList;

namespace n_FunctionList
{
    public static class FunctionList
    {
        private static Dictionary<string,int> NodeDic=null;//函数名称，在函数集合中的下标
        private static FunctionNode[] NodeSet=null;
        public static int length=0;//函数列表的长度

        public static void Init()
        {
            // Fixed capacity of 1000; Clear keeps this array and later Adds overwrite old slots,
            // so entries at or past length are stale.
            NodeSet=new FunctionNode[1000];
            NodeDic=new Dictionary<string,int>();
        }

        public static void Clear()
        {
            length=0;
            NodeDic.Clear();
        }

        public static string Show()
        {
            string fReturn="";
            for(int i=0;i<length;i++)
            {
                fReturn+=i+" "+NodeSet[i]+"\n";
            }
            return fReturn;
        }

        public static void Add(FunctionNode f)
        {
            // Dictionary.Add throws on a name that is already present, so each function name may
            // be added once between Clears.
            NodeDic.Add(f.FunctionName,length);
            NodeSet[length]=f;
            length++;
        }
        
        public static int GetDirectIndex(string Name)
        {
            if(NodeDic.ContainsKey(Name))
            {
                return NodeDic[Name];
            }
            return -1;
        }

        public static int GetSurfaceIndex(string Name)//在指定的引用函数名称Name中查找对应函数的下标
        {
            int fIndex=GetDirectIndex(Name);
            if(fIndex==-1)//Name在函数列表中没有找到
            {
                int fLastDot=Name.LastIndexOf(".");
                if(fLastDot==-1) return -1;
                string fUnitName=Name.Remove(fLastDot);//元件名称
                // Remove(0,fLastDot) keeps the dot: for "a.b.f" the unit part is "a.b" and the
                // member part ".f"; if that unit's entry has UnitName "x", the retry looks up
                // "x.f".
                string fMemberName=Name.Remove(0,fLastDot);//类型名称要查询的元件类型名称及类型成员.中类型成员名称
                int fIndex2=UnitList.GetIndex(fUnitName);
                if( fIndex2 == -1 )
                {
                    return -1;
                }
                string fSearchName=UnitList.Get(fIndex2).UnitName+fMemberName;
                fIndex=GetDirectIndex(fSearchName);
            }
            return fIndex;
        }

        public static int GetIndex(string Name)
        {
            if(Name==null)
            {
                return -1;
            }
            int fN=GetSurfaceIndex(Name);
            if(fN==-1)//查询的名称没有在函数列表中找到
            {
                return fN;
            }
            if(NodeSet[fN].RealRefType == "real")
            {
                return fN;
            }
            else
            {
                // A null TargetMemberName ends the chain with -1 through the null check at the
                // top.
                return GetIndex(NodeSet[fN].TargetMemberName);//函数引用类型的目标引用
            }
        }

        public static string GetFunctionNames(string UnitName)
        {
            string fReturn=null;
            for(int i=0;i<length;i++)
            {
                if(NodeSet[i].UnitName==UnitName)
                {
                    int fIndex=GetIndex(NodeSet[i].FunctionName);
                    string FunctionName=NodeSet[i].FunctionName;
                    // Keeps only the text after the last dot, so "m.f" shows as "f".
                    FunctionName=FunctionName.Remove(0,FunctionName.LastIndexOf(".")+1);
                    if(!FunctionName.StartsWith("OS_")&&fIndex!=-1)
                    {
                        fReturn+=FunctionName+"(";
                        if(NodeSet[fIndex].VarTypeList!=null)
                        {
                            fReturn+=" ";
                            // For a VarTypeList of "int,bool" the built text is "f( int, bool );";
                            // a function with no parameters gives "f();".
                            string[] fNameList=NodeSet[fIndex].VarTypeList.Split(',');
                            string fView="";
                            for(int j=0;j<fNameList.Length;j++)
                            {
                                if(j==fNameList.Length-1)
                                {
                                    fView=fView+fNameList[j]+" ";
                                }
                                else
                                {
                                    fView=fView+fNameList[j]+", ";
                                }
                            }
                            fReturn+=fView;
                        }
                        fReturn+=");";
                    }
                }
            }
            // Stays null when no function of the unit qualifies.
            return fReturn;
        }

        public static FunctionNode Get(int Index)
        {
            return NodeSet[Index];
        }
    }
}
