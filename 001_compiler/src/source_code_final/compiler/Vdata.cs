/*
 * Collects virtual-data type definitions from the parse tree into VdataList. Record clears the
 * list and has Parse.DealWith walk the source, calling 成员列表 for each member list while UnitName
 * tracks the enclosing unit. Nested units recurse through 元件. 虚拟数据定义 reads one definition: its
 * member type, its unit-qualified name, an optional link target, and an optional base type with an
 * address range. It checks these, fills in defaults, stores a VdataNode and applies any connector.
 */
using System;

using n_ET;
using n_ConstString;
using n_Parse;
using n_ParseNet;
using n_VarType;
using n_VdataList;
using n_VdataNode;
using n_WordList;


namespace n_Vdata
{
    public static class Vdata
    {
        //记录当前的单元名称
        private static string UnitName;

        public static void Record()
        {
            VdataList.Clear();

            //#.base 和 #.code 由 compiler\CPU\system.txt 连接到芯片系统单元的 base 和 code

            Parse.DealWith(ref UnitName, 成员列表);
        }

        private static void 成员列表(int Index)
        {
            // Child 0 of a node is its tag, so members start at index 1.
            for (int i = 1; i < ParseNet.NodeSet[Index].Length; i++)
            {
                int Member = int.Parse(ParseNet.NodeSet[Index][i]);
                // Members of any other kind are skipped here.
                if (ParseNet.NodeSet[Member][0] == "@元件")
                {
                    元件(Member);
                }
                else if (ParseNet.NodeSet[Member][0] == "@虚拟数据定义")
                {
                    虚拟数据定义(Member);
                }
            }
        }

        private static void 元件(int Index)
        {
            Parse.Unit(ref UnitName, Index, 成员列表);
        }

        private static void 虚拟数据定义(int Index)
        {
            // A null value means "not yet seen", so a second link target or a second address
            // element is reported as a duplicate.
            string MemberRealType = null, MemberRefType = null;
            string BaseType = null, RangeType = null, TargetName = null;
            int RangeStart = 0, RangeEnd = 0;
            bool RangeExist = false;


            //变量,常量类型
            int MemberIndex = int.Parse(ParseNet.NodeSet[Index][1]);
            Parse.GetMemberType(MemberIndex, ref MemberRealType, ref MemberRefType);

            //虚拟数据类型名称
            int VdataNameIndex = int.Parse(ParseNet.NodeSet[Index][3]);
            // A unit "A" with a definition named "B" gives the name "A.B".
            string UName = UnitName + "." + WordList.GetWord(VdataNameIndex);
            // A duplicate name is reported, but the definition is still processed and added.
            if (VdataList.isExist(UName)) ET.WriteParseError(VdataNameIndex, "已经定义了同名的虚拟数据类型: " + UName);

            //虚拟数据定义内容
            int VdataElementIndex = int.Parse(ParseNet.NodeSet[Index][5]);
            int VdataElementNumber = ParseNet.NodeSet[VdataElementIndex].Length;
            for (int i = 1; i < VdataElementNumber; i++)
            {
                //获取虚拟数据定义项目信息
                int VdataElement = int.Parse(ParseNet.NodeSet[VdataElementIndex][i]);

                //指向元件
                if (ParseNet.NodeSet[VdataElement][0] == "@虚拟数据元件引用")
                {
                    if (TargetName != null)
                    {
                        int Location = int.Parse(ParseNet.NodeSet[VdataElement][1]);
                        ET.WriteParseError(Location, "虚拟数据类型定义中已定义元件链接目标");
                    }

                    int TargetMemberIndex = int.Parse(ParseNet.NodeSet[VdataElement][3]);
                    int NameLocation = -1;
                    string TargetMemberName = null;
                    Parse.GetMemberNames(UnitName, TargetMemberIndex, ref TargetMemberName, ref NameLocation);
                    // The target name comes from the referenced member and replaces any earlier
                    // one.
                    TargetName = TargetMemberName;
                }
                //基类型与范围偏移
                else
                {
                    if (RangeType != null)
                    {
                        int Location = int.Parse(ParseNet.NodeSet[VdataElement][1]);
                        ET.WriteParseError(Location, "虚拟数据类型定义中已定义地址类型");
                    }

                    //基类型
                    int BaseTypeIndex = int.Parse(ParseNet.NodeSet[VdataElement][7]);
                    BaseType = WordList.GetWord(BaseTypeIndex);
                    // The base type must be "bit" or an unsigned type.
                    if (BaseType != "bit" && !VarType.BaseType.isUint(BaseType))
                        ET.WriteParseError(BaseTypeIndex, "虚拟数据类型中的数据类型应为无符号数类型: " + BaseType);

                    //范围地址
                    int RangeTypeIndex = int.Parse(ParseNet.NodeSet[VdataElement][4]);
                    RangeType = WordList.GetWord(RangeTypeIndex);
                    if (!VarType.BaseType.isUint(RangeType)) ET.WriteParseError(Index, "虚拟数据类型中的地址类型应为无符号类型: " + RangeType);

                    int RangeIndex = int.Parse(ParseNet.NodeSet[VdataElement][5]);
                    // -1 means no range was written, and then the start and end stay 0.
                    if (RangeIndex == -1)
                    {
                        RangeExist = false;
                    }
                    else
                    {
                        RangeExist = true;

                        int RangeSartIndex = int.Parse(ParseNet.NodeSet[RangeIndex][1]);
                        int RangeEndIndex = int.Parse(ParseNet.NodeSet[RangeIndex][3]);

                        //------------------------对定义进行进一步的处理----------------------------
                        string StartExpresssion = ConstExpression.GetExpressionValue(RangeSartIndex,UnitName);
                        string EndExpresssion = ConstExpression.GetExpressionValue(RangeEndIndex, UnitName);
                        string StartS = null, EndS = null;
                        StartExpresssion = ConstString.GetValue(ref StartS, StartExpresssion, RangeSartIndex);
                        EndExpresssion = ConstString.GetValue(ref EndS, EndExpresssion, RangeEndIndex);
                        RangeStart = int.Parse(StartExpresssion);
                        RangeEnd = int.Parse(EndExpresssion);

                        //地址检查
                        if(RangeStart>RangeEnd) ET.WriteParseError(RangeSartIndex,"虚拟数据类型中的起始地址不能大于结束地址: " + RangeStart + " - " + RangeEnd);

                        //根据地址的类型取范围
                        if (RangeType == "uint8")
                        {
                            if (RangeEnd > 255)
                                ET.WriteParseError(RangeEndIndex, "虚拟数据类型中的地址常量超出地址数据类型: " + RangeType + " - " + RangeEnd);
                        }
                        if (RangeType == "uint16")
                        {
                            if (RangeEnd > 65535)
                                ET.WriteParseError(RangeEndIndex, "虚拟数据类型中的地址常量超出地址数据类型: " + RangeType + " - " + RangeEnd);
                        }
                    }
                }
            }

            //虚拟数据定义的结尾处理,如果缺少数据类型,则默认生成bit类型
            if (BaseType == null) BaseType = "bit";
            if (TargetName == null) TargetName = UnitName;

            //虚拟数据定义的保存
            VdataNode Temp = new VdataNode(MemberRealType, MemberRefType, UName, BaseType,RangeType,TargetName, RangeExist, RangeStart, RangeEnd,UnitName);
            VdataList.Add(Temp);

            //虚拟数据定义的连接器,如果存在连接器则为虚拟数据定义添加其初始链接
            int ConnectorIndex = int.Parse(ParseNet.NodeSet[Index][7]);
            if (ConnectorIndex != -1)
            {
                int TempIndex = int.Parse(ParseNet.NodeSet[ConnectorIndex][2]);
                int TempI = 0;
                string TempS = null;
                Parse.GetMemberNames(UnitName, TempIndex, ref TempS, ref TempI);
                // A connector is allowed only on a member whose reference type is "link". Its
                // target name is still set even after the error is reported.
                if (MemberRefType != "link") ET.WriteParseError(int.Parse(ParseNet.NodeSet[Index][4]), "连接器的左端必须为引用类型成员:" + UnitName);
                Temp.TargetMemberName = TempS;
            }

        }
    }
}
