/*
 * Keeps variable-data nodes in a 1000-slot array with a name dictionary, in the same way as
 * UnitList. Init must run before Clear or Add. GetIndex falls back to resolving the unit part of a
 * dotted name through UnitList, then follows "link" nodes until a "real" one is reached.
 * GetVdataNames uses GetIndex to list only the entries that resolve.
 */
using System;
using System.Collections.Generic;

namespace n_PyVdataList
{
    public static class VdataList
    {
        private static Dictionary<String, int> NodeDic;//加快搜索速度
        public static int MaxVdataAddrLength;
        private static n_PyVdataNode.VdataNode[] NodeSet;
        public static int length;

        public static void Init()
        {
            NodeSet = new n_PyVdataNode.VdataNode[1000];
            NodeDic = new Dictionary<string, int>();
        }

        public static void Clear()
        {
            length = 0;
            MaxVdataAddrLength = 0;
            NodeDic.Clear();
        }

        public static string Show()
        {
            string info = "";
            for (int i = 0; i < length; i++) info = info + NodeSet[i].ToString() + "\n";
            return (info);
        }

        public static void Add(n_PyVdataNode.VdataNode node)
        {
            // A duplicate VdataName makes Dictionary.Add throw before the node is stored.
            NodeDic.Add(node.VdataName, length);
            NodeSet[length] = node;
            length++;
        }

        public static Boolean isExist(string Name)
        {
            return NodeDic.ContainsKey(Name);
        }

        public static int GetDirectIndex(String Name)
        {
            if (NodeDic.ContainsKey(Name)) return (NodeDic[Name]);
            else return (-1);
        }

        /// <summary>
        /// On an exact miss, the name is split at its last dot. The unit part is resolved with
        /// UnitList.GetIndex, which follows unit links, and the real unit's name is rejoined with
        /// the suffix. Example: U.v, where U links to the real unit W, is looked up as W.v.
        /// </summary>
        public static int GetIndex(string Name)
        {
            if (Name == null) return (-1);
            int Index = GetDirectIndex(Name);
            if (Index == -1)
            {
                //没有找到单位定义，可能是元件，检查其是否是元件
                int i = Name.LastIndexOf(".");
                string UName = Name.Remove(i);
                // extSuffix keeps the leading dot, as in ".v", so it can be appended directly to
                // the unit name.
                string extSuffix = Name.Remove(0, i);
                int UIndex = n_PyUnitList.UnitList.GetIndex(UName);
                if (UIndex == -1) return UIndex;
                string LUnitName = n_PyUnitList.UnitList.Get(UIndex).UnitName + extSuffix;
                Index = GetDirectIndex(LUnitName);
            }

            if (Index == -1) return Index;
            if (NodeSet[Index].RealRefType == "real") return Index;//按实际引用来判断
            return (GetIndex(NodeSet[Index].TargetMemberName));
        }

        public static n_PyVdataNode.VdataNode Get(int Index)
        {
            return (NodeSet[Index]);
        }

        /// <summary>
        /// Lists the last name segment of each node owned by UnitName that resolves through
        /// GetIndex, skipping names that start with "OS_". The result looks like "x;y;", or null if
        /// none qualify.
        /// </summary>
        public static string GetVdataNames(string UnitName)
        {
            string info = null;
            for (int i = 0; i < length; i++)
            {
                if (NodeSet[i].UnitName == UnitName)
                {
                    int index = GetIndex(NodeSet[i].VdataName);//剔除那些定义了，却没有声明实体的情况的
                    string name = NodeSet[i].VdataName;
                    name = name.Remove(0, name.LastIndexOf(".") + 1);
                    if (!name.StartsWith("OS_") && index != -1) info = info + name + ";";
                }
            }
            return (info);
        }
    }
}
