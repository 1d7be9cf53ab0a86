/*
 * Walks parse-tree nodes in ParseNet.NodeSet to build dotted unit names and type strings. Each
 * node is a string array: slot 0 is its label, and later slots hold node or word indices as
 * numeric text, with -1 for absent. DealWith starts from the last node, and Unit pushes a name
 * segment, runs the caller's handler on the member list, then pops the segment. The other methods
 * read member modifiers, qualified names and type descriptions, reporting through
 * ET.WriteParseError and usually returning null on failure.
 */
using System;
using System.Collections.Generic;

namespace n_PyParse
{
    public static class Parse
    {
        public static void DealWith(ref string UnitName, Parse.MemberListHandle handle)
        {
            UnitName = "";
            // Slot 1 of the last node gives the root unit node.
            int Index = int.Parse(n_PyParseNet.ParseNet.NodeSet[n_PyParseNet.ParseNet.Length - 1][1]);

            Unit(ref UnitName, Index, handle);
        }

        /// <summary>
        /// Slot 4 of a node without a parent, or slot 2 of its parent, names the unit. The
        /// outermost call sets "#" and the others append, e.g. "#" becomes "#.Motor" while the
        /// handler runs and is trimmed back to "#" afterwards. Removing the segment after the
        /// handler keeps UnitName correct for nested calls and sibling units.
        /// </summary>
        public static void Unit(ref string UnitName, int Index, Parse.MemberListHandle handle)
        {
            int SonIndex = 0;

            int FatherIndex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][1]);
            if (FatherIndex == -1)
            {
                SonIndex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][4]);
            }
            else
            {
                SonIndex = int.Parse(n_PyParseNet.ParseNet.NodeSet[FatherIndex][2]);
            }

            if (UnitName == "")
            {
                UnitName = "#";
            }
            else
            {
                UnitName += "." + n_PyWordList.WordList.GetWord(SonIndex);
            }

            int MemberIndex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][6]);

            handle(MemberIndex);

            int EndIndex = UnitName.LastIndexOf('.');

            // Popping the outermost "#" leaves no dot, so UnitName returns to "".
            if (EndIndex == -1)
            {
                UnitName = "";
            }
            else
            {
                UnitName = UnitName.Remove(EndIndex);
            }
        }

        /// <summary>
        /// Slot 1 holds the modifier node and slot 2 the name word; the returned value is that
        /// word's index. VisitType and RealRefType should arrive null, because GetMemberType treats
        /// any existing value as a duplicate.
        /// </summary>
        public static int GetRename(int Index, string UnitName, ref string VisitType, ref string RealRefType, ref string Name)
        {
            //变量访问类型,变量真实链接类型,以及处理后变量最终名称
            int Temp_Index = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][1]);
            GetMemberType(Temp_Index, ref VisitType, ref RealRefType);

            Temp_Index = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][2]);
            Name = UnitName + "." + n_PyWordList.WordList.GetWord(Temp_Index);

            return Temp_Index;
        }

        /// <summary>
        /// Scans the modifier words. A second word from the same group is reported, but the later
        /// one still wins. Absent modifiers default to "Private" and "real".
        /// </summary>
        public static void GetMemberType(int Index, ref string VisitType, ref string RealLinkType)
        {
            for (int i = 1; i < n_PyParseNet.ParseNet.NodeSet[Index].Length; i++)
            {
                int TypeIndex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][i]);
                string Type = n_PyWordList.WordList.GetWord(TypeIndex);

                if (Type == "Private" || Type == "public")
                {
                    if (VisitType != null)
                    {
                        n_PyET.ET.WriteParseError(TypeIndex, "此成员类型已经定义过: " + Type);
                    }

                    VisitType = Type;
                }

                if (Type == "link" || Type == "real")
                {
                    if (RealLinkType != null)
                    {
                        n_PyET.ET.WriteParseError(TypeIndex, "此成员类型已经定义过: " + Type);
                    }

                    RealLinkType = Type;
                }
            }

            if (VisitType == null)
            {
                VisitType = "Private";
            }
            if (RealLinkType == null)
            {
                RealLinkType = "real";
            }
        }

        /// <summary>
        /// A non-empty slot 1 resolves the path from the root "#" instead of from BaseUnitName.
        /// Slot 3 lists further segments, each holding its word in slot 2. For example, base "#.A"
        /// with names b and c gives "#.A.b.c". ErrorIndex ends at the last segment's word.
        /// </summary>
        public static void GetMemberNames(string BaseUnitName, int Index, ref string Name, ref int ErrorIndex)
        {
            string Temp_Base = BaseUnitName;

            int TempIndex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][1]);
            if (TempIndex != -1)
            {
                BaseUnitName = "#";
            }

            Name = BaseUnitName;

            TempIndex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][2]);
            Name += "." + n_PyWordList.WordList.GetWord(TempIndex);

            int SecondMemberIndex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][3]);

            for (int i = 1; i < n_PyParseNet.ParseNet.NodeSet[SecondMemberIndex].Length; i++)
            {
                TempIndex = int.Parse(n_PyParseNet.ParseNet.NodeSet[SecondMemberIndex][i]);
                TempIndex = int.Parse(n_PyParseNet.ParseNet.NodeSet[TempIndex][2]);
                Name += "." + n_PyWordList.WordList.GetWord(TempIndex);
            }
            
            ErrorIndex = TempIndex;

            // "#.this" arises from a root-anchored path made only of this, and maps back to the
            // caller's own unit.
            if (Name == "#.this")
            {
                Name = Temp_Base;
            }
        }

        public static string GetType(string BaseUnitName, int Index)
        {
            return GetMainType(BaseUnitName, Index, false);
        }

        /// <summary>
        /// Builds a type string from an optional prefix ("X* " or "X-&gt; " from GetExternMember)
        /// followed by the struct, array or named-type part. When GetExternMember returns null, C#
        /// concatenation treats the null as empty, so the prefix is dropped. isComp makes plain
        /// type names carry the VarType.VBase prefix; nested array element types always do.
        /// </summary>
        private static string GetMainType(string BaseUnitName, int Index, bool isComp)
        {
            string Type = null;
            bool is_comp = isComp;

            int MtypeIndex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][1]);
            if (MtypeIndex != -1)
            {
                Type = GetExternMember(MtypeIndex, BaseUnitName);

                is_comp = true;
            }

            Index = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][2]);

            if (n_PyParseNet.ParseNet.NodeSet[Index][0] == "@结构体名称")  //结构体名称
            {
                int TempIndex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][2]);
                int ErrorIndex = -1;
                string Name = null;
                GetMemberNames(BaseUnitName, TempIndex, ref Name, ref ErrorIndex);

                int StructIndex = n_PyStructList.StructList.GetIndex(Name);
                if (StructIndex == -1)
                {
                    n_PyET.ET.WriteParseError(ErrorIndex, "变量类型解析出错:未定义的结构体数据类型: " + Name);
                    return null;
                }

                return Type + "struct " + n_PyStructList.StructList.Get(StructIndex).Name;
            }
            else if (n_PyParseNet.ParseNet.NodeSet[Index][0] == "@结构体类型")
            {
                int Left_p_Index = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][1]);
                int SListIndex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][2]);
                // The count excludes slot 0, the label.
                int Count = n_PyParseNet.ParseNet.NodeSet[SListIndex].Length - 1;

                if (Count == 0)
                {
                    n_PyET.ET.WriteParseError(Left_p_Index, "结构体的成员不能为空");
                    return null;
                }

                // A null name means the struct failed its checks, and the null is passed on to the
                // caller.
                string StructName = n_PyStruct.Struct.AddNewStructAndCheck(SListIndex, BaseUnitName);

                if (StructName == null)
                {
                    return null;
                }
              
                return Type + "struct " + StructName;
            }
            else if (n_PyParseNet.ParseNet.NodeSet[Index][0] == "@数组类型")
            {
                Index = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][2]);
                string TempType = GetMainType(BaseUnitName, Index, true);
                int CountIndex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][4]);

                string ListName = null;

                //判断是否为空数组
                if (n_PyParseNet.ParseNet.NodeSet[CountIndex][0] != "@终结词" || n_PyWordList.WordList.GetWord(CountIndex) != "?")
                {
                    ListName = n_PyConstString.ConstExpression.GetExpressionValue(CountIndex, BaseUnitName);
                }

                // For example, an array of uint8 gives "[", the count text, a space, then VBase, a
                // space and "uint8".
                return Type + "[" + ListName + " " + TempType;
            }
            else //处理变量类型定义
            {
                int TempIndex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][1]);
                int Name_Index = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][2]);

                string Name = n_PyWordList.WordList.GetWord(Name_Index);

                // A non-empty slot 1 qualifies the type name with a virtual-data type, which must
                // already be registered in VdataList.
                if (TempIndex != -1)
                {
                    string Element_Name = null;
                    int ErrorIndex = 0;
                    GetMemberNames(BaseUnitName, TempIndex, ref Element_Name, ref ErrorIndex);

                    int VdataIndex = n_PyVdataList.VdataList.GetIndex(Element_Name);
                    if (VdataIndex == -1)
                    {
                        n_PyET.ET.WriteParseError(ErrorIndex, "变量类型解析出错:未定义的虚拟数据类型: " + Element_Name);
                        return null;
                    }

                    Type += n_PyVdataList.VdataList.Get(VdataIndex).VdataName + " " + Name;
                }
                else
                {
                    if (is_comp)
                    {
                        Type += n_VarType.VarType.VBase + " " + Name;
                    }
                    else
                    {
                        Type += Name;
                    }
                }

                return Type;
            }
        }

        #region 解析变量类型中的元件部分
        /// <summary>
        /// Slot 1 names the component type (VBase when it is -1), and the node at slot 2 decides
        /// the suffix: the reference-prefix label gives "-&gt; " and anything else gives "* ".
        /// </summary>
        private static string GetExternMember(int Index, string BaseUnitName)
        {
            int IDIndex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][1]);

            string VdataElementName = null;
            if (IDIndex == -1)
            {
                VdataElementName = n_VarType.VarType.VBase;
            }
            else
            {
                int ErrorIndex = -1;
                GetMemberNames(BaseUnitName, IDIndex, ref VdataElementName, ref ErrorIndex);

                int VdataIndex = n_PyVdataList.VdataList.GetIndex(VdataElementName);
                if (VdataIndex == -1)
                {
                    n_PyET.ET.WriteParseError(int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][2]), "解析变量类型时发现未定义的元件类型: " + VdataElementName);
                    return null;
                }
            }

            int PointerIndex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][2]);

            if (n_PyParseNet.ParseNet.NodeSet[PointerIndex][0] == "@引用前缀符号")
            {
                return VdataElementName + "-> ";
            }

            return VdataElementName + "* ";
        }
        #endregion 解析变量类型中的元件部分

        /// <summary>
        /// Callback that Unit invokes with the index of the unit's member-list node.
        /// </summary>
        public delegate void MemberListHandle(int Index);
    }
}
