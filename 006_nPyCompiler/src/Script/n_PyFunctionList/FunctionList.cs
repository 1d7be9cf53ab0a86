/*
 * Keeps recorded functions in a fixed array of 1000 slots and a dictionary from full name to slot,
 * filled in order by Add. Lookup tries the exact name, then a unit-qualified retry, then follows
 * reference entries until one marked "real".
 */
using System;
using System.Collections.Generic;

namespace n_PyFunctionList
{
    public static class FunctionList
    {
        static Dictionary<string, int> NodeDic;
        static n_PyFunctionNode.FunctionNode[] NodeSet;
        public static int length;

        public static void Init()
        {
            NodeSet = new n_PyFunctionNode.FunctionNode[1000];
            NodeDic = new Dictionary<string, int>();
        }

        /// <summary>
        /// Only the count and dictionary are reset; array slots stay and are overwritten by later
        /// Adds.
        /// </summary>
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
                str += i + " " + NodeSet[i] + "\n";
            }
            return str;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a name already present, and a 1001st entry
        /// overruns the array.
        /// </summary>
        public static void Add(n_PyFunctionNode.FunctionNode f)
        {
            NodeDic.Add(f.FunctionName, length);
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
        /// On a miss it splits at the last dot and retries with the unit part replaced by the
        /// UnitName of the matching UnitList entry; the function part keeps its dot. E.g. "u.f"
        /// with unit u found retries as that unit's UnitName plus ".f". No dot or an unknown unit
        /// gives -1.
        /// </summary>
        public static int GetSurfaceIndex(string Name)
        {
            int i = GetDirectIndex(Name);
            if (i == -1)
            {
                //尝试直接获取
                int dotindex = Name.LastIndexOf(".");
                if (dotindex == -1)
                {
                    return -1;
                }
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
            return i;
        }
        /// <summary>
        /// Follows TargetMemberName from entries not marked "real", recursively, until a "real"
        /// one; a null name or any missing link gives -1.
        /// </summary>
        public static int GetIndex(string Name)
        {
            if (Name == null)
                return -1;

            int i = GetSurfaceIndex(Name);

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
        public static n_PyFunctionNode.FunctionNode Get(int Index)
        {
            return NodeSet[Index];
        }
    }
}
