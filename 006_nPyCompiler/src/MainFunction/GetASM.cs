/*
 * Turns a list of instructions with labels into listing text in two passes. The first pass gives
 * each label the address of the instruction that follows it. The second rewrites jump targets to
 * those addresses and numbers each instruction.
 */
using n_PyLabelList;

namespace n_ASM
{
    public static partial class ASM
    {
        /// <summary>
        ///  解析指令列表: 标号换成指令地址, 跳转指令的目标换成地址;
        ///  每行以 // 开头, 放在C程序前面时C编译器把它当作注释
        /// </summary>
        public static string GetASM(string Code)
        {
            string[] Lines = Code.Split('\n');

            //第一遍: 记录每个标号的地址
            LabelList.Clear();
            int Addr = 0;
            for (int i = 0; i < Lines.Length; i++)
            {
                // Lines are trimmed in place here, and the second pass relies on that because it
                // does not trim again.
                Lines[i] = Lines[i].Trim(' ', '\t', '\r');
                if (Lines[i] == "")
                {
                    continue;
                }
                if (Lines[i].EndsWith(":"))
                {
                    LabelList.Add(Lines[i].Remove(Lines[i].Length - 1), Addr);
                    continue;
                }
                // Only instruction lines advance the address; blank lines and label lines do not.
                Addr++;
            }

            //第二遍: 替换跳转目标
            System.Text.StringBuilder Result = new System.Text.StringBuilder();
            Addr = 0;
            for (int i = 0; i < Lines.Length; i++)
            {
                if (Lines[i] == "")
                {
                    continue;
                }
                if (Lines[i].EndsWith(":"))
                {
                    Result.Append("//" + Lines[i] + "\n");
                    continue;
                }
                string[] ins = Lines[i].Split(' ');
                // Only an instruction that splits into exactly two pieces on single spaces has its
                // operand replaced. For example, given 'start:', then 'nop', then 'jmp start' with
                // jmp a jump, the output lines are '//start:', '//0 nop' and '//1 jmp 0'.
                if (ins.Length == 2 && ExistJump(ins[0]))
                {
                    Lines[i] = ins[0] + " " + LabelList.GetAddr(ins[1]);
                }
                Result.Append("//" + Addr + " " + Lines[i] + "\n");
                Addr++;
            }
            return Result.ToString();
        }
    }
}
