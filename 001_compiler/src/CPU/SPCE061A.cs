/*
 * Rewrites SPCE061A assembly text into a normalized token form. The text is lowercased, commas and
 * colons are padded with spaces, and comments and extra spaces are removed. Label definitions and
 * .org lines update the shared label table and Address, and produce no output. Each .dw line
 * expands to one line per word. In every other line, numbers are replaced by ?n placeholders, with
 * their digits appended after backslashes. LoadFile must be called before Assemble, because it
 * runs spce061aLabel.Init, and Assemble resets the label count and Address before each pass.
 */
using n_spce061aLabel;
using n_Compiler;
using n_OS;
using System;

namespace n_SPCE061A_Assembler {
    public static class SPCE061A_Assembler {

        // 指令对应的机器码集合
        private static string[][] HEXList;

        // .org 所处一计数地址
        private static int Address;

        // 加载亚编译信息
        public static void LoadFile() {
            // 打开机器码列表
            string Source = i_Compiler.Compiler.OpenCompileFile("compiler" + OS.PATH_S + "CPU" + OS.PATH_S + "SPCE061A" + OS.PATH_S + "hexcode.lst");
            Source = Source.Remove(Source.IndexOf("\n<end>"));
            string[] HexCode = Source.Split('\n');

            // 生成机器码生成"指令/机器码"集合
            HEXList = new string[HexCode.Length][];
            for (int i = 0; i < HexCode.Length; i++) {
                HEXList[i] = HexCode[i].Remove(HexCode[i].IndexOf("<<<<")).Split('\\');
            }

            // 初始化spce061aLabel
            spce061aLabel.Init();
        }

        /// <summary>
        /// SPCE061A版本的汇编器
        /// </summary>
        /// <param name="Source">源代码</param>
        public static string Assemble(string Source) {

            Compiler.CompilingStep(9);
            spce061aLabel.Clear();

            Address = 0;
            Compiler.CompilingStep(10);

            string[] Out = Standard(Source);           
            Source = TurnToCode(Out);

            n_ET.ET.WriteLineError(0, 0, "SPCE061A测试中");

            return null;
        }

        /// <summary>
        /// 统一指令格式
        /// </summary>
        /// <param name="Source"></param>
        /// <returns>每行指令的数组</returns>
        private static string[] Standard(string Source) {

            Source = Source.ToLower();
            // Padding commas and colons makes them separate words, so a label definition "start:"
            // becomes "start :" and is later recognised by its trailing colon.
            Source = Source.Replace(",", " , ");
            Source = Source.Replace(":", " : ");
            Source = Source.Replace('\t', ' ');
            return Source.Split('\n');
        }

        /// <summary>
        /// 将每行指令中的数字全部替换为"?n",并将其用":..."的方式为其标号
        /// </summary>
        /// <param name="Line"></param>
        /// <returns>一行无注释、数字字符、片段结构的代码</returns>
        private static string TurnToCode(string[] Line) {

            string Out = "";

            for (int i = 0; i < Line.Length; i++) {

                string Sentence = Line[i];

                // The line is cut at "//" first and then at ";". Lines left empty after trimming
                // are skipped.
                int CommentIndex = Sentence.IndexOf("//");
                if (CommentIndex != -1) {
                    Sentence = Sentence.Remove(CommentIndex);
                }
                CommentIndex = Sentence.IndexOf(";");
                if (CommentIndex != -1) {
                    Sentence = Sentence.Remove(CommentIndex);
                }

                Sentence = Sentence.Trim(' ');
                if (Sentence == "") {
                    continue;
                }

                Sentence = TrimMultSpace(Sentence);
                Sentence = GetNumberChar(Sentence);
                // Label definitions and .org lines return null and are left out of the output.
                if (Sentence != null) {
                    Out += Sentence + "\n";
                }
            }

            return Out;
        }

        /// <summary>
        /// 获取数字标志，将语句中的数字替换为数字标志，并获取标志后语句
        /// 标志为\\n,标号为?n,\后的为标号描述内容
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private static string GetNumberChar(string line) {

            string Out = "";
            string tail = null;

            bool NextUnSign = true;
            bool LastEquDigit = false;
            int DigitIndex = 0;

            // The label name is the first word, and it is bound to the current Address.
            if (line.EndsWith(":")) {
                string LableName = line.Split(' ')[0];
                spce061aLabel.AddNode(LableName, Address.ToString());
                return null;
            }

            // The operand is evaluated by ConstString.GetValue and must parse as an int, or
            // int.Parse throws.
            if (line.StartsWith(".org ")) {
                string temp = line.Split(' ')[1];
                string temp2 = null;

                Address = int.Parse(n_ConstString.ConstString.GetValue(ref temp2, temp, 0));
                return null;                
            }

            if (line.StartsWith(".dw ")) {
                return SwitchData(line);
            }

            string Lable = "";
            bool HaveLable = false;
            // For jumps and calls, the last word is the target label. It is cut off before the
            // digit scan and then added as one more placeholder, so "goto loop" becomes "goto
            // ?0\loop".
            if (isLabelSentence(line)) {                
                HaveLable = true;
                int LastBlank = line.LastIndexOf(' ');
                Lable = line.Remove(0, LastBlank + 1);
                line = line.Remove(LastBlank + 1);
            }

            // Example: "mov r1 , 0x1f" gives "mov r?0 , ?1\1\0x1f". A digit starts a new
            // placeholder only after a non-digit. After a digit, the letters x and a to f are
            // taken into the number's text rather than Out. tail starts as null, and a line with
            // no digits returns just Out.
            for (int i = 0; i < line.Length; i++) {

                if (LastEquDigit && (line[i] == 'b' || line[i] == 'x' || line[i] == 'a' || line[i] == 'b' || line[i] == 'c' || line[i] == 'd' || line[i] == 'e' || line[i] == 'f')) {
                    tail += line[i];
                    LastEquDigit = true;
                    continue;
                }

                if (line[i] < '0' || line[i] > '9') {
                    Out += line[i];
                    NextUnSign = true;
                    LastEquDigit = false;
                    continue;
                }

                if (NextUnSign) {
                    tail += "\\";
                    Out += "?" + DigitIndex;
                    DigitIndex++;
                    NextUnSign = false;
                }

                tail += line[i];
                LastEquDigit = true;
            }

            if (HaveLable) {
                Out += "?" + DigitIndex;
                tail += "\\" + Lable;
            }

            return Out + tail;
        }

        /// <summary>
        /// 解析.dw语句
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private static string SwitchData(string line) {

            string Out = "";

            // Drops the ".dw " prefix. Each comma-separated item becomes ".dw <address>
            // (16:<item>)", so ".dw 1 , 2" at address 0 yields lines for addresses 0 and 1, and
            // Address ends at 2.
            line = line.Remove(0, 4);
            string[] Data = line.Split(',');

            for (int i = 0; i < Data.Length; i++) {
                Out += ".dw " + Address + " (16:" + Data[i].Trim(' ') + ")\n";
                Address++;
            }

            return Out.Trim('\n');
        }

        /// <summary>
        /// 判断该语句是否是标号语句
        /// </summary>
        /// <param name="line"></param>
        private static bool isLabelSentence(string line) {

            // Since Standard lowercases everything, only lowercase mnemonics followed by a space
            // are matched here.
            if (line.StartsWith("goto ") || line.StartsWith("call ") || line.StartsWith("jb ") || line.StartsWith("jnae ") || line.StartsWith("jna ") || line.StartsWith("jbe ") || line.StartsWith("jnb ") || line.StartsWith("ja ") || line.StartsWith("jnbe ") || line.StartsWith("jae ") || line.StartsWith("jnge ") || line.StartsWith("jl ") || line.StartsWith("jng ") || line.StartsWith("jnl ") || line.StartsWith("jle ") || line.StartsWith("jnle ") || line.StartsWith("jg ") || line.StartsWith("jge ") || line.StartsWith("jvc ") || line.StartsWith("jvs ") || line.StartsWith("jcc ") || line.StartsWith("jcs ") || line.StartsWith("jsc ") || line.StartsWith("jss ") || line.StartsWith("jnz ") || line.StartsWith("jz ") || line.StartsWith("jmi ") || line.StartsWith("jpl ") || line.StartsWith("je ") || line.StartsWith("jne ")) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 将多空白变为单空白
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private static string TrimMultSpace(string line) {

            string Out = "";
            // Starting with NextSpace true drops leading spaces; each later run of spaces shrinks
            // to one.
            bool NextSpace = true;

            for (int i = 0; i < line.Length; i++) {
                if (line[i] != ' ') {
                    Out += line[i];
                    NextSpace = false;
                }
                else {
                    if (NextSpace) {
                        continue;
                    }
                    Out += " ";
                    NextSpace = true;
                }
            }

            return Out;
        }
    }
}
