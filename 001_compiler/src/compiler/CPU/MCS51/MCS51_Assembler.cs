/*
 * Translates 8051-style assembly (mnemonics such as ljmp, movx, djnz) into Intel HEX records
 * through four text passes run in a fixed order. SwitchDirect strips comments, applies equ
 * substitutions and looks each line up in the table LoadFile read. AddAddress gives each
 * instruction its address and records labels in ASMLabel. SwitchOffsetAddress resolves label
 * references, so a jump may name a label defined later. SwitchRecord packs the bytes into records.
 * LoadFile must run first, and each run resets EQU, ASMLabel and ET, which the passes then share.
 */
using n_ASMLabel;
using n_Compiler;
using n_ET;
using n_HEXToDEC;
using n_Number;
using n_OS;
using n_EQU;
using i_Compiler;
using System.Collections.Generic;

namespace n_MCS51_Assembler
{
    public static class MCS51_Assembler
    {
        //机器码替换值列表
        private static string[][] HEXList;
        //汇编程序行数
        private static int CLine;

        //从文件中读入机器码指令转换列表
        public static void LoadFile()
        {
            // The label table is allocated here, so ASMLabel can be used only after LoadFile has
            // run.
            ASMLabel.Init();
            string Source = i_Compiler.Compiler.OpenCompileFile("compiler" + OS.PATH_S + "CPU" + OS.PATH_S + "MCS51" + OS.PATH_S + "hexcode.lst");
            // The file must contain the "\n<end>" marker, because IndexOf returning -1 would make
            // Remove throw.
            Source = Source.Remove(Source.IndexOf("\n<end>"));
            string[] Segment = Source.Split('\n');
            HEXList = new string[Segment.Length][];
            for (int i = 0; i < Segment.Length; i++)
            {
                // The text from "<<<<" to the end of each line is cut off before splitting, so
                // every table line needs that marker.
                HEXList[i] = Segment[i].Remove(Segment[i].IndexOf("<<<<")).Split('\\');
            }
        }

        //汇编12和24位机器的汇编程序
        public static string Assemble(string Source)
        {
            n_Compiler.Compiler.CompilingStep(9);//显示编译进度: 汇编
            // The shared tables are reset first so that names and labels from a previous run
            // cannot match in this one.
            ET.Clear();
            EQU.Reset();
            ASMLabel.Clear();

            n_Compiler.Compiler.CompilingStep(10);//显示编译进度: 转换助记符
            // Each pass parses the previous pass's format: "index, tab, text" lines, then "line
            // address hex" lines, then bare hex lines, then HEX records. Reordering the passes
            // breaks that parsing.
            Source = SwitchDirect(Source);
            Source = AddAddress(Source);
            Source = SwitchOffsetAddress(Source);
            Source = SwitchRecord(Source);
            return Source;
        }

        //只做检查
        public static void Check(string Source)
        {
            // Runs the same passes as Assemble, without the progress steps, and discards the
            // result, so only the effects on ET, EQU and ASMLabel remain.
            ET.Clear();
            EQU.Reset();
            ASMLabel.Clear();

            Source = SwitchDirect(Source);
            Source = AddAddress(Source);
            Source = SwitchOffsetAddress(Source);
            Source = SwitchRecord(Source);
        }

        //转换机器码，使其符合Intel16进制标准
        private static string SwitchRecord(string Source)
        {
            //先处理掉原来的格式,合并所有行
            string Code = string.Join("", Source.Trim('\n').Split('\n'));

            //按照16字节每行转换
            string MC = "";
            // Code holds two hex characters per byte. A record closes every 32 characters (16
            // bytes) or at the last character, so 40 characters give a 16-byte record at address
            // 0000 and a 4-byte record at address 0010.
            string Temp = "";
            // Addresses start at 0 and run contiguously because AddAddress filled org gaps with FF
            // bytes. The next record's address is therefore half the number of characters already
            // emitted.
            int Address = 0;
            for (int i = 0; i < Code.Length; i++)
            {
                Temp = Temp + Code[i];
                if (i == Code.Length - 1 || i % 32 == 31)
                {//剩余的指令不够16字节，或正好是16字节
                    // A record is a count byte, a two-byte address, record type 00 and the data.
                    // The checksum covers exactly these bytes. Count and address are passed as
                    // decimal strings, which Number turns into hex.
                    string Record = Number.GetByteValue((Temp.Length / 2).ToString(), 0) + Number.GetDoubleValue(Address.ToString(), 0) + "00" + Temp;
                    MC = MC + ":" + Record + GetCheckSum(Record) + "\n";
                    Temp = "";
                    Address = i + 1;
                    Address /= 2;
                }
            }
            // The fixed end-of-file record closes the output; for empty input it is the only line.
            MC = MC + ":00000001FF\n";
            return MC;
        }

        //获取校验和
        private static string GetCheckSum(string number)
        {
            // Adds the record's bytes modulo 256 and returns the two's complement, so all bytes
            // plus the checksum sum to 0 mod 256. For bytes 01 and 02 the sum is 3 and the result
            // is 253, written FD. The input must have an even length.
            int Sum = 0;
            for (int i = 0; i < number.Length; i = i + 2)
            {
                Sum = Sum + HEXToDEC.GetDecValue(number[i].ToString() + number[i + 1].ToString());
                Sum %= 256;
            }
            Sum = 256 - Sum;//取补码
            // A zero sum would give 256, which does not fit in a byte.
            if (Sum == 256)
            {//补码为0
                Sum = 0;
            }
            return Number.GetByteValue(Sum.ToString(), 0);
        }

        //将程序中的相对地址转换为实际的偏移地址
        private static string SwitchOffsetAddress(string Source)
        {
            // Takes "line address hex" lines from AddAddress and keeps only the hex. Each $label
            // reference is replaced by either an absolute address or a relative offset.
            string MC = "";
            string[] Segment = Source.Trim('\n').Split('\n');
            for (int i = 0; i < Segment.Length; i++)
            {
                if (Segment[i] == "")
                {
                    continue;
                }
                //去除行号字段
                string[] OneLine = Segment[i].Split(' ');
                int Line = int.Parse(OneLine[0]);
                int CurrentAddr = int.Parse(OneLine[1]);
                // An address above 65535 ends the pass with an empty result, which drops every
                // line produced so far.
                if (CurrentAddr > 65535)
                {
                    ET.WriteLineError(0, Line, "机器码超出64K");
                    return "";
                }
                if (OneLine[2].IndexOf("$") == -1)
                {//不需要进行偏移地址的转换
                    MC = MC + OneLine[2] + "\n";
                    continue;
                }
                //分离出指令结构中偏移量标号之前的指令部分以及标号
                string Inst = OneLine[2].Split('$')[0];
                string Mark = OneLine[2].Split('$')[1];
                int TargetAddr = ASMLabel.GetValue(Mark);
                // After the error the line is left out of the output, while later lines keep the
                // addresses AddAddress already gave them.
                if (TargetAddr == -1)
                {//未出现的标号
                    ET.WriteLineError(0, Line, "未定义的标号: " + Mark);
                }
                else if (Inst == "02" || Inst == "12" || Inst == "90")//ljmp、lcall、mov dptr
                {//不需要计算偏移量直接替换地址
                    // These three forms take the label's full address as two bytes, matching the 3
                    // bytes AddAddress reserved for them.
                    MC = MC + Inst + Number.GetDoubleValue(TargetAddr.ToString(), Line) + "\n";
                }
                else
                {//计算偏移量
                    // The length passed is the prefix bytes plus one offset byte, the same size
                    // AddAddress counted for this line.
                    string OffsetAddress = GetOffsetAddress(CurrentAddr, TargetAddr, Inst.Length / 2 + 1, Line);
                    MC = MC + Inst + OffsetAddress + "\n";
                }
            }
            return MC;
        }

        //获取单字节偏移量
        //OperLength为包含偏移量的指令长度,单位: 字节
        private static string GetOffsetAddress(int CurrentAddr, int TargetAddr, int OperLength, int Line)
        {
            // The offset is measured from the address after the instruction. A 2-byte instruction
            // at 16 that jumps to 10 gives 10 - 16 - 2 = -8.
            int ResultAddr = TargetAddr - CurrentAddr - OperLength;
            // Only -128 to 127 fits in one signed byte. Outside that range the error is written
            // and an empty string returned, so the line is emitted without its offset byte.
            if (ResultAddr < -128 || ResultAddr > 127)
            {//无法跳转
                ET.WriteLineError(0, Line, "跳转范围过大: " + ResultAddr);
                return "";
            }
            // Negative offsets are stored as two's complement bytes, so -8 becomes 248, written
            // F8.
            if (ResultAddr < 0)
            {
                ResultAddr = 256 + ResultAddr;
            }
            return Number.GetByteValue(ResultAddr.ToString(), Line);
        }

        //为每条指令添加实际地址标记
        private static string AddAddress(string Source)
        {
            // Turns "index, tab, text" lines into "line address hex" lines, where the address is a
            // running byte count. Labels produce no output line but are stored in ASMLabel at the
            // current address.
            string MC = "";
            int CurrentAddr = 0;
            string[] Segment = Source.Trim('\n').Split('\n');
            for (int i = 0; i < Segment.Length; i++)
            {
                string[] OneLine = Segment[i].Split('\t');
                int Line = int.Parse(OneLine[0]);
                // Labels and org must be tested before the backslash check further down, because
                // their text also contains a backslash.
                if (OneLine[1].EndsWith(":\\"))
                {//是一个标号
                    string Name = OneLine[1].Remove(OneLine[1].Length - 2);
                    // For a duplicate name, the error is written and the first address is kept.
                    if (ASMLabel.GetValue(Name) != -1)
                    {
                        ET.WriteLineError(0, Line, "已经定义的标号: " + Name);
                    }
                    else if (!isIdentifier(Name))
                    {//判断标号的合法性
                        ET.WriteLineError(0, Line, "标号中有非法字符: " + Name);
                    }
                    else
                    {//插入到标号节点集
                        ASMLabel.AddNode(Name, CurrentAddr.ToString());
                    }
                }
                else if (OneLine[1].StartsWith("org *d\\"))
                {
                    // When no table row matches, SwitchDirect leaves org as four hex digits after
                    // the backslash. For example, org 1000h arrives as "org *d\1000" and is read
                    // here as 4096.
                    int Addr = HEXToDEC.GetDecValue(OneLine[1].Split('\\')[1]);
                    if (Addr < CurrentAddr)
                    {
                        ET.WriteLineError(0, Line, "org指令指定的地址无效: " + Addr);
                    }
                    // The gap up to the org address is filled with FF bytes, one output line per
                    // byte, which keeps addresses contiguous for SwitchRecord. An address below
                    // the current one adds nothing after its error.
                    for (; CurrentAddr < Addr; CurrentAddr++)
                    {
                        MC = MC + Line + " " + CurrentAddr + " FF\n";
                    }
                }
                else if (OneLine[1].IndexOf("\\") != -1)
                {//有\号代表不是伪指令
                    ET.WriteLineError(0, Line, "未知的指令: " + OneLine[1]);
                }
                else if (OneLine[1].IndexOf("$") != -1)
                {//是需要转换偏移地址的指令
                    // The long forms are an opcode plus a two-byte address, 3 bytes in all. Other
                    // $ forms are their prefix bytes plus one offset byte, so a 4-character prefix
                    // gives 3 bytes.
                    if (OneLine[1].StartsWith("02$") || OneLine[1].StartsWith("12$") || OneLine[1].StartsWith("90$"))
                    {//ljmp、lcall、mov dptr
                        MC = MC + Line + " " + CurrentAddr + " " + OneLine[1] + "\n";
                        CurrentAddr += 3;
                    }
                    else
                    {
                        MC = MC + Line + " " + CurrentAddr + " " + OneLine[1] + "\n";
                        CurrentAddr += OneLine[1].Split('$')[0].Length / 2 + 1;
                    }
                }
                else
                {
                    MC = MC + Line + " " + CurrentAddr + " " + OneLine[1] + "\n";
                    // Plain hex text counts two characters per byte.
                    CurrentAddr += OneLine[1].Length / 2;
                }
            }
            return MC;
        }

        //转换三地址码话指令的实际操作，并处理数字
        private static string SwitchDirect(string Source)
        {
            // Emits one "index, tab, text" line per instruction and one per label. The index is
            // the line's position in the source, so later errors can name that line.
            string HEXSource = "";
            //格式化题预处理
            Source = Source.Replace(",", " , ");
            Source = Source.Replace("/", " / ");
            Source = Source.Replace("\t", " ");
            Source = Source.ToLower();
            //处理备注和转换
            string[] Segment = Source.Trim('\n').Split('\n');
            for (int i = 0; i < Segment.Length; i++)
            {
                CLine = i;
                string OneLine = Segment[i];
                //删除备注
                int Pos = OneLine.IndexOf(";");
                if (Pos != -1)
                {
                    OneLine = OneLine.Remove(Pos);
                }
                if (OneLine == "")
                {//空行
                    continue;
                }
                //处理标号
                if ((OneLine.IndexOf(":") != -1) && !OneLine.TrimEnd(' ').EndsWith(":"))
                {//跳转地址标号
                    // The split is at the last colon: everything before it becomes the label name
                    // and everything after it the instruction.
                    Pos = OneLine.LastIndexOf(":");
                    HEXSource = HEXSource + i + "\t" + OneLine.Remove(Pos) + ":\\\n";
                    //删除标号
                    OneLine = OneLine.Remove(0, Pos + 1);
                }
                // TurnLine returns an empty string for blank text, for equ definitions and after
                // its own errors. Such lines produce no instruction output.
                OneLine = TurnLine(OneLine);
                if (OneLine == "")
                {//空行
                    continue;
                }
                // SearchHEXList returns an empty string only when a table row's placeholder count
                // differs from the number of parameters.
                OneLine = SearchHEXList(OneLine);
                if (OneLine == "")
                {
                    continue;
                }
                HEXSource = HEXSource + i + "\t" + OneLine + "\n";
            }
            return HEXSource;
        }

        //处理空白符,统一格式
        private static string TurnLine(string Source)
        {
            // Turns one line into "pattern\params". Operands are replaced by the placeholders *rn,
            // *@ri, *d or *n and their values collected in order. For example, "mov a , #10"
            // becomes "mov a , *n\0A".
            string[] Segment = Source.Split(' ');
            //去除多余的空格
            int Num = 0;
            for (int i = 0; i < Segment.Length; i++)
            {
                if (Segment[i] != "")
                {
                    Segment[Num] = Segment[i];
                    Num++;
                }
            }
            if (Num == 0)
            {//空行
                return "";
            }
            string[] Code = new string[Num];
            for (int i = 0; i < Num; i++)
            {
                Code[i] = Segment[i];
            }
            // An equ line only stores the name and its value text as written, producing no output.
            // The value is substituted wherever the name is used later.
            if (Code.Length == 3 && Code[1] == "equ")
            {//equ伪指令 <标号> equ (标号 | 常数 | 代表常数的定义)
                if (EQU.GetValue(Code[0]) != null)
                {
                    ET.WriteLineError(0, CLine, "符号已经定义: " + Code[0]);
                    return "";
                }
                EQU.AddNode(Code[0], Code[2]);
                return "";
            }
            bool CanRep = false;
            // Substitution repeats until a full sweep changes nothing, and each token follows its
            // chain of names to the end. Seen catches a chain that returns to a name it already
            // visited, such as a equ b together with b equ a.
            while (!CanRep)
            {//循环替换直到不能替换为止
                CanRep = true;
                for (int i = 0; i < Code.Length; i++)
                {
                    string find = EQU.GetValue(Code[i]);
                    //EQU只支持原格替换，不支持常量的运算
                    HashSet<string> Seen = new HashSet<string>();
                    while (find != null)
                    {
                        if (!Seen.Add(Code[i]))
                        {
                            ET.WriteLineError(0, CLine, "符号循环定义: " + Code[i]);
                            return "";
                        }
                        Code[i] = find;
                        CanRep = false;
                        find = EQU.GetValue(Code[i]);
                    }
                }
            }
            // db and dw skip the pattern lookup. The values at odd token positions are converted
            // and concatenated, with a comma required between them, so "db 1 , 2" becomes "*db
            // 0102".
            if (Code[0] == "db" || Code[0] == "dw")
            {//不定长度的数据存储区指令
                if (Code[0] == "db")
                {
                    string rst = "*db ";
                    for (int i = 1; i < Code.Length; i += 2)
                    {
                        if (i != 1 && Code[i - 1] != ",")
                        {//语句格式错
                            ET.WriteLineError(0, CLine, "db指令的格式不对: " + Source);
                            return "";
                        }
                        rst += Number.GetByteValue(Code[i], CLine);
                    }
                    return rst;
                }
                else
                {
                    string rst = "*dw ";
                    for (int i = 1; i < Code.Length; i += 2)
                    {
                        if (i != 1 && Code[i - 1] != ",")
                        {//语句格式错
                            ET.WriteLineError(0, CLine, "dw指令的格式不对: " + Source);
                            return "";
                        }
                        rst += Number.GetDoubleValue(Code[i], CLine);
                    }
                    return rst;
                }
            }
            // Para collects one value per replaced operand, left to right. SearchHEXList pairs
            // these values by position with the row's placeholders.
            string Para = "";
            for (int i = 0; i < Code.Length; i++)
            {
                // Each register maps to one hex digit from GetRnCode, for example r3 to B, which
                // the table template inserts.
                if (Code[i] == "r0" || Code[i] == "r1" || Code[i] == "r2" || Code[i] == "r3" || Code[i] == "r4" || Code[i] == "r5" || Code[i] == "r6" || Code[i] == "r7")
                {//8位寄存器
                    Para = Para + GetRnCode(Code[i]) + " ";
                    Code[i] = "*rn";
                    continue;
                }
                if (Code[i] == "@r0" || Code[i] == "@r1")
                {//寻址寄存器
                    // The digit for @r0 and @r1 depends on whether the mnemonic is movx.
                    if (Code[0] == "movx")
                    {
                        if (Code[i] == "@r0")
                        {
                            Para += "2 ";
                        }
                        else
                        {
                            Para += "3 ";
                        }
                    }
                    else
                    {
                        if (Code[i] == "@r0")
                        {
                            Para += "6 ";
                        }
                        else
                        {
                            Para += "7 ";
                        }
                    }
                    Code[i] = "*@ri";
                    continue;
                }
                if (StartsWithDigital(Code[i]))
                {//以数字开始，是一个直接的常量
                    // A bare number after ljmp, lcall or org is a full 16-bit address; every other
                    // direct number must fit in one byte.
                    if (Code[0] == "ljmp" && Code.Length == 2 || Code[0] == "lcall" && Code.Length == 2 || Code[0] == "org" && Code.Length == 2)
                    {//ljmp一直是双字节
                        Para = Para + Number.GetDoubleValue(Code[i], CLine) + " ";
                    }
                    else
                    {
                        Para = Para + Number.GetByteValue(Code[i], CLine) + " ";
                    }
                    Code[i] = "*d";
                    continue;
                }
                if (Code[i].StartsWith("#") && StartsWithDigital(Code[i].Remove(0, 1)))
                {//以'#'开始，是一个立即数
                    Code[i] = Code[i].Remove(0, 1);//去除'#'
                    // Only "mov dptr , #n" takes a two-byte immediate; its four tokens are mov,
                    // dptr, the comma and the value.
                    if (Code[0] == "mov" && Code.Length == 4 && Code[1] == "dptr")
                    {//mov dptr 双字节
                        Para = Para + Number.GetDoubleValue(Code[i], CLine) + " ";
                    }
                    else
                    {
                        Para = Para + Number.GetByteValue(Code[i], CLine) + " ";
                    }
                    Code[i] = "*n";
                    continue;
                }
            }
            // A jump operand that is still not a placeholder is a label name. It is carried as
            // $name in the parameter list, so that the substituted hex text holds it for
            // AddAddress and SwitchOffsetAddress.
            if (Code.Length == 2 && !Code[1].StartsWith("*") && (Code[0] == "ljmp" || Code[0] == "lcall" || Code[0] == "sjmp" || Code[0] == "jz" || Code[0] == "jnz" || Code[0] == "jc" || Code[0] == "jnc"))
            {//带有跳转地址标号的指令,用标号替换掉标号的机器码
                Para = Para + "$" + Code[1];
                Code[1] = "*d";
            }
            // A # followed by a non-digit is a label whose address is loaded into dptr; it is
            // resolved later like the jumps.
            if (Code.Length == 4 && !Code[3].StartsWith("*") && Code[0] == "mov" && Code[1] == "dptr" && Code[2] == "," && Code[3].StartsWith("#"))
            {//带有标号地址的mov dptr指令
                Para = Para + "$" + Code[3].Remove(0, 1);
                Code[3] = "*n";
            }
            // For jb, jnb, jbc and djnz, the label is the fourth token, after the bit or register
            // and a comma.
            if (Code.Length == 4 && !Code[3].StartsWith("*") && (Code[0] == "jb" || Code[0] == "jnb" || Code[0] == "jbc" || Code[0] == "djnz"))
            {//带有跳转地址标号的指令,用标号替换掉标号的机器码
                Para = Para + "$" + Code[3];
                Code[3] = "*d";
            }
            // cjne has two operands and two commas before the label, so the label is the sixth
            // token.
            if (Code.Length == 6 && !Code[5].StartsWith("*") && Code[0] == "cjne")
            {
                Para = Para + "$" + Code[5];
                Code[5] = "*d";
            }
            return string.Join(" ", Code) + "\\" + Para.Trim(' ');
        }

        //查找替换值列表,转换机器码
        //格式化为: <指令助记符>\<操作> \<替换值1>\<替换值2>\...\$地址
        private static string SearchHEXList(string Source)
        {
            // db and dw lines already carry their data bytes in hex after the space, so they
            // bypass the table.
            if (Source.StartsWith("*db ") || Source.StartsWith("*dw "))
            {
                return Source.Split(' ')[1];
            }
            string[] Segment = Source.Split('\\');
            // The first row whose pattern equals the text before the backslash wins.
            for (int i = 0; i < HEXList.Length; i++)
            {//查表替换
                if (Segment[0] != HEXList[i][0])
                {
                    continue;
                }
                string[] Rep = Segment[1].Split(' ');
                string[] Find = HEXList[i][1].Split(' ');
                string result = HEXList[i][2];//结果列表
                if (Rep.Length != Find.Length)
                {
                    ET.ShowError("系统错误: 机器码替换值列表的长度不等");
                    return "";
                }
                // Splitting an empty string yields one empty element; that is how a row and a line
                // with no parameters are recognised.
                if (Rep.Length == 1 && Rep[0] == "" && Find[0] == "")
                {//为空列表
                    return result;
                }
                for (int j = 0; j < Find.Length; j++)
                {
                    // Every occurrence of each placeholder in the template is replaced, in the
                    // order the row lists them.
                    result = result.Replace(Find[j], Rep[j]);
                }
                return result;
            }
            //无法替换则直接返回源本身
            return Source;
        }

        //取得Rn的机器码
        private static string GetRnCode(string Rn)
        {
            // Returns the digits 8 through F for r0 to r7. Any other name is passed to
            // ET.ShowError and gives 0.
            switch (Rn)
            {
                case "r0":
                    {
                        return "8";
                    }
                case "r1":
                    {
                        return "9";
                    }
                case "r2":
                    {
                        return "A";
                    }
                case "r3":
                    {
                        return "B";
                    }
                case "r4":
                    {
                        return "C";
                    }
                case "r5":
                    {
                        return "D";
                    }
                case "r6":
                    {
                        return "E";
                    }
                case "r7":
                    {
                        return "F";
                    }
            }
            ET.ShowError("系统错误: 未知的寄存器号: " + Rn);
            return "0";
        }

        //判断是否是有效的标识符
        private static bool isIdentifier(string Name)
        {
            // A label must start with a letter, an underscore or any character above 127, and
            // continue with those or digits. An empty name is rejected.
            if (Name.Length == 0 || !isLetter(Name[0]))
            {
                return false;
            }
            for (int i = 1; i < Name.Length; i++)
            {
                if (!isChar(Name[i]))
                {
                    return false;
                }
            }
            return true;
        }

        //判断是否是一个有效的字母
        private static bool isLetter(char c)
        {//字母,下划线,汉字
            if (c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c == '_' || c > 127)
            {
                return true;
            }
            return false;
        }

        //判断是否是标识符中的可选字符
        private static bool isChar(char c)
        {
            return isLetter(c) || c >= '0' && c <= '9';
        }
        private static bool StartsWithDigital(string Name)
        {
            // An empty string does not count as a number, so "#" alone falls through to the label
            // checks.
            return Name.Length > 0 && Name[0] >= '0' && Name[0] <= '9';
        }
    }
}
