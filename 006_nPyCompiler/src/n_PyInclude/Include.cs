/*
 * Expands a source text into a single string by inlining every file named in a load directive, and
 * applies #define text substitutions to each line as it goes. IncludeAllFile picks the root
 * source, resets the shared file list and definition table, then calls LoadFiles, which recurses
 * once per included file. Each inlined file is wrapped in START_FLAG, a character holding its file
 * number, its text and END_FLAG. Definitions live in a static table that Init must allocate before
 * IncludeAllFile runs, and their lifetime follows the order in which files finish.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using n_PyWordList;
using n_PyWordNode;
using n_PyUseFileList;
using n_PyET;
using n_PyCompiler;

namespace n_PyInclude {
    // 处理每个文件中:
    // 1> #include "filename" 或 #include <filename> 指令
    // 2> #define 指令
    public static class Include {

        // 宏定义的状态
        const int INCLUDE_DISABLE = 0; // 禁用
        /// <summary>
        /// A definition from a finished file stays in force until the next Delete call, when it
        /// becomes disabled.
        /// </summary>
        const int INCLUDE_CLOSING = 1; // 所在文件已展开完毕
        const int INCLUDE_ENABLE = 2; // 启用

        /// <summary>
        /// START_FLAG is followed by one character whose code is the included file's number in
        /// UseFileList, and END_FLAG closes that file's text.
        /// </summary>
        const char START_FLAG = '\u0001'; // 被包含文件的起始标志
        const char END_FLAG = '\u0002'; // 被包含文件的结束标志

        // Define 宏定义列表
        static class DefineNodeList {

            // 宏定义链表 , 如: #define DefName TargetName
            class DefineNode {
                public int FileIndex; // 所处文件序号
                public string DefName; // 宏定义名
                public string TargetName; // 宏的目标名
                public int Enable; // 启用状态
                public Regex Pattern; // 找出宏定义名
                public DefineNode(string s1, string s2, int findex) {
                    FileIndex = findex;
                    DefName = s1;
                    // The pattern matches either a whole string or character literal or the bare
                    // name. Replace hands literal matches back unchanged, so names inside quotes
                    // are never substituted. Regex.Escape makes characters such as $ in the name
                    // match literally.
                    Pattern = new Regex(Literal + NameEdge + Regex.Escape(s1) + NameEdge);
                    TargetName = s2;
                    Enable = INCLUDE_ENABLE;
                }
            }

            static DefineNode[] DefineList; // 文件中的宏定义链表
            static int DefineListLength; // 宏定义链表的长度

            public static void Init() {
                // The table has a fixed capacity of 200 definitions for one IncludeAllFile run.
                DefineList = new DefineNode[200];
            }

            public static void Reset() {
                // Only the count is reset. The old nodes stay in the array but are no longer
                // reachable.
                DefineListLength = 0;
            }

            public static void Add(string s1, string s2, int FileIndex) {
                int Index = GetIndex(s1);
                if (Index == -1) {
                    DefineList[DefineListLength] = new DefineNode(s1, s2, FileIndex);
                    DefineListLength++;
                } else { // 重新定义
                    // A redefinition builds a fresh node. This moves the entry to the redefining
                    // file and makes it enabled again.
                    DefineList[Index] = new DefineNode(s1, s2, FileIndex);
                }
            }

            // 当一个文件展开完毕时调用此函数 , FileIndex 是该文件的序号
            // 已处于结束状态的宏定义被禁用 ,
            // 该文件中处于启用状态的宏定义进入结束状态
            public static void Delete(int FileIndex) {
                // The check for the closing state comes before this file's entries move to
                // closing, so they are not disabled in the same pass. For example, when a.h
                // finishes, its X becomes closing and still applies to the rest of the including
                // file until another file finishes.
                for (int i = 0; i < DefineListLength; i++) {
                    if (DefineList[i].Enable == INCLUDE_CLOSING) {
                        DefineList[i].Enable = INCLUDE_DISABLE;
                    }
                    if (DefineList[i].FileIndex == FileIndex) {
                        if (DefineList[i].Enable == INCLUDE_ENABLE) {
                            DefineList[i].Enable = INCLUDE_CLOSING;
                        }
                    }
                }
            }

            // 名字的边界: 不在两个字母或数字之间 ($chip$ 这样的名字在 task_$chip$ 中也替换)
            const string NameEdge = @"(?!(?<=\w)\w)";
            // 字符串和字符常量 , 其中的内容不替换
            const string Literal = @"""(\\.|[^""\\])*""|'(\\.|[^'\\])*'|";

            public static string Replace(string Line) {
                for (int i = 0; i < DefineListLength; i++) {
                    if (DefineList[i].Enable != INCLUDE_DISABLE) {
                        // Definitions apply in table order, so the output of one can be rewritten
                        // by a later one. With "#define A B" then "#define B C", A becomes C. In
                        // the reverse order, A only becomes B.
                        Line = DefineList[i].Pattern.Replace(Line,
                            m => m.Value[0] == '"' || m.Value[0] == '\'' ? m.Value : DefineList[i].TargetName);
                    }
                }
                return Line;
            }

            static int GetIndex(string DefName) {
                for (int i = 0; i < DefineListLength; i++) {
                    if (DefineList[i].DefName == DefName) return i;
                }
                return -1;
            }
        }

        public static void Init() {
            DefineNodeList.Init();
        }

        public static void Close() {
        }

        //以CurrentFilePath为当前文件项进行展开所有文件
        //并将其加入文件管理链表和非空链表
        public static string IncludeAllFile(string CurrentFilePath) {
            string src = null;
            // When SimTempSource is set, it is used instead of reading the file, but
            // CurrentFilePath still names the root and gives its directory.
            if (Compiler.SimTempSource != null) {
                src = Compiler.SimTempSource;
            } else {
                src = i_Compiler.Compiler.OpenIncludeFile(CurrentFilePath);
            }
            // LoadFiles numbers files by the current list length, so the list must be empty first
            // for the root to get number 0.
            UseFileList.Clear();
            DefineNodeList.Reset();
            src = LoadFiles(src, CurrentFilePath);
            UseFileList.SplitPath();
            return src;
        }

        // 一. 递归展开 CurrentFilePath 文件中的所有#include指令
        // 二. 处理#define指令的作用域
        static string LoadFiles(string src, string CurrentFilePath) {
            // The number is taken before Add, so it equals this file's position in UseFileList.
            int FileIndex = UseFileList.GetNumber();
            UseFileList.Add(CurrentFilePath);
            string CurrentFilePathDirectory;

            {
                string path = CurrentFilePath;
                //取 当前文件所在的文件夹
                path = path.Remove(path.LastIndexOfAny(new char[] { '\\', n_OS.OS.PATH_SC }) + 1);
                CurrentFilePathDirectory = path;
            }

            string[] s;
            StringBuilder sb = new StringBuilder();
            s = src.Split('\n');
            for (int i = 0; i < s.Length; i++) {
                if (s[i].Length == 0) {
                    sb.Append("\n");
                    continue;
                }
                // Definition lines are detected before substitution, so their own names are not
                // replaced. They become blank lines.
                if (isDefine(s[i], i, FileIndex)) {
                    sb.Append("\n");
                    continue;
                }
                // Substitution runs before the load check, so a definition can supply part of a
                // directive's path.
                s[i] = DefineNodeList.Replace(s[i]);
                string CurrentLine;
                CurrentLine = s[i].Replace('\t', ' ');
                CurrentLine = CurrentLine.Replace('\r', ' ');
                CurrentLine = CurrentLine.Trim(' ');

                //正常的行
                if (CurrentLine.StartsWith(n_PyConfig.Config.LOAD + " ")) {
                    // 包含文件
                    string BackupFilePathName;
                    {
                        // A quoted name resolves against the current file's directory, and an
                        // angle-bracket name resolves against OS.ModuleLibPath.
                        string FilePathName = CurrentLine.Remove(0, n_PyConfig.Config.LOAD.Length + 1).Trim(' ');
                        if (FilePathName.StartsWith("\"") && FilePathName.EndsWith("\"")) {
                            FilePathName = FilePathName.Remove(0, 1);
                            FilePathName = FilePathName.Remove(FilePathName.Length - 1);
                            BackupFilePathName = CurrentFilePathDirectory + FilePathName;
                        }
                        else if (FilePathName.StartsWith("<") && FilePathName.EndsWith(">")) {
                            FilePathName = FilePathName.Remove(0, 1);
                            FilePathName = FilePathName.Remove(FilePathName.Length - 1);
                            BackupFilePathName = n_OS.OS.ModuleLibPath + FilePathName;
                        } else {
                            ET.WriteLineError(FileIndex, i, "[include]指令格式错误: " + CurrentLine +
                                ", 包含当前目录文件是 #include \"filename\", 包含库文件是  #include <filename>");
                            // A malformed directive line, like a missing file, adds nothing to the
                            // output, not even a newline.
                            continue;
                        }
                    }
                    if (i_Compiler.Compiler.FileExists(BackupFilePathName) == false) {
                        ET.WriteLineError(FileIndex, i, "不存在的文件: " + BackupFilePathName);
                    } else {
                        string BackupSrc = i_Compiler.Compiler.OpenIncludeFile(BackupFilePathName);
                        sb.Append(START_FLAG);
                        // GetNumber is read before the recursive call, so it equals the FileIndex
                        // that the nested LoadFiles gives the included file.
                        sb.Append((char)UseFileList.GetNumber());
                        sb.Append(LoadFiles(BackupSrc, BackupFilePathName)); // 递归
                        sb.Append(END_FLAG);
                        sb.Append("\n");
                    }
                }
                else sb.Append(s[i] + "\n");
            }
            // Runs after every line, so this file's definitions cover all of its own lines and any
            // nested files.
            DefineNodeList.Delete(FileIndex);
            return sb.ToString();
        }

        /// <summary>
        /// "#define LED 13" stores name "LED" with target "13". "#define DEBUG" stores target "".
        /// The target is everything after the first space following the name.
        /// </summary>
        static bool isDefine(string Line, int LineIndex, int FileIndex) {
            Line = Line.Replace('\t', ' ');
            Line = Line.TrimStart(' ');
            string sc = "#define ";
            if (Line.StartsWith(sc)) {
                Line = Line.Remove(0, sc.Length);
                int index = Line.IndexOf(' ');
                string s1;
                string s2;
                if (index == -1) {
                    s1 = Line.TrimEnd('\r');
                    s2 = "";
                } else {
                    s1 = Line.Remove(index);
                    s2 = Line.Remove(0, index + 1);
                }
                DefineNodeList.Add(s1, s2, FileIndex);
                return true;
            } else {
                return false;
            }
        }

        //格式化源码
        static string FormatCode(string code) {
            // Tabs become spaces, the ends are trimmed, and each run of spaces collapses to one.
            // For example, "a \t b" becomes "a b".
            code = code.Replace('\t', ' ');
            code = code.Trim(' ');
            string s = "";
            bool IsSpace = true;
            int l = code.Length;
            for (int i = 0; i < l; i++) {
                if (code[i] == ' ') {
                    if (IsSpace == true) {
                        continue;
                    }
                    else {
                        IsSpace = true;
                    }
                }
                else {
                    IsSpace = false;
                }
                s += code[i];
            }
            return s;
        }
    }
}
