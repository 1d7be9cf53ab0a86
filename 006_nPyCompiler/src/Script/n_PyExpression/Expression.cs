/*
 * Turns expression nodes of the parsed tree into stack-machine instruction text using CPython
 * bytecode names, one instruction per line. 表达式 dispatches on the node tag, and recursion emits
 * operands before their operator. The static isLeft flag, set while the target of "=" is emitted,
 * turns variable and subscript access into stores. Variable addresses come from
 * n_PyVarList.VarList, which also receives assignment targets not yet known. Deploy.AddMain and
 * Deploy.FunctionIndex decide which variables are visible.
 */
using System;
using System.Collections.Generic;

namespace n_PyExpression
{
    public static class Expression
    {
        /// <summary>
        /// True only while the left side of an assignment is emitted; subscript indexes clear it
        /// for a moment so they are read, not stored.
        /// </summary>
        static bool isLeft;
        public static string 表达式(int Index)
        {
            n_PyDeploy.Deploy.ExpLevel++;
            string code = null;
            string ST = n_PyParseNet.ParseNet.NodeSet[Index][0];
            switch (ST)
            {
                case "@括号运算":
                    code = 括号运算(Index);
                    break;
                case "@双目运算符":
                    code = 双目运算(Index);
                    break;
                case "@单目运算":
                    code = 单目运算(Index);
                    break;
                case "@函数调用":
                    code = 函数调用(Index);
                    break;
                case "@变量":
                    code = 变量(Index);
                    break;
                case "@表达式":
                    code = 表达式(int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][1]));
                    break;
                default:
                    n_PyET.ET.ShowError("<Expression.cs表达式> 未定义的运算项: " + ST);
                    break;
            }
            return code;
        }
        static string 括号运算(int Index)
        {
            n_PyDeploy.Deploy.ExpLevel++;
            return 表达式(int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.ParenthesesType.ExpIndex]));
        }
        /// <summary>
        /// For "=", the right side is emitted first so its value is on the stack, then the left
        /// side with isLeft set so it stores. E.g. x = y + 1 gives LOAD_FAST of y, LOAD_CONST of 1,
        /// BINARY_ADD, then STORE_FAST of x. Other operators emit left, right, then the operator
        /// instruction.
        /// </summary>
        static string 双目运算(int Index)
        {
            string code = "";
            n_PyDeploy.Deploy.ExpLevel++;
            int opri = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.OperateType.PriceIndex]);
            string Opt = n_PyWordList.WordList.GetWord(opri);
            if (Opt == "=")
            {
                int inde = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.OperateType.RightIndex]);
                code += 表达式(inde);
                isLeft = true;
                code += 表达式(int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.OperateType.LeftIndex]));
                isLeft = false;
            }
            else
            {
                code += 表达式(int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.OperateType.LeftIndex]));
                code += 表达式(int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.OperateType.RightIndex]));
                switch (Opt)
                {
                    case "+":
                        code += "BINARY_ADD\n";
                        break;
                    case "-":
                        code += "BINARY_SUBTRACT\n";
                        break;
                    case "*":
                        code += "BINARY_MULTIPLY\n";
                        break;
                    case "/":
                        code += "BINARY_TRUE_DIVIDE\n";
                        break;
                    case "//":
                        code += "BINARY_FLOOR_DIVIDE\n";
                        break;
                    case "%":
                        code += "BINARY_MODULO\n";
                        break;
                    // Comparison arguments 0 to 5 follow CPython's comparison table order: <, <=,
                    // ==, !=, >, >=.
                    case "<":
                        code += "COMPARE_OP 0\n";
                        break;
                    case "<=":
                        code += "COMPARE_OP 1\n";
                        break;
                    case "==":
                        code += "COMPARE_OP 2\n";
                        break;
                    case "!=":
                        code += "COMPARE_OP 3\n";
                        break;
                    case ">":
                        code += "COMPARE_OP 4\n";
                        break;
                    case ">=":
                        code += "COMPARE_OP 5\n";
                        break;
                    default:
                        // Operators outside the table are written as a text line carrying the
                        // operator instead of an instruction.
                        code += "运算:" + Opt + "\n";
                        break;
                }
            }
            
            return code;
        }

        static string 单目运算(int Index)
        {
            n_PyDeploy.Deploy.ExpLevel++;
            int opri = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][1]);
            string Opt = null;
            if (n_PyParseNet.ParseNet.NodeSet[opri][0] == "@前括号运算")
            {
                int cindex = int.Parse(n_PyParseNet.ParseNet.NodeSet[opri][(int)n_PyGramma.Gramma.FrontType.CIndex]);
                if (n_PyParseNet.ParseNet.NodeSet[cindex][0] == "@基本变量类型")
                {
                    string PrcVarType = n_PyParse.Parse.GetType(n_PyDeploy.Deploy.UnitName, cindex);
                    if (PrcVarType == null)
                    {
                        return null;
                    }
                    Opt = "(" + PrcVarType + ")";
                }
                else
                {
                    Opt = "(" + n_PyWordList.WordList.GetWord(cindex) + ")";
                }
            }
            else
                Opt = n_PyWordList.WordList.GetWord(opri);
            string code = 表达式(int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][2]));
            switch (Opt)
            {
                case "-":
                    code += "UNARY_NEGATIVE\n";
                    break;
                default:
                    code += "单目运算:" + Opt + "\n";
                    break;
            }
            return code;
        }
        static string 变量(int Index)
        {
            n_PyDeploy.Deploy.ExpLevel++;
            string code = "";
            int gindex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.VarType.GlobalIndex]);
            int windex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.VarType.WordIndex]);
            int mindex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.VarType.MemberIndex]);
            string[] members = n_PyParseNet.ParseNet.NodeSet[mindex];
            //结构内变量名 暂时无效
            int member_index = 1;
            string ini = null;
            string firstname = n_PyWordList.WordList.GetWord(windex);
            if (gindex != -1)
                ini = "#." + firstname;
            else
                ini = n_PyDeploy.Deploy.UnitName + "." + firstname;
            if (n_PyUnitList.UnitList.GetIndex(ini) != -1)
            {
                string uname = ini;
                return "未知: 元件名";
            }
            code = 终结词(members.Length == 1, windex, gindex);
            for (int i = member_index; i < members.Length; i++)
            {
                int mi = int.Parse(members[i]);
                if (n_PyParseNet.ParseNet.NodeSet[mi][0] == "@点运算")
                {
                }
                else
                {
                    code += 数组分量运算(i == members.Length - 1, mi);
                }
            }
            return code;
        }
        /// <summary>
        /// Emits the index with isLeft cleared, then STORE_SUBSCR when this is the last suffix of
        /// an assignment target, else BINARY_SUBSCR. For a[i] = v the sequence is v, LOAD_FAST a,
        /// LOAD_FAST i, STORE_SUBSCR, because a is not the final part and is loaded.
        /// </summary>
        static string 数组分量运算(bool isEnd, int Index)
        {
            bool left = isLeft;
            isLeft = false;
            string code = 表达式(int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.LineType.LineIndex]));
            isLeft = left;
            if (isEnd && isLeft)
            {
                code += "STORE_SUBSCR\n";
            }
            else
            {
                code += "BINARY_SUBSCR\n";
            }
            return code;
        }
        /// <summary>
        /// Constants become LOAD_CONST with the address from n_PyConstString.ConstString. A final
        /// assignment target is stored with STORE_FAST, and a name not yet visible is first added
        /// to VarList so its new address is used. A read of an unknown name records a parse error
        /// and still emits LOAD_FAST 0.
        /// </summary>
        static string 终结词(bool isEnd,int Index, int AIndex)
        {
            n_PyDeploy.Deploy.ExpLevel++;
            string Word = n_PyWordList.WordList.GetWord(Index);
            if (n_PyConstString.ConstString.isValue(Word))
            {
                string ConstName = null;
                string addr = n_PyConstString.ConstString.GetValue(ref ConstName, Word, Index);
                return "LOAD_CONST " + addr + "\n";
            }
            //is variable;
            int addr_index = 0;
            if (isLeft && isEnd)
            {
                if (变量索引(Word) == -1)
                {
                    n_PyVarNode.VarNode newvar = new n_PyVarNode.VarNode(Word, -1, Index, true);
                    n_PyVarList.VarList.Add(newvar);
                    
                    addr_index = newvar.Addr;
                }
                else
                {
                    int StaticVarIndex = 变量索引(Word);
                    addr_index = n_PyVarList.VarList.Get(StaticVarIndex).Addr;
                }
                return "STORE_FAST " + addr_index + "\n";
            }
            else
            {
                int StaticVarIndex = 变量索引(Word);
                if (StaticVarIndex == -1)
                {
                    n_PyET.ET.WriteParseError(Index, "变量尚未初始化:" + Word);
                }
                else
                {
                    addr_index = n_PyVarList.VarList.Get(StaticVarIndex).Addr;
                }
                return "LOAD_FAST " + addr_index + "\n";
            }
        }
        //先找当前函数的参数, 再找全局变量
        static int 变量索引(string Word)
        {
            // Only static entries with the exact name count. Inside a function, a match for the
            // current FunctionIndex returns at once; otherwise the last entry with FunctionIndex
            // -1 is kept, so a local x wins over a global x wherever each sits in the list. In
            // top-level code only FunctionIndex -1 entries match, and -1 is returned when nothing
            // does.
            int Result = -1;
            for (int i = 0; i < n_PyVarList.VarList.length; i++)
            {
                n_PyVarNode.VarNode v = n_PyVarList.VarList.Get(i);
                if (v.Name != Word || !v.Static)
                {
                    continue;
                }
                if (!n_PyDeploy.Deploy.AddMain && v.FunctionIndex == n_PyDeploy.Deploy.FunctionIndex)
                {
                    return i;
                }
                if (v.FunctionIndex == -1)
                {
                    Result = i;
                }
            }
            return Result;
        }
         /// <summary>
         /// Resolves the callee name through n_PyParse.Parse and loads, with LOAD_GLOBAL, the
         /// address of the static variable named by that name minus its first two characters. A
         /// name not in FunctionList records an error and returns null. Arguments are the odd slots
         /// 1, 3, 5 of the list node in slot 3, emitted in order before CALL_FUNCTION; -1 in slot 3
         /// means no arguments.
         /// </summary>
         static string 函数调用(int Index)
        {
             n_PyDeploy.Deploy.ExpLevel++;
             string code = "";
            int mindex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][1]);
            string Visitword = null;
            int VisitGlobal = -1;
            n_PyParse.Parse.GetMemberNames(n_PyDeploy.Deploy.UnitName, mindex, ref Visitword, ref VisitGlobal);
            int Findex = n_PyVarList.VarList.GetStaticIndex(Visitword.Remove(0,2));
            if (n_PyFunctionList.FunctionList.GetDirectIndex(Visitword) == -1)
            {
                n_PyET.ET.WriteParseError(VisitGlobal, "未定义的函数: " + Visitword.Remove(0, 2));
                return null;
            }
            code += "LOAD_GLOBAL " + n_PyVarList.VarList.Get(Findex).Addr + "\n";

            int indindex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][3]);
            if (indindex != -1)
            {
                string[] members = n_PyParseNet.ParseNet.NodeSet[indindex];
                for (int i = 1; i < members.Length; i += 2)
                {
                    int mi = int.Parse(members[i]);
                    string codex = 表达式(mi);
                    code += codex;
                }
            }

            return code + "CALL_FUNCTION\n";
        }
    }
}
