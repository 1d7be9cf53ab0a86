/*
 * Converts VM assembly text, one instruction per line with jump targets already given as line
 * numbers, into a byte array and a printable listing. SetInsList loads the opcode table on first
 * use and then makes two passes over the lines. The first pass sizes every line and records its
 * byte address. The second writes opcodes and little-endian operands, turning line-number operands
 * into those byte addresses. The bytes stay in the static ByteCodeList and BCLength, and errors go
 * to ET.
 */
using System;
using System.Collections.Generic;

using n_OS;
using n_ET;

namespace n_Decode
{
    //虚拟机指令解码器: 把VM汇编(标号已替换为指令行号)转换为字节码
    //每条指令: 1字节操作码 + COM.GotoByteNumber字节操作数(低位在前), 共4字节;
    //码表中长度为8的指令: 操作码 + 3个空字节 + 4字节立即数
    public static class Decode
    {
        /// <summary>
        /// Filled by SetInsList; BCLength is the write position inside it during the second pass.
        /// </summary>
        public static byte[] ByteCodeList;
        public static int BCLength;

        //助记符 -> 操作码, 指令长度
        private static Dictionary<string, int[]> CodeTable = null;

        //读取码表 compiler\CPU\VM\hexcode.lst: HEX码\助记符\指令长度\ELP名称<<<<注释
        private static void LoadFile()
        {
            CodeTable = new Dictionary<string, int[]>();
            string fContent = i_Compiler.Compiler.OpenCompileFile("compiler" + OS.PATH_S + "CPU" + OS.PATH_S + "VM" + OS.PATH_S + "hexcode.lst");
            // Text after a line "<end>" is dropped. Each remaining line is split on '\' into a hex
            // opcode, a mnemonic and a length, and a repeated mnemonic keeps its last entry.
            fContent = fContent.Remove(fContent.IndexOf("\n<end>"));
            string[] Lines = fContent.Split('\n');
            for (int i = 0; i < Lines.Length; i++)
            {
                string[] Cut = Lines[i].Remove(Lines[i].IndexOf("<<<<")).Split('\\');
                CodeTable[Cut[1]] = new int[] { Convert.ToInt32(Cut[0], 16), int.Parse(Cut[2]) };
            }
        }

        //操作数是指令行号的指令(由VM_Assembler替换过标号)
        private static bool isLineOperand(string Name)
        {
            // Only these instructions take line-number operands; every other operand is written as
            // a plain number.
            return Name == "跳转" || Name == "函数调用"
                || Name.StartsWith("肯定跳转_") || Name.StartsWith("否定跳转_") || Name.StartsWith("跳转递减_")
                || Name.StartsWith("函数地址_") || Name.StartsWith("标签地址_");
        }

        //获取一行的字节数
        private static int GetLength(string[] Cut, int Address, int Line)
        {
            if (Cut[0] == "CODE")
            {
                // A CODE line takes one byte per comma-separated value.
                return Cut[1].Split(',').Length;
            }
            if (Cut[0] == "指令对齐")
            {
                // Pads to the next multiple of 4: at address 6 it adds (4-2)%4 = 2 bytes, and at
                // address 8 it adds 0.
                return (4 - Address % 4) % 4;
            }
            int[] Code;
            if (!CodeTable.TryGetValue(Cut[0], out Code))
            {
                // An unknown mnemonic is reported and counts as zero bytes, so sizing continues
                // for the later lines.
                ET.WriteLineError(0, Line, "<Decode> 未知的虚拟机指令: " + Cut[0]);
                return 0;
            }
            return Code[1];
        }

        public static string SetInsList(string Source)
        {
            if (CodeTable == null)
            {
                LoadFile();
            }
            // Trailing newlines are dropped so no empty last line is formed; i in the ET messages
            // is this zero-based line index.
            string[] Lines = Source.TrimEnd('\n').Split('\n');
            string[][] Cuts = new string[Lines.Length][];

            //第一遍: 计算每行指令的字节地址
            int[] LineAddr = new int[Lines.Length + 1];
            int Address = 0;
            for (int i = 0; i < Lines.Length; i++)
            {
                Cuts[i] = Lines[i].Trim(' ').Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                LineAddr[i] = Address;
                if (Cuts[i].Length != 0)
                {
                    Address += GetLength(Cuts[i], Address, i);
                }
            }
            // The extra entry holds the total length, so a jump to line Lines.Length, just past
            // the last line, resolves to the end of the code.
            LineAddr[Lines.Length] = Address;
            // If the sizing pass reported errors, no bytes are generated and null is returned.
            if (ET.isErrors())
            {
                return null;
            }

            //第二遍: 生成字节码
            ByteCodeList = new byte[Address];
            BCLength = 0;
            System.Text.StringBuilder Result = new System.Text.StringBuilder("");
            for (int i = 0; i < Lines.Length; i++)
            {
                string[] Cut = Cuts[i];
                if (Cut.Length == 0)
                {
                    continue;
                }
                int Start = BCLength;
                if (Cut[0] == "CODE")
                {
                    string[] Data = Cut[1].Split(',');
                    for (int j = 0; j < Data.Length; j++)
                    {
                        // Each value is parsed as long and only its low byte is kept, so 300 is
                        // written as 44.
                        ByteCodeList[BCLength++] = (byte)long.Parse(Data[j]);
                    }
                }
                else if (Cut[0] == "指令对齐")
                {
                    // Padding bytes are skipped rather than written, so they keep the zero that a
                    // new byte array starts with.
                    BCLength = LineAddr[i + 1];
                }
                else
                {
                    int[] Code = CodeTable[Cut[0]];
                    // Zero-length instructions emit nothing and get no listing line.
                    if (Code[1] == 0)
                    {
                        continue;
                    }
                    long Value = 0;
                    if (Cut.Length > 2)
                    {
                        ET.WriteLineError(0, i, "<Decode> 指令的操作数过多: " + Lines[i]);
                        continue;
                    }
                    if (Cut.Length == 2)
                    {
                        if (!long.TryParse(Cut[1], out Value))
                        {
                            ET.WriteLineError(0, i, "<Decode> 无效的操作数: " + Lines[i]);
                            continue;
                        }
                        if (isLineOperand(Cut[0]))
                        {
                            if (Value < 0 || Value > Lines.Length)
                            {
                                ET.WriteLineError(0, i, "<Decode> 无效的跳转目标: " + Lines[i]);
                                continue;
                            }
                            Value = LineAddr[Value];
                        }
                    }
                    ByteCodeList[BCLength] = (byte)Code[0];
                    // Eight-byte instructions leave bytes 1-3 at zero and put the 32-bit value,
                    // low byte first, in bytes 4-7.
                    if (Code[1] == 8)
                    {
                        for (int j = 0; j < 4; j++)
                        {
                            ByteCodeList[BCLength + 4 + j] = (byte)(Value >> (8 * j));
                        }
                    }
                    else
                    {
                        // Other instructions take up to COM.GotoByteNumber operand bytes, low byte
                        // first, and never more than the instruction length minus the opcode byte.
                        for (int j = 0; j < n_VCODE.COM.GotoByteNumber && j + 1 < Code[1]; j++)
                        {
                            ByteCodeList[BCLength + 1 + j] = (byte)(Value >> (8 * j));
                        }
                    }
                    BCLength += Code[1];
                }
                //列表: 地址 字节码 ; 源指令
                if (BCLength > Start) Result.Append(Start.ToString("X4") + " " + BitConverter.ToString(ByteCodeList, Start, BCLength - Start).Replace("-", " ") + " ; " + Lines[i] + "\n");
            }
            return Result.ToString();
        }
    }
}
