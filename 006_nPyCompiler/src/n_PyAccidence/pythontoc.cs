/*
 * Converts indentation-based source into the brace-and-semicolon form the parser reads, one line
 * at a time, keeping a stack of block widths in Indent with Top as its height. Comments are cut
 * first by CutComment. Braces that close blocks are appended to the last non-blank statement line,
 * so no line is added and every line and column stays where it was.
 */
using System;
using n_PyET;

namespace n_PyAccidence {
    public static partial class Accidence {
        // 把python格式的源程序转换为语法分析器读取的C格式:
        // 去掉 # 注释, 以 : 结尾的行后面加 { , 缩进结束处加 } , 其他语句末尾加 ;
        // 只在行尾追加, 行号和列号不变
        static string pythontoc(string src) {
            string[] Lines = src.Split('\n');
            // Top can rise by at most one per line, so Lines.Length + 1 slots never overflow;
            // Indent[0] stays 0 for the outermost level.
            int[] Indent = new int[Lines.Length + 1]; // 语句块的缩进宽度
            int Top = 0;
            bool Open = false; // 上一行以 : 结尾
            int Last = -1; // 上一个非空行
            for (int n = 0; n < Lines.Length; n++) {
                string Line = CutComment(Lines[n]).TrimEnd(' ', '\t', '\r');
                // 被包含文件的起始标志和序号 (\x01 n) 在行首, 结束标志 (\x02) 独占一行, 都不是语句
                int Flag = 0;
                // Skips each marker together with the character after it; a lone trailing marker
                // is left alone.
                while (Flag + 1 < Line.Length && Line[Flag] == '\x01') {
                    Flag += 2;
                }
                int Width = 0;
                int c = Flag;
                for (; c < Line.Length && (Line[c] == ' ' || Line[c] == '\t'); c++) {
                    // A tab moves to the next multiple of 8: width 3 plus a tab gives 3 / 8 * 8 +
                    // 8 = 8, and width 8 plus a tab gives 16.
                    Width = Line[c] == '\t' ? Width / 8 * 8 + 8 : Width + 1;
                }
                // Blank lines keep only their leading markers and get no terminator, and Last is
                // not moved, so later braces still land on the previous statement.
                if (c == Line.Length || Line[c] == '\x02') {
                    Lines[n] = c == Line.Length ? Line.Substring(0, Flag) : Line;
                    continue;
                }
                // After a ':' line, any deeper width opens a level; otherwise the error is
                // reported and the dangling '{' is closed at once so the braces stay paired.
                if (Open) {
                    if (Width > Indent[Top]) {
                        Top++;
                        Indent[Top] = Width;
                    } else {
                        ET.WriteLineError(0, n, "此处应有缩进的语句块");
                        Lines[Last] += " }";
                    }
                }
                // With widths [0, 4, 8] and a line at width 4, one level is popped and one '}' is
                // added.
                while (Width < Indent[Top]) {
                    Top--;
                    Lines[Last] += " }";
                }
                // A width between levels, such as 2 after [0], leaves a mismatch that is reported,
                // but conversion goes on.
                if (Width != Indent[Top]) {
                    ET.WriteLineError(0, n, "缩进错误");
                }
                Open = Line.EndsWith(":");
                Lines[n] = Line + (Open ? " {" : " ;");
                Last = n;
            }
            // When there are no statements, Last is -1, but Open is false and Top is 0, so
            // Lines[-1] is never touched.
            if (Open) {
                ET.WriteLineError(0, Last, "此处应有缩进的语句块");
                Lines[Last] += " }";
            }
            for (; Top > 0; Top--) {
                Lines[Last] += " }";
            }
            return String.Join("\n", Lines);
        }

        // 去掉字符串以外的 # 注释
        static string CutComment(string Line) {
            // Inside quotes, a backslash skips the next character, so '\'' does not end the
            // string. An unclosed quote keeps the rest of the line.
            char Quote = '\0';
            for (int k = 0; k < Line.Length; k++) {
                if (Quote != '\0') {
                    if (Line[k] == '\\') {
                        k++;
                    } else if (Line[k] == Quote) {
                        Quote = '\0';
                    }
                } else if (Line[k] == '\'' || Line[k] == '"') {
                    Quote = Line[k];
                } else if (Line[k] == '#') {
                    return Line.Remove(k);
                }
            }
            return Line;
        }
    }
}
