/*
 * Turns control-statement nodes of the parse tree into stack-machine assembly text made of opcode
 * lines and labels. 控制语句 bumps Deploy.VarLevel and Deploy.SenceNumber, then picks a handler by the
 * node's tag. Each handler reads child node indices from ParseNet.NodeSet rows and turns
 * conditions into code through Expression.表达式. It writes opcodes with Deploy.AddCode and emits
 * nested bodies through Deploy.语句列表, which can re-enter this class. Labels carry the SenceNumber
 * captured on entry, so nested statements, which advance the shared counter, never reuse an outer
 * statement's labels. Jumps and labels are written at VarLevel - 1 and expression code at
 * VarLevel.
 */
using System;

using n_PyET;
using n_PyConstString;
using n_PyDeploy;
using n_PyExpression;
using n_PyParseNet;
using n_PyWordList;

//控制语句的代码生成
namespace n_PyControlSence
{
    /// <summary>
    /// Holds no state of its own: the level and statement counters it uses live on Deploy and are
    /// shared with the rest of code generation.
    /// </summary>
    public static class ControlSence
    {
        //分别针对不同的控制语句进行计算
        public static void 控制语句(int Index, int LastControlIndex)
        {
            //每名控制语句都会增加一层变量的层数,出来之后就停止它
            Deploy.VarLevel += 1;
            //控制语句的编号加一
            Deploy.SenceNumber += 1;

            // Column 0 of a NodeSet row holds the node's tag, and the other columns hold child
            // node indices as strings.
            if (ParseNet.NodeSet[Index][0] == "@如果语句")
            {
                if语句(Index, LastControlIndex);
            }
            else if (ParseNet.NodeSet[Index][0] == "@如果否则语句")
            {
                ifelse语句(Index, LastControlIndex);
            }
            else if (ParseNet.NodeSet[Index][0] == "@迭代语句")
            {
                for语句(Index);
            }
            else if (ParseNet.NodeSet[Index][0] == "@while语句")
            {
                while语句(Index);
            }
            else if (ParseNet.NodeSet[Index][0] == "@dowhile语句")
            {
                dowhile语句(Index);
            }
            else if (ParseNet.NodeSet[Index][0] == "@多分支如果语句")
            {
                switchelse语句(Index);
            }
            else { ET.ShowError("<控制语句> 未定义的控制语句: "+ParseNet.NodeSet[Index][0]); }

           // Runs on every path, including the unknown-tag error, so VarLevel is back to its entry
           // value afterwards; SenceNumber is not restored, so each statement keeps a number
           // unique for the whole run.
           Deploy. VarLevel -= 1;
        }
        

        //如果语句函数
        //##########################-如果-#############################
        //@如果语句
        //      @条件表达式 [BOOL]
        //      @条件内容    [子范畴]
        private static void if语句(int Index, int CurrentControlIndex)
        {
            //当前控制语句的编号
            int NowSenceNumber = Deploy.SenceNumber;

            //((((((((((((((((((((获取条件值)))))))))))))))))))))
            int BoolIndex = int.Parse(ParseNet.NodeSet[Index][2]);
            // Column 2 holds the condition node; a null result means no code could be produced,
            // and then nothing at all is emitted for this statement.
            string BoolVar = 计算条件表达式(BoolIndex);
            if (BoolVar == null)
            {
                return;
            }
            // Emits the condition code, which leaves the truth value on the stack for the jump
            // that follows to pop.
            Deploy.AddCode(BoolVar, Deploy.VarLevel);

            //<<<<<<<<<<<<特殊处理>>>>>>>>>>>>
            //如果判断条件为假,跳转,注意这一句话注意的SKIP的层数
            Deploy.AddCode("POP_JUMP_IF_FALSE ifend_" + NowSenceNumber + "\n", Deploy.VarLevel - 1);

            //((((((((((((((((((((执行子条件)))))))))))))))))))))
            //范畴语句
            int ScopeIndex = int.Parse(ParseNet.NodeSet[Index][5]);
            // Nested control statements in the body advance SenceNumber, which is why
            // NowSenceNumber was captured first: an outer if numbered 3 with an inner if numbered
            // 4 still closes with ifend_3.
            Deploy.语句列表(ScopeIndex, CurrentControlIndex);

            //((((((((((((((((((((标签段)))))))))))))))))))))
            //标签段---最后就是一条标签
            Deploy.AddCode("ifend_" + NowSenceNumber + ":\n", Deploy.VarLevel - 1);
            
        }

        //如果否则语句
        //##########################-如果否则-#############################
        //@如果否则语句
        //      @条件表达式 [BOOL]
        //      @条件真内容 [map-范畴]
        //      @条件假内容 [map-范畴]
        private static void ifelse语句(int Index, int CurrentControlIndex)
        {
            //当前控制语句的编号
            int NowSenceNumber = Deploy.SenceNumber;

            //((((((((((((((((((((获取条件值)))))))))))))))))))))
            int BoolIndex = int.Parse(ParseNet.NodeSet[Index][2]);
            // Emitted layout: condition, POP_JUMP_IF_FALSE ifelse_N, true body, JUMP_FORWARD
            // ifend_N, label ifelse_N, false body, label ifend_N.
            string BoolVar = 计算条件表达式(BoolIndex);
            if (BoolVar == null)
            {
                return;
            }
            Deploy.AddCode(BoolVar, Deploy.VarLevel);

            //<<<<<<<<<<<<特殊处理>>>>>>>>>>>>
            //如果判断条件为假,跳转,注意这一句话注意的SKIP的层数
            Deploy.AddCode("POP_JUMP_IF_FALSE ifelse_" + NowSenceNumber + "\n", Deploy.VarLevel - 1);

            //((((((((((((((((((((执行子条件---如果为)))))))))))))))))))))
            //范畴语句
            int ScopeIndex = int.Parse(ParseNet.NodeSet[Index][5]);
            Deploy.语句列表(ScopeIndex, CurrentControlIndex);

            //<<<<<<<<<<<<特殊处理>>>>>>>>>>>>
            //跳转到结局语句
            Deploy.AddCode("JUMP_FORWARD ifend_" + NowSenceNumber + "\n", Deploy.VarLevel - 1);

            //((((((((((((((((((((执行子条件---如果否)))))))))))))))))))))
            //范畴语句
            Deploy.AddCode("ifelse_" + NowSenceNumber + ":\n", Deploy.VarLevel - 1);
            // The false branch's body node sits in column 10 of the row; the true branch's is in
            // column 5.
            int NoScopeIndex = int.Parse(ParseNet.NodeSet[Index][10]);
            Deploy.语句列表(NoScopeIndex, CurrentControlIndex);

            //((((((((((((((((((((标签段)))))))))))))))))))))
            //标签段---最后就是一条标签
            Deploy.AddCode("ifend_" + NowSenceNumber + ":\n", Deploy.VarLevel - 1);
        }

        //while循环语句
        private static void while语句(int Index)
        {
            //当前控制语句的编号
            int NowSenceNumber = Deploy.SenceNumber;

            //((((((((((((((((((((获取条件值)))))))))))))))))))))
            int BoolIndex = int.Parse(ParseNet.NodeSet[Index][2]);
            // As with if, a failed condition emits nothing, so no SETUP_LOOP is left without its
            // POP_BLOCK.
            string BoolVar = 计算条件表达式(BoolIndex);
            if (BoolVar == null)
            {
                return;
            }

            //<<<<<<<<<<<<特殊处理>>>>>>>>>>>>
            //如果判断条件为假,跳转,注意这一句话注意的SKIP的层数
            Deploy.AddCode("SETUP_LOOP while_loop_end_" + NowSenceNumber + "\n", Deploy.VarLevel - 1);
            // The start label follows SETUP_LOOP, so the loop block is set up once while the
            // condition is re-evaluated on every pass.
            Deploy.AddCode("while_start_" + NowSenceNumber + ":\n", Deploy.VarLevel - 1);
            Deploy.AddCode(BoolVar, Deploy.VarLevel);
            Deploy.AddCode("POP_JUMP_IF_FALSE while_cond_false_" + NowSenceNumber + "\n", Deploy.VarLevel - 1);

            //((((((((((((((((((((执行子条件---如果为)))))))))))))))))))))
            //范畴语句
            int ScopeIndex = int.Parse(ParseNet.NodeSet[Index][5]);
            // Passes this loop's own number as the control index rather than the enclosing one
            // passed to if statements.
            Deploy.语句列表(ScopeIndex,NowSenceNumber);

            //while结尾语句
            Deploy.AddCode("while_end_" + NowSenceNumber + ":\n", Deploy.VarLevel - 1);
            // Unconditional jump back to re-test the condition; the body's end label sits just
            // before it.
            Deploy.AddCode("JUMP_ABSOLUTE while_start_" + NowSenceNumber + "\n", Deploy.VarLevel - 1);
            // The false jump lands here, so POP_BLOCK runs exactly once when the loop finishes,
            // removing the block set up by SETUP_LOOP.
            Deploy.AddCode("while_cond_false_" + NowSenceNumber + ":\n", Deploy.VarLevel - 1);
            Deploy.AddCode("POP_BLOCK\n", Deploy.VarLevel - 1);

            // The target named by SETUP_LOOP sits after POP_BLOCK.
            Deploy.AddCode("while_loop_end_" + NowSenceNumber + ":\n", Deploy.VarLevel - 1);
        }

        //dowhile循环语句
        private static void dowhile语句(int Index)
        {

        }

        //迭代语句
        private static void for语句(int Index)
        {

        }

        //多范畴的switch语句
        private static void switchelse语句(int Index)
        {
            //当前控制语句的编号
            int CurrentSense = Deploy.SenceNumber;

            //添加判据变量
            int MidIndex = int.Parse(ParseNet.NodeSet[Index][3]);
            // Column 3 holds the discriminant expression, and its code is pushed once and kept on
            // the stack across all branch tests.
            string MidVar = 计算整型表达式(MidIndex);

            Deploy.AddCode(MidVar, Deploy.VarLevel);

            // The number captured before any branch body runs keeps end_N and case_N_i labels
            // distinct from those of nested statements.
            分支判断(Index, CurrentSense, MidVar);
        }

        //分支判断语句,最后执行else分支的范畴
        private static void 分支判断(int Index, int ControlIndex, string MidVar)
        {
            //((((((((((((((((((((执行分支条件---分支)))))))))))))))))))))
            //范畴语句
            int ScopeIndex = int.Parse(ParseNet.NodeSet[Index][6]);
            // Column 6 points to the branch-list node; its children start at column 1 because
            // column 0 is the tag.
            for (int i = 1; i < ParseNet.NodeSet[ScopeIndex].Length; i++)
            {
                int BranchSence = int.Parse(ParseNet.NodeSet[ScopeIndex][i]);

                //((((((((((((((((((((执行分支条件)))))))))))))))))))))
                //分支判断条件和变量
                int CaseIndex = int.Parse(ParseNet.NodeSet[BranchSence][1]);
                string CaseVar = WordList.GetWord(CaseIndex);

                // Column 2 of each branch node holds the value compared against the discriminant,
                // and column 4 holds its body.
                int BranchIndex = int.Parse(ParseNet.NodeSet[BranchSence][2]);
                string BranchVar = Expression.表达式(BranchIndex);
                if (BranchVar == null)
                {
                    return;
                }

                //判据变量与分支值不等时跳到下一分支, 判据变量留在栈上供下一分支比较
                Deploy.AddCode("DUP_TOP\n" + BranchVar + "COMPARE_OP 2\n", Deploy.VarLevel);
                // Stack trace for discriminant x and branch value v: [x] → DUP_TOP [x,x] → push v
                // [x,x,v] → COMPARE_OP [x,result] → this pop [x], so x survives a mismatch for the
                // next branch.
                Deploy.AddCode("POP_JUMP_IF_FALSE case_" + ControlIndex + "_" + i + "\n", Deploy.VarLevel - 1);
                // Only on a match: drops the kept discriminant so the body starts with the stack
                // as it was before the switch.
                Deploy.AddCode("POP_TOP\n", Deploy.VarLevel);

                //范畴语句
                int RealCodeIndex = int.Parse(ParseNet.NodeSet[BranchSence][4]);
                Deploy.语句列表(RealCodeIndex, ControlIndex);

                // After a matched body, asks Deploy for a jump to end_N, skipping the remaining
                // tests and the else body.
                Deploy.跳转("end_" + ControlIndex);
                // The per-branch index i makes each fall-through label unique within this switch,
                // e.g. case_7_1, case_7_2.
                Deploy.AddCode("case_" + ControlIndex + "_" + i + ":\n", Deploy.VarLevel - 1);
            }
           
            //最后一名的Else语句
            Deploy.AddCode("POP_TOP\n", Deploy.VarLevel);
            // The else body node is column 9 of the switch row.
            int ElseBranchIndex = int.Parse(ParseNet.NodeSet[Index][9]);
            Deploy.语句列表(ElseBranchIndex, ControlIndex);
            Deploy.AddCode("end_" + ControlIndex + ":\n", Deploy.VarLevel - 1);
        }


        //获取流程控制辅助语句
        private static void 获取流程辅助语句(int ExSenceIndex,ref  int InitIndex, ref int ExIndex, ref int BoolIndex,ref int TimesIndex)
        {
            int Length = ParseNet.NodeSet[ExSenceIndex].Length;

            
            for (int i = 1; i < Length; i++)
            {
                int Member = int.Parse(ParseNet.NodeSet[ExSenceIndex][i]);
                if (ParseNet.NodeSet[Member][0] == "@流程初始化")
                {
                    //*检查错误
                    if (InitIndex != -1)
                    {
                        int Location = int.Parse(ParseNet.NodeSet[Member][1]);
                        ET.WriteParseError(Location, "<获取流程辅助语句> 当前控制语句中已经定义了初始化语句");
                    }

                    InitIndex = int.Parse(ParseNet.NodeSet[Member][2]);
                }
                else if (ParseNet.NodeSet[Member][0] == "@流程附加操作")
                {
                    //*检查错误
                    if (ExIndex != -1)
                    {
                        int Location = int.Parse(ParseNet.NodeSet[Member][1]);
                        ET.WriteParseError(Location, "<获取流程辅助语句> 当前控制语句中已经定义了附加语句");
                    }

                    ExIndex = int.Parse(ParseNet.NodeSet[Member][2]);
                }
                else if (ParseNet.NodeSet[Member][0] == "@流程条件判断")
                {
                    //*检查错误
                    if (BoolIndex != -1 || TimesIndex != -1)
                    {
                        int Location = int.Parse(ParseNet.NodeSet[Member][1]);
                        ET.WriteParseError(Location, "<获取流程辅助语句> 当前控制语句中已经定义了条件语句");
                    }

                    BoolIndex = int.Parse(ParseNet.NodeSet[Member][2]);
                }
                else if (ParseNet.NodeSet[Member][0] == "@流程次数判断")
                {
                    //*检查错误
                    if (BoolIndex != -1 || TimesIndex != -1)
                    {
                        int Location = int.Parse(ParseNet.NodeSet[Member][2]);
                        ET.WriteParseError(Location, "<获取流程辅助语句> 当前控制语句中已经定义了条件语句");
                    }

                    TimesIndex= int.Parse(ParseNet.NodeSet[Member][1]);
                }
                else
                {
                    ET.ShowError("<获取流程辅助语句> 未定义的'反复执行'语句附加项: " + ParseNet.NodeSet[Member][0]);
                }
            }
        }


        //计算整型表达式
        private static string 计算整型表达式(int ExpIndex)
        {
            // -1 marks an absent expression and returns null without calling the expression
            // generator.
            if (ExpIndex == -1) return null;

            string ExpVar = Expression.表达式(ExpIndex);
            if (ExpVar == null)
            {
                return null;
            }
            return ExpVar;
        }

        //计算条件表达式
        private static string 计算条件表达式(int BoolIndex)
        {
            // Any non-null text is passed through unchanged, and null signals failure to the
            // caller.
            string BoolVar = Expression.表达式(BoolIndex);
            if (BoolVar == null)
            {
                return null;
            }
            return BoolVar;
        }
    }
}
