/*
 * Decides operand and result types for unary and binary operators, with types passed as strings.
 * Integer types are "uint" or "int" followed by a width, and constants carry comma-separated
 * candidate lists such as "uint8,int8,bit" that GetDoubleVarType and GetSingleVarType narrow to
 * one entry. LoadFile must run before GetSwitchType, because it fills the operator table that
 * GetSwitchType scans. CanSwitch is the widening test shared by the conversion-direction lookup
 * and the constant narrowing.
 */
using System;
using System.Collections.Generic;

namespace n_Operation
{
    public static class Operation
    {
        //双目运算符左右变量类型转换问题

        private static string[][] DoubleOper;

        public static void LoadFile()
        {
            string File = i_Compiler.Compiler.OpenCompileFile("compiler" + n_OS.OS.PATH_S + "double_oper.lst");
            // IndexOf returns -1 when "\n<end>" is absent, and Remove then throws. The same holds
            // below for a line that lacks "<<<<".
            File = File.Remove(File.IndexOf("\n<end>"));
            string[] Lines = File.Split('\n');

            DoubleOper = new string[Lines.Length][];
            for (int i = 0; i < Lines.Length; i++)
            {
                Lines[i] = Lines[i].Remove(Lines[i].IndexOf("<<<<"));
                DoubleOper[i] = Lines[i].Split(' ');
            }
        }

        #region 判断左右类型是否能转换
        /// <summary>
        /// True only for a strictly narrower Type1 of the same signedness, or for two
        /// system-reference types. For example, uint8 against uint16 compares 8 &lt; 16 and gives
        /// true, while uint16 against uint16, or uint8 against int16, gives false.
        /// </summary>
        public static bool CanSwitch(string Type1, string Type2)
        {
            string UTypeHead = "uint";
            string STypeHead = "int";

            if (n_VarType.VarType.BaseType.isUint(Type1) && n_VarType.VarType.BaseType.isUint(Type2))
            {
                // Stripping the "uint" prefix leaves only the width digits, e.g. "uint16" becomes
                // "16", which int.Parse compares as a number.
                Type1 = Type1.Remove(0, UTypeHead.Length);
                Type2 = Type2.Remove(0, UTypeHead.Length);
                if (int.Parse(Type1) < int.Parse(Type2))
                {
                    return true;
                }

                return false;
            }

            if (n_VarType.VarType.BaseType.isSint(Type1) && n_VarType.VarType.BaseType.isSint(Type2))
            {
                Type1 = Type1.Remove(0, STypeHead.Length);
                Type2 = Type2.Remove(0, STypeHead.Length);
                if (int.Parse(Type1) < int.Parse(Type2))
                {
                    return true;
                }

                return false;
            }

            if (n_VarType.VarType.isSysRefer(Type1) && n_VarType.VarType.isSysRefer(Type2))
            {
                return true;
            }

            return false;
        }
        #endregion 判断左右类型是否能转换

        #region 获得类型转换的方向
        /// <summary>
        /// The first row whose operator matches decides the result. "left" means the right operand
        /// widens to the left type, "right" the reverse, "no" means no conversion, and null means
        /// neither side can widen. A row with another mode is passed over, and the search goes on
        /// to later rows.
        /// </summary>
        public static string GetSwitchType(string Oper, string Type1, string Type2)
        {
            for (int i = 0; i < DoubleOper.Length; i++)
            {
                if (DoubleOper[i][0] != Oper)
                {
                    continue;
                }

                if (DoubleOper[i][1] == "left")
                {
                    // Type2 must be the narrower one, e.g. uint16 on the left and uint8 on the
                    // right returns "left".
                    if (CanSwitch(Type2, Type1))
                    {
                        return "left";
                    }

                    return null;
                }

                if (DoubleOper[i][1] == "both")
                {
                    if (CanSwitch(Type2, Type1))
                    {
                        return "left";
                    }
                    if (CanSwitch(Type1, Type2))
                    {
                        return "right";
                    }
                    return null;
                }

                if (DoubleOper[i][1] == "ignore")
                {
                    return "no";
                }
            }

            // Reached only when no row with the operator ends the search; the error is shown and
            // null is returned.
            n_PyET.ET.ShowError("未定义的双目运算: " + Oper);

            return null;
        }
        #endregion 获得类型转换的方向

        /// <summary>
        /// TypeTemp is a constant's candidate list, e.g. "uint8,int8,bit", and Type is the other
        /// operand's type. The result is the candidate that matches Type, Type itself, or
        /// "overflow". Types must hold at least two entries, because Types[1] is read.
        /// </summary>
        public static string GetDoubleVarType(string TypeTemp, string Type)
        {
            string[] Types = TypeTemp.Split(',');

            #region 如果运算结束后的类型已经确定 或者 当前运算的操作数不是数值类型
            // If Type is itself a candidate list (both sides constants), the signed candidate is
            // taken.
            if (Type.IndexOf(',') != -1)
            {
                return Types[1];
            }
            #endregion 如果运算结束后的类型已经确定

            #region 如果当前运算类型确定为无符号
            if (n_VarType.VarType.BaseType.isUint(Type))
            {
                // If the unsigned candidate is narrower, the constant adopts Type. For example,
                // "uint8,int8" with uint16 gives uint16, while "uint16,int16" with uint8 gives
                // uint16.
                if (CanSwitch(Types[0], Type))
                {
                    return Type;
                }

                return Types[0];
            }
            #endregion 如果当前运算类型确定为无符号

            #region 如果当前运算类型确定为有符号
            if (n_VarType.VarType.BaseType.isSint(Type))
            {
                // A signed constant may only take Type when it fits: "uint8,int16" with int8 fails
                // both checks and gives "overflow".
                if (CanSwitch(Types[1], Type))
                {
                    return Type;
                }
                if (Types[1] == Type)
                {
                    return Type;
                }

                return "overflow";
            }
            #endregion 如果当前运算类型确定为有符号

            #region 如果当前运算类型确定为 bit
            if (Type == "bit" && Types.Length == 3)  //第三个 bit 数组为bit类型转为其他类型的限制
            {
                if (Types[2] == Type)
                {
                    return Type;
                }
            }
            #endregion 如果当前运算类型确定为 bit

            #region 此时默认为保持原状态
            return Types[1];
            #endregion 此时默认为保持原状态
        }

        /// <summary>
        /// Returns the result type of a binary operator, or null when the pair of operand types is
        /// rejected. Every operator except the shifts needs identical operand types. Assignment
        /// yields "void", comparisons yield "bool", and shifts need both sides unsigned and keep
        /// the left type.
        /// </summary>
        public static string GetDoubleReturnType(string Oper, string Type1, string Type2)
        {
            //赋值
            if (Oper == "=")
            {
                if (Type1 != Type2)
                {
                    return null;
                }

                return "void";
            }

            //算术
            if ((Oper == "+" || Oper == "-" || Oper == "*" || Oper == "/" || Oper == "%" ||
                Oper == "+=" || Oper == "-=" || Oper == "*=" || Oper == "/=" || Oper == "%=") &&
                Type1 == Type2 && Type1 != "bit" && Type1 != "bool")
            {
                return Type1;
            }

            //比较
            if ((Oper == ">" || Oper == "<") && Type1 == Type2 && Type1 != "bit" && Type1 != "bool")
            {
                return "bool";
            }
            // Unlike ">" and "<", these two also reject float.
            if ((Oper == ">=" || Oper == "<=") && Type1 == Type2 && Type1 != "bit" && Type1 != "bool" && Type1 != "float")
            {
                return "bool";
            }
            if ((Oper == "==" || Oper == "!=") && Type1 == Type2 && Type1 != "float")
            {
                return "bool";
            }

            //位运算
            if ((Oper == "&" || Oper == "|" || Oper == "^" ||
                Oper == "&=" || Oper == "|=" || Oper == "^=") && Type1 == Type2 && 
                (n_VarType.VarType.BaseType.isUint(Type1) || Type1 == "bit"))
            {
                return Type1;
            }
            if ((Oper == ">>" || Oper == "<<" || Oper == ">>=" || Oper == "<<=") && (n_VarType.VarType.BaseType.isUint(Type1) && n_VarType.VarType.BaseType.isUint(Type2)))
            {
                return Type1;
            }

            //逻辑运算
            if ((Oper == "&&" || Oper == "||" || Oper == "&&=" || Oper == "||=") && Type1 == Type2 && Type1 == "bool")
            {
                return "bool";
            }

            return null;
        }

        #region 得到单目运算类型
        /// <summary>
        /// Picks the constant candidate that the operator accepts in GetSingleReturnType. "~" takes
        /// the unsigned candidate and "+"/"-" the signed one. "(uint)" takes the signed one and
        /// "(int)" the unsigned one, because those casts reinterpret a value of the opposite
        /// signedness.
        /// </summary>
        public static string GetSingleVarType(string Oper, string Type)
        {
            string UTypeHead = "uint";
            string STypeHead = "int";

            string[] Types = Type.Split(',');

            if (Oper == "~")
            {
                return Types[0];
            }
            if (Oper == "+" || Oper == "-")
            {
                return Types[1];
            }

            //转换都确定为有符号3 和 无符号3
            if (Oper == "(" + UTypeHead + ")")
            {
                return Types[1];
            }
            if (Oper == "(" + STypeHead + ")")
            {
                return Types[0];
            }

            // Any other operator falls back to the signed candidate.
            return Types[1];
        }
        #endregion 得到单目运算类型

        /// <summary>
        /// Returns the result type of a unary operator, or null when the operand type is rejected.
        /// </summary>
        public static string GetSingleReturnType(string Oper, string Type)
        {
            string UTypeHead = "uint";
            string STypeHead = "int";

            if (Oper == "~" && (Type == "bit" || n_VarType.VarType.BaseType.isUint(Type)))
            {
                return Type;
            }
            if (Oper == "!" && Type == "bool")
            {
                return Type;
            }

            if ((Oper == "+" || Oper == "-") && 
                (n_VarType.VarType.BaseType.isSint(Type) || Type == "float"))
            {
                return Type;
            }

            if (Oper == "*" && n_VarType.VarType.isPointer(Type))
            {
                // Dereferencing yields the pointer's member type, wrapped as a system reference.
                Type = n_VarType.VarType.GetPointerMemberType(Type);
                Type = n_VarType.VarType.AddSysRefer(Type);

                return Type;
            }

            if (Oper == "&")
            {
                // Taking an address is accepted for any type.
                return n_VarType.VarType.AddPointerForType(Type);
            }

            //属于改写转换
            if (Oper == "(" + UTypeHead + ")" && n_VarType.VarType.BaseType.isSint(Type))
            {
                // Rewrites only the prefix: "int16".Replace("int","uint") gives "uint16", and the
                // reverse below turns "uint8" into "int8".
                return Type.Replace(STypeHead, UTypeHead);
            }
            if (Oper == "(" + STypeHead + ")" && n_VarType.VarType.BaseType.isUint(Type))
            {
                return Type.Replace(UTypeHead, STypeHead);
            }

            if ((Oper == "++" || Oper == "--") &&
                (n_VarType.VarType.BaseType.isUint(Type) || n_VarType.VarType.BaseType.isSint(Type)))
            {
                return Type;
            }
            
            // A sized cast such as "(uint16)" drops its parentheses to give "uint16". It is
            // accepted only from another unsigned type of a different width, so "(uint16)" on
            // uint8 gives uint16, and on uint16 it gives null.
            if (Oper.StartsWith("(" + UTypeHead) && Oper != "(" + UTypeHead + ")")
            {
                string Rename = Oper.Remove(Oper.Length - 1).Remove(0, 1);
                if (n_VarType.VarType.BaseType.isUint(Type) && Type != Rename)
                {
                    return Rename;
                }
            }

            if (Oper.StartsWith("(" + STypeHead) && Oper != "(" + STypeHead + ")")
            {
                string Rename = Oper.Remove(Oper.Length - 1).Remove(0, 1);
                if (n_VarType.VarType.BaseType.isSint(Type) && Type != Rename)
                {
                    return Rename;
                }
            }

            return null;
        }
    }
}
