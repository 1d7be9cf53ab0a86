/*
 * Builds the final assembly text for each chip by placing startup code, interrupt vectors and a
 * constant-data block around the compiled program, then appending a per-CPU runtime library.
 * LoadFile must run before Pack, because every pack routine except the PC80X86 one appends a
 * library field that only LoadFile fills. Pack walks the chips in order and calls
 * Config.SetChipIndex before each OncePack, so the Config, VdataList, AddressList and Interrupt
 * queries inside refer to that chip. OncePack picks one target routine by CPU name, and each
 * routine converts the shared CodeData segment into its own data directives.
 */
using System;
using System.Collections.Generic;
using System.Text;

using i_Compiler;

using n_OS;
using n_Config;
using n_PyCPUType;
using n_ET;
using n_Interrupt;
using n_CodeData;
using n_AddressList;
using n_VarList;
using n_FunctionList;
using n_VarType;
using n_VdataList;

namespace n_Box
{
    public static class Box
    {
        /// <summary>
        /// Number of vector slots AddInterruptFor_VM writes; its loop stops once this many jump
        /// lines have been written.
        /// </summary>
        private const Int32 IntNumber = 31;

        ////////////////////////////////////////////////////////////////
        // 库组件
        // 所有的品种共用一个底层库  --- 这部分比较简单

        private static string MCS51_Lib;
        /// <summary>
        /// Each library field holds the text of that CPU's asmlink.lst after LoadFile has trimmed
        /// it, and is null until LoadFile runs.
        /// </summary>
        private static string ATMEGA_Lib;
        private static string SPCE061A_Lib;
        private static string CORTEX_M0_Lib;
        private static string PC80X86_Lib;
        private static string VM_Lib;

        // 载入各库函数
        public static void LoadFile()
        {
            // The relative path is built with OS.PATH_S as the separator, so the same code
            // resolves compiler, CPU, MCS51, asmlink.lst on any host.
            MCS51_Lib = Compiler.OpenCompileFile("compiler" + OS.PATH_S + "CPU" + OS.PATH_S + "MCS51" + OS.PATH_S + "asmlink.lst");
            // Everything from the first "\n<end>" onward is cut off, so the file must contain that
            // marker; otherwise IndexOf returns -1 and Remove throws ArgumentOutOfRangeException.
            MCS51_Lib = MCS51_Lib.Remove(MCS51_Lib.IndexOf("\n<end>"));
            // Only leading and trailing '\n' characters are stripped; newlines inside the library
            // text are kept.
            MCS51_Lib = MCS51_Lib.Trim(new char[] { '\n' });

            ATMEGA_Lib = Compiler.OpenCompileFile("compiler" + OS.PATH_S + "CPU" + OS.PATH_S + "ATMEGA" + OS.PATH_S + "asmlink.lst");
            ATMEGA_Lib = ATMEGA_Lib.Remove(ATMEGA_Lib.IndexOf("\n<end>"));
            ATMEGA_Lib = ATMEGA_Lib.Trim(new char[] { '\n' });

            SPCE061A_Lib = Compiler.OpenCompileFile("compiler" + OS.PATH_S + "CPU" + OS.PATH_S + "SPCE061A" + OS.PATH_S + "asmlink.lst");
            SPCE061A_Lib = SPCE061A_Lib.Remove(SPCE061A_Lib.IndexOf("\n<end>"));
            SPCE061A_Lib = SPCE061A_Lib.Trim(new char[] { '\n' });

            CORTEX_M0_Lib = Compiler.OpenCompileFile("compiler" + OS.PATH_S + "CPU" + OS.PATH_S + "CORTEX M0" + OS.PATH_S + "asmlink.lst");
            CORTEX_M0_Lib = CORTEX_M0_Lib.Remove(CORTEX_M0_Lib.IndexOf("\n<end>"));
            CORTEX_M0_Lib = CORTEX_M0_Lib.Trim(new char[] { '\n' });

            // PC80X86 has no library file, and PC80X86_Pack appends this null, which
            // StringBuilder.Append treats as nothing.
            PC80X86_Lib = null;

            VM_Lib = Compiler.OpenCompileFile("compiler" + OS.PATH_S + "CPU" + OS.PATH_S + "VM" + OS.PATH_S + "asmlink.lst");
            VM_Lib = VM_Lib.Remove(VM_Lib.IndexOf("\n<end>"));
            VM_Lib = VM_Lib.Trim(new char[] { '\n' });
        }

        // 依次合并各模块
        public static string[] Pack(string[] Source)
        {
            // The result is sized by Config.ChipNumber while the loop runs over Source.Length, so
            // Source must not be longer than ChipNumber; slots past Source.Length stay null.
            string[] attract_source = new string[Config.ChipNumber];

            for (int i = 0; i < Source.Length; i++)
            {
                // The chip index must be set before OncePack, because GetStartFunction, GetCPU and
                // the per-chip address tables are read inside it.
                Config.SetChipIndex(i);
                attract_source[i] = OncePack(Source[i], i);
            }

            return attract_source;
        }

        // 一次合并各模块
        public static string OncePack(string Program, int ChipIndex)
        {
            //根据配置参数调用相关的函数

            //寻找程序入口函数,并将程序跳转到此函数
            Int32 MainLabel = Config.GetStartFunction();
            // -1 means no start function was linked; the error is recorded and the method still
            // goes on to build a label from it.
            if (MainLabel == -1)
            {
                ET.WriteLineError(0, 0, "在源程序工程中应定义一个连接器指向起始函数(类似C语言中的main函数)");
            }
            // Functions are referenced in the assembly as "f" plus their number, e.g. start
            // function 5 gives label "f5"; interrupt vectors use the same naming.
            string label = "f" + MainLabel;

            // MEGA and MCS families are matched by prefix (e.g. "MEGA2560" goes to ATMEGA_Pack),
            // and the other CPUs must match exactly.
            string CPU_type = Config.GetCPU();
            if ((CPU_type.StartsWith("MEGA"))) { return ATMEGA_Pack(label, Program); }
            else if ((CPU_type.StartsWith("MCS"))) { return MCS51_Pack(label, Program); }
            else if ((CPU_type == "SPCE061A")) { return SPCE061A_Pack(label, Program); }
            else if ((CPU_type == "LPC1114")) { return CORTEX_M0_Pack(label, Program); }
            else if ((CPU_type == "PC80X86")) { return PC80X86_Pack(label, Program); }
            else if ((CPU_type == "VM")) { return VM_Pack(label, Program); }
            else
            {
                // For an unknown CPU the error is shown and null is returned, and Pack stores that
                // null for this chip.
                ET.ShowError("<OncePack> 未知的芯片类型: " + Config.GetCPU());
                return null;
            }
        }

        //加入中断跳转指令  --- 只管合并相关的中断处理型函数 --- 其他类型的函数不理
        private static string MCS51_Pack(string MainLabel, string Program)
        {
            //扫描数据堆栈栈底
            Int32 VIndex = VdataList.GetIndex(VarType.VBase);
            // InitSP is the zone start plus its byte count minus one, e.g. start 48 and 20 bytes
            // give 67; checked makes an int overflow throw OverflowException.
            Int32 DataStackBtm = VdataList.Get(VIndex).StartAddress;
            Int32 DataStackTop = AddressList.Number[VIndex];
            Int32 InitSP = checked(DataStackBtm + DataStackTop - 1);

            StringBuilder source = new StringBuilder("");
            // The reset vector at 0000h jumps past the interrupt vectors to the startup code at
            // _main.
            source.Append("org 0000h\n");
            source.Append("ljmp _main\n");

            // Each used interrupt adds its own "org" and "ljmp" pair here, ahead of the constant
            // data and startup code.
            source.Append(AddInterruptFor_MCS51() + "\n");

            // The constant block and the startup code that follow are placed from this origin
            // onward, after the vector entries above.
            source.Append("org 100\n");

            //添加常量区
            source.Append(Switch_MCS51_CodeData());

            source.Append("_main:\n");
            // RAM clear loop: r0 starts at 0, so the first store writes address 0, and then djnz
            // takes r0 to 255 and counts down, storing to 255 through 1 and leaving the loop when
            // r0 reaches 0.
            source.Append("mov r0,#0\n");
            source.Append("mov a,#0\n");
            source.Append("sysinit:\n");
            source.Append("mov @r0,a\n");
            source.Append("djnz r0,sysinit\n");

            // The stack pointer is set only after the clear loop, and the jump to the start
            // function comes last.
            source.Append("mov sp,#" + InitSP + "\n");
            source.Append("ljmp " + MainLabel + "\n");
            source.Append(Program);
            // Library routines follow the program, and "end" closes the source.
            source.Append(MCS51_Lib + "\n");
            source.Append("end\n");
            return source.ToString();
        }

        //加入中断跳转指令  --- 只管合并相关的中断处理型函数 --- 其他类型的函数不理
        private static string ATMEGA_Pack(string MainLabel, string Program)
        {
            //堆栈栈底 = 静态区  + 中断占用堆栈区

            //扫描堆栈栈底
            int indexsystem = VdataList.GetIndex(VarType.VBase);
            // SpaceTop is the highest static address of the base zone plus the stack bytes
            // interrupts need plus one, e.g. 300 + 10 + 1 = 311.
            int SpaceTop = checked(AddressList.StaticMaxAddr[indexsystem] +
                n_Interrupt.Interrupt.GetStackNumber() + 1);

            // SpaceTop is split into bytes for the ldi immediates, e.g. 311 gives low 55 and high
            // 1.
            long SpaceTopL = SpaceTop % 256;
            long SpaceTopH = SpaceTop / 256;

            //扫描程序空间栈底
            long StackBottom = VdataList.Get(indexsystem).StartAddressConst;//程序空间栈底

            // The stack pointer loaded below comes from the zone's EndAddress, while the clear
            // loop runs from StartAddressConst up to SpaceTop.
            int StackTop = VdataList.Get(indexsystem).EndAddress;//程序空间栈顶

            StringBuilder source = new StringBuilder("");

            //放置启动代码
            source.Append(AddStartCode());

            //增加中断代码
            source.Append(AddInterruptFor_ATMEGA());

            //添加常量区
            if (Config.GetCPU() == "MEGA2560")
            {
                // MEGA2560 gets the higher origin for the constant block and startup code; all
                // other ATMEGA parts use 0x0040.
                source.Append(".org 0x0080\n");
            }
            else
            {
                source.Append(".org 0x0040\n");
            }
            source.Append(Switch_ATMEGA_CodeData());

            //初始化各SRAM区域
            source.Append("fmain:\n");

            // Z (r31:r30) starts at StackBottom, and each pass stores r26 (zero) with
            // post-increment, so bytes from StackBottom up to but not including SpaceTop are
            // cleared; e.g. 256 to 311 clears 55 bytes, and equal bounds clear none.
            source.Append("ldi r31," + (StackBottom / 256) + "\n");
            source.Append("ldi r30," + (StackBottom % 256) + "\n");
            source.Append("ldi r26,0\n");
            source.Append("finit0:\n");
            // The high byte is compared first, and either brne sends control to the store, so the
            // loop exits only when both bytes of Z equal SpaceTop.
            source.Append("cpi r31," + SpaceTopH + "\n");
            source.Append("brne finit1\n");
            source.Append("cpi r30," + SpaceTopL + "\n");
            source.Append("brne finit1\n");

            // Once Z reaches SpaceTop the store is skipped and control goes to finitok.
            source.Append("jmp finitok\n");
            source.Append("finit1:\n");
            source.Append("st z+,r26\n");
            source.Append("jmp finit0\n");

            //进入用户代码区
            source.Append("finitok:\n");

            //初始化SP
            source.Append("ldi r28," + (StackTop % 256) + "\n");
            // I/O addresses 0x3d and 0x3e are the AVR SPL and SPH registers, so the stack pointer
            // becomes StackTop; r28 is only scratch here and is reloaded below.
            source.Append("out 0x3d,r28\n");
            source.Append("ldi r28," + (StackTop / 256) + "\n");
            source.Append("out 0x3e,r28\n");

            //初始化28,29
            source.Append("ldi r28," + SpaceTopL + "\n");
            // When user code starts, the Y pair (r29:r28) holds SpaceTop.
            source.Append("ldi r29," + SpaceTopH + "\n");

            //跳转到main程序区
            source.Append("jmp " + MainLabel + "\n");
            // The program is followed directly by the ATMEGA library text.
            source.Append(Program);

            //连接库模块
            source.Append(ATMEGA_Lib);

            return source.ToString();
        }

        //加入中断跳转指令  --- 只管合并相关的中断处理型函数 --- 其他类型的函数不理
        private static string SPCE061A_Pack(string MainLabel, string Program)
        {
            // This target gets no vector table or origin directive; the constant data comes first,
            // followed by _main.
            StringBuilder source = new StringBuilder("");

            //添加常量区
            source.Append(Switch_SPCE061A_CodeData());

            source.Append("_main:\n");
            // r0 is set to 0x07ff before control passes to the start function.
            source.Append("r0 = 0x07ff\n");
            source.Append("goto " + MainLabel + "\n");
            source.Append(Program + "\n");

            //连接库模块
            source.Append(SPCE061A_Lib);

            return source.ToString();
        }

        //加入中断跳转指令  --- 只管合并相关的中断处理型函数 --- 其他类型的函数不理
        private static string CORTEX_M0_Pack(string MainLabel, string Program)
        {
            // The output uses ARM assembler directives: a stack area, a vector table and a code
            // area whose reset handler branches to the start function. No CodeData constants are
            // emitted for this target.
            StringBuilder source = new StringBuilder("");

            //代码起始
            source.Append("\tEXPORT __initial_sp\n");

            //定义栈
            source.Append("\tAREA STACK, NOINIT, READWRITE, ALIGN=3\n");
            // This reserves 0x200 = 512 bytes, 8-byte aligned because ALIGN=3 means 2^3;
            // __initial_sp is placed after the space, so it marks the top of the stack.
            source.Append("Stack_Mem SPACE 0x00000200\n");
            source.Append("__initial_sp\n");

            //定义向量表
            source.Append("\tAREA RESET, DATA, READONLY\n");
            // The vector table holds only two words: the initial stack pointer and the reset
            // handler address.
            source.Append("__Vectors\n");
            source.Append("\tDCD __initial_sp\n");
            source.Append("\tDCD Reset_Handler\n");

            source.Append("\tAREA |.text|, CODE, READONLY\n");
            source.Append("\tENTRY\n");
            source.Append("Reset_Handler\n");
            source.Append("\tb " + MainLabel + "\n");


            source.Append(Program + "\n");

            //连接库模块
            source.Append(CORTEX_M0_Lib);

            return source.ToString();
        }

        //加入中断跳转指令  --- 只管合并相关的中断处理型函数 --- 其他类型的函数不理
        private static string PC80X86_Pack(string MainLabel, string Program)
        {
            //扫描系统区栈底地址
            Int32 indexsystem = VdataList.GetIndex(VarType.VBase);
            // The offset is the static top plus interrupt stack bytes plus one, raised by 100000,
            // e.g. 500 + 0 + 1 gives 100501; ebx is later set to static_data plus this offset.
            Int32 SystemStackTop = checked(AddressList.StaticMaxAddr[indexsystem] +
                n_Interrupt.Interrupt.GetStackNumber() + 1);
            SystemStackTop = checked(SystemStackTop + 100000);

            StringBuilder source = new StringBuilder("");

            source.Append(".386\n");
            source.Append(".model Flat,stdcall\n");
            source.Append("option casemap:none\n");

            //数据区
            source.Append(".data\n");
            // The constant data always defines const_data0, including when CodeData is empty, so
            // the "lea esi,const_data0" below always has a target.
            source.Append(Switch_PC80X86_CodeData());

            source.Append(".data?\n");
            source.Append("static_data_callback dd 1 dup(?)\n");
            // static_data is a 200000-byte uninitialised block; edi points at its start and ebx
            // points at the computed offset inside it.
            source.Append("static_data db 200000 dup(?)\n");

            source.Append(".code\n");
            source.Append("start:\n");
            //初始化堆栈起始地址
            source.Append("lea edi,static_data\n");
            // esi holds the address of the first constant, and static_data_callback is cleared to
            // 0 before the jump to the start function.
            source.Append("lea esi,const_data0\n");
            source.Append("mov ebx,edi\n");
            source.Append("add ebx," + SystemStackTop + "\n");
            source.Append("mov eax,0\n");
            source.Append("mov static_data_callback,eax\n");
            source.Append("jmp " + MainLabel + "\n");

            // PROTO declarations for interface functions come before the program code.
            source.Append(GetFunctionLink());

            source.Append(Program + "\n");
            // PC80X86_Lib is null, so nothing is appended here.
            source.Append(PC80X86_Lib);
            source.Append("end start\n");
            return source.ToString();
        }

        // 采用简易指令系统
        private static string VM_Pack(string MainLabel, string Program)
        {
            //扫描系统区栈底地址
            Int32 indexsystem = VdataList.GetIndex(VarType.VBase);
            // Stack start = static top of the base zone + interrupt stack bytes + 1, e.g. 120 + 16
            // + 1 = 137, passed to "设置堆栈".
            Int32 SystemStackTop = checked(AddressList.StaticMaxAddr[indexsystem] +
                n_Interrupt.Interrupt.GetStackNumber() + 1);

            StringBuilder source = new StringBuilder("");

            // The first instruction jumps over the vector table and the constant data to _main.
            source.Append("跳转 _main\n");

            // The vector table always follows the first jump; AddInterruptFor_VM stops once
            // IntNumber jump lines have been written.
            source.Append(AddInterruptFor_VM());

            //保存代码段中的CodeData中的代码
            source.Append(Switch_VM_CodeData());

            //指令对齐
            source.Append("指令对齐\n");

            //系统启动软件跳转
            source.Append("标号 _main\n");

            //初始化堆栈起始地址
            source.Append("设置堆栈 " + SystemStackTop + "\n");

            source.Append("跳转 " + MainLabel + "\n");
            // Switch_VM_CodeData returns null for an empty segment, which Append skips.
            source.Append(Program + "\n");
            source.Append(VM_Lib);
            source.Append("结束\n");
            return source.ToString();
        }

        //汇编格式:
        //db
        //操作数样式是: "db 数据"
        private static string Switch_MCS51_CodeData()
        {
            // Each CodeData line has the form "type v1,v2,..."; a line with no space makes the [1]
            // index below throw IndexOutOfRangeException, and text after a second space is
            // ignored.
            string source = CodeData.GetSeg();
            if (source == "")
            {
                return "";
            }

            //获取通用汇编格式(类似C汇编)的字符串
            StringBuilder dest = new StringBuilder("");

            //去掉末尾的换行符
            string[] lines = source.TrimEnd(new char[] { '\n' }).Split(new char[] { '\n' });

            for (int i = 0; i < lines.Length; i++)
            {
                //分割出数据类型
                string VarType = lines[i].Split(new char[] { ' ' })[0];

                //分割出用逗号隔开的数据
                string data = lines[i].Split(new char[] { ' ' })[1];

                // uint8 values are copied as they are; uint16 values are split into low and high
                // bytes, e.g. 1000 gives "232,3".
                if (VarType == "uint8")
                {
                    dest.Append("db ");
                    dest.Append(data);
                    dest.Append("\n");
                }
                else if (VarType == "uint16")
                {
                    dest.Append("db ");

                    string[] ddata16 = data.Split(new char[] { ',' });

                    for (int j = 0; j < ddata16.Length; j++)
                    {
                        int data16 = int.Parse(ddata16[j]);
                        dest.Append((data16 % 256) + "," + (data16 / 256));

                        if (j != ddata16.Length - 1) { dest.Append(","); }//中间的数据用逗号隔开
                    }

                    dest.Append("\n");
                }
                else
                {
                    // A line of any other type produces an error and no output.
                    ET.ShowError("<Switch_MCS51_CodeData> 暂不支持此类型的常量: " + VarType);
                }
            }
            return dest.ToString();
        }

        //汇编格式:
        //.db
        //操作数样式是: ".db 数据"
        //切换常量区数据到ATMEGA代码
        private static string Switch_ATMEGA_CodeData()
        {
            // The ATMEGA block covers more types than MCS51 and can resolve static-variable
            // references in 32-bit entries.
            string source = CodeData.GetSeg();
            if (source == "")
            {
                return "";
            }

            //获取通用汇编格式(类似C汇编)的字符串
            StringBuilder dest = new StringBuilder("");

            //去掉末尾的换行符
            string[] lines = source.TrimEnd(new char[] { '\n' }).Split(new char[] { '\n' });

            for (int i = 0; i < lines.Length; i++)
            {
                //分割出数据类型
                string VarType = lines[i].Split(new char[] { ' ' })[0];

                //分割出用逗号隔开的数据
                string data = lines[i].Split(new char[] { ' ' })[1];

                // Bit values are stored as whole bytes: 1 becomes 255, 0 stays 0, and a value
                // above 1 is reported and written as 0, e.g. "1,0,1" gives ".db 255,0,255".
                if ((VarType == "bool") || (VarType == "bit"))
                {
                    dest.Append(".db ");

                    string[] ddata8 = data.Split(new char[] { ',' });
                    for (int j = 0; j < ddata8.Length; j++)
                    {
                        int dd8 = int.Parse(ddata8[j]);
                        if (dd8 > 1) { ET.ShowError("<Switch_ATMEGA_CodeData> 位类型解析出错: " + dd8); dd8 = 0; }
                        if (dd8 == 1) { dd8 = 255; }
                        dest.Append(dd8.ToString());

                        if (j != ddata8.Length - 1) { dest.Append(","); }//中间的数据用逗号隔开
                    }

                    dest.Append("\n");
                }
                else if ((VarType == "uint8") || (VarType == "int8"))
                {
                    dest.Append(".db ");
                    dest.Append(data);
                    dest.Append("\n");
                }
                else if ((VarType == "uint16") || (VarType == "int16"))
                {
                    dest.Append(".db ");

                    string[] ddata16 = data.Split(new char[] { ',' });
                    for (int j = 0; j < ddata16.Length; j++)
                    {
                        int data16 = int.Parse(ddata16[j]);
                        // Masking after the shift also handles negatives, e.g. -1 gives "255,255"
                        // and 1000 gives "232,3".
                        dest.Append((data16 & 0xFF) + "," + ((data16 >> 8) & 0xFF));

                        if (j != ddata16.Length - 1) { dest.Append(","); }//中间的数据用逗号隔开
                    }

                    dest.Append("\n");
                }
                else if ((VarType == "uint32") || (VarType == "int32"))
                {
                    dest.Append(".db ");

                    string[] ddata32 = data.Split(new char[] { ',' });
                    for (int j = 0; j < ddata32.Length; j++)
                    {
                        // 32-bit entries may be "#name" references, emitted as four bytes, low
                        // byte first; e.g. a static variable at address 16 resolves to 65552 and
                        // gives "16,0,1,0".
                        long ddata = GetStaticVarAddr(ddata32[j]);
                        int data0 = (int)(ddata & 0xFF); ddata >>= 8;
                        int data1 = (int)(ddata & 0xFF); ddata >>= 8;
                        int data2 = (int)(ddata & 0xFF); ddata >>= 8;
                        int data3 = (int)(ddata & 0xFF);
                        dest.Append(data0 + "," + data1 + "," + data2 + "," + data3);

                        if (j != ddata32.Length - 1) { dest.Append(","); }//中间的数据用逗号隔开
                    }

                    dest.Append("\n");
                }
                else
                {
                    ET.ShowError("<Switch_ATMEGA_CodeData> 暂不支持此类型的常量: " + VarType);
                }
            }
            return dest.ToString();
        }

        //汇编格式:
        //.dw 
        //操作数样式是: ".dw 数据"
        //切换常量区数据到SPCE061A代码
        private static string Switch_SPCE061A_CodeData()
        {
            // Every line, whatever its type, becomes one ".dw" line with its value list copied
            // unchanged.
            string source = CodeData.GetSeg();
            if (source == "")
            {
                return "";
            }

            //获取通用汇编格式(类似C汇编)的字符串
            StringBuilder dest = new StringBuilder("");

            //去掉末尾的换行符
            string[] lines = source.TrimEnd(new char[] { '\n' }).Split(new char[] { '\n' });

            for (int i = 0; i < lines.Length; i++)
            {
                //分割出数据类型
                string VarType = lines[i].Split(new char[] { ' ' })[0];

                //分割出用逗号隔开的数据
                string data = lines[i].Split(new char[] { ' ' })[1];

                {
                    dest.Append(".dw ");
                    dest.Append(data);
                    dest.Append("\n");
                }
            }

            return dest.ToString();
        }

        //汇编格式:
        //db 或者 dw 或者 dd
        //标号样式是: "const_datam db"  --- m是序号
        //切换常量区数据到PC80X86代码
        private static string Switch_PC80X86_CodeData()
        {
            // An empty segment still yields a one-byte const_data0, because PC80X86_Pack takes
            // that label's address.
            string source = CodeData.GetSeg();
            if (source == "")
            {
                return "const_data0 db 0\n";
            }

            //获取通用汇编格式(类似C汇编)的字符串
            StringBuilder dest = new StringBuilder("");

            //去掉末尾的换行符
            string[] lines = source.TrimEnd(new char[] { '\n' }).Split(new char[] { '\n' });

            // Labels are numbered by line order from 0, so the Nth CodeData line becomes
            // const_dataN.
            int DataIndex = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                //分割出数据类型
                string VarType = lines[i].Split(new char[] { ' ' })[0];

                //分割出用逗号隔开的数据
                string data = lines[i].Split(new char[] { ' ' })[1];

                string word = null;
                //判断存放容易是1个字节2个字节还是4个字节
                switch (VarType)
                {
                    // The type selects the MASM directive: db for 1 byte, dw for 2 and dd for 4;
                    // any other type is reported as an error.
                    case ("uint8"): word = "db"; break;
                    case ("uint16"): word = "dw"; break;
                    case ("uint32"): word = "dd"; break;
                    default: ET.ShowError("未知的汇编code代码类型: " + VarType); break;
                }

                //分割后中间用英文逗号隔开,所有数据存储到此数组中
                string[] ddata = data.Split(new char[] { ',' });
                dest.Append("const_data" + DataIndex + " " + word + " ");
                //为了避免汇编代码过长,需要对数据进行折行
                for (int j = 0; j < ddata.Length; j++)
                {
                    dest.Append(ddata[j]);

                    // After every 40th value (index 39, 79, ...) a line break and a repeated
                    // directive continue the same label, e.g. 85 values give lines of 40, 40 and
                    // 5; the last value gets neither a comma nor a break.
                    if ((j % 40 == 39) && (j != ddata.Length - 1))//每40个字节折行一次
                    {
                        dest.Append("\n" + word + " ");
                    }
                    else if (j != ddata.Length - 1)//中间的数据用逗号隔开
                    {
                        dest.Append(",");
                    }
                }

                dest.Append("\n");

                // The index advances once per source line, so label numbers match CodeData line
                // order.
                DataIndex++;
            }

            return dest.ToString();
        }

        //汇编格式:
        //VM 采用简易指令系统
        //CODE 常量
        //切换常量区数据VM代码
        private static string Switch_VM_CodeData()
        {
            string source = CodeData.GetSeg();
            if (source == "")
            {
                // An empty segment yields null, not "", and VM_Pack appends nothing for it.
                return null;
            }

            //获取通用汇编格式(类似C汇编)的字符串
            StringBuilder dest = new StringBuilder("");

            //去掉末尾的换行符
            string[] lines = source.TrimEnd(new char[] { '\n' }).Split(new char[] { '\n' });

            for (int i = 0; i < lines.Length; i++)
            {
                //分割出数据类型
                string VarType = lines[i].Split(new char[] { ' ' })[0];

                //分割出用逗号隔开的数据
                string data = lines[i].Split(new char[] { ' ' })[1];
                string[] data0 = data.Split(new char[] { ',' });

                //解析
                dest.Append("CODE ");
                // Each line becomes one "CODE" line of bytes: uint8 values are copied, and uint16
                // and uint32 values are resolved and split low byte first.
                if (VarType == "uint8")
                {
                    for (int j = 0; j < data0.Length; j++)
                    {
                        dest.Append(data0[j]);

                        if (j != data0.Length - 1) { dest.Append(","); }//中间的数据用逗号隔开
                    }
                    dest.Append("\n");
                }
                else if (VarType == "uint16")
                {
                    for (int j = 0; j < data0.Length; j++)
                    {
                        // The checked cast to uint throws OverflowException for a negative
                        // resolved value; e.g. 1000 gives "232,3".
                        uint data1 = checked((uint)GetStaticVarAddr(data0[j]));
                        dest.Append((data1 % 256).ToString()); dest.Append(",");
                        dest.Append((data1 / 256).ToString());

                        if (j != data0.Length - 1) { dest.Append(","); }//中间的数据用逗号隔开
                    }
                    dest.Append("\n");
                }
                else if (VarType == "uint32")
                {
                    for (int j = 0; j < data0.Length; j++)
                    {
                        // Four bytes are written low byte first; e.g. "#x" with address 5 resolves
                        // to 65541 and gives "5,0,1,0".
                        uint data1 = checked((uint)GetStaticVarAddr(data0[j]));
                        dest.Append((data1 % 256).ToString()); dest.Append(",");
                        data1 >>= 8; dest.Append((data1 % 256).ToString()); dest.Append(",");
                        data1 >>= 8; dest.Append((data1 % 256).ToString()); dest.Append(",");
                        data1 >>= 8; dest.Append((data1 % 256).ToString());

                        if (j != data0.Length - 1) { dest.Append(","); }//中间的数据用逗号隔开
                    }
                    dest.Append("\n");
                }
                else
                {
                    ET.ShowError("<Switch_MCS51_CodeData> 暂不支持此类型的常量: " + VarType);
                }
            }

            return dest.ToString();
        }

        //扫描数组常量时获取静态变量的地址
        //带不带#的string均能识别
        private static long GetStaticVarAddr(string Name0)
        {
            // "#name" resolves to 0x10000 plus the static variable's Address field parsed as a
            // number, e.g. Address "32" gives 65568; any other text is parsed directly as a
            // number.
            long AddressD = 0;
            if (Name0.StartsWith("#"))
            {
                //除去第一个"#"
                string Name1 = Name0.Remove(0, 1);

                //查找到所在的zone
                int index = n_VarList.VarList.GetStaticIndex(Name1);
                // An undefined name is reported as a parse error.
                if (index == -1)
                {
                    ET.WriteParseError(0, "扫描数组常量时遇到未定义的静态变量: " + Name1);
                }

                //处理地址
                AddressD = checked(0x10000 + long.Parse(n_VarList.VarList.Get(index).Address));
            }
            else
            {
                AddressD = long.Parse(Name0);
            }

            return AddressD;
        }

        //////////////////////////////////////////////////////////////////
        //为固有CPU添加启动代码:
        //1.初始化堆栈(SP指针)
        //2.跳转到main

        //增加MCS51的软中断  --- 如果此函数入口被其他函数调用了, 则会出现"死机"
        private static string AddInterruptFor_MCS51()
        {
            // Each entry of Interrupt.GetSet() is "address functionNumber", e.g. "11 4" becomes
            // "org 11" and "ljmp f4"; a null set gives an empty string.
            string[] InterFun = Interrupt.GetSet();
            StringBuilder sb = new StringBuilder("");
            if (InterFun != null)
            {
                for (int i = 0; i < InterFun.Length; i++)
                {
                    string[] onest = InterFun[i].Split(new char[1] { ' ' });
                    sb.Append("org " + onest[0] + "\nljmp f" + onest[1] + "\n");
                }
            }
            return sb.ToString();
        }

        //AVR 的在ROM中的中断指向地址 --- 如果此函数入口被其他函数调用了, 则会出现"死机"
        private static string AddInterruptFor_ATMEGA()
        {
            // Entries follow the same "address functionNumber" format, but the address is parsed
            // as an int before it is written into ".org".
            string[] InterFun = Interrupt.GetSet();
            StringBuilder sb = new StringBuilder("");

            if (InterFun != null)
            {
                for (int i = 0; i < InterFun.Length; i++)
                {
                    string[] onest = InterFun[i].Split(new char[1] { ' ' });
                    int sram_num = int.Parse(onest[0]);

                    // CPUs reported as short-interrupt-address use one-word rjmp vectors, and the
                    // others use jmp, e.g. "2 7" gives ".org 2" and "jmp f7".
                    if (CPUType.isShortInterruptAddr(Config.GetCPU()))
                    {
                        sb.Append(".org " + sram_num + "\nrjmp f" + onest[1] + "\n");
                    }
                    else { sb.Append(".org " + sram_num + "\njmp f" + onest[1] + "\n"); }
                }
            }

            return sb.ToString();
        }

        //SPCE061A 暂无中断指向地址
        private static string AddInterruptFor_SPCE061A()
        {
            return null;
        }

        //增加VM的软中断  --- 如果此函数入口被其他函数调用了, 则会出现"死机"
        private static string AddInterruptFor_VM()
        {
            string[] InterFun = Interrupt.GetSet();
            StringBuilder sb = new StringBuilder("");

            // FuncNum counts the slots written, and GlobalPoint counts the filler slots added
            // before handlers; SramNum is the 1-based slot for that handler.
            int GlobalPoint = 0; int FuncNum = 0;
            for (int i = 0; i < IntNumber; i++)
            {
                //中断类型用到的
                if ((InterFun != null) && (i < InterFun.Length))
                {
                    string[] onest = InterFun[i].Split(new char[1] { ' ' });
                    int SramNum = int.Parse(onest[0]);

                    //尽可能的使用跳转指令
                    int mid = checked(SramNum - 1 - GlobalPoint);
                    for (int j = i; j < mid; j++)
                    {
                        sb.Append("中断未用跳转\n");
                        FuncNum = checked(FuncNum + 1);
                        GlobalPoint = checked(GlobalPoint + 1);
                    }

                    sb.Append("跳转 f" + onest[1] + "\n");
                    FuncNum = checked(FuncNum + 1);

                    // The break stops the table at IntNumber slots even when filler lines used up
                    // loop passes early.
                    if (FuncNum == IntNumber) { break; }
                }
                else
                {
                    sb.Append("中断未用跳转\n");
                    FuncNum = checked(FuncNum + 1);
                    if (FuncNum == IntNumber) { break; }
                }
            }
            return sb.ToString();
        }

        //AVR单片机的启动代码
        private static string AddStartCode()
        {
            StringBuilder source = new StringBuilder("");
            // The reset vector uses the same rjmp or jmp choice as the interrupt vectors and jumps
            // to fmain.
            if (CPUType.isShortInterruptAddr(Config.GetCPU()))
            {
                source.Append(".org 0\n");
                source.Append("rjmp fmain\n");
            }
            else
            {
                source.Append(".org 0\n");
                source.Append("jmp fmain\n");
            }
            return source.ToString();
        }

        //为PC80X86添加的函数引用表,便于链接
        private static string GetFunctionLink()
        {
            StringBuilder link_str = new StringBuilder("");
            for (int i = 0; i < FunctionList.length; i++)
            {
                // Only functions whose InterType is "interface" get a PROTO line.
                if (FunctionList.Get(i).InterType != "interface") { continue; }

                string function_name = FunctionList.Get(i).FunctionName;
                // Everything up to and including the last '.' is removed, e.g. "lib.Draw" becomes
                // "Draw"; a name without a dot stays whole.
                function_name = function_name.Remove(0, function_name.LastIndexOf('.') + 1);
                link_str.Append(function_name + " PROTO ");

                if (FunctionList.Get(i).VarIndexList != null)
                {
                    // Each space-separated entry in VarIndexList adds one ":DWORD", e.g. "3 7"
                    // gives "Draw PROTO :DWORD,:DWORD"; a null list leaves a PROTO line with no
                    // parameters.
                    int link_var = FunctionList.Get(i).VarIndexList.Split(new char[1] { ' ' }).Length;
                    //加上":DWORD"
                    for (int j = 0; j < link_var; j++)
                    {
                        link_str.Append(":DWORD");
                        if (j != link_var - 1)
                        {
                            link_str.Append(",");
                        }
                    }
                }
                link_str.Append("\n");
            }
            return link_str.ToString();
        }
    }
}
