/*
 * Applies connector definitions to structs, then computes each struct's size, member offsets and
 * store type. Record walks the tree through Parse.DealWith, recursing into '@元件' nodes via
 * Parse.Unit, and passes each '@连接器' node to 连接器, which sets TargetMemberName on the left-hand
 * struct. StandardStructList then runs repeated passes over StructList until no struct is waiting
 * on another struct's unknown size. Struct.AddNewStructAndCheck also calls StandardStructList
 * directly. StructList must already be filled by Struct for any of this to find its structs.
 */
using System;

using n_PyET;
using n_PyParseNet;
using n_PyParse;
using n_PyStructList;
using n_PyStructNode;
using n_VarType;
using n_PyVarList;
using n_PyVarNode;
using n_PyUnitList;
using n_PyWordList;

namespace n_PyStructLink
{
    public static class StructLink
    {
        //记录当前的单元名称
        private static string UnitName;

        public static void Record()
        {
            Parse.DealWith(ref UnitName, 成员列表);

            //标准化结构体列表
            StandardStructList();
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
            // Both ends are resolved to full member names and their word positions by
            // Parse.GetMemberNames.
            Parse.GetMemberNames(UnitName, LeftMemberIndex, ref LeftS, ref LeftI);

            //右端的检查与记录
            int RihtMemberIndex = int.Parse(ParseNet.NodeSet[Index][4]);
            int RightI = 0;
            string RightS = null;
            Parse.GetMemberNames(UnitName, RihtMemberIndex, ref RightS, ref RightI);
            
            //判断左端以及右端
            int LeftIndex = StructList.GetDirectIndex(LeftS);
            // A left end that is not a struct is skipped without an error; VdataLink handles
            // connectors whose left end is a virtual data type.
            if (LeftIndex == -1) return;
            // Only a 'link' struct may take a target. The right end is stored as given and is not
            // checked here.
            if (StructList.Get(LeftIndex).RealRefType != "link")
            {
                ET.WriteParseError(LeftI, "连接器的左端必须为引用类型元件:" + LeftS);
                return;
            }
            else StructList.Get(LeftIndex).TargetMemberName = RightS;
        }

        //标准化结构体类型,主要是计算结构体的大小与存储类型
        public static void StandardStructList()
        {
            //反复标准化,直到不存在未知类型的结构体
            int i = 0;
            // Set by any pass that meets a struct member whose size is still unknown, which forces
            // another pass.
            bool ExistUnKnowType;
            do
            {
                i += 1;
                // Caps the loop at 20 passes. With A holding B and B holding C, listed in that
                // order, pass 1 sizes only C, pass 2 sizes B and pass 3 sizes A. A struct that
                // contains itself never resolves and reaches the cap.
                if (i > 20)
                {
                    ET.WriteLineError(0, 0, "结构体定义的层数过大,或者您的程序中出现结构体的递归定义");
                    break;
                }
                ExistUnKnowType = false;
                // Structs whose Size is no longer -1 were finished on an earlier pass and are
                // skipped.
                for (int StructIndex = 0; StructIndex < StructList.length; StructIndex++)
                {
                    //对于StructList中的每名对象进行分析
                    if (StructList.Get(StructIndex).Size != -1) continue;
                    
                    //计算结构体的大小
                    int Offset = 0;
                    // Offset restarts at 0 for each attempt, so a struct left unfinished on one
                    // pass has all its member offsets recomputed on the next.
                    string StoreType = null;
                    bool MemberUnKnow = false;

                    //获取当前结构体的成员列表MemberList
                    MemberNode[] MemberList = StructList.Get(StructIndex).MemberList;

                    //读取结构体每个成员的类型并计算出它的大小
                    for (int j = 0; j < MemberList.Length; j++)
                    {
                        string MemberType = MemberList[j].Type;

                        //如果成员类型尚未确定,则根据定义位置获取实际类型
                        if (MemberType==null)
                        {
                            //当前结构体的名称命名空间
                            string UName = StructList.Get(StructIndex).UnitName;

                            //获取定义位置中的实际类型
                            MemberType = Parse.GetType(UName, MemberList[j].TypeIndex);
                            // The member type is resolved in the struct's own unit. A null result
                            // ends standardisation at once, leaving later structs with their
                            // current sizes.
                            if (MemberType == null) return;
                            // Base types are wrapped with VarType.CreatVdataType using
                            // VarType.VBase, and the result is stored back into the member so it
                            // is not resolved twice.
                            if (VarType.isBase(MemberType)) MemberType = VarType.CreatVdataType(VarType.VBase, MemberType);

                            //把新的类型写入结构体的成员
                            MemberList[j].Type = MemberType;
                        }
                        
                        //获取成员类型的大小
                        int Size = VarType.GetSize(MemberType);
                        //如果成员是尚未计算大小的结构体,则标记存在未知类型
                        if (MemberType.StartsWith("struct ") && Size == -1)
                        {
                            // The type text is 'struct ' followed by the name. The name is looked
                            // up, and an undefined name is reported and ends standardisation.
                            string StructName = MemberType.Split(' ')[1];
                            if (StructList.GetIndex(StructName) == -1)
                            {
                                ET.WriteParseError(MemberList[j].Location, "未定义的结构体类型: " + StructName);
                                return;
                            }
                            ExistUnKnowType = true;
                            MemberUnKnow = true;
                        }
                        else
                        {
                            //获取单层的基本类型,把' []'去掉
                            string SingleBaseType = VarType.GetStoreTypeonce(MemberType);

                            //第一个成员决定结构体的存储类型
                            if (j == 0) StoreType = SingleBaseType;
                            else
                            {
                                //比较两者的存储类型是否相同
                                if (!VarType.StoreTypeisSame(StoreType, SingleBaseType))
                                {
                                    // Each member's single-level store type must match the first
                                    // member's; a mismatch is reported, but sizing continues.
                                    ET.WriteParseError(MemberList[j].Location, "结构体中的所有成员必须在同一种元件类型中: " + StoreType + " <-- " + SingleBaseType);
                                }
                            }
                            //获取各个成员的偏移
                            MemberList[j].Size = Size;
                            MemberList[j].Offset = Offset;
                            // Offsets accumulate: member sizes 1, 2 and 4 give offsets 0, 1 and 3
                            // and a struct size of 7.
                            Offset += Size;
                        }
                    }

                    // A struct with any unresolved member keeps Size -1 and is tried again on the
                    // next pass.
                    if (MemberUnKnow) continue;
                    //把成员以及结构体反馈进结构体的属性
                    StructList.Get(StructIndex).Size=Offset;
                    StructList.Get(StructIndex).StoreType=StoreType;
                }
            } while (ExistUnKnowType);
        }
    }
}
