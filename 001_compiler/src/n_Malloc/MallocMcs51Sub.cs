/*
 * Recursively resets the stack space of every function reachable through CallList's
 * space-separated callee lists, using a shared visited array so each function is reset once, even
 * when calls form a cycle.
 */
using System;

using n_CallList;

namespace n_Malloc
{
    public static partial class MallocMcs51
    {
        //恢复该函数的所有子函数(含子函数的子函数)已使用的栈空间
        static private void ResetSubFunction(int FuncIndex)
        {
            // The visited array has one entry per function index, sized by isMalloc.Length.
            ResetSubFunction(FuncIndex, new bool[isMalloc.Length]);
        }

        static private void ResetSubFunction(int FuncIndex, bool[] Done)
        {
            string subf = CallList.GetSubFunction(FuncIndex).Trim(' ');
            if (subf == "")
            {
                return;
            }
            string[] lines = subf.Split(' ');
            for (int i = 0; i < lines.Length; i++)
            {
                int f = int.Parse(lines[i]);
                // Marking before recursing stops recursive or mutually recursive call chains from
                // looping forever.
                if (Done[f])
                {
                    continue;
                }
                Done[f] = true;
                ResetFunction(f);
                ResetSubFunction(f, Done);
            }
        }
    }
}
