/*
 * Builds one compile string from a root source by expanding #define substitutions, file-load
 * directives and #setcpu chip directives line by line. IncludeAllFile resets the shared file list,
 * chip counters and define table, then LoadFiles recurses into each loaded file and each chip
 * system file. Each of those files is registered in the file list, and its processed text is
 * spliced in place of the directive line. A spliced block is framed by '\x01', a char holding the
 * file's list index, the text and '\x02', so later stages can map text back to files.
 * DefineNodeList.Init must run once first, since Reset only clears the count.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace n_Include
{
    public static class Include
    {

        #region 初始代码

        /// <summary>
        /// Holds the #define table as a growable array shared by every file in one expansion, with
        /// each node tagged by the index of the file that defined it.
        /// </summary>
        static private class DefineNodeList
        {
            static private DefineNode[] DefineList;
            /// <summary>
            /// Number of used slots in DefineList; slots past it are stale and ignored.
            /// </summary>
            static private Int32 DefineListLength;

            static public void Init()
            {
                // Starts with 200 slots; Add doubles the array when full, so the table has no
                // fixed limit.
                DefineList = new DefineNode[200];
            }

            static public void Reset()
            {
                // Only the count is cleared, so Init must already have allocated the array.
                DefineListLength = 0;
            }

            /// <summary>
            /// Linear, case-sensitive search by exact name; returns -1 when the name is absent.
            /// </summary>
            static private Int32 GetIndex(String DefName)
            {
                Int32 i;

                for (i = 0; i < DefineListLength; ++i)
                {
                    if (DefineList[i].DefName == DefName)
                        return i;
                }
                return -1;
            }

            static public void Add(String s1, String s2, Int32 FileIndex)
            {
                Int32 p = GetIndex(s1);

                if (p == -1)
                {
                    if (DefineListLength == DefineList.Length)
                        Array.Resize(ref DefineList, DefineList.Length * 2);
                    DefineList[DefineListLength] = new DefineNode(s1, s2, FileIndex);
                    DefineListLength++;
                }
                else
                {
                    // A redefined name is replaced in place, keeping its position in replacement
                    // order but taking the new value, the new file index and a fresh Enable of 2.
                    DefineList[p] = new DefineNode(s1, s2, FileIndex);
                }
            }

            /// <summary>
            /// Ages enable states when file FileIndex finishes: nodes at 1 drop to 0 and stop
            /// replacing, while this file's nodes at 2 fall to 1 and keep replacing until the next
            /// Delete. The 1-to-0 check runs first in each iteration, so a node moves one step per
            /// call at most; a define from a nested file stays live for the rest of the including
            /// file until another Delete.
            /// </summary>
            static public void Delete(Int32 FileIndex)
            {
                Int32 i;

                for (i = 0; i < DefineListLength; ++i)
                {
                    if (DefineList[i].Enable == 1)
                        DefineList[i].Enable = 0;

                    if (DefineList[i].FileIndex == FileIndex)
                    {
                        if (DefineList[i].Enable == 2)
                            DefineList[i].Enable = 1;
                    }
                }
            }

            //名字的边界: 不在两个字母或数字之间 ($chip$ 这样的名字在 task_$chip$ 中也替换)
            const String NameEdge = "(?!(?<=\\w)\\w)";
            //字符串和字符常量, 其中的内容不替换
            const String Literal = "\"(\\\\.|[^\"\\\\])*\"|'(\\\\.|[^'\\\\])*'|";

            static public String Replace(String Line)
            {
                Int32 i;

                for (i = 0; i < DefineListLength; ++i)
                {
                    // Nodes apply in array order, each to the previous output, so with "#define A
                    // B" added before "#define B C", A becomes C. The first two pattern
                    // alternatives match whole string and char literals and the evaluator returns
                    // them unchanged, so names inside quotes are never replaced.
                    if (DefineList[i].Enable != 0)
                        Line = DefineList[i].Pattern.Replace(Line, m => m.Value[0] == '"' || m.Value[0] == '\'' ? m.Value : DefineList[i].TargetName);
                }
                return Line;
            }

            /// <summary>
            /// Enable is 2 on creation, 1 after its file's Delete, and 0 after one more Delete;
            /// only 0 disables replacement.
            /// </summary>
            private class DefineNode
            {
                public Int32 FileIndex;
                public String DefName;
                public String TargetName;
                public Int32 Enable;
                public Regex Pattern;
                public DefineNode(String s1, String s2, Int32 findex)
                {
                    FileIndex = findex;
                    DefName = s1;
                    // The name is escaped so symbols such as '$' match literally; NameEdge rejects
                    // a match only between two word characters, so "abc" is not matched in "xabc",
                    // but "$chip$" is matched in "task_$chip$".
                    Pattern = new Regex(Literal + NameEdge + Regex.Escape(s1) + NameEdge);
                    TargetName = s2;
                    Enable = 2;
                }
            };
        }

        /// <summary>
        /// Allocates the define table used by Reset and Add, so it must run before IncludeAllFile.
        /// </summary>
        public static void Init()
        {
            DefineNodeList.Init();
        }

        public static void Close()
        {
        }
        #endregion

        public static String IncludeAllFile(String CurrentFilePath)
        {
            String s;

            // A non-null SimTempSource replaces the file's text, but CurrentFilePath is still
            // registered and still serves as the base for quoted loads.
            if (n_Compiler.Compiler.SimTempSource != null)
                s = n_Compiler.Compiler.SimTempSource;
            else
                s = i_Compiler.Compiler.OpenIncludeFile(CurrentFilePath);

            //初始化文件包含类
            n_UseFileList.UseFileList.Clear();  //将自己设为第一个使用的文件
            //初始化CPU配置
            n_Config.Config.ChipNumber = 0;
            n_Config.Config.ChipIndex = 0;
            // Counters and the define table are reset so every call starts clean; ChipNumber then
            // counts #setcpu lines naming a known CPU type.
            DefineNodeList.Reset();
            //递归读取文件
            s = LoadFiles(s, CurrentFilePath);
            // Only the opening brace is added here; the closing one follows the common system
            // file.
            s = "unit root{" + s;

            // The common CPU system file is appended without going through LoadFiles, so its text
            // gets no define or load expansion. Its marker char is read with GetNumber before its
            // path is added, matching the index that path receives.
            String ChipCPUPath, ChipCPUCode;

            //将CPU配置文件添加到文件包含类中
            ChipCPUPath = "compiler" + n_OS.OS.PATH_S + "CPU" + n_OS.OS.PATH_S + "system.txt";
            //将CPU配置文件内容添加到编译字符串中
            ChipCPUCode = i_Compiler.Compiler.OpenCompileFile(ChipCPUPath);

            //在实际代码前添加CPU配置
            s = s + '\x01' + (Char)(n_UseFileList.UseFileList.GetNumber()) + ChipCPUCode + '\x02' + "}";


            //分解所有文件路径
            n_UseFileList.UseFileList.Add(n_OS.OS.CompileRoot + ChipCPUPath);
            n_UseFileList.UseFileList.SplitPath();

            // A missing #setcpu is reported, but the assembled string is still returned.
            if (n_Config.Config.ChipNumber == 0)
            {
                n_ET.ET.WriteLineError(0, 0, "没有设置目标芯片, 无法编译代码");
            }

            return s;
        }


        /// <summary>
        /// Expands one file's text. Blank lines, define lines and handled directive lines each
        /// still produce one '\n', with any nested expansion spliced onto the directive's line, so
        /// line counts stay aligned with the source.
        /// </summary>
        static String LoadFiles(String src, String CurrentFilePath)
        {
            Int32 FileIndex;
            String[] z;
            StringBuilder outc;
            Int32 i;
            String s, f;
            String LoadFilePath;
            String LoadFileContent;
            String ChipCPUPath, ChipCPUCode;

            // Read before Add, this index equals the char the caller wrote after '\x01'; it tags
            // this file's defines and errors.
            FileIndex = n_UseFileList.UseFileList.GetNumber();
            n_UseFileList.UseFileList.Add(CurrentFilePath);

            // Keeps the directory with its trailing separator; with no separator, LastIndexOfAny
            // gives -1, Remove(0) yields "", and quoted loads use the name as written.
            f = CurrentFilePath.Remove(CurrentFilePath.LastIndexOfAny(new Char[] { '\\', n_OS.OS.PATH_SC }) + 1);

            z = src.Split('\n');
            outc = new StringBuilder();
            for (i = 0; i < z.Length; ++i)
            {
                if (z[i].Length == 0)
                {
                    outc.Append("\n");
                    continue;
                }

                //define
                if (isDefine(z[i], i, FileIndex))
                {
                    // The #define line is emitted as an empty line; it is checked before Replace,
                    // so the defined name itself is not substituted.
                    outc.Append("\n");
                    continue;
                }


                //替换，通用方式
                z[i] = DefineNodeList.Replace(z[i]);

                //文件包含指令
                s = z[i].Replace('\t', ' ');
                s = s.Replace('\r', ' ');
                s = s.Trim(' ');
                // Substitution has already run, so a define can supply directive text; a quoted
                // path is a string literal and stays as written, but text in angle brackets is not
                // protected.
                if (s.StartsWith(n_Config.Config.LOAD + " "))
                {
                    // 如果遇到 #load
                    // 获取载入文件名称
                    s = s.Remove(0, n_Config.Config.LOAD.Length + 1);
                    s = s.Trim(' ');

                    // 如果使用 #load "filename"
                    if (s.StartsWith("\"") && s.EndsWith("\""))
                    {
                        //去掉双引号
                        s = s.Remove(0, 1);
                        s = s.Remove(s.Length - 1);
                        //将文件相对路径改为绝对路径
                        LoadFilePath = f + s;
                    }
                    // 如果使用 #load <filename>
                    else if (s.StartsWith("<") && s.EndsWith(">"))
                    {
                        //去掉尖括号
                        s = s.Remove(0, 1);
                        // Angle-bracket names resolve under ModuleLibPath instead of the current
                        // file's directory.
                        s = s.Remove(s.Length - 1);
                        //将文件相对路径改为绝对路径
                        LoadFilePath = n_OS.OS.ModuleLibPath + s;
                    }
                    else
                    {
                        // 格式错误
                        n_ET.ET.WriteLineError(FileIndex, i, "[include]指令格式错误: " + s + ", 包含当前目录文件是 #include \"filename\", 包含库文件是  #include <filename>");
                        continue;
                    }

                    //过滤文件不存在的情况
                    if (!i_Compiler.Compiler.FileExists(LoadFilePath))
                    {
                        n_ET.ET.WriteLineError(FileIndex, i, "不存在的文件: " + LoadFilePath);
                        continue;
                    }

                    //打开此文件内容
                    LoadFileContent = i_Compiler.Compiler.OpenIncludeFile(LoadFilePath);

                    //替换当前行，即当前这行向下添加一个替换
                    outc.Append('\x01');
                    // This char must be read before the recursive call, which adds the nested file
                    // and so takes exactly this index.
                    outc.Append((Char)(n_UseFileList.UseFileList.GetNumber()));
                    outc.Append(LoadFiles(LoadFileContent, LoadFilePath));
                    outc.Append('\x02');
                    // The newline closes the spliced line, so the outer file keeps its line count.
                    outc.Append("\n");
                    continue;
                }


                // isCPU gets the normalized line; a line naming an unknown CPU type falls through
                // and is emitted as ordinary code.
                if (isCPU(s, i))
                {
                    //将CPU配置信息加入到代码中

                    //将CPU配置文件添加到文件包含类中
                    n_Config.Config.ChipIndex = n_Config.Config.ChipNumber;
                    // GetSystemFilePathFromCPUType reads ChipIndex, so it points at the new chip
                    // for this call and is set back to 0.
                    ChipCPUPath = n_Config.Config.GetSystemFilePathFromCPUType();
                    n_Config.Config.ChipIndex = 0;
                    //将CPU配置文件内容添加到编译字符串中
                    ChipCPUCode = i_Compiler.Compiler.OpenCompileFile(ChipCPUPath);

                    //在实际代码前添加CPU配置
                    outc.Append('\x01');
                    outc.Append((Char)(n_UseFileList.UseFileList.GetNumber()));
                    // Chips become units I0, I1 and so on in #setcpu order, because ChipNumber
                    // grows only after the unit is written; the chip file passes through
                    // LoadFiles, so its own defines and loads expand.
                    outc.Append("public unit I" + n_Config.Config.ChipNumber + "{");
                    outc.Append(LoadFiles(ChipCPUCode, ChipCPUPath));
                    outc.Append("}");
                    outc.Append('\x02');
                    outc.Append("\n");

                    //芯片数目加1
                    n_Config.Config.ChipNumber++;
                    continue;
                }

                //其余情况就是正常代码
                outc.Append(z[i] + "\n");
            }

            //删除自几个#define定义的变量
            DefineNodeList.Delete(FileIndex);

            return outc.ToString();
        }

        /// <summary>
        /// Space runs are collapsed first, so "#setcpu   X" yields type "X"; AddCPU is called for
        /// known and unknown types alike, and only the result depends on isExist.
        /// </summary>
        static Boolean isCPU(String Line, Int32 LineIndex)
        {
            //将CPU配置信息加入到代码中
            Line = FormatCode(Line);

            String ChipHead = "#setcpu ";
            if (Line.StartsWith(ChipHead))
            {
                String ChipType = Line.Remove(0, ChipHead.Length);
                n_Config.Config.AddCPU(LineIndex, ChipType);
                return n_PyCPUType.CPUType.isExist(ChipType);
            }

            return false;
        }

        #region define预定义处理

        /// <summary>
        /// The name runs to the first space after "#define " and the value is all text after that
        /// space, unchanged. "#define FLAG" gets an empty value with '\r' trimmed from the name.
        /// "#define  X" gives an empty name and adds nothing, but still returns true, so the line
        /// is blanked.
        /// </summary>
        static Boolean isDefine(String Line, Int32 LineIndex, Int32 FileIndex)
        {
            String s;
            Int32 i;
            String s1, s2;

            Line = Line.Replace('\t', ' ');
            Line = Line.TrimStart(' ');

            s = "#define ";
            if (Line.StartsWith(s))
            {
                Line = Line.Remove(0, s.Length);
                i = Line.IndexOf(' ');

                if (i < 0)
                {
                    s1 = Line.TrimEnd('\r');
                    s2 = "";
                }
                else
                {
                    s1 = Line.Remove(i);

                    s2 = Line.Remove(0, i + 1);
                }

                //替换
                if (s1.Length != 0)
                    DefineNodeList.Add(s1, s2, FileIndex);

                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Turns tabs into spaces, trims, then keeps one space per run; "a \t  b" becomes "a b".
        /// </summary>
        static String FormatCode(String code)
        {
            String r;
            Int32 BlankFlag;
            Int32 i, x;

            code = code.Replace('\t', ' ');
            code = code.Trim(' ');
            r = "";

            BlankFlag = 1;
            x = code.Length;
            for (i = 0; i < x; ++i)
            {
                if (code[i] == ' ')
                {
                    if (BlankFlag == 1)
                        continue;
                    BlankFlag = 1;
                }
                else
                {
                    BlankFlag = 0;
                }
                r = r + code[i];
            }
            return r;
        }
    }
}
