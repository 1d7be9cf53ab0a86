/*
 * Keeps label name/address pairs in a fixed 10000-slot table. Clear only resets the count; AddNode
 * appends at Length; ReplaceLabel swaps each "_name_" in text for its address.
 */
using System;

namespace n_spce061aLabel {
    public static class spce061aLabel {

        // 标号集合：每项为 标号名/地址
        public static string[][] NodeSet;

        // 当前长度，也是下一个可写入的节点
        private static int Length;

        // 初始化
        public static void Init() {
            // A 10001st AddNode call indexes past the array and throws.
            NodeSet = new string[10000][];
        }

        // 清空：重新从0位置开始添加标号
        public static void Clear() {
            Length = 0;
        }

        // 展现SPCE061ALabel
        public static string Show() {
            string Out = "";
            for (int i = 0; i < Length; i++) {
                Out += i + ":\t" + string.Join(" ", NodeSet[i]) + "\n";
            }
            return Out.Trim('\n');
        }

        public static void AddNode(string Name, string Address) {
            NodeSet[Length] = new string[2];
            NodeSet[Length][0] = Name;
            NodeSet[Length][1] = Address;
            Length++;
        }

        public static string ReplaceLabel(string Source) {
            for (int i = 0; i < Length; i++) {
                // Entries are applied in insertion order, so for a name that was added twice, the
                // first address wins.
                Source = Source.Replace("_" + NodeSet[i][0] + "_", NodeSet[i][1]);
            }
            return Source.Trim('\n');
        }
    }
}
