/*
 * Records named struct definitions into StructList and builds unnamed ones on demand. Record
 * clears StructList and the unnamed-struct counter, then walks the tree through Parse.DealWith
 * with 成员列表 as the callback. 元件 hands nested '@元件' nodes to Parse.Unit with the same callback, and
 * each '@结构体定义' node goes to 结构体. Members are stored here with only a name, a type index and a
 * name position. StructLink.StandardStructList later resolves their types, sizes and offsets.
 */
using System;

using n_PyET;
using n_PyExpression;
using n_PyParse;
using n_PyParseNet;
using n_PyStructList;
using n_PyStructNode;
using n_VarType;
using n_PyWordList;

//结构体的定义记录
namespace n_PyStruct
{
    public static class Struct
    {
        private static string UnitName;
        /// <summary>
        /// Counter for unnamed struct names; Record resets it and AddNewStructAndCheck advances it.
        /// </summary>
        private static int NameIndex;
        //结构体的定义记录
        public static void Record()
        {
            StructList.Clear();
            NameIndex = 0;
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
                else if (ParseNet.NodeSet[Member][0] == "@结构体定义")
                {
                    结构体(Member);
                }
            }
        }

        private static void 元件(int Index)
        {
            Parse.Unit(ref UnitName, Index, 成员列表);
        }

        private static void 结构体(int Index)
        {
            //获取实际变量类型与虚拟变量类型
            string MemberRealType = null, MemberRefType = null;
            int MemberIndex = int.Parse(ParseNet.NodeSet[Index][1]);
            // Field 1 gives the real and reference types. The reference type decides below whether
            // an empty body is allowed and whether a connector passes without error.
            Parse.GetMemberType(MemberIndex, ref MemberRealType, ref MemberRefType);

            //结构体类型名称
            int NameIndex = int.Parse(ParseNet.NodeSet[Index][3]);
            // This local NameIndex hides the static counter and holds the word position of the
            // name. The full name is the unit name, a dot and the word, such as 'U.Point' in unit
            // U.
            string StructName = UnitName + "." + WordList.GetWord(NameIndex);
            // A struct with the same full name is reported, and this definition is dropped.
            if (StructList.GetDirectIndex(StructName) != -1)
            {
                ET.WriteParseError(NameIndex, "当前的名称空间已经有同名的结构体类型: " + UnitName + "." + StructName);
                return;
            }

            //结构体定义内部的处理
            StructNode Temp;
            int MemberDef = int.Parse(ParseNet.NodeSet[Index][4]);
            int MemberListIndex = int.Parse(ParseNet.NodeSet[MemberDef][2]);
            // Field 0 of every node holds its tag, so the child count is Length - 1.
            int MemberNumber = ParseNet.NodeSet[MemberListIndex].Length-1;
            // An empty member list is rejected only when the reference type is 'real'; other
            // reference types may declare no members.
            if (MemberNumber == 0&&MemberRefType=="real")
            {
                ET.WriteParseError(NameIndex,"结构体的成员不能为空: " + UnitName + "." + StructName);
                return;
            }
            else
            {
                //新建的结构体类型,通过'StructName'找到
                MemberNode[] Member = AddNewStruct(MemberListIndex);
                if (Member == null) return;

                //添加新的结构体对象属性
                Temp = new StructNode(MemberRealType, MemberRefType, StructName, Member, UnitName, NameIndex);
                StructList.Add(Temp);
            }

            //结构体定义的连接器,如果存在连接器则为结构体的声明添加其初始链接
            int ConnectorIndex = int.Parse(ParseNet.NodeSet[Index][5]);
            // -1 means no connector. Otherwise the member named at field 2 of the connector node
            // becomes the struct's TargetMemberName; a non-'link' reference type is reported, but
            // the target is still set.
            if (ConnectorIndex != -1)
            {
                int TempIndex = int.Parse(ParseNet.NodeSet[ConnectorIndex][2]);
                int TempI = 0;
                string TempS = null;
                Parse.GetMemberNames(UnitName, TempIndex, ref TempS, ref TempI);
                if (MemberRefType != "link") ET.WriteParseError(int.Parse(ParseNet.NodeSet[Index][4]), "连接器的左端必须为引用类型成员:" + UnitName);
                Temp.TargetMemberName = TempS;
            }
        }


        /// <summary>
        /// Builds an unnamed struct from a member list node and returns its generated name. Names
        /// are the counter as text, so the first call after Record yields '0' and the next yields
        /// '1', with no unit prefix. The struct is standardised at once, so its size is computed
        /// before the name is returned.
        /// </summary>
        public static string AddNewStructAndCheck(int MemberIndex,string UnitName) 
        {
            //成员数目
            int MemberNumber = ParseNet.NodeSet[MemberIndex].Length-1;

            //新建的结构体类型,通过'StructName'找到
            MemberNode[] Member = AddNewStruct(MemberIndex);
            if (Member == null) return null;

            string StructName = NameIndex.ToString();
            NameIndex += 1;
            
            //添加新的结构体对象属性
            StructNode Temp = new StructNode("Private","real",StructName,Member,UnitName,0);
            StructList.Add(Temp);

            //预标准化以应对后续可能出现的结构体可能尚未标准化的情况
            n_PyStructLink.StructLink.StandardStructList();

            return StructName;
        }
        /// <summary>
        /// Turns each child of the member list node into a MemberNode holding its type index, name
        /// and name position; the type text is resolved later.
        /// </summary>
        private static MemberNode[] AddNewStruct(int MemberIndex)
        {
            //成员数目
            int MemberNumber = ParseNet.NodeSet[MemberIndex].Length - 1;

            //新建的结构体类型
            MemberNode[] Member = new MemberNode[MemberNumber];

            //检查字符串
            string MemberName = ",";

            //获取结构体每名成员的类型
            for (int i = 1; i < ParseNet.NodeSet[MemberIndex].Length; i++)
            {
                int MemberDefIndex = int.Parse(ParseNet.NodeSet[MemberIndex][i]);
                //成员名称字符
                int NameIndex = int.Parse(ParseNet.NodeSet[MemberDefIndex][2]);
                string Name = WordList.GetWord(NameIndex);

                //检查成员名称的定义
                if (MemberName.IndexOf("," + Name + ",") != -1) ET.WriteParseError(NameIndex, "结构体的这个成员已经定义过: " + Name);
                // Duplicate names are found by searching a comma-framed list. After members a and
                // b the list is ',a,b,', so a second a matches ',a,' and is reported, yet it is
                // still added to the array.
                MemberName += Name + ",";

                //添加结构体的Member对象
                int TypeIndex = int.Parse(ParseNet.NodeSet[MemberDefIndex][1]);
                // Array slot i - 1 pairs with child i, because child 0 is the tag.
                Member[i - 1] = new MemberNode(TypeIndex, Name, NameIndex);
            }

            //返回对象
            return Member;
        }
    }
}
