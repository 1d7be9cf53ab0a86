/*
 * Splits the combined source text into WordNode tokens and appends them to WordList. The text
 * arrives with each nested file between a \x01 marker plus a file-index character and a closing
 * \x02, which AddWord handles by calling itself. A static cursor is shared across those recursive
 * calls. Each token records its kind, file index, line and column within that file, and its length
 * in the source. CutSource ends the list with an END sentinel. Define is a separate pass over a
 * finished list that expands @define entries into new tokens.
 */
using System;
using System.Text;

namespace n_Accidence
{
    public static class Accidence
    {
        const Int32 FileMaxNumber = 300;
        const Int32 MaxDefineNumber = 1000;

        // 变量包括 i, Source, 两者成套使用
        static Int32 i;
        /// <summary>
        /// Because the cursor is static, a recursive AddWord for a nested file advances the same
        /// position, so the outer call resumes right after the inner file's \x02.
        /// </summary>
        static String Source;

        public static void Init()
        {
        }

        // 将代码分解为单词
        public static void CutSource(String src)
        {
            // WordList.Init must already have run, because Add writes into the array it allocates.
            Source = src;

            i = 0;
            n_WordList.WordList.Reset();
            // The top-level text is tokenized as file 0 with no start marker; nested files enter
            // through the \x01 markers handled in AddWord.
            AddWord(0);

            // 添加一个结束单词节点
            n_WordNode.WordNode wtemp = new n_WordNode.WordNode("*结束", 0, 0, 0, 0, 0, 0);
            // Appended after all real tokens with kind 0 (END) and position 0, so it is the entry
            // at GetLength()-1.
            n_WordList.WordList.Add(wtemp);
        }

        static void AddWord(Int32 CurrentFileIndex)
        {
            String wd;
            n_WordNode.WordNode wtemp;

            //换行
            Int32 OldLineIndex;
            Int32 Line;

            //行列
            Int32 wd_Index;
            Int32 wd_Column;

            //关键字序号，颜色序号
            Int32 TypeIndex, ColorIndex;

            OldLineIndex = i;
            Line = 0;
            wd_Index = 0;

            StringBuilder StrBuilder = new StringBuilder("");
            while (i < Source.Length)
            {
                switch (Source[i])
                {
                    //字符单词
                    case '{':
                    case '}':
                    case ';':
                    case ',':
                    case ':':
                    case '(':
                    case ')':
                    case '.':
                    case '?':
                        {
                            // Each of these characters always becomes a one-character token of
                            // kind 4 (SPLIT).
                            wd_Index = i;
                            wd_Column = i - OldLineIndex;

                            //获取单词
                            wtemp = new n_WordNode.WordNode(Source[i].ToString(), CurrentFileIndex, Line, wd_Column, wd_Index, 4, 1);
                            n_WordList.WordList.Add(wtemp);
                            i++;
                            break;
                        }
                    //字符
                    case '\'':
                        {
                            wd_Index = i;
                            wd_Column = i - OldLineIndex;

                            //获取单词
                            StrBuilder.Length = 0;
                            // Collects from the opening quote to the closing one. A quote right
                            // after a backslash continues the literal unless that backslash itself
                            // follows a backslash, so '\\' ends at its fourth character. For
                            // example, 'a' starting at index 10 breaks with i at 12; the i++ below
                            // then gives 13 and a length of 3.
                            while (true)
                            {
                                StrBuilder.Append(Source[i]);
                                i++;
                                if (i >= Source.Length)
                                {
                                    // Stepping back leaves the newline unconsumed, so the i++
                                    // below lands on it and the newline case still counts the
                                    // line. At the end of the source the same two steps leave i
                                    // equal to Source.Length.
                                    i--;
                                    break;
                                }

                                if (Source[i] == '\n')
                                {
                                    i--;
                                    break;
                                }

                                if (Source[i] == '\'')
                                {
                                    if (Source[i - 1] != '\\' || Source[i - 2] == '\\')
                                    {
                                        StrBuilder.Append(Source[i]);
                                        break;
                                    }
                                }
                            }

                            i++;
                            wtemp = new n_WordNode.WordNode(StrBuilder.ToString(), CurrentFileIndex, Line, wd_Column, wd_Index, 6, i - wd_Index);
                            n_WordList.WordList.Add(wtemp);
                            break;
                        }
                    //字符串
                    case '"':
                        {
                            wd_Index = i;
                            wd_Column = i - OldLineIndex;

                            //获取单词
                            StrBuilder.Length = 0;
                            // Same scan as for character literals: the closing quote is included,
                            // and a newline or the end of the source stops the token without
                            // consuming the newline.
                            while (true)
                            {
                                StrBuilder.Append(Source[i]);
                                i++;

                                if (i == Source.Length)
                                {
                                    i--;
                                    break;
                                }

                                if (Source[i] == '\n')
                                {
                                    i--;
                                    break;
                                }

                                if (Source[i] == '"')
                                {
                                    if (Source[i - 1] != '\\')
                                    {
                                        StrBuilder.Append(Source[i]);
                                        //字符串后紧跟的括号内容一并读入
                                        if (i + 1 < Source.Length && Source[i + 1] == '(' && Source[i + 1] != '\n')
                                        {
                                            while (i + 1 < Source.Length)
                                            {
                                                ++i;
                                                StrBuilder.Append(Source[i]);
                                                if (Source[i] == ')') break;
                                            }
                                        }

                                        break;
                                    }
                                    else
                                    {
                                        if (Source[i - 2] == '\\') break;
                                    }
                                }
                            }

                            i++;
                            wtemp = new n_WordNode.WordNode(StrBuilder.ToString(), CurrentFileIndex, Line, wd_Column, wd_Index, 5, i - wd_Index);
                            n_WordList.WordList.Add(wtemp);
                            break;
                        }
                    //换行
                    case '\n':
                        // OldLineIndex moves to the first character of the new line, which is what
                        // column values are measured from.
                        Line++;
                        i++;
                        OldLineIndex = i;
                        break;
                    //空白
                    case ' ':
                    case '\t':
                    case '\r':
                        i++;
                        break;
                    //文件标记开始
                    case (Char)1:
                        {
                            // The character after \x01 holds the file index as its character code,
                            // as Include writes it. Everything up to the matching \x02 is
                            // tokenized by a recursive call tagged with that index.
                            Int32 FileIndex;
                            i++;
                            FileIndex = Source[i];
                            i++;
                            AddWord(FileIndex);
                            break;
                        }
                    //文件标记结束
                    case (Char)2:
                        {
                            // Ends this file's section; the calling AddWord continues with the
                            // character after the marker.
                            i++;
                            return;
                        }
                    default:
                        {
                            //行注释
                            if (Source[i] == '/' && i + 1 < Source.Length && Source[i + 1] == '/')
                            {
                                // Stops on the newline without consuming it, so the newline case
                                // still increments Line.
                                while (i < Source.Length)
                                {
                                    if (Source[i] == '\n') break;
                                    i++;
                                }
                            }
                            // 前置符号
                            else if (Source[i] == '@')
                            {
                                // '@' starts a kind 7 (FRONT) token that covers the rest of the
                                // line, spaces included; Define later reads its @define entries
                                // from these tokens.
                                StrBuilder.Length = 0;
                                wd_Index = i;
                                wd_Column = i - OldLineIndex;
                                while (i < Source.Length && Source[i] != '\n')
                                {
                                    StrBuilder.Append(Source[i]);
                                    i++;
                                }
                                wtemp = new n_WordNode.WordNode(StrBuilder.ToString(), CurrentFileIndex, Line, wd_Column, wd_Index, 7, i - wd_Index);
                                wtemp.ColorIndex = 0;
                                n_WordList.WordList.Add(wtemp);
                            }
                            // 字母单词
                            else if (n_CharType.CharType.isLetterOrNumber(Source[i]))
                            {
                                // Only a word whose first character is a number may contain '.',
                                // so 3.14 stays one token while a.b becomes a, '.', b.
                                bool isNumber = n_CharType.CharType.isNumber(Source[i]);

                                wd_Index = i;
                                StrBuilder.Length = 0;
                                wd_Column = i - OldLineIndex;
                                //获取单词
                                do
                                {
                                    StrBuilder.Append(Source[i]);
                                    i++;
                                } while (i < Source.Length && (n_CharType.CharType.isLetterOrNumber(Source[i]) || (isNumber && Source[i] == '.')));

                                wd = StrBuilder.ToString();

                                //单词属性
                                TypeIndex = 0;
                                ColorIndex = 0;
                                if (n_KeyWord.KeyWord.isKeyWord(wd, ref ColorIndex))
                                {
                                    TypeIndex = 1;
                                }
                                else if (wd[0] == '#')
                                {
                                    TypeIndex = 9;
                                }
                                else if (wd[0] >= '0' && wd[0] <= '9')
                                {
                                    TypeIndex = 8;
                                }
                                else
                                {
                                    TypeIndex = 2;
                                }

                                wtemp = new n_WordNode.WordNode(wd, CurrentFileIndex, Line, wd_Column, wd_Index, TypeIndex, i - wd_Index);
                                wtemp.ColorIndex = ColorIndex;
                                n_WordList.WordList.Add(wtemp);
                            }
                            // 符号
                            else
                            {
                                // Longest match of up to three characters: the candidate shrinks
                                // from the right until COper.isExist accepts it. If nothing
                                // matches, the loop stops at one character, and that character
                                // becomes the token anyway. With input +=1, if COper knows += but
                                // not +=1, the token is += and i moves two places.
                                wd_Index = i;
                                wd_Column = i - OldLineIndex;
                                Int32 endIndex = i + 2;
                                // Near the end of the source the window is clipped to the last
                                // character, so Substring never runs past it.
                                if (endIndex >= Source.Length) endIndex = Source.Length - 1;
                                StrBuilder = new StringBuilder(Source.Substring(i, endIndex - i + 1));

                                for (; endIndex != i; endIndex--)
                                {
                                    wd = StrBuilder.ToString();
                                    if (n_PyCOper.COper.isExist(wd))
                                    {
                                        break;
                                    }
                                    StrBuilder.Remove(StrBuilder.Length - 1, 1);
                                }
                                // endIndex points at the last character kept, so i moves to the
                                // first character after the operator.
                                i = endIndex + 1;
                                wtemp = new n_WordNode.WordNode(StrBuilder.ToString(), CurrentFileIndex, Line, wd_Column, wd_Index, 3, i - wd_Index);
                                n_WordList.WordList.Add(wtemp);
                            }
                            break;
                        }
                }
            }
        }


        #region 宏定义部分

        static void Define()
        {
            Int32[] DefineNumber = new Int32[FileMaxNumber];
            String[][][] DefineList = new String[FileMaxNumber][][];

            // This local i hides the static tokenizer cursor, so Define leaves the cursor
            // untouched.
            Int32 i;
            for (i = 0; i < DefineList.Length; ++i)
                DefineList[i] = new String[MaxDefineNumber][];


            n_WordNode.WordNode[] wl = n_WordList.WordList.GetList();
            Int32 wlLength = n_WordList.WordList.GetLength();

            // Same capacity as the old array; it fills from index 0 with kept and expanded tokens.
            n_WordNode.WordNode[] wl_n = new n_WordNode.WordNode[wl.Length];
            Int32 wlnLength = 0;

            //处理关于宏替代的单词转换
            for (i = 0; i < wlLength; ++i)
            {
                if (wl[i].TypeIndex != 7) continue;

                Int32 FileIndex = wl[i].FileIndex;
                Int32 Number = DefineNumber[FileIndex];

                // Split uses single spaces, so "@define X  1" with two spaces gives four parts and
                // is rejected. A FRONT token that fails the check is retyped as 2 (IDENT) and kept
                // in the output.
                String[] Temp = wl[i].Word.Split(' ');

                if (Temp[0] != "@define" || Temp.Length != 3)
                {
                    wl[i].TypeIndex = 2;
                    continue;
                }

                // A repeated name is stored again after the first, and the lookup below stops at
                // the first match, so the earlier value wins.
                DefineList[FileIndex][Number] = new String[2];
                DefineList[FileIndex][Number][0] = Temp[1];
                DefineList[FileIndex][Number][1] = Temp[2];
                DefineNumber[FileIndex]++;
            }

            n_WordNode.WordNode wltemp;

            //处理普通单词
            //处理单词替换
            for (i = 0; i < wlLength; ++i)
            {
                // Definition tokens still have kind 7, so they are left out of the new list.
                if (wl[i].TypeIndex == 7) continue;

                Int32 FileIndex = wl[i].FileIndex + 1;
                Int32 Number = DefineNumber[FileIndex];

                String word = wl[i].Word;
                Boolean isDefine = false;
                Int32 j;
                for (j = 0; j < Number; ++j)
                {
                    if (word == DefineList[FileIndex][j][0])
                    {
                        // Example: with "@define P a.b", a token P becomes two tokens, a and b.
                        // Each copies P's file, line, column, index, kind and length, and the dot
                        // itself is dropped.
                        String[] Temp = DefineList[FileIndex][j][1].Split('.');

                        for (Int32 i1 = 0; i1 < Temp.Length; ++i1)
                        {
                            wltemp = new n_WordNode.WordNode(Temp[i1], wl[i].FileIndex, wl[i].Line, wl[i].Column, wl[i].Index, wl[i].TypeIndex, wl[i].WordLength);
                            wl_n[wlnLength] = wltemp;
                            wlnLength++;
                        }
                        isDefine = true;
                        break;
                    }
                }
                if (!isDefine)
                {
                    wl_n[wlnLength] = wl[i];
                    wlnLength++;
                }
            }

            n_WordList.WordList.SetList(wl_n, wlnLength);
        }
        #endregion
    }
}
