/*
 * Holds the token stream as one shared static array plus a count. The tokenizer appends nodes with
 * Add after Reset, later passes read fields by index or swap in a whole new array with SetList,
 * and Show prints every entry below the count. Init must run before the first Add, because it
 * allocates the array that Add writes into.
 */
using System;
using System.Text;

namespace n_WordList
{
    // 单词列表类
    public static class WordList
    {
        /// <summary>
        /// Number of valid entries; Reset only sets it to 0, so old nodes may remain in higher
        /// slots, but GetLength and Show ignore them.
        /// </summary>
        static Int32 Length;
        static n_WordNode.WordNode[] Word;

        //初始化
        public static void Init()
        {
            Word = new n_WordNode.WordNode[100000];
        }

        public static void Reset()
        {
            Length = 0;
        }

        //添加单词节点
        public static void Add(n_WordNode.WordNode n)
        {
            Word[Length] = n;
            Length++;
        }

        //获取指定序号的单词
        public static String GetWord(Int32 Index)
        {
            return Word[Index].Word;
        }

        public static Int32 GetFileIndex(Int32 Index)
        {
            return Word[Index].FileIndex;
        }

        public static Int32 GetLine(Int32 Index)
        {
            return Word[Index].Line;
        }

        public static Int32 GetColumn(Int32 Index)
        {
            return Word[Index].Column;
        }

        public static Int32 GetLength()
        {
            return Length;
        }

        public static void SetList(n_WordNode.WordNode[] n, Int32 newLength)
        {
            Word = n;
            Length = newLength;
        }

        public static n_WordNode.WordNode[] GetList()
        {
            return Word;
        }

        public static String Show()
        {
            StringBuilder StrBld = new StringBuilder("");
            for (Int32 i = 0; i < Length; i++)
            {
                StrBld.Append(i + ":\t文件序号-" + Word[i].FileIndex + ",\t行-" + Word[i].Line + ",\t列-" + Word[i].Column +
                    ",\t类型序号-" + Word[i].TypeIndex + ",\t颜色序号-" + Word[i].ColorIndex + ",\t词-" + Word[i].Word + ",\n");
            }
            return StrBld.ToString();
        }
    };
}
