/*
 * Turns the parse tree into stack-style instruction text such as LOAD_CONST, RETURN_VALUE and
 * JUMP_ABSOLUTE. TurnToSupperASM resets the shared static state and has the parser walk the tree,
 * calling back into 成员列表 for each member list. Members route through 语句 and its helpers. Each
 * helper appends text through AddCode, and the AddMain flag decides whether the text goes to the
 * main block or to the function bodies. Finally the main block is placed ahead of all function
 * bodies under a __main__ label.
 */
using System;
using System.Collections.Generic;

namespace n_PyDeploy
{
    public static class Deploy
    {
        /// <summary>
        /// Collects code emitted while AddMain is false, which holds the function bodies.
        /// </summary>
        public static string Result;
        /// <summary>
        /// Collects code emitted while AddMain is true, which holds top-level statements and the
        /// closing default return of the main block.
        /// </summary>
        public static string MainResult;
        public static bool AddMain;
        /// <summary>
        /// Indentation depth passed to AddCode, and the depth 成员列表 resets to 1.
        /// </summary>
        public static int VarLevel;
        public static int SenceNumber;
        /// <summary>
        /// Position in FunctionList of the function being emitted. It advances once per function
        /// node, so function nodes must be visited in the same order as the list's entries.
        /// </summary>
        public static int FunctionIndex;
        public static string UnitName;
        public static int ChipIndex;
        public static int ExpLevel;

        public static void TurnToSupperASM()
        {
            // Reset the per-run state first so that output and counters from an earlier run do not
            // leak into this one.
            FunctionIndex = 0;
            SenceNumber = 0;
            Result = "";
            MainResult = "";
            AddMain = false;

            n_PyLabelList.LabelList.Clear();
            n_PyCallList.CallList.Clear();

            n_PyParse.Parse.DealWith(ref UnitName, 成员列表);

            string varlist = "";
            for (int i = 0; i < n_PyVarList.VarList.length; i++)
            {
                if (n_PyVarList.VarList.Get(i).Static)
                {
                    varlist += "int32 " + n_PyVarList.VarList.Get(i).Name + ";\n";
                }
            }
            // The default return must land in MainResult, after every top-level statement the walk
            // has added there.
            AddMain = true;
            //这里要加上default return
            AddCode("LOAD_CONST 0\n", VarLevel);
            AddCode("RETURN_VALUE\n", VarLevel);

            // Main code comes first, so the __main__ label heads the output and the function
            // labels follow it.
            Result = "__main__:\n" + MainResult + Result;
        }

        private static void 成员列表(int Index)
        {
            VarLevel = 1;
            // Starts at 1 because slot 0 of a node holds its type tag, and the remaining slots
            // hold child node indexes as strings.
            for (int i = 1; i < n_PyParseNet.ParseNet.NodeSet[Index].Length; i++)
            {
                int member = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][i]);
                if (n_PyParseNet.ParseNet.NodeSet[member][0] == "@元件") {
                    // A unit recurses into the parser, which calls 成员列表 again for the unit's own
                    // members.
                    元件(member);
                }
                else if (n_PyParseNet.ParseNet.NodeSet[member][0] == "@函数") {
                    函数(member);
                    // Incremented after emitting, so the first function uses entry 0.
                    FunctionIndex++;
                }
                else {
                    //全局变量直接赋值
                    AddMain = true;
                    语句(member, -1);
                    AddMain = false;
                }
            }
        }
        private static void 元件(int Index)
        {
            n_PyParse.Parse.Unit(ref UnitName, Index, 成员列表);
        }

        private static void 函数(int Index)
        {
            ExpLevel = 1;
            //设置函数标号
            if (n_PyParam.Param.function_used)
            {
                // Moves the pending used flag onto the current function's entry and clears it, so
                // it is not applied to the next function as well.
                n_PyParam.Param.function_used = false;
                n_PyFunctionList.FunctionList.Get(FunctionIndex).isUsed = true;
            }
            //先分配参数形参名称
            string param = "";
            int TIndex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.FunctionType.Tindex]);
            if (TIndex != -1)
            {
                for (int i = 1; i < n_PyParseNet.ParseNet.NodeSet[TIndex].Length; i += 2)
                {
                    int vindex = int.Parse(n_PyParseNet.ParseNet.NodeSet[TIndex][i]);
                    string varname = n_PyWordList.WordList.GetWord(vindex);
                    if (i == n_PyParseNet.ParseNet.NodeSet[TIndex].Length - 1)
                    {
                        param += "int32 " + varname;
                    }
                    else param += "int32 " + varname + ", ";
                }
            }
            // Emits the function label as its name with the first two characters removed, so a
            // 6-character name yields a 4-character label.
            AddCode(n_PyFunctionList.FunctionList.Get(FunctionIndex).FunctionName.Remove(0, 2) + ":\n", VarLevel);
            int BIndex = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.FunctionType.Bindex]);

            语句列表(BIndex, -1);

            // Appends a default return after the body, so a body that reaches its end without a
            // return statement still returns 0.
            AddCode("LOAD_CONST 0\n", VarLevel);
            AddCode("RETURN_VALUE\n", VarLevel);
            AddCode("\n", VarLevel);
        }

        public static void 语句列表(int Index, int ControlIndex)
        {
            for (int i = 1; i < n_PyParseNet.ParseNet.NodeSet[Index].Length; i++)
            {
                语句(int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][i]), ControlIndex);
            }
        }
        public static void 复合语句(int Index, int ControlIndex)
        {
            int index = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.MultiExpressionType.ListIndex]);
            if (index != -1)
            {
                语句列表(index, ControlIndex);
            }
        }
        public static void 语句(int Index, int ControlIndex)
        {
            // Slot 0 holds the node's type tag. Any tag not listed here is handed to the
            // control-statement handler.
            string ST = n_PyParseNet.ParseNet.NodeSet[Index][0];
            switch (ST)
            {
                case "@标号语句":
                    标号语句(Index);
                    break;
                case "@表达式语句":
                    表达式语句(Index);
                    break;
                case "@复合语句":
                    复合语句(Index, ControlIndex);
                    break;
                case "@流程语句":
                    流程语句(Index, ControlIndex);
                    break;
                default:
                    控制语句(Index, ControlIndex);
                    break;
            }
        }
        public static void 流程语句(int Index, int ControlIndex)
        {
            // A flow node holds a single child, and that child's tag picks the handler.
            int next = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.FlowType.NIndex]);
            switch (n_PyParseNet.ParseNet.NodeSet[next][0])
            {
                case "@跳至控制":
                    goto语句(next);
                    break;
                case "@跳至开始控制":
                    start语句(next, ControlIndex);
                    break;
                case "@跳至结尾控制":
                    continue语句(next, ControlIndex);
                    break;
                case "@中断控制":
                    break语句(next, ControlIndex);
                    break;
                case "@空语句控制":
                    空语句控制(next, ControlIndex);
                    break;
                case "@返回控制":
                    return语句(next);
                    break;
                default:
                    无值表达式(next);
                    break;
            }
        }

        private static void continue语句(int Index, int ControlIndex)
        {
            // Outside a loop this reports a parse error but still emits the text.
            if (ControlIndex == -1)
            {
                n_PyET.ET.WriteParseError(int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.StartExpType.TypeIndex]), "continue语句不能独立出现");
            }
            AddCode("continue;\n", VarLevel);
        }
        private static void start语句(int Index, int ControlIndex)
        {
            if (ControlIndex == -1)
            {
                n_PyET.ET.WriteParseError(int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.StartExpType.TypeIndex]), "start语句不能独立出现");
            }
            // Jumps back to the head label of the enclosing control structure, which is identified
            // by ControlIndex.
            跳转("head_" + ControlIndex);
        }
        private static void break语句(int Index, int ControlIndex)
        {
            if (ControlIndex == -1)
            {
                n_PyET.ET.WriteParseError(int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.BreakExpType.TypeIndex]), "break语句不能独立出现");
            }
            AddCode("break;\n", VarLevel);
        }
        private static void 空语句控制(int Index, int ControlIndex)
        {
            AddCode("\n", VarLevel);
        }
        private static void goto语句(int Index)
        {
            // The label slot is appended as raw text without parsing, giving names of the form
            // label_<slot text>.
            跳转("label_" + n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.GotoExpType.LabelIndex]);
        }
        private static void return语句(int Index)
        {
            // The expression's code pushes the value, and RETURN_VALUE then consumes it.
            string exp = n_PyExpression.Expression.表达式(int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.ReturnExpType.ExpIndex]));
           exp += "RETURN_VALUE\n";
            AddCode(exp + "\n", VarLevel);
        }

        private static void 标号语句(int Index)
        {
        }
        private static void 表达式语句(int Index)
        {
            int index = int.Parse(n_PyParseNet.ParseNet.NodeSet[Index][(int)n_PyGramma.Gramma.ExpressionType.ExpressionIndex]);
            // Unlike 无值表达式, this appends the expression text with no extra newline.
            ExpLevel = 0;
            string exp = n_PyExpression.Expression.表达式(index);
            AddCode(exp, VarLevel);
        }
        public static void 无值表达式(int Index)
        {
            ExpLevel = 0;
            string exp = n_PyExpression.Expression.表达式(Index);
            AddCode(exp + "\n", VarLevel);
        }
        private static void 控制语句(int Index, int ControlIndex)
        {
            n_PyControlSence.ControlSence.控制语句(Index, ControlIndex);
        }
        public static void 跳转(string Label)
        {
            // Emitted one level shallower than the surrounding code, so a jump stands out one tab
            // to the left.
            AddCode("JUMP_ABSOLUTE " + Label + "\n", VarLevel - 1);
        }
        public static void AddCode(string code, int varleval)
        {
            string tab = "";
            // Writes varleval-1 tabs, so level 3 gives two tabs and level 1 or below gives none.
            // Only the start of the string is indented, so the later lines of multi-line code get
            // no tabs.
            for (int i = 0; i < varleval - 1; i++)
            {
                tab += "	";
            }
            tab += code;

            if (AddMain)
            {
                MainResult += tab;
            }
            else
            {
                Result += tab;
            }
        }
    }
}
