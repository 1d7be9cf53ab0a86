/*
 * Stores generated instructions per function with a one-instruction delay: AddCode appends the
 * previously held instruction to the current function's buffer and keeps the new one in LastIns.
 * The held instruction is only written on the next AddCode, into whichever function is current
 * then, and Clear discards it.
 */
using System;

using n_FunctionList;
using n_UnitList;

namespace n_FunctionCodeList
{
    public static class FunctionCodeList
    {
        private static System.Text.StringBuilder[] NodeSet;//用来保存各函数的代码
        private static int FunctionIndex;
        public static string LastIns; //当前展开代码的指针,一种最后一条指令分析器

        public static void Clear()
        {
            LastIns=null;
            NodeSet=new System.Text.StringBuilder[FunctionList.length];//FunctionList.length是实用函数列表的长度不是函数引用列表

            for(int i=0;i<NodeSet.Length;i++)
            {
                NodeSet[i]=new System.Text.StringBuilder("");
            }
        }

        public static void SetFunctionIndex(int FuncIndex)
        {
            FunctionIndex=FuncIndex;
        }

        public static void AddCode(string instruction)
        {
            if(LastIns!=null)
            {
                NodeSet[FunctionIndex].Append(LastIns);
                NodeSet[FunctionIndex].Append("\n");
            }
            // After SetFunctionIndex(2), AddCode("a") and AddCode("b"), buffer 2 holds "a\n" and
            // "b" waits in LastIns.
            LastIns=instruction;
        }

        public static string GetCode(int FuncIndex)
        {
            return NodeSet[FuncIndex].ToString().TrimEnd('\n');
        }

        public static string ShowCode()
        {
            int fLength=NodeSet.Length;
            System.Text.StringBuilder fRet=new System.Text.StringBuilder("");
            for(int i=0;i<fLength;i++)
            {
                // Buffers are joined with no separator between functions.
                fRet.Append(NodeSet[i]);
            }
            return fRet.ToString();
        }
    }
}
