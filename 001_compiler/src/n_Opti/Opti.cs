/*
 * Marks reachable functions as used. The start function is marked, then each used function's
 * callees are marked recursively through SetSubUsed. Run does nothing when there is no start
 * function (-1), and Init and Reset are empty.
 */
using System;
using n_OS;
using n_FunctionList;

namespace n_Opti
{
    //MCS51 时使用
    public static class Opti
    {
        public static void Init()
        {
        }

        public static void Reset()
        {
        }

        public static void Run()
        {
            int start_f = n_Config.Config.GetStartFunction();
            if (start_f == -1) return;

            FunctionList.Get(start_f).isUsed = true;

            // Propagates from every function already marked used, not only the start function,
            // including any marked before Run was called.
            for (int f = 0; f < FunctionList.length; f++)
            {
                if (FunctionList.Get(f).isUsed == true)
                {
                    SetSubUsed(f);
                }
            }

        }

        public static void SetSubUsed(int FuncIndex)
        {
            string subf = n_CallList.CallList.GetSubFunction(FuncIndex);

            subf = subf.Trim(' ');

            if (subf != "")
            {
                string[] lines = subf.Split(' ');
                for (int i = 0; i < lines.Length; i++)
                {
                    int f = int.Parse(lines[i]);
                    // Already-used callees are skipped. This also ends the recursion on cycles: if
                    // A calls B and B calls A, marking B leads back to A, which is already used.
                    if (FunctionList.Get(f).isUsed == true) continue;
                    FunctionList.Get(f).isUsed = true;
                    SetSubUsed(f);
                }
            }
        }


    }
}
