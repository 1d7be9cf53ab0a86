/*
 * Keeps recorded structs in a fixed array of 1000 slots with a dictionary from name to slot,
 * filled in order by Add. GetIndex combines the unit-qualified retry and the reference following
 * in one method, and GetStructNames builds a display string from it.
 */
using System;
using System.Collections.Generic;

namespace n_PyStructList
{
    public static class StructList
    {
        static Dictionary<string, int> NodeDic;
        static n_PyStructNode.StructNode[] NodeSet;
        public static int length;

        public static void Init()
        {
            NodeSet = new n_PyStructNode.StructNode[1000];
            NodeDic = new Dictionary<string, int>();
        }

        public static void Clear()
        {
            length = 0;
            NodeDic.Clear();
        }

        public static string Show()
        {
            string str = "";
            for (int i = 0; i < length; i++)
            {
                str += NodeSet[i].ToString() + "\n";
            }
            return str;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate name, and a 1001st entry overruns
        /// the array.
        /// </summary>
        public static void Add(n_PyStructNode.StructNode f)
        {
            NodeDic.Add(f.Name, length);
            NodeSet[length] = f;
            length++;
        }
        public static int GetDirectIndex(string Name)
        {
            if (NodeDic.ContainsKey(Name))
                return NodeDic[Name];
            return -1;
        }

        /// <summary>
        /// On a miss it retries with the unit part before the last dot replaced by that unit's
        /// UnitName, then follows TargetMemberName until an entry marked "real". A null name, no
        /// dot, an unknown unit or a missing link all give -1.
        /// </summary>
        public static int GetIndex(string Name)
        {
            if (Name == null)
                return -1;

            int i = GetDirectIndex(Name);

            if (i == -1)
            {
                //尝试直接获取
                int dotindex = Name.LastIndexOf(".");
                if (dotindex == -1)
                    return -1;
                string uname = Name.Remove(dotindex);
                string direct_fname = Name.Remove(0, dotindex);
                int uid = n_PyUnitList.UnitList.GetIndex(uname);
                if (uid == -1)
                {
                    return uid;
                }
                string used_fname = n_PyUnitList.UnitList.Get(uid).UnitName + direct_fname;
                i = GetDirectIndex(used_fname);
            }

            if (i == -1)
            {
                return i;
            }
            else if (NodeSet[i].RealRefType == "real")
            {
                return i;
            }
            else return GetIndex(NodeSet[i].TargetMemberName);
        }
        /// <summary>
        /// 获得指定索引节点的信息
        /// </summary>
        /// <param name="Index"></param>
        /// <returns></returns>
        public static n_PyStructNode.StructNode Get(int Index)
        {
            return NodeSet[Index];
        }

        /// <summary>
        /// Collects the short names of the unit's structs that resolve through GetIndex, skipping
        /// those that start with "OS_", each followed by a tab and "(TYPE);". E.g. "u.Point" gives
        /// "Point \t(TYPE);". With no match the result stays null rather than empty.
        /// </summary>
        public static string GetStructNames(string UnitName)
        {
            string names = null;
            for (int i = 0;i < length;i++)
            {
                if (NodeSet[i].UnitName == UnitName)
                {
                    int fi = GetIndex(NodeSet[i].Name);
                    string varname = NodeSet[i].Name;
                    varname = varname.Remove(0, varname.LastIndexOf(".") + 1);
                    if (!varname.StartsWith("OS_") && fi != -1)
                    {
                        names += varname +" \t(TYPE);";
                    }
                }
            }
            return names;
        }
    }
}
