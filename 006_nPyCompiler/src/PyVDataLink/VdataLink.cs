/*
 * Applies connectors whose left end is a virtual data type, walking the tree like the other record
 * passes and setting TargetMemberName on the left VdataNode. VdataList must already be filled by
 * Vdata.Record.
 */
using System;

using n_PyET;
using n_PyParseNet;
using n_PyParse;
using n_VarType;
using n_PyVarList;
using n_PyVarNode;
using n_PyUnitList;
using n_PyVdataList;
using n_PyWordList;

// VdataLink是针对Vdata的连接记录的
namespace n_PyVdataLink
{
    public static class VdataLink
    {
        //记录当前的单元名称
        private static string UnitName;

        public static void Record()
        {
            Parse.DealWith(ref UnitName, 成员列表);
        }

        private static void 成员列表(int Index)
        {
            for (int i = 1; i < ParseNet.NodeSet[Index].Length; i++)
            {
                int Member = int.Parse(ParseNet.NodeSet[Index][i]);
                if (ParseNet.NodeSet[Member][0] == "@元件")
                {
                    元件(Member);
                }
                else if (ParseNet.NodeSet[Member][0] == "@连接器")
                {
                    连接器(Member);
                }
            }
        }

        private static void 元件(int Index)
        {
            Parse.Unit(ref UnitName, Index, 成员列表);
        }

        private static void 连接器(int Index)
        {
            //左端的检查与记录
            int LeftMemberIndex = int.Parse(ParseNet.NodeSet[Index][2]);
            int LeftI = 0;
            string LeftS = null;
            // Both ends are resolved to full names and word positions relative to the current
            // unit.
            Parse.GetMemberNames(UnitName, LeftMemberIndex, ref LeftS, ref LeftI);
 
            //右端的检查与记录
            int RihtMemberIndex = int.Parse(ParseNet.NodeSet[Index][4]);
            int RightI = 0;
            string RightS = null;
            Parse.GetMemberNames(UnitName, RihtMemberIndex, ref RightS, ref RightI);

            //判断左端以及右端
            int LeftIndex = VdataList.GetDirectIndex(LeftS);
            // A left end that is not a virtual data type is skipped here; StructLink handles
            // connectors whose left end is a struct.
            if (LeftIndex == -1) return;
            // Only a 'link' entry may take a target.
            if (VdataList.Get(LeftIndex).RealRefType != "link")
            {
                ET.WriteParseError(LeftI, "连接器的左端必须为引用类型元件:" + LeftS);
                return;
            }
            else
            {
                int RightIndex = VdataList.GetDirectIndex(RightS);
                // An undefined right end is reported, yet the left entry still receives it as its
                // target.
                if (RightIndex == -1)
                {
                    ET.WriteParseError(RightI, "未定义的虚拟类型: " + RightS);
                }
                VdataList.Get(LeftIndex).TargetMemberName = RightS;
            }
        }
    }
}
