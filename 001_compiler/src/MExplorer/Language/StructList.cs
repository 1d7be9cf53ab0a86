/*
 * Keeps a static table of StructNode type entries with a name-to-index dictionary, following the
 * same lookup rules as the function table. Init must run before Clear or Add. GetIndex first
 * matches the stored name exactly, then retries by swapping the unit part of a dotted name for the
 * UnitName of the matching UnitList entry, and finally follows non-real entries through
 * TargetMemberName until a real one or -1 is reached. GetStructNames lists the resolvable,
 * non-"OS_" types of one unit.
 */
using System;
using System.Collections.Generic;

using n_UnitList;
using n_StructNode;

namespace n_StructList
{
    public static class StructList//结构类型列表
    {
        private static Dictionary<string,int> NodeDic=null;
        private static StructNode[] NodeSet=null;
        public static int length=0;

        public static void Init()
        {
            NodeSet=new StructNode[1000];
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
                fReturn+=NodeSet[i].ToString()+"\n";
            }
            return fReturn;
        }

        public static void Add(StructNode f)
        {
            // Throws on a duplicate name, since Dictionary.Add rejects existing keys; past 1000
            // entries the array index throws.
            NodeDic.Add(f.Name,length);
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

        public static int GetIndex(string Name)
        {
            if(Name==null)
            {
                return -1;
            }
            int fIndex=GetDirectIndex(Name);
            if(fIndex==-1)//未找到指定类型名称
            {
                int fLastDot=Name.LastIndexOf(".");
                if(fLastDot==-1) return -1;
                string fUnitName=Name.Remove(fLastDot);
                int fIndex2=UnitList.GetIndex(fUnitName);//获取类型名称的元件的序号
                if(fIndex2==-1)
                {
                    return fIndex2;
                }
                // The member part keeps its leading dot, so "u.T" with a unit entry named "v" is
                // retried as "v.T".
                string fMemberName=Name.Remove(0,fLastDot);
                string fSearchName=UnitList.Get(fIndex2).UnitName+fMemberName;
                fIndex=GetDirectIndex(fSearchName);
            }
            if(fIndex==-1)
            {
                return fIndex;
            }
            if(NodeSet[fIndex].RealRefType == "real")
            {
                return fIndex;
            }
            else
            {
                // Recurses on the target; a null target returns -1 at the top check.
                return GetIndex(NodeSet[fIndex].TargetMemberName);
            }
        }

        public static StructNode Get(int Index)
        {
            return NodeSet[Index];
        }

        public static string GetStructNames(string UnitName)
        {
            string fReturn=null;
            for(int i=0;i<length;i++)
            {
                if(NodeSet[i].UnitName==UnitName)
                {
                    int fIndex=GetIndex(NodeSet[i].Name);
                    string Name=NodeSet[i].Name;
                    Name=Name.Remove(0,Name.LastIndexOf(".")+1);
                    if(!Name.StartsWith("OS_")&&fIndex!=-1)
                    {
                        // Each qualifying type adds "Name \t(TYPE);" to the text; the result stays
                        // null when none qualify.
                        fReturn+=Name+" \t(TYPE);";
                    }
                }
            }
            return fReturn;
        }
    }
}
