/*
 * One lexical word: its text, its file index, its zero-based line and column within that file, its
 * start offset in the expanded source, its kind and its length in source characters. TypeIndex
 * takes one of the constants below, and ColorIndex starts at 0. WordLength can differ from
 * Word.Length, for example when Define splits a value and each piece copies the original length.
 */
using System;

namespace n_PyWordNode {
    public class WordNode {
        public const int END = 0; // 附加的源代码 , 即结束终结符
        public const int KEYWORD = 1;
        public const int IDENT = 2;
        public const int OPER = 3;
        public const int SPLIT = 4;
        public const int STRING = 5;
        public const int CHAR = 6;
        public const int FRONT = 7; // 预处理 , 如库文件
        public const int NUMBER = 8;
        public const int SYS = 9; // 如 #OutFileName pyc.cs

        public string Word;
        public int FileIndex;
        public int Line;
        public int Column;
        public int Index;
        public int TypeIndex;
        public int ColorIndex;
        public int WordLength;

        public WordNode(string vWord, int vFileIndex, int vLine, int vColumn, int vIndex, int vTypeIndex, int vWordLength) {
            Word = vWord;
            FileIndex = vFileIndex;
            Line = vLine;
            Column = vColumn;
            Index = vIndex;
            TypeIndex = vTypeIndex;
            WordLength = vWordLength;
            ColorIndex = 0;
        }

    }
}
