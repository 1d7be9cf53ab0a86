/*
 * Keeps the registry of units in a fixed 1000-slot array, indexed by name through a dictionary.
 * Init must run before Clear or Add, since it creates both stores. Clear resets only the count and
 * the dictionary, and old array entries are overwritten by later Adds. GetIndex resolves dotted
 * names through "link" units to the "real" unit they point at, and GetUnitNames lists the direct
 * children of a unit.
 */
using System;
using System.Collections.Generic;

namespace n_PyUnitList
{
    public static class UnitList
    {
        private static Dictionary<String, int> NodeDic;
        private static n_PyUnitNode.UnitNode[] NodeSet;
        public static int length;

        public static void Init()
        {
            NodeSet = new n_PyUnitNode.UnitNode[1000];
            NodeDic = new Dictionary<String, int>();
        }

        public static void Clear()
        {
            length = 0;
            NodeDic.Clear();
        }

        public static String Show()
        {
            string info = "";
            for (int i = 0; i < length; i++) info = info + NodeSet[i].ToString() + "\n";
            return (info);
        }

        public static void Add(n_PyUnitNode.UnitNode node)
        {
            // A duplicate UnitName makes Dictionary.Add throw before the node is stored.
            NodeDic.Add(node.UnitName, length);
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
        /// On an exact miss, the name is rebuilt one segment at a time. Whenever a prefix is a link
        /// unit, the prefix is replaced by the name of the unit its TargetMemberName resolves to.
        /// Example: if A.B links to C, then A.B.D is looked up as C.D. A final link node is
        /// followed recursively until a real node is reached.
        /// </summary>
        public static int GetIndex(string Name)
        {
            if (Name == null) return (-1);
            int Index = GetDirectIndex(Name);
            if (Index == -1)
            {
                string[] UList = Name.Split('.');
                Name = UList[0];
                for (int i = 1; i < UList.Length; i++)
                {
                    Name = Name + "." + UList[i];
                    Index = GetDirectIndex(Name);
                    if (Index == -1) return Index;
                    if (NodeSet[Index].RealRefType == "link")
                    {
                        Name = NodeSet[Index].TargetMemberName;
                        int UnitIndex = GetIndex(Name);
                        if (UnitIndex == -1) return UnitIndex;
                        Name = NodeSet[UnitIndex].UnitName;
                    }
                }
            }
            if (Index == -1) return Index;
            if (NodeSet[Index].RealRefType == "real") return Index;//按实际引用来判断
            return (GetIndex(NodeSet[Index].TargetMemberName));
        }
        public static n_PyUnitNode.UnitNode Get(int Index)
        {
            return (NodeSet[Index]);
        }

        /// <summary>
        /// Collects the names of units exactly one level below UnitName, skipping names that start
        /// with "OS_". The result looks like "a;b;" with a trailing semicolon, or null when nothing
        /// matches. Example: for U, the units U.a and U.b.c give "a;".
        /// </summary>
        public static string GetUnitNames(string UnitName)
        {
            string info = null;
            for (int i = 0; i < length; i++)
            {
                if (NodeSet[i].UnitName.StartsWith(UnitName + "."))
                {
                    string name = NodeSet[i].UnitName;
                    name = name.Remove(0, name.LastIndexOf(".") + 1);
                    // Skips deeper descendants: the rebuilt name equals the original only when no
                    // segment lies between UnitName and the last segment.
                    if (NodeSet[i].UnitName != UnitName + "." + name) continue;
                    if (!name.StartsWith("OS_")) info = info + name + ";";
                }
            }
            return (info);
        }
    }
}
