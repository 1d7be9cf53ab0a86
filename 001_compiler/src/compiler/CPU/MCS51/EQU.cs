/*
 * Keeps assembler equ symbols as name/value pairs in insertion order; lookups search the table
 * linearly, and Reset empties it.
 */
using System.Collections.Generic;

namespace n_EQU
{//汇编语言的 equ 符号表
    public static class EQU
    {//Name,Value
        private static List<string[]> NodeSet = new List<string[]>();

        //清空符号表
        public static void Reset()
        {
            NodeSet.Clear();
        }

        //添加一个符号
        public static void AddNode(string Name, string Value)
        {
            NodeSet.Add(new string[] { Name, Value });
        }

        //按照符号名查找, 未定义时返回 null
        public static string GetValue(string Name)
        {
            // When a name was added more than once, the earliest value is returned.
            for (int i = 0; i < NodeSet.Count; i++)
            {
                if (NodeSet[i][0] == Name)
                {
                    return NodeSet[i][1];
                }
            }
            return null;
        }
    }
}
