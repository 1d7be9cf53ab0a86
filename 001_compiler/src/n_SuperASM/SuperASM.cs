/*
 * Translates one function's intermediate text, line by line, into assembler text appended to
 * Malloc.Result, assigning variable addresses as they are first needed. Run handles "#" directive
 * lines (statement-layer markers, inline assembly, system flags, variable definitions and
 * parameter transfers) and passes other lines through address assignment and release of temporary
 * variables. Each such line is then rewritten by TurnToSuperASM, which adds every operand's ASM
 * type to the opcode and appends addresses and activity types. asm resolves inline assembly text
 * from WordList, including "&" variable references with an optional constant operand.
 * FunctionIndex is set by Run and read by asm.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using n_WordList;

using n_FunctionList;
using n_VarList;
using n_VarType;
using n_VdataList;
using n_ET;
using n_ConstString;
using n_CharType;
using n_Config;
using n_OS;
using n_AddressList;
using n_Malloc;
using n_CDebug;

namespace n_SuperASM
{
    public static partial class SuperASM
    {
        /// <summary>
        /// Set at the start of Run. asm reads it for the label prefix on MEGA and for the
        /// local-variable lookup.
        /// </summary>
        static int FunctionIndex;

        //输入 int 型，设置寄存器值
		//输入 static型，映射到寄存器，不改变地址及内容
        //输入 temp栈 型，从栈中读取

		//       对于含有上述类型的快速影射版内部函数，符号扫描不应消除加载语句
		//		需要增加映射类型的处理方式，增加高速映射模式的非资源策略，增加非通用寄存器使用的堆栈支持

        //输入 biVar型，

		//以下关系式的A均为8位
		//       R[B:A] == R[F:E] ==
		//		   1. A 片上指针寄存器或资源寄存器
		//		   2. A 内外通用存储堆栈

		//非显式规定的访问则根据访问的对象采用恰当的访问方式
		// 访问标量使用显式访问(由于操作数是片上寄存器，且无生成内部函数的必要，所以使用最高效的操作即可)
		// 访问数组和结构体则使用地址访问


        public static void Run(int FuncIndex, string Source)
        {

            //如果参数使用了寄存器存略策略，则函数的栈仍然要使用不然如果参数使用influence作为参数传递到寄存器
            //中时，参数不占数据栈，但是可能占用堆栈栈，实际上还是占用了堆栈空间的，所以需要临时保存
          

            FunctionIndex = FuncIndex;

            // Each element of lines is one intermediate instruction or directive. Marker lines are
            // matched against the whole line text.
            string[] lines = Source.Split('\n');
            // Nesting depth, starting at 1. On a layer-decrease marker, local variables whose
            // Level is above the new depth and that have an address are released. For example,
            // going from 3 to 2 frees the Level-3 locals.
            int sentence_layer = 1;
            //建立地址是在分配层上做的，比内部函数展开的代码层小，所以这里都用分配层

            //新增局比如:" static uint8 数组 13"
            //这都不需要分配空间

			//只有普通变量作为参数传递过来时才需要分配参数空间
			//数组和结构体参数是作为指针传递的，不需要自行分配参数空间，
			//和慢映射变量一样，静态映射变量影射到寄存器中，也不需要分配变量空间
            if (FunctionList.Get(FuncIndex).UserSpace == false)
            {

                //此处要分配非静态空间类型的参数仅有temp变量这一种情况
                //已经确定了加载指令都在在用户空间编译之前用#标记和加载出来了，所以这儿只分配普通变量的空间
                // 空间分配给予优化后的代码，空间被更改， #注释行-参数调用的进栈动作消失或被优化
                string varindexs = FunctionList.Get(FuncIndex).VarIndexList;
                // VarIndexList holds space-separated variable indices. Each one gets an address
                // before any body line, but only for functions whose UserSpace is false.
                if (varindexs != null)
                {
                    string[] vars = varindexs.Split(' ');
					for (int i = 0; i < vars.Length; i++)
					{
						SetAddress(int.Parse(vars[i]));
                    }
                }
            }



            for (int i = 0; i < lines.Length; i++)
            {

                if (lines[i] == "#语句层加")
                {
                    sentence_layer++;
                    continue;
                }
                if (lines[i] == "#语句层减")
                {
                    //临时变量层减1后，使用过变量可以立即停止使用

                    sentence_layer--;//减去之前

                    //对临时变量，静态变量的存储空间的回收使用
                    for (int j = 0; j < VarList.length; j++)
                    {
                        // Only local variables are released here. Statics and temps are not
                        // touched by the layer markers.
                        if (VarList.Get(j).ActiveType == "local" 
                            && VarList.Get(j).Level > sentence_layer 
                            && VarList.GetAddr(j) != null)
                        {
                            AddressList.RemoveVar(j);
                        }
                    }


                    continue;
                }

                //#号命令则不需要内存分配步骤
                //#开头的符号不是寄存器

                // 内嵌汇编
                if (lines[i].StartsWith("#内嵌汇编 "))
                {
                    // asm reports its own errors and returns null, so a faulty inline line emits
                    // nothing.
                    string ccc = asm(lines[i], FuncIndex);
                    if (ccc != null)
                    {
                        Malloc.Result.Append(ccc + '\n');
                    }
                }
                // 系统标志 相当于内嵌汇编(汇编编译的原因使用的是内嵌汇编). 但是和内嵌汇编稍有不同
                else if (lines[i].StartsWith("#系统标志 "))
                {
                    // Token 1 is the flag name. It is emitted as a line and also handed to
                    // Debug.Deal.
                    string cccc = lines[i].Split(' ')[1];

                    //系统标志转换器
                    Malloc.Result.Append ("系统标志 " + cccc + '\n' );   
                    Debug.Deal(cccc);
                }

                else if (lines[i].StartsWith("#定义变量 "))
                {
                    // Example: "#定义变量 WarningMask 5 uint8" gives token 2 = "5", the variable index
                    // that receives an address even though no instruction uses it.
                    string[] ccc = lines[i].Split(' ');

                    //定义变量的原因是那些变量没有被任何地方引用，但是其很可能
                    //被内部函数创建，那么因为是空洞，不能让下一个函数使用其空间
                    //所以使用了这个手段来确保空间存在，空间申请的优化是编译器而不是
                    //汇编器完成的

                    //#定义变量 WarningMask 5 uint8

                    SetAddress(int.Parse(ccc[2]));

					
                }

                else if (lines[i].StartsWith("#转移参数 "))
                {
                    //如果当前语句是转移参数，则直接到寄存器中而不是栈中

                    int index = int.Parse(lines[i].Split(' ')[1]);
                
					// Emits the transfer opcode with the ASM type of the variable named by token
					// 1. No address is assigned for that variable here.
					n_Malloc.Malloc.Result.Append("转移参数_" + VarType.GetASMType(VarList.Get(index).Type) + '\n');                    
                }

                //对于非SuperASM指令(直接汇编)，#转换为空格
                else if (lines[i].StartsWith("#"))
                {
                    // Any other "#" line loses its first character and is passed through
                    // unchanged.
                    Malloc.Result.Append(lines[i].Remove(0, 1) + '\n');
                }

                //对于SuperASM指令(虚拟中间层)
                else
                {
                    //判断参数转移指令的下一句是不是参数入栈动作
                    if (lines[i].StartsWith("常量赋值"))
                    {
                        // When a constant assignment is followed by a parameter-transfer line, the
                        // next line becomes "B" plus the assignment and i moves to it. The rest of
                        // this iteration then processes the "B" form, and neither the original
                        // assignment nor the transfer line is emitted on its own.
                        if (i + 1 < lines.Length)
                        {
                            if (lines[i + 1].StartsWith("#转移参数"))
                            {
                                //使用B批示，因为转移参数不同型
                                //如果类型相同直接就转移了
                                lines[i + 1] = "B" + lines[i];
                                i++;//跳过语句层的递增操作
                            }
                        }
                    }
 

                    // MEGA optimization with OptimizeFlag 1. A "B" constant assignment to a bit,
                    // followed by disable-interrupts, static load, write-component, static save
                    // and enable-interrupts lines, collapses to one cbi or sbi when the written
                    // variable is static and its address minus 0x20 is below 0x20.
                    if (Config.GetCPU().StartsWith("MEGA") && Config.OptimizeFlag == 1
                        && lines[i].StartsWith("B常量赋值"))
                    {
                        //优化表达： AVR的位赋值操作从4条变为1条
                        // 在原先写法中，位的赋值被拆分成了，静态变量的地址加载和引用
                        // 禁用中断  加载 00x3f   写入分量  11 1:9  保存 00x3f   启用中断
                        //          1中断禁用  2static访问  3操作  4保存 5 启用中断
                        // 由于是芯片的SFR寄存器，所以中断的禁用是必须的，但是写入和加载将从访问静态变量改为映射SFR中(直接 cbi sbi)
                        //这种方式在AVR芯片中可以大幅度提高访问速度
                        string[] strs = lines[i].Split(' ');

                        int index = int.Parse(strs[1]);
                        if (VarList.Get(index).Type == "bit")
                        {
                            if (i + 4 < lines.Length)
                            {
                                if (lines[i + 1].StartsWith("#禁用中断"))
                                {
                                    if (lines[i + 2].StartsWith("加载_0_static"))
                                    {
                                        if (lines[i + 3].StartsWith("写入分量"))
                                        {
                                            if (lines[i + 4].StartsWith("保存_0_static"))
                                            {
                                                if (i + 5 < lines.Length)
                                                {
                                                    if (lines[i + 5].StartsWith("#启用中断"))
                                                    {
                                                        string[] ss = lines[i + 3].Split(' ');
                                                        index = int.Parse(ss[1]);
                                                        // Example: an address of 56 gives val 24, which
                                                        // passes the check, so the output is "内嵌汇编 cbi
                                                        // 24,<bit>" or the sbi form.
                                                        int val= int.Parse(VarList.Get(index).Address) - 0x20;
                                                        // Token 4 of the write-component line, with its
                                                        // first character dropped, is the bit number.
                                                        int val2 = int.Parse(ss[4].Remove(0, 1));
                                                        //可以进行优化
                                                        if (VarList.Get(index).ActiveType == "static")
                                                        {
                                                            if (val < 0x20)
                                                            {
                                                                //优化处理
                                                                //注意区分类型
                                                                string cmd = strs[2] == "#0" ? "内嵌汇编 cbi"
                                                                    : "内嵌汇编 sbi";
                                                                Malloc.Result.Append(cmd + ' ' + val + ',' + val2 + '\n');
                                                                // Together with the loop's i++, this skips the five
                                                                // lines that were replaced.
                                                                i += 5;
                                                                continue;
                                                            }
                                                        }
                                                        else//temp
                                                        {
                                                            //在temp变量中，不能回收，内存已经分配到了函数栈上了
                                                            //再优化的话，需要单独处理栈里内存，十分不方便
                                                        }
                                                    }
                                                }

                                            }
                                        }

                                    }
                                }
                            }

                        }
                    }

                   
                    //如果是单独的变量赋值，

                    string[] strings = lines[i].Split(' ');//每个块间的空格数可任意多个
                    // On MEGA and VM, every unaddressed operand from token 1 on is given an
                    // address first, and only then are temp operands from token 2 on released. A
                    // destination therefore never receives space freed by a source on the same
                    // line.
                    if (Config.GetCPU().StartsWith("MEGA")
                        || Config.GetCPU() == "VM")
                    {

                        //如果变量没有分配寄存器，则在语句结束前为其分配寄存器
                        for (int i2 = 1; i2 < strings.Length; i2++)
                        {
                            if (!strings[i2].StartsWith("#"))
                            {
                                int index = int.Parse(strings[i2]);
                                if (VarList.GetAddr(index)==null)
                                {
                                    SetAddress(int.Parse(strings[i2]));
                                }
                            }
                        }

                        for (int i2 = 2; i2 < strings.Length; i2++)
                        {
                            if (!strings[i2].StartsWith("#"))
                            {
                                if (VarList.Get(int.Parse(strings[i2])).ActiveType == "temp")
                                {
                                    int index = int.Parse(strings[i2]);
                                    if (VarList.Get(index).IsComp)
                                    {
                                        // A temp flagged IsComp survives one release: the flag is
                                        // cleared the first time, and the next release frees it.
                                        VarList.Get(index).IsComp = false;

                                    }
                                    else AddressList.RemoveVar(index);
                                }

                            }
                        }

                    }
                    else if (Config.GetCPU().StartsWith("MCS"))
                    {

                        //最近读取到的是寄嫁栈的顶层
                        //那么最近写入的则是前一个元素
                        for (int i2 = 2; i2 < strings.Length; i2++)
                        {
                            if (!strings[i2].StartsWith("#"))
                            {
                                if (VarList.Get(int.Parse(strings[i2])).ActiveType == "temp")
                                {

                                    int index = int.Parse(strings[i2]);
                                    if (VarList.Get(index).IsComp == true)
                                    {
                                        VarList.Get(index).IsComp = false;
                                    }
                                    else AddressList.RemoveVar(index);
                                }
                            }
                        }

                        for (int i2 = 1; i2 < strings.Length; i2++)
                        {
                            if (!strings[i2].StartsWith("#"))
                            {
                                if (VarList.GetAddr(int.Parse(strings[i2])) == null)
                                {
                                    SetAddress(int.Parse(strings[i2]));
                                }
                            }
                        }
                    }
                    else
                    {
                        // On an unknown CPU the message is shown but the line is still translated
                        // and emitted below.
                        VIO.Show("<SuperASM.Run> 未知的CPU类型: " + Config.GetCPU());
                    }


                    //将超级汇编操作码转换为具体的汇编操作码
                    Malloc.Result.Append(TurnToSuperASM(lines[i]) + '\n');




                }
            }



        }

        static string TurnToSuperASM(string Line)
        {

            // Token 0 is the opcode. The other tokens are variable indices or "#"-prefixed
            // literals.
            string[] strings = Line.Split(' ');

            string asm = strings[0];
            // For an address-read, token 2 is "#index". The opcode gets "_code", "_" plus the
            // ActiveType, or "_vdata" depending on the store type, and token 2 is replaced by "#"
            // plus the variable's address, assigned here if missing.
            if (asm=="读取地址")
            {
                int index = int.Parse(strings[2].Remove(0, 1));

                string type = VarList.Get(index).Type;

                string storetype = VarType.GetStoreType(type);
                int storeindex = VdataList.GetIndex(storetype);

                if (VarType.StoreTypeisVcode(type))
                {
                    asm += "_code";
                }
                else if (VarType.StoreTypeisVbase(type))
                {
                    asm = asm + '_' + VarList.Get(index).ActiveType;
                }
                else //uint8 ... Point2D
                {
                    asm += "_vdata";
                }

                if (VarList.GetAddr(index) == null)
			{
				SetAddress(index);
			}
			
                strings[2] = '#' + VarList.GetAddr(index);//必须是序号

            }


            if (asm == "=")
            {
                int index = int.Parse(strings[1]);
                // Writing to a temp variable is an error unless IgnoreWriteError is set, or the
                // type is a reference with EnableWrite.
                if (VarList.Get(index).ActiveType == "temp" 
                    && VarList.Get(index).IgnoreWriteError == false
                    && !(VarType.isRefer(VarList.Get(index).Type) 
                        && VarList.Get(index).EnableWrite == true))
                {
                    ET.WriteParseError(VarList.Get(index).Location,   "临时变量的值不能被改变");
                }
            }
            string storetypes = "";
            string addrtypes = "";
            // A bare "#" is dropped. A "#x" literal adds x to the address list but adds no type
            // suffix or activity entry. A variable index adds "_" plus its ASM type to the opcode,
            // its address, and its ActiveType.
            for (int i = 1; i < strings.Length; i++)
            {
                if (strings[i] == "#")
                {
                    continue;
                }

                if (strings[i].StartsWith("#"))
                {
                    strings[i] = strings[i].Remove(0, 1);
                    storetypes += ' ' + strings[i];
                    continue;
                }
                int index = int.Parse(strings[i]);
                asm += '_' + VarType.GetASMType(VarList.Get(index).Type);

                storetypes += ' ' + VarList.GetAddr(index);


               
                addrtypes += ' ' + VarList.Get(index).ActiveType;

            }

            // All addresses come before all activity types. Example: "加 3 #1 4", with static
            // variable 3 at 16 and temp 4 at 20, gives "加_<type3>_<type4> 16 1 20 static temp".
            return asm + storetypes + addrtypes;

        }

        static string asm(string Line, int FuncIndex)
        {
            //语句是 ： 内嵌汇编 "dec1ms.mod ff * 01"
            //位于第几个单词
            
                int num = int.Parse(Line.Split(' ')[1]);
                // Token 1 of the line is a WordList index. The word must be a quoted string.
                string cmd = WordList.GetWord(num);
                if (cmd.StartsWith("\"")
                    && cmd.EndsWith("\""))
                {
				//标号需要加上@前缀，ATmega中@替换为当前函数的专用前缀
				if (!Config.GetCPU().StartsWith("MCS")
					&& cmd.IndexOf(":") != -1
					&& cmd.IndexOf("@") == -1)
					{
						// Outside MCS, a label (any ":") must contain "@". Otherwise the line is
						// rejected.
						ET.WriteParseError(num,"内嵌汇编中的标号应加上@前缀: <" + cmd + ">");
						return null;
					}	

				if (Config.GetCPU().StartsWith("MEGA"))
				{
						// Example: in function 12, "@loop:" becomes "ASMF12_loop:". This keeps
						// labels of different functions apart.
						cmd = cmd.Replace("@","ASMF" + FunctionIndex + '_');
                }
                // The surrounding quotes are removed and a space is appended. The trailing space
                // also ends the "&" name scan below.
                cmd = cmd.Substring(1, cmd.Length - 2) + ' ';
                }
                else
                {
                    ET.WriteParseError(num, "内嵌汇编的格式不对: <" + cmd + ">");
                    return null;
                }

            //  & 压栈出栈,copy
            int index = cmd.IndexOf("&");
            // Text without "&" is emitted as it is.
            if (index == -1)
            {
                return "内嵌汇编 " + cmd;
            }

            
            //间接引用校验

            //如: ldi r16 & head

            //得到间接引用的位置
            int index2 = index + 1;
            // The name after "&" runs over letters, digits, "#", ".", and the five arithmetic
            // signs. Scanning stops at the first other character.
            for (; index2 < cmd.Length; index2++)
            {
                if (CharType.isLetterOrNumber(cmd[index2]) == false
                    && cmd[index2] != '#'
                    && cmd[index2] != '.'	
                    && cmd[index2] != '+'	
                    && cmd[index2] != '-'	
                    && cmd[index2] != '*'	
                   && cmd[index2] != '/'	
                   && cmd[index2] != '%')	
                {
                    break;// index2即['&'符号的最后一个字符的下一个字符被定位到这里]'#' '+' ' '，'\0'
                }
            }
            index2--;//即最后一个字符的指针

            //获得间接引用地址
            string cmd1 = cmd.Remove(index);//获得 &部分以前的字符串
            // Example: "ldi r16,&head+1 " gives cmd1 "ldi r16,", cmd2 "head+1" and cmd3 " ".
            string cmd2 = cmd.Substring(index + 1, index2 - index);//获得偏移间接地址
            string cmd3 = cmd.Remove(0, index2 + 1);//获得偏移间接引用地址以后的字符串
			
			string[] var = null;
			string op = null;
			//对引用变量进行简单的格式解析
			//var+1 格式解析分析
			if (cmd2.IndexOf('+') != -1)
			{
				// The first sign found, checked in the order + - * / %, becomes op. cmd2 is split
				// on that sign only.
				var = cmd2.Split('+');
				op = "+";
			}
			else if (cmd2.IndexOf('-') != -1)
			{
				var = cmd2.Split('-');
				op = "-";
			}
			else if (cmd2.IndexOf('*') != -1)
			{
				var = cmd2.Split('*');
				op = "*";
			}
			else if (cmd2.IndexOf('/') != -1)
			{
				var = cmd2.Split('/');
				op = "/";
			}
			else if (cmd2.IndexOf('%') != -1)
			{
				var = cmd2.Split('%');
				op = "%";
			}		
			else
			{
				var = new string[1];

				var[0] = cmd2;
				op = null;
			}

            //内嵌汇编的函数调用
            //格式如下   call func
            if (cmd.StartsWith("call "))
            {
                // For "call &name", the target must be a known function. It is emitted as "call f"
                // plus the function's index.
                int ff = FunctionList.GetIndex(var[0]);
                if (ff == -1)
                {
                    ET.WriteParseError(num,
                    "内嵌汇编中调用了未定义的函数: " + var[0]);
                    return null;
                }

                return "内嵌汇编 call f" + ff;
            }

            //检查对变量的引用是否合法
            int v = VarList.GetLocalIndex(FunctionIndex, var[0]);
            // When no local variable of this function matches, the name is looked up as the static
            // "<UnitName>.<name>". Constants are rejected on this path.
            if (v == -1)
            {
                //继续探测公共变量
                string unit_name = FunctionList.Get(FunctionIndex).UnitName;
                v = VarList.GetStaticIndex(unit_name + '.' + var[0]);

                if (v == -1)
                {
                    ET.WriteParseError(num,
                        "内嵌汇编中引用了未定义的变量: " + cmd2);
                    return null;
                }
                if (VarList.Get(v).isConst == true)
                {
                    ET.WriteParseError(num,
                        "内嵌汇编中不允许访问常量: " + cmd2);
                    return null;
                }
            }


            string varaddr = VarList.GetAddr(v);




            int varnumber = -1;

			//分配中的快速映射模式将产生 #macro开头的映射
            if (varaddr != null)
            {
					// A "#macro i b" address maps to variable i. The output uses variable i's
					// address minus 32, followed by ",b".
					if (varaddr.StartsWith("#macro"))
					{

						string[] items = varaddr.Split(' ');
						int index_hair = int.Parse(items[1]);
						int addr = int.Parse(VarList.GetAddr(index_hair)) - 32;

						return "内嵌汇编 " + cmd1 + addr  + ',' + items[2]  + cmd3;
					}

                varnumber = int.Parse(varaddr);
            }
            // A variable without an address gets one now, so inline assembly can name variables no
            // instruction has touched yet.
            if (varnumber == -1)
            {
                //尚未分配地址的变量在此分配
                SetAddress(v);
                varnumber = int.Parse(VarList.GetAddr(v));
            }



            if (var.Length != 1 && var.Length != 2)
            {
                ET.WriteParseError(num, "内嵌汇编的引用变量格式不正确: " + cmd);
                return null;
            }



            string varnumber2 =null;
            int index_v2 = 0;
            if (op != null)
            {
				string varname2 = null;
                // var[1] is parsed as a constant. If parsing fails, op is cleared and the plain
                // variable address is used.
                varnumber2 = ConstString.GetValue(ref varname2, var[1],num);

                if (varnumber2 == null)
                {
					//解析失败，说明还是op+var形式，不是 op + const 形式
					op = null;

                }
                else
                {
					index_v2 = int.Parse(varnumber2);
                }
            }


			if (op == "+")
			{
				// The arithmetic applies to the address. For example, head at 100 with "+1" gives
				// 101.
				varnumber += index_v2;
			}
			else if (op == "-")
			{
				varnumber -= index_v2;
			}
			else if (op == "*")
			{
				varnumber *= index_v2;
			}
			else if (op == "/")
			{
				varnumber /= index_v2;
			}
			else if (op == "%")
			{
				varnumber %= index_v2;
			}

			// Produces "内嵌汇编 " + cmd1 + address + cmd3. The earlier example becomes "内嵌汇编 ldi
			// r16,101 ".
			object[] items_to_url = 
			{"内嵌汇编 " ,cmd1,varnumber, cmd3     };
            return string.Concat(items_to_url);
        }
        

    }
}
