/*
 * Turns the expanded source text into the flat word list held by WordList. CutSource stores the
 * text returned by pythontoc, resets the list, scans the text from position 0 with AddWord and
 * appends a closing "*结束" word. AddWord moves the shared cursor i through Source and emits
 * separators, quoted chars and strings, '@' directives, keywords, identifiers, numbers and
 * operators. Each word records its file index, line, column, start offset and length. Character
 * codes 1 and 2 bracket the text of an included file, and AddWord recurses on code 1 and returns
 * on code 2. Define then rewrites the list, replacing words named by "@define name value"
 * directives within the same file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using n_PyCharType;
using n_PyKeyWord;
using n_PyConfig;
using n_PyWordNode;
using n_PyWordList;
using n_PyCOper;

namespace n_PyAccidence {
    public static partial class Accidence {
        /// <summary>
        /// Bounds the per-file arrays in Define, so every FileIndex it sees must be below 300.
        /// </summary>
        const int FileMaxNumber = 300;
        const int MaxDefineNumber = 1000;

        /// <summary>
        /// The shared scan position: recursive AddWord calls advance this same cursor, so the
        /// caller resumes right after the included file's end marker.
        /// </summary>
        static int i;
        public static string Source; // 源程序

        public static void Init() {
        }

        // 分离源程序中的源代码附加部分
        public static void CutSource(string src) {
            // WordList.Init must already have run, since Reset and Add only use the existing
            // array.
            Source = pythontoc(src);
            i = 0;
            WordList.Reset();
            // The top-level text is file 0, and included files get their own index from the marker
            // that follows code 1.
            AddWord(0);
            // 追加附加信息
            WordNode n = new WordNode("*结束", 0, 0, 0, 0, 0, 0);
            WordList.Add(n);
        }

        static void AddWord(int CurrentFileIndex) {
            // beginPos is the offset of the current line's first character, and Column = i -
            // beginPos; e.g. after a newline at offset 9, beginPos is 10 and a word at offset 13
            // gets column 3.
            int beginPos = i; // 当前行的起始位置
            int Line = 0;
            int Column = 0;
            int Index = 0;
            WordNode n;
            System.Text.StringBuilder sb = new StringBuilder("");
            while (i < Source.Length) {
                switch (Source[i]) {
                    // These single characters each become a SPLIT word of length 1.
                    case '{':
                    case '}':
                    case ';':
                    case ',':
                    case ':':
                    case '(':
                    case ')':
                    case '.':
                    case '?':
                        Index = i;
                        Column = i - beginPos; // 列号
                        n = new WordNode(Source[i].ToString(), CurrentFileIndex, Line, Column, Index, WordNode.SPLIT, 1);
                        WordList.Add(n);
                        i++;
                        continue;
                    // Copies from the opening quote up to an unescaped closing quote, but stops
                    // before a newline or the end of the text, so the main loop still sees that
                    // newline.
                    case '\'': // 这是一个字符 , 包括单引号
                        Index = i;
                        Column = i - beginPos; // 列号
                        sb.Length = 0;
                        while (true) {
                            sb.Append(Source[i]);
                            i++;
                            if (i < Source.Length) {
                                if (Source[i] == '\n') { // 如果遇见以回车有结尾作为引导符的
                                    i--; break; // 则不包括以回车有结尾作为引导符
                                }
                            } else {
                                i--; break; // 如果遇见源程序完毕 , 也不包括以源程序完毕作为引导符
                            }
                            if (Source[i] == '\'') {
                                // A quote closes the literal unless a backslash precedes it, but a
                                // doubled backslash does not escape it; e.g. in 'a\'' the middle
                                // quote does not close it.
                                if (Source[i - 1] != '\\' || Source[i - 2] == '\\') {
                                    sb.Append(Source[i]);
                                    break; // 结尾的单引号也应包括
                                }
                            }
                        }
                        // After a normal close this steps past the closing quote, so WordLength
                        // counts both quotes. After an early stop, the i-- above makes this land
                        // on the newline or on Source.Length.
                        i++; // 跳过末尾符号
                        n = new WordNode(sb.ToString(), CurrentFileIndex, Line, Column, Index,
                            WordNode.CHAR, i - Index);
                        WordList.Add(n);
                        continue;
                    // Scans like the char case above, but an unescaped closing quote directly
                    // followed by '(' also pulls everything up to and including the next ')' into
                    // the same STRING word.
                    case '"': // 这是一个字符串 , 包括双引号
                        Index = i;
                        Column = i - beginPos; // 列号
                        sb.Length = 0;
                        while (true) {
                            sb.Append(Source[i]);
                            i++;
                            if (i == Source.Length) {
                                i--; break; // 如果遇见源程序完毕 , 也不包括以源程序完毕作为引导符
                            }
                            if (Source[i] == '\n') { // 如果遇见以回车有结尾作为引导符的
                                i--; break; // 则不包括以回车有结尾作为引导符
                            }
                            if (Source[i] == '"') {
                                if (Source[i - 1] != '\\') {
                                    sb.Append(Source[i]);//如果是"在字符串也应包括
                                    // 字符串后紧跟的 (...) 一并归入此词
                                    if (i + 1 < Source.Length && Source[i + 1] == '(') {
                                        if (Source[i + 1] != '\n') {
                                            while (i + 1 < Source.Length) {
                                                i++;
                                                sb.Append(Source[i]);
                                                if (Source[i] == ')') {
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    break;
                                } else {
                                    // A quote after an escaped backslash ends the word without
                                    // being appended, though the i++ below still steps over it, so
                                    // WordLength counts it.
                                    if (Source[i - 2] == '\\') {
                                        break; // 如果是"在字符串不应包括
                                    }
                                }
                            }
                        }
                        i++; // 跳过末尾符号
                        n = new WordNode(sb.ToString(), CurrentFileIndex, Line, Column, Index,
                            WordNode.STRING, i - Index);
                        WordList.Add(n);
                        continue;
                    // Newlines produce no word; they only move the line counter and the column
                    // base.
                    case '\n':
                        Line++;
                        i++;
                        beginPos = i;
                        continue;
                    case ' ':
                    case '\t':
                    case '\r':
                        i++;
                        continue; // 过滤掉空白
                    // The character after this marker holds the included file's number as its char
                    // code. Line and column restart from 0 inside the recursive call.
                    case (char)1: // 被包含文件的起始标志 , 其后一个字符是该文件的序号
                        i++; // 跳过起始标志
                        int IncludeFileIndex = Source[i];
                        i++; // 跳过文件序号
                        AddWord(IncludeFileIndex); // 递归处理被包含的文件
                        continue;
                    // Returns to the caller, whose own Line and beginPos continue; Include writes
                    // a newline right after this marker, which resets the caller's column base.
                    case (char)2: // 被包含文件的结束标志
                        i++; // 跳过结束标志
                        return;
                    // The whole rest of the line, up to but not including the newline, becomes one
                    // FRONT word for Define to parse.
                    case '@':
                        sb.Length = 0;
                        Index = i;
                        Column = i - beginPos; // 列号
                        while (i < Source.Length) {
                            if (Source[i] == '\n') break;
                            sb.Append(Source[i]);
                            i++;
                        }
                        n = new WordNode(sb.ToString(), CurrentFileIndex, Line, Column, Index,
                            WordNode.FRONT, i - Index) { ColorIndex = 0 };
                        WordList.Add(n);
                        continue;
                }
                // 不是操作符也不是界符(过滤完所有的界符和操作符)

                // 标识符 , 本着从大到小的原则 , 保证最大匹配
                // 判断处理字母
                if (CharType.isLetterOrNumber(Source[i])) {
                    Index = i;

                    sb.Length = 0;
                    Column = i - beginPos; // 列号
                    bool IsNumber = CharType.isNumber(Source[i]); // 是否是数字 , 即以数字开头
                    { // 至少有一个字母或数字
                        sb.Append(Source[i]);
                        i++;
                        while (i < Source.Length &&
                            (CharType.isLetterOrNumber(Source[i]) || (IsNumber && Source[i] == '.'))) {
                            sb.Append(Source[i]);
                            i++;
                        }
                    }
                    string Word = sb.ToString(); // 取出串
                    int TypeIndex = 0;
                    // 判断是否为关键字
                    int ColorIndex = 0;
                    // The kind is chosen in this order: a keyword match (which also gives the
                    // colour index), then a leading '#' as SYS, then an ASCII digit ('0'..'9' are
                    // 48..57) as NUMBER, and otherwise IDENT.
                    if (KeyWord.isKeyWord(Word, ref ColorIndex)) {
                        TypeIndex = WordNode.KEYWORD;
                    } else if (Word[0] == '#') {
                        TypeIndex = WordNode.SYS;
                    } else if (Word[0] >= 48 && Word[0] <= 57) {
                        TypeIndex = WordNode.NUMBER;
                    } else {
                        TypeIndex = WordNode.IDENT;
                    }
                    n = new WordNode(Word, CurrentFileIndex, Line, Column, Index, TypeIndex, i - Index);
                    n.ColorIndex = ColorIndex;
                    WordList.Add(n);
                    continue;
                } else {
                    // 判断处理操作符 , 保证最大匹配 (最长 3 个字符)
                    Index = i;
                    Column = i - beginPos; // 列号
                    System.Text.StringBuilder
                        SourceCache = new StringBuilder(Source.Substring(i, Source.Length - i > 2 ? 3 : Source.Length - i));

                    int iend; // 源码边界
                    // When fewer than three characters remain, iend starts at the last offset,
                    // matching the shorter cache.
                    for (iend = i + 2 < Source.Length ? i + 2 : Source.Length - 1; iend != i; iend--) {
                        if (COper.isExist(SourceCache.ToString())) break;
                        SourceCache.Remove(SourceCache.Length - 1, 1);
                    }

                    i = iend + 1;
                    WordNode Wt = new WordNode(SourceCache.ToString(),
                        CurrentFileIndex, Line, Column, Index, WordNode.OPER, i - Index);
                    WordList.Add(Wt);

                }
                continue;
            }
        }

        // Define:变量-值对
        static void Define() {
            // top[f] counts the pairs found so far in file f, and DefineWord[f][j] holds {name,
            // value}.
            int[] top = new int[FileMaxNumber];
            // Define:变量-值对 最大300 , 每个最大1000
            string[][][] DefineWord = new string[FileMaxNumber][][];
            for (int j = 0; j < DefineWord.Length; j++)
                DefineWord[j] = new string[MaxDefineNumber][];
            WordNode[] w = WordList.GetList();
            int wLength = WordList.GetLength();
            // nw has the same length as the backing array, not just Length, and receives the
            // rewritten word sequence.
            WordNode[] nw = new WordNode[w.Length];
            int nwLength = 0;

            // Define:变量-值对 , 通用接口(处理变量) :
            // 处理 @define 变量 值
            for (int i = 0; i < wLength; i++) {

                // 格式 : 变量-值对
                if (w[i].TypeIndex != WordNode.FRONT) {
                    continue;
                }

                int FileIndex = w[i].FileIndex;
                int j = top[FileIndex];
                string[] s = w[i].Word.Split(' ');

                // 格式 : @define 变量 值
                if (s[0] != "@define" || s.Length != 3) {
                    w[i].TypeIndex = WordNode.IDENT; // 不是格式
                    continue;
                }

                // 格式正确:
                DefineWord[FileIndex][j] = new string[2];
                DefineWord[FileIndex][j][0] = s[1]; // 存储 变量
                DefineWord[FileIndex][j][1] = s[2]; // 存储 值
                top[FileIndex]++;
            }

            // Define:变量-值对 , 通用接口(替换变量) :
            for (int i = 0; i < wLength; i++) {

                // 是变量-值对则跳过
                if (w[i].TypeIndex == WordNode.FRONT) {
                    continue;
                }

                int FileIndex = w[i].FileIndex;
                int DefineNumber = top[FileIndex];
                string sWord = w[i].Word;
                bool FindNoSame = false; // 是否找到了可替换的变量

                for (int j = 0; j < DefineNumber; j++) {

                    if (sWord == DefineWord[FileIndex][j][0]) {

                        // 按 . 拆分值 , 每一段生成一个新词
                        string[] sWord2 = DefineWord[FileIndex][j][1].Split('.');
                        for (int k = 0; k < sWord2.Length; k++) {
                            WordNode wWord2 = new WordNode(sWord2[k],
                                w[i].FileIndex, w[i].Line, w[i].Column, w[i].Index, w[i].TypeIndex, w[i].WordLength);
                            nw[nwLength] = wWord2;
                            nwLength++;
                        }
                        FindNoSame = true; // 找到了替换变量方式的词项
                        break;
                    }
                }
                if (!FindNoSame) {
                    nw[nwLength] = w[i];
                    nwLength++;
                }
            }
            // WordList now owns nw, so later GetList calls return this array.
            WordList.SetList(nw, nwLength);
        }
    }

}
