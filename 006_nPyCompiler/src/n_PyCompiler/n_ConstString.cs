/*
 * Evaluates constant expressions from the parse-node table into decimal strings, and encodes
 * string literals into comma-separated code lists. ConstExpression walks ParseNet.NodeSet
 * recursively: 表达式 dispatches on a node's tag to operator and leaf handlers. Leaves are resolved
 * through WordList, UnitList and VarList, and a failure comes back as null after an error is
 * written. GetRealValue range-checks a value for a target type and maps negatives to their
 * unsigned bit pattern. StringCoder strips an optional "(unicode)" suffix and emits character
 * codes plus a terminating 0.
 */
using System;
using n_PyParseNet;

namespace n_PyConstString
{
    public static class ConstExpression
    {
        /// <summary>
        /// ConstIndex is a NodeSet index, and UnitName is the unit used to resolve bare words in
        /// the expression.
        /// </summary>
        public static string GetExpressionValue(int ConstIndex, string UnitName)
        {
            return (表达式(ConstIndex, UnitName));
        }

        //按照要求分配变量数据
        public static string GetRealValue(string Number, string Type)
        {
            // A null input means an earlier step failed, so the null is passed on.
            if (Number == null) return (null);
            // Int64.Parse throws on non-integer text rather than returning null.
            Int64 i = Int64.Parse(Number);
            switch (Type)
            {
                // bool and bit only check the upper bound 1.
                case "bool": if (i > 1) return (null); break;
                case "bit": if (i > 1) return (null); break;
                case "uint8": if (i < 0 || i > 0x0FF) return (null); break;
                case "uint16": if (i < 0 || i > 0xFFFF) return (null); break;
                case "uint24": if (i < 0 || i > 0xFFFFFF) return (null); break;
                case "uint32": if (i < 0 || i > 0xffffffff) return (null); break;
                // Signed types return the unsigned bit pattern for negatives: int8 -1 gives 256 +
                // -1 = 255, and int16 -2 gives 65534.
                case "int8": if (i < -128 || i > 127) return (null); if (i < 0) return (256 + i).ToString(); break;
                case "int16": if (i < -32768 || i > 32767) return (null); if (i < 0) return ((Int32)65536 + i).ToString(); break;
                case "int24": if (i < -8388608 || i > 8388607) return (null); if (i < 0) return ((Int32)16777216 + i).ToString(); break;
                // The Int64 offset keeps 4294967296 + i from overflowing; -1 gives 4294967295.
                case "int32": if (i < -2147483648 || i > 2147483647) return (null); if (i < 0) return ((Int64)4294967296 + i).ToString(); break;
                // Any type name not listed yields null.
                default: return (null);
            }
            // In-range values are returned in parsed form, so "007" becomes "7" and a leading '+'
            // is dropped.
            return (i.ToString());
        }
        //如果是词就应该是前面是元件名,赋值规则

        private static string 表达式(int Index, string UnitName)
        {
            string VdataNumber = null;
            // Slot 0 holds the node's tag; the other slots hold child node or word indices as
            // strings, which are read with int.Parse.
            switch (ParseNet.NodeSet[Index][0])
            {
                // An @表达式 node only wraps another node, so evaluation continues on the node in its
                // slot 1.
                case "@表达式": VdataNumber = 表达式(int.Parse(ParseNet.NodeSet[Index][1]), UnitName); break;//括号() EXPRESS ROUTE_BRSET1
                case "@括号运算": VdataNumber = 括号运算(Index, UnitName); break;//括号() EXPRESS ROUTE_BRSET2
                case "@双目运算符": VdataNumber = 双目运算(Index, UnitName); break; //双目运算符，双目运算+-*/
                case "@单目运算": VdataNumber = 单目运算(Index, UnitName); break;//单目运算
                case "@常量数组分量": VdataNumber = 常量数组分量(Index, UnitName); break;//常量数组分量A[]
                case "@变量": VdataNumber = 变量(Index, UnitName); break;//变量
                case "@终结词": VdataNumber = 终结词(Index, UnitName); break;//数字终结符
                case "@函数地址": VdataNumber = 函数地址(Index, UnitName); break;//函数地址#fun
                // An unknown tag is reported through both ET.WriteParseError and ET.ShowError, and
                // the result stays null.
                default: n_PyET.ET.WriteParseError(Index, "<ConstString.cs表达式> 未定义的运算项: " + ParseNet.NodeSet[Index][0]); n_PyET.ET.ShowError("<ConstString.cs表达式> 未定义的运算项: " + ParseNet.NodeSet[Index][0]); break;
            }
            return (VdataNumber);
        }

        /// <summary>
        /// Resolves the word in slot 2 through Parse.GetMemberNames to a full member name and
        /// returns it prefixed with '#'. A name that ConstString.isValue accepts is reported and
        /// gives null, since only static variables have an address.
        /// </summary>
        private static string 函数地址(int Index, string UnitName)
        {
            int NameIndex = int.Parse(ParseNet.NodeSet[Index][2]);
            int ErrIndex = -1;
            string FullName = null;
            //查找成员变量名和类型
            n_PyParse.Parse.GetMemberNames(UnitName, NameIndex, ref FullName, ref ErrIndex);
            if (ConstString.isValue(FullName))
            {
                n_PyET.ET.WriteParseError(ErrIndex, "数组成员常量用#addr只能获取静态变量的地址: " + FullName);
                return null;
            }
            else
            {
                //查出其名称，查是否在静态地址里面，不要用改过名的名称
                int VarIndex = n_PyVarList.VarList.GetStaticIndex(FullName);
                return ("#" + FullName);
            }
        }

        /// <summary>
        /// Resolves a dotted name to a unit and its final member. The first name is rooted at "#"
        /// when slot 1 is not -1, otherwise at BaseUnitName. If that root is not a unit, the word
        /// itself is evaluated as a leaf. Otherwise each dot member is appended while the growing
        /// name still resolves in UnitList, and the first member that does not is looked up in the
        /// last matching unit. Example: base U, unit A, dots .B (a unit) and .x evaluate x in unit
        /// U.A.B.
        /// </summary>
        private static string 变量(int Index, string BaseUnitName)
        {
            int ArHeadIndex = int.Parse(ParseNet.NodeSet[Index][1]);
            int VarNameIndex = int.Parse(ParseNet.NodeSet[Index][2]);
            int DotIndex = int.Parse(ParseNet.NodeSet[Index][3]);
            string[] Dots = ParseNet.NodeSet[DotIndex];
            int i = 1;
            string info = null;
            string WordName = n_PyWordList.WordList.GetWord(VarNameIndex);
            if (ArHeadIndex != -1)
            {
                info = "#." + WordName;
            }
            else
            {
                info = BaseUnitName + "." + WordName;//变量没有单元名,直接用UnitName
            }
            if (n_PyUnitList.UnitList.GetIndex(info) == -1) return (终结词(VarNameIndex, BaseUnitName));//这是一个数据量

            string UnitName = info; //UnitName为元件名,初始为第一项的名称
            // i outlives the loop because it marks the first dot whose name is no longer a unit.
            for (i = 1; i < Dots.Length; i++)
            {
                int CurIndex = int.Parse(Dots[i]);//@点运算
                // Only plain member access is allowed; a dot node whose slot 3 is not "-1" is
                // rejected.
                if (ParseNet.NodeSet[CurIndex][0] != "@点运算" || ParseNet.NodeSet[CurIndex][3] != "-1")
                {
                    n_PyET.ET.WriteParseError(VarNameIndex, "<常量> 元件类型名只能进行点运算");
                    return null;
                }
                string MemberName = n_PyWordList.WordList.GetWord(int.Parse(ParseNet.NodeSet[CurIndex][2]));//必须是顺序查找
                info = info + "." + MemberName;//组合成新名称
                if (n_PyUnitList.UnitList.GetIndex(info) == -1) break;
                UnitName = info;//最后一个命中的元件名称
            }

            //如果以上没有查的所需的结构类型,就是需要的变量名
            if (Dots.Length <= i)
            {
                // Every dot resolved to a unit, so nothing is left to serve as the variable.
                n_PyET.ET.WriteParseError(VarNameIndex, "<常量> 变量名和元件名相同,引用错误");
                return null;
            }
            // Dots[i] is the first non-unit member, and its slot 2 holds the word index of the
            // member name.
            int CurDotIndex = int.Parse(Dots[i]);
            CurDotIndex = int.Parse(ParseNet.NodeSet[CurDotIndex][2]);
            return (终结词(CurDotIndex, UnitName));//返回的是最后一个元件结构名
        }

        /// <summary>
        /// A literal word is converted with ConstString.GetValue. Any other word is looked up as a
        /// static variable named UnitName.VarName, and that variable's stored Name is returned.
        /// </summary>
        private static string 终结词(int Index, string UnitName)
        {
            string VarName = n_PyWordList.WordList.GetWord(Index);
            if (ConstString.isValue(VarName))
            {
                string ErrInfo = null;
                string Info = ConstString.GetValue(ref ErrInfo, VarName, Index);//需要指定第一个字符
                // Only a non-null ErrInfo from GetValue lets the value through; an ErrInfo left
                // null yields null.
                if (ErrInfo == null) return (null);
                return (Info);
            }
            // GetStaticIndex searches from the end, so the latest static with this name is used.
            int Address = n_PyVarList.VarList.GetStaticIndex(UnitName + "." + VarName);
            if (Address == -1)//没有指定静态地址
            {
                n_PyET.ET.WriteParseError(Index, "未定义的常量: " + UnitName + "." + VarName);
                return (null);
            }
            return (n_PyVarList.VarList.Get(Address).Name);//通过地址找真实变量名
        }

        /// <summary>
        /// Evaluates both operands first and gives null if either fails. +, - and * use checked
        /// arithmetic, so Int64 overflow throws OverflowException instead of wrapping. / truncates
        /// toward zero, so 7 / -2 gives -3, and it throws DivideByZeroException on 0. An
        /// unsupported operator is reported and "0" is returned.
        /// </summary>
        private static string 双目运算(int Index, string BaseUnitName)
        {
            int OPIndex = int.Parse(ParseNet.NodeSet[Index][2]);
            string OPName = n_PyWordList.WordList.GetWord(OPIndex);
            string Number1 = 表达式(int.Parse(ParseNet.NodeSet[Index][1]), BaseUnitName);
            string Number2 = 表达式(int.Parse(ParseNet.NodeSet[Index][3]), BaseUnitName);
            if (Number1 == null || Number2 == null) return (null);
            Int64 V1 = Int64.Parse(Number1);
            Int64 V2 = Int64.Parse(Number2);
            Int64 V = 0;//给真实值时才判断范围
            switch (OPName)
            {
                case "+": V = checked(V1 + V2); break;
                case "-": V = checked(V1 - V2); break;
                case "*": V = checked(V1 * V2); break;
                case "/": V = (V1 / V2); break;
                default: n_PyET.ET.WriteParseError(OPIndex, "常量表达式中不支持此运算: " + OPName); break;
            }
            return (V.ToString());
        }

        /// <summary>
        /// Only unary minus is handled; checked(0 - N) throws OverflowException for Int64.MinValue.
        /// Any other operator is reported and yields "0".
        /// </summary>
        private static string 单目运算(int Index, string BaseUnitName)
        {
            int OPIndex = int.Parse(ParseNet.NodeSet[Index][1]);//运算符
            string OPName = n_PyWordList.WordList.GetWord(OPIndex);
            string StrN = 表达式(int.Parse(ParseNet.NodeSet[Index][2]), BaseUnitName);//表达式
            if (StrN == null) return (null);
            Int64 N = Int64.Parse(StrN);
            Int64 V = 0;
            switch (OPName)
            {
                case "-": V = checked(0 - N); break;
                default: n_PyET.ET.WriteParseError(OPIndex, "常量表达式中不支持此运算: " + OPName); break;
            }
            return (V.ToString());
        }

        /// <summary>
        /// Builds the array from the child node, whose odd slots 1, 3, 5… hold element expressions.
        /// It then evaluates the index expression in slot 5 and returns that element. Len is Length
        /// / 2, so a child with 7 slots has 3 elements.
        /// </summary>
        private static string 常量数组分量(int Index, string UnitName)
        {
            int Child = int.Parse(ParseNet.NodeSet[Index][2]);//表达式树编号
            int Len = (ParseNet.NodeSet[Child].Length / 2);//成员数
            Int64[] Members = new Int64[Len];
            //解析值
            for (int i = 1; i < ParseNet.NodeSet[Child].Length; i += 2)
            {
                string v = 表达式(int.Parse(ParseNet.NodeSet[Child][i]), UnitName);
                Members[(i - 1) / 2] = Int64.Parse(v);
            }

            //分量下标
            string StrIndex = 表达式(int.Parse(ParseNet.NodeSet[Index][5]), UnitName);
            if (StrIndex == null) return (null);
            Int64 iIndex = Int64.Parse(StrIndex);
            // An index equal to or above Len is reported at the word index from slot 4 and gives
            // null.
            if (iIndex >= Len)
            {
                int XP = int.Parse(ParseNet.NodeSet[Index][4]);
                n_PyET.ET.WriteParseError(XP, "常量数据的下标应小于分量数目: " + iIndex + " >= " + Len);
                return (null);
            }
            return Members[iIndex].ToString();//得到常量表达式值
        }

        private static string 括号运算(int Index, string UnitName)
        {
            // A bracket node keeps its inner expression in slot 2.
            return (表达式(int.Parse(ParseNet.NodeSet[Index][2]), UnitName));
        }
    }

    /// <summary>
    /// Turns a quoted string literal into a comma-separated list of character codes ending in 0.
    /// </summary>
    public static class StringCoder
    {
        /// <summary>
        /// A literal ending in "(unicode)" loses those 9 characters and gets CodeType 2, which
        /// keeps chars above 255 as single codes. Otherwise CodeType 0 splits such chars into two
        /// GBK bytes. Length receives the code count, including the final 0.
        /// </summary>
        public static string GetCode(string Strings, ref int Length, ref int CodeType, int Index)
        {
            if (Strings.EndsWith("(unicode)"))
            {
                CodeType = 2;
                return (GetCharCode(Strings.Remove(Strings.Length - 9), ref Length, Index, CodeType));
            }
            else
            {
                CodeType = 0;
                return (GetCharCode(Strings, ref Length, Index, CodeType));
            }
        }

        private static string GetCharCode(string Strings, ref int Length, int Index, int CodeType)
        {
            Length = 0;
            string Info = "";
            // The loop starts at 1 and stops before the last char, skipping the surrounding
            // quotes; for 'ab' it sees only a and b.
            for (int j = 1; j < (Strings.Length - 1); j++)
            {//字符串必须以单引号开始和结尾
                char c = Strings[j];
                if (c == '\\')
                {
                    j++;
                    c = Strings[j];
                    if (j == Strings.Length)
                    {
                        n_PyET.ET.WriteParseError(Index, "转义字符格式不对: " + Strings);
                    }
                    else
                    {
                        // Mapped escapes are \0 → 0, \\ → 92, \" → 34, \r → 13, \n → 10, \t → 9
                        // and \z → 26; an unknown escape is reported and emits no code.
                        switch (c)
                        {
                            case '0': Info += "0,"; break;
                            case '\\': Info += ((int)c) + ","; break;
                            case '"': Info += ((int)c) + ","; break;
                            case 'r': Info += "13,"; break;
                            case 'n': Info += "10,"; break;
                            case 't': Info += "9,"; break;
                            case 'z': Info += "26,"; break;
                            default: n_PyET.ET.WriteParseError(Index, "<字符串> 不支持的转义字符: " + c); break;
                        }
                    }
                    Length++;
                }
                else
                {
                    int k = c;//byte就是byte,char就是char
                    if (CodeType == 0 && k > 255)
                    {
                        //当代码页为0,但字符编码大于256时要对齐进行取
                        Byte[] b = System.Text.Encoding.GetEncoding("GBK").GetBytes(c.ToString());
                        Info += b[0] + ",";
                        Info += b[1] + ",";//采用GBK进行编码
                        Length += 2;//占用两个长度空间
                    }
                    else
                    {
                        //其他情况则就按int来运行
                        Info += k + ",";
                        Length++;
                    }
                }
            }
            // The terminating 0 is always added, so an empty literal '' gives "0" with Length 1.
            Info += "0";
            Length++;//与终结0一起的长度
            return (Info);
        }
    }
}
