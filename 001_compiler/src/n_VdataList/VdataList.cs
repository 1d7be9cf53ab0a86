/*
 * Registry of vdata entries, which the comments below describe as address ranges. It is stored
 * like UnitList: a fixed array of 1000 slots plus a dictionary from VdataName to slot. GetIndex
 * resolves a dotted name by mapping its unit part through UnitList and following non-"real"
 * entries through TargetMemberName. GetVdataNames lists the resolvable members of one unit.
 */
using System;
using System.Collections.Generic;
using n_VdataNode;
using n_ET;

namespace n_VdataList
{
    //计算终止地址，排序，算均衡
    //只知道起始地址的自动分配，不知道终止地址
    //一定知道终止地址的是手动分配，没有起始地址
    //因此把结构都定为区间范围
    //自动分配若 占用手动范围时，其 起始地址 需重设
    //仅在变量初始化以后重设，因为检查时要参考！
    //检查时错误都报完，不允许重叠！重叠时说明没有可用分配的内存！
    static public class VdataList
    {
        static Dictionary<string, int> NodeDic;
        /// <summary>
        /// Reset to 0 by Clear.
        /// </summary>
        static public int MaxVdataAddrLength;
        static VdataNode[] NodeSet;//没必要排序，因为查询为主
        static public int length;
        
        static public void Init()
        {
            NodeSet = new VdataNode[1000];//配置表
            NodeDic = new Dictionary<string, int>();
        }
        static public void Clear()
        {
            length = 0;
            MaxVdataAddrLength = 0;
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
        //---------添
        static public void Add(VdataNode node)
        {                       
            NodeDic.Add(node.VdataName, length);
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

            int VdataIndex = GetDirectIndex(Name);
            if (VdataIndex == -1)
            {
                int z = Name.LastIndexOf(".");
                string s1 = Name.Remove(z);
                string s2 = Name.Remove(0, z);
                int OldIndex = n_UnitList.UnitList.GetIndex(s1);
                if (OldIndex == -1) return OldIndex;
                string s3 = n_UnitList.UnitList.Get(OldIndex).UnitName + s2;
                
                VdataIndex = GetDirectIndex(s3);
            }

            if (VdataIndex == -1)
                return VdataIndex;

            if (NodeSet[VdataIndex].RealRefType == "real")
                return VdataIndex;
            else
                return GetIndex(NodeSet[VdataIndex].TargetMemberName);
        }

        /////////////------获
        static public VdataNode Get(int Index)
        {
            return NodeSet[Index];
        }
        //-------------------

        static public string GetVdataNames(string UnitName)
        {
            string s = null;
            for (int i = 0; i < length; i++)
            {
                if (NodeSet[i].UnitName == UnitName)
                {
                    int loc=GetIndex(NodeSet[i].VdataName);
                    string s1 = NodeSet[i].VdataName;
                    s1 = s1.Remove(0, s1.LastIndexOf(".") + 1);                        
                    if (!s1.StartsWith("OS_") 
                        && loc != -1)
                        s += s1 + ";";
                }
            }
            return s;

        }
    }//class
}//namespace
