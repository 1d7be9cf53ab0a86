/*
 * Registry of named units, kept in a fixed array of 1000 slots plus a dictionary from name to
 * slot. A unit whose RealRefType is not "real" stands for another unit named by its
 * TargetMemberName. GetIndex resolves dotted names segment by segment and follows these
 * redirections until it reaches a "real" unit. GetUnitNames lists the direct children of a unit by
 * scanning names.
 */
using System;
using System.Collections.Generic;
using n_UnitNode;
using n_ET;
using n_FunctionNode;

namespace n_UnitList
{   
    static public class UnitList
    {
        /// <summary>
        /// Maps UnitName to its slot in NodeSet. It must be kept in step with NodeSet and length,
        /// which Add and Clear do together.
        /// </summary>
        static Dictionary<string, int> NodeDic;    
        static UnitNode[] NodeSet;
        static public int length;
        static public void Init()
        {
            NodeSet = new UnitNode[1000];
            NodeDic = new Dictionary<string, int>();
        }
        /// <summary>
        /// Old array slots are left in place. They are unreachable because length and the
        /// dictionary are reset, and later Adds overwrite them.
        /// </summary>
        static public void Clear()
        {
            length = 0;
            NodeDic.Clear();
        }
        static public string Show()
        {
            string s = "";
            int i;
            for (i = 0; i < length; i++)
                s += NodeSet[i].ToString() + "\n";
            return s;
        }
        //---------
        static public void Add(UnitNode node)
        {
            // Dictionary.Add throws on a duplicate name, so a unit name can be registered only
            // once between Clears. The array also throws once a 1001st unit is added.
            NodeDic.Add(node.UnitName, length);
            NodeSet[length] = node;
            length++;
        }
        ////-------- 查
        static public bool isExist(string Name)
        {
            return NodeDic.ContainsKey(Name);
        }
        //-----------
        static public int GetDirectIndex(string Name)
        {
            if (NodeDic.ContainsKey(Name))
                return NodeDic[Name];
            else
                return -1;
        }
        //------------ 递归查
        static public int GetIndex(string Name)
        {
            if(Name==null) return -1;

            int UnitIndex = GetDirectIndex(Name);//尝试直接查
            if (UnitIndex == -1)
            {
                // Example with "A.B.C": "A.B" is looked up first. If it is a link whose target
                // resolves to a unit named "P", the search continues with "P.C". The first segment
                // alone is never looked up.
                string[] ss = Name.Split(new char[] { '.' });
                string s1 = ss[0];
                for (int i = 1; i < ss.Length; i++)
                {
                    s1 += "." + ss[i];
                    UnitIndex = GetDirectIndex(s1);

                    if (UnitIndex == -1)
                        return UnitIndex;
                    //当遇到联合类型时，需要转换路线
                    if (NodeSet[UnitIndex].RealRefType == "link")
                    {
                        s1 = NodeSet[UnitIndex].TargetMemberName;// 通过静态变量名，反向查类名
                        int locIndex = GetIndex(s1);
                        if (locIndex == -1)
                            return locIndex;       //万一给的地址是错的
                        else
                            s1 = NodeSet[locIndex].UnitName;
                    }
                }
            }
            //所有中间节点出错，处理
            if (UnitIndex == -1)
                return UnitIndex;
            //-----------
            if (NodeSet[UnitIndex].RealRefType == "real")
                return UnitIndex;
            else
                return GetIndex(NodeSet[UnitIndex].TargetMemberName);
        }
        /////////////------获
        static public UnitNode Get(int Index)
        {
            return NodeSet[Index];
        }
        //----------------------
        static public string GetUnitNames(string UnitName)
        {
            string s = null;
            for (int i = 0; i < length; i++)
            {
                //比字典查慢很多!但是只能用这种方法
                //大致逻辑: 长的名字必须比短的名字多一个"."
                //           且长的名字必须第一个区间(以"."分割的部分) 与短名字相同
                //           且排除成员变量
                if (NodeSet[i].UnitName.StartsWith(UnitName + "."))
                {
                    string s1 = NodeSet[i].UnitName;
                    s1 = s1.Remove(0, s1.LastIndexOf(".") + 1);
                    if (NodeSet[i].UnitName != UnitName + "."+ s1)
                        continue;
                    if(!s1.StartsWith("OS_"))
                        s += s1 + ";";
                }
            }
            return s;
        }
    }//class
}//namespace
