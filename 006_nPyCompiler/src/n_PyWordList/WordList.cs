/*
 * Holds the program's words in a fixed array with a separate count, shared by the lexer and later
 * stages. Init allocates 100000 slots, and Reset only zeroes the count, so old entries stay until
 * overwritten. Add appends with no growth, and the getters read one field of the word at a
 * position. SetList swaps in a whole new array. GetList returns that live array, whose length is
 * its capacity rather than the count.
 */
using System;
using System.Text;
using n_PyWordNode;

namespace n_PyWordList {
    // 词链表
    public static class WordList {
        static int Length; // 词链表的长度
        const int MaxWordsOfProgram = 100000;
        static WordNode[] Word; // 单词链表

        public static void Init() {
            Word = new WordNode[MaxWordsOfProgram];
        }

        public static void Reset() {
            Length = 0;
        }

        public static void Add(WordNode n) {
            Word[Length] = n;
            Length++;
        }

        public static string GetWord(int Index) {
            return Word[Index].Word;
        }

        public static int GetFileIndex(int Index) {
            return Word[Index].FileIndex;
        }

        public static int GetLine(int Index) {
            return Word[Index].Line;
        }

        public static int GetColumn(int Index) {
            return Word[Index].Column;
        }

        public static int GetLength() {
            return Length;
        }

        /// <summary>
        /// After this call, the capacity becomes the length of the given array.
        /// </summary>
        public static void SetList(WordNode[] n, int newLength) {
            Word = n;
            Length = newLength;
        }

        public static WordNode[] GetList() {
            return Word;
        }

        public static string Show() {
            System.Text.StringBuilder sb = new StringBuilder("");
            for (int i = 0; i < Length; i++) {
                sb.Append(
                    i + ":\t文件序号-" + Word[i].FileIndex + ",\t" +
                    "行-" + Word[i].Line + ",\t" +
                    "列-" + Word[i].Column + ",\t" +
                    "类型序号-" + Word[i].TypeIndex + ",\t" +
                    "颜色序号-" + Word[i].ColorIndex + ",\t" +
                    "词-" + Word[i].Word + ",\n");
            }
            return sb.ToString();
        }
    }
}
