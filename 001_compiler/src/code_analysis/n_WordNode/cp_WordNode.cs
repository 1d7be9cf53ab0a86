/*
 * Describes one token: its text, the file and position it came from, its length in the source, and
 * its kind as one of the numeric constants below.
 */
using System;

namespace n_WordNode
{
    //一、单词指令类
    public class WordNode
    {
        //关键词类型
        public const Int32 END = 0;
        public const Int32 KEYWORD = 1;
        public const Int32 IDENT = 2;
        public const Int32 OPER = 3;
        public const Int32 SPLIT = 4;
        public const Int32 STRING = 5;
        public const Int32 CHAR = 6;
        public const Int32 FRONT = 7;
        public const Int32 NUMBER = 8;
        public const Int32 SYS = 9;

        public String Word;         //单词字符串;
        public Int32 FileIndex;     //文件序号;
        public Int32 Line;          //行
        public Int32 Column;        //列;
        public Int32 Index;         //字符串中全局索引;
        /// <summary>
        /// The tokenizer fills this with the kind constants above, e.g. 4 (SPLIT) for punctuation
        /// and 5 (STRING) for string literals.
        /// </summary>
        public Int32 TypeIndex;     //关键词序号;
        public Int32 ColorIndex;    //颜色序号;
        public Int32 WordLength;     //在文件中单词长度;
        public WordNode(String vWord, Int32 vFileIndex, Int32 vLine, Int32 vColumn, Int32 vIndex, Int32 vTypeIndex, Int32 vWordLength)
        {
            Word = vWord;
            FileIndex = vFileIndex;
            Line = vLine;
            Column = vColumn;
            Index = vIndex;
            TypeIndex = vTypeIndex;
            WordLength = vWordLength;
            // Starts at 0. For letter words the tokenizer then copies in whatever
            // KeyWord.isKeyWord left in its ref argument.
            ColorIndex = 0;
        }
    };
}
