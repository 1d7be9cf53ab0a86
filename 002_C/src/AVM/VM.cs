/*
 * Runs a bytecode program one instruction per call to 运行. The machine state is a 5000-byte data
 * memory BASE, with a call stack growing down from its top, two long accumulators A and B, and the
 * base pointers DP, TDP and TTDP used for frame addressing. Each step reads the opcode at PC and a
 * little-endian immediate of GotoByteNumber bytes, or a 32-bit operand in the next word for 8-byte
 * instructions. It dispatches to a handler, advances PC by 4 or 8 unless the handler jumped, and
 * then enters a queued event handler if EA allows it. Host code stages 32-bit arguments with
 * 清空系统参数 and 添加系统参数_* and then queues the event with 添加中断事件. Init must run before 复位 and 运行, and
 * the nested Mem class does all sized, little-endian memory access.
 */
using n_Interface;
namespace n_VM
{
    /// <summary>
    /// Every member is static, so the process holds a single machine and all callers share its
    /// registers, memory and event queue.
    /// </summary>
    public static class VM 
    {
        /// <summary>
        /// Also fixes where the stack starts: 复位 puts SP at BASE_LENGTH - 1, and 返回 and 中断返回 treat
        /// SP at or above that value as an empty stack.
        /// </summary>
        private const int BASE_LENGTH = 5000;     //虚拟机物理内存大小
		/// <summary>
		/// Sizes both the event ring InterruptList and the parameter rows of AVMParam; the add and
		/// read indices wrap to 0 when they reach this value.
		/// </summary>
		private const int InterruptLength = 2000;     //中断事件缓冲区大小
		
		/// <summary>
		/// Set by 返回 and 中断返回 when a return finds SP at its reset value, so there is no return
		/// address to pop; 复位 clears it.
		/// </summary>
		public static bool isQuit;  //栈溢出时置位
		/// <summary>
		/// Within this file only 复位 writes it, clearing it to false.
		/// </summary>
		public static bool isError; //虚拟机运行过程中发生错误时置位

		/// <summary>
		/// I_DP through I_B form one save slot written by 保护现场 and read back by 恢复现场; there is no
		/// nesting, so a second save before a restore overwrites the first.
		/// </summary>
		private static uint I_DP;  //备份DP和TDP
		private static uint I_TDP;  //备份DP和TDP
		private static uint I_TTDP;  //备份TTDP
		private static long I_A;    //备份累加器A
		private static long I_B;    //备份累加器B
				
		/// <summary>
		/// Role instructions address DP + BValue. 函数调用 and 接口调用 move DP to TTDP, ELP_LEAVE_TABLE
		/// subtracts from it, and 压栈/出栈 save and restore only its low 16 bits.
		/// </summary>
		public static uint DP; //基址
        public static uint TDP; //函数调用时，当前函数局部变量的基址         
        /// <summary>
        /// ELP_NEW_TABLE sets TTDP and TDP to DP + BValue. The APP instructions then write at TDP
        /// and advance it, so TTDP keeps the start of the block while TDP marks its end.
        /// </summary>
        public static uint TTDP; //函数调用时，下一个函数局部变量的基址
		
		/// <summary>
		/// Arithmetic works in 64 bits and each handler masks to 8, 16, 24 or 32 bits afterwards;
		/// signed variants sign-extend again, which reproduces fixed-width wraparound.
		/// </summary>
		public static  long A;  //累加器
		public static  long B;  //累加器
		
		/// <summary>
		/// Data addressed through DP and the stack below SP share this one array; Mem stores
		/// multi-byte values little-endian here.
		/// </summary>
		public static byte[] BASE; //物理内存，程序数据区(5K)
		
		
		
		/// <summary>
		/// Ring buffer of event addresses. It is empty when InterruptReadIndex equals
		/// InterruptAddIndex, and 运行 consumes one entry per step at most.
		/// </summary>
		private static uint[] InterruptList; //中断事件队列变量                       （2K）
		/// <summary>
		/// Row i holds the staged arguments for ring slot i, 40 bytes each, so ten 4-byte values
		/// fit before a write runs past the row.
		/// </summary>
		private static byte[][] AVMParam;    //中断事件参数                           （80K）
		/// <summary>
		/// Byte offset of the next argument within the row at InterruptAddIndex; it grows by 4 per
		/// value and is zeroed by 清空系统参数 and 复位.
		/// </summary>
		private static int AVMParamNumber;   //中断事件参数送达数量
		
		/// <summary>
		/// Points at the slot the next event will take, which is also the row that 添加系统参数_* fills.
		/// Arguments must therefore be staged before the matching 添加中断事件 call advances it.
		/// </summary>
		private static int InterruptAddIndex;  //中断事件队列添加索引-加事件前更新
		private static int InterruptReadIndex; //中断事件队列读取索引-执行指令后更新
		/// <summary>
		/// Slot of the event most recently entered by 运行; 转移形参 copies its arguments from this row.
		/// </summary>
		private static int VarInterruptIndex;  //变量列索引-触发虚拟机事件时保存 --
		
		
		/// <summary>
		/// EA：允许AVM中断，每条指令执行后检查AVM的中断处理队列是否为空
		/// </summary>
		public static bool EA;
		
		/// <summary>
		/// BEA：保存EA
		/// </summary>
		private static bool BEA;
		
		
		/// <summary>
		/// Points at the next free byte. Pushes write at SP and then decrement it, and pops
		/// increment it first and then read.
		/// </summary>
		public static uint SP;  //栈指针
		public static uint PC;  //程序计数器		
			
		/// <summary>
		/// Decoded at the start of every step from the bytes after the opcode. Handlers for 8-byte
		/// instructions overwrite it with the 32-bit operand from the second word.
		/// </summary>
		private static uint BValue; //保存指令解析的临时变量
		/// <summary>
		/// Any handler that writes PC clears it, so that the automatic 4- or 8-byte advance does
		/// not skip past the new target.
		/// </summary>
		private static bool PCnext; //每条指令执行后必须置位
		
		/// <summary>
		/// Laid out in 4-byte slots, with the opcode at offset 0 and the immediate from offset 1.
		/// 8-byte instructions keep a 32-bit operand in bytes 4 to 7, and ELP_GET_CODE_* also reads
		/// this array as data.
		/// </summary>
		public static byte[] ByteCodeList;  //只读程序指令区：100K
		
		public static uint StartPC; //进入case 3运行之前，需要设置此变量为0，运行之后，保存了StartPC地址的值，表示虚拟机程序的入口地址
		
		/// <summary>
		/// Set by 接口调用, SETA, SETB and 读取地址_local_uint32, which consume the second word; it makes
		/// the step advance PC by 8.
		/// </summary>
		private static bool DoubleWord;  //当前指令长度为2
		
		
						
		
#region 运行流程记录器
		/// <summary>
		/// Allocated and its length zeroed in Init only; 复位 leaves both untouched.
		/// </summary>
		public static int[] InsListRec; //100K运行指令记录器
		public static int InsListRecLen;
#endregion	
		
		
		
		
		/// <summary>
		/// 初始化
		/// </summary>
        public static void Init()
        {            
            // One 40-byte row per ring slot, enough for ten values from 添加系统参数_int/_uint.
            AVMParam = new byte[InterruptLength][];
            for (int i = 0; i < InterruptLength; i++)
            {
                AVMParam[i] = new byte[40];
            }
            
            // 复位 and 运行 index these arrays, so Init has to run first. Calling Init again replaces
            // ByteCodeList with a fresh zeroed array, so any loaded program is lost.
            InterruptList = new uint[InterruptLength];                                       
            BASE = new byte[BASE_LENGTH];
            
            // PC, and every code address read through GetCode_*, must stay below 100000.
            ByteCodeList = new byte[100000];
            InsListRec = new int[100000];
            
            InsListRecLen = 0;
        }
        
        
        /// <summary>
        /// Builds a text snapshot for display: the first 80 bytes of BASE, the read and add ring
        /// indices, SP, PC, DP, TDP, A and B. Calling it changes no state.
        /// </summary>
        public static string 显示()
		{
			string S = "0000:\n";
			for (int i = 0; i < 80; i++)
			{
				// Each byte is printed as two hex digits followed by a space, so a value of 10
				// shows as "0A ".
				S += BASE[i].ToString("X").PadLeft(2, '0') + " ";
			}
			// DP and TDP are padded to 4 hex digits and A and B to 8. A negative A or B prints 16
			// hex digits, because long.ToString("X") shows the full 64-bit two's complement.
			return S + "\nINT:\t" + InterruptReadIndex + "\t" + InterruptAddIndex + "\nSP:\t" + SP + "\nPC:\t" + PC + "\nDP:\t" + DP.ToString("X").PadLeft(4, '0') + "\t" + DP + "\nTDP:\t" + TDP.ToString("X").PadLeft(4, '0') + "\t" + TDP + "\nA:\t" + A.ToString("X").PadLeft(8, '0') + "\t" + A + "\nB:\t" + B.ToString("X").PadLeft(8, '0') + "\t" + B;
		}
        
        
        /// <summary>
		/// 虚拟机复位
		/// </summary>
		public static void 复位()
		{
			PC = 0;
			// The stack starts at the last byte of BASE and grows toward lower addresses.
			SP = BASE_LENGTH - 1;
			DP = 0;
			TDP = 0;
			TTDP = 0;
			A = 0;
			B = 0;
			isQuit = false;
			isError = false;
			// Zeroing both ring indices drops any queued events, and EA = false keeps new ones
			// from being entered until the program sets EA.
			InterruptAddIndex = 0;
			InterruptReadIndex = 0;
			VarInterruptIndex = 0;
			AVMParamNumber = 0;
			EA = false;
			// Only data memory is cleared. ByteCodeList, the AVMParam rows, the I_ save slot and
			// BEA keep their contents, so a loaded program survives a reset.
			for (int i = 0; i < BASE_LENGTH; i++) 
			{
				BASE[i] = 0;
			}
		}

		/// <summary>
		/// 运行虚拟机
		/// </summary>
		public static uint 运行() 
		{
			// Both flags are reset per step, so a handler only has to change them when it jumps or
			// consumes an 8-byte instruction.
			PCnext = true;
			DoubleWord = false;
			byte BC = ByteCodeList[PC];
			
			#region 获取立即数
			// Little-endian immediate: with GotoByteNumber = 2 and bytes 0x34, 0x12 after the
			// opcode, BValue = 0x34 + 0x12 * 256 = 0x1234. W is a ulong so the weight never
			// overflows while it is built.
			BValue = 0;
			ulong W = 1;
			for (int i = 0; i < n_VCODE.COM.GotoByteNumber; i++) 
			{
				BValue += (uint)(W * ByteCodeList[PC + i + 1]);
				W *= 256;
			}
			#endregion
			
			string error8;
			switch (BC)
			{				
					// 接口调用 reads its own 32-bit operand from the second word, so this is an 8-byte
					// instruction.
					case (int)AVM.IDefine.ELP_CAL:      //接口调用 1
						接口调用();
						break;
						
					case (int)AVM.IDefine.ELP_LOOK_UP:	//设置基址
						DP = BValue;
						break;   
						
					// Unconditional jump; clearing PCnext keeps BValue as the exact next PC.
					case (int)AVM.IDefine.ELP_G_TO:       //转移语句
						PC = BValue;
						PCnext = false;
						break;
						
					// 函数调用 pushes the return address and jumps; DP switches to the block prepared
					// by ELP_NEW_TABLE.
					case (int)AVM.IDefine.ELP_CAL_FUNC:  //函数调用
						函数调用();
						PCnext = false;
						break;
						
					case (int)AVM.IDefine.ELP_RETURN:    //返回
						返回();
						PCnext = false;
						break;
						
					// Pops PC and sets EA back to true, which lets the next queued event be
					// entered.
					case (int)AVM.IDefine.ELP_EXIT:      //中断返回
						中断返回();
						PCnext = false;
						break;
											
					// Opens a block at DP + BValue. The APP instructions fill it through TDP, and
					// 函数调用 or 接口调用 later make it the new DP.
					case (int)AVM.IDefine.ELP_NEW_TABLE:       //去区分表
						 TTDP = DP + BValue; 
						 TDP = TTDP;
						 break;
						 
					// Moves DP back by BValue; the program must pass the same amount that was used
					// to move DP forward.
					case (int)AVM.IDefine.ELP_LEAVE_TABLE://回区分表
						 DP -= BValue;
						 break;
						 
					case (int)AVM.IDefine.ELP_CHANGE_PARAMETER://转移形参
						 转移形参();
						 break;
						 
					case (int)AVM.IDefine.ELP_PROTECT_LIVE://保护现场
						 保护现场();
						 break;
						 
					case (int)AVM.IDefine.ELP_RECOVERY_LIVE://恢复现场
						 恢复现场();
						 break;
						 
					case (int)AVM.IDefine.ELP_NOTENOUGH:   //指令不足
						break;
						
					case (int)AVM.IDefine.ELP_NOP:
						break;
						
					// Saves EA in BEA before blocking. A second ELP_QSEA before ELP_OPEA saves
					// false, so the later ELP_OPEA leaves events blocked.
					case (int)AVM.IDefine.ELP_QSEA:         //屏蔽中断
						BEA = EA;
						EA = false;
						break;
						
					// Restores the value saved by ELP_QSEA rather than forcing EA to true.
					case (int)AVM.IDefine.ELP_OPEA:        //开放中断
						EA = BEA;
						break;
						
						//*****************
					case (int)AVM.IDefine.ELP_MOV_B_A:
						B = A;
						break;
						//*****************
						
					case (int)AVM.IDefine.ELP_POP:         //退出栈
						// Pops the 16-bit DP pushed by ELP_PUSH; the two must be paired in LIFO
						// order.
						出栈();
						break;
						
					case (int)AVM.IDefine.ELP_PUSH:       //压栈
						压栈();
						break;
					
						//************计算指令***********
					case (int)AVM.IDefine.ELP_SET_A_uint8:
					case (int)AVM.IDefine.ELP_SET_A_sint8:
					case (int)AVM.IDefine.ELP_SET_A_uint16:
					case (int)AVM.IDefine.ELP_SET_A_sint16:
					case (int)AVM.IDefine.ELP_SET_A_uint32:
					case (int)AVM.IDefine.ELP_SET_A_sint32:
						SETA();
						break;
					case (int)AVM.IDefine.ELP_SET_B_uint8:
					case (int)AVM.IDefine.ELP_SET_B_sint8:
					case (int)AVM.IDefine.ELP_SET_B_uint16:
					case (int)AVM.IDefine.ELP_SET_B_sint16:
					case (int)AVM.IDefine.ELP_SET_B_uint32:
					case (int)AVM.IDefine.ELP_SET_B_sint32:
						SETB();
						break;
										
					// Only GotoByteNumber bytes wide and always unsigned; larger or negative
					// constants use ELP_SET_A_*.
					case (int)AVM.IDefine.ELP_MOV_A_uintx:
						A = BValue;
						break;
						
					// Leaves an absolute BASE address in A, made from DP plus a 32-bit offset, for
					// later use through B by the GET_CODE/SET_CODE instructions.
					case (int)AVM.IDefine.ELP_READ_ADDR:
						读取地址_local_uint32();
						break;
						
						
						//****************
					case (int)AVM.IDefine.ELP_Q_G_TO_bool:
						肯定跳转_bool();
						break;
						
					case (int)AVM.IDefine.ELP_F_G_TO_bool:
					    否定跳转_bool();
						break;
						
					case (int)AVM.IDefine.ELP_G_TO_x:
						跳转递减_x();
						break;
							
						//**************
					case (int)AVM.IDefine.ELP_MOV_A_uint8_local:
						// The local, global and addr variants all treat BValue as an absolute
						// address in BASE and differ only in opcode.
						A = Mem.Get_uint8(BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_A_uint8_global:
						A = Mem.Get_uint8(BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_A_uint8_addr:
						A = Mem.Get_uint8(BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_A_uint16_addr:
						A = Mem.Get_uint16(BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_A_uint24_addr:
						A = Mem.Get_uint24(BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_A_uint32_addr:
						A = Mem.Get_uint32(BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_A_sint8_addr:
						A = Mem.Get_sint8(BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_A_sint16_addr:
						A = Mem.Get_sint16(BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_A_sint24_addr:
						A = Mem.Get_sint24(BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_A_sint32_addr:
						A = Mem.Get_sint32(BValue);
						break;
						
					case (int)AVM.IDefine.ELP_MOV_B_uint8_local:
						B = Mem.Get_uint8(BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_B_uint8_global:
						B = Mem.Get_uint8(BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_B_uint8_addr:
						B = Mem.Get_uint8(BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_B_uint16_addr:
						B = Mem.Get_uint16(BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_B_uint24_addr:
						B = Mem.Get_uint24(BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_B_uint32_addr:
						B = Mem.Get_uint32(BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_B_sint8_addr:
						B = Mem.Get_sint8(BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_B_sint16_addr:
						B = Mem.Get_sint16(BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_B_sint24_addr:
						B = Mem.Get_sint24(BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_B_sint32_addr:
						B = Mem.Get_sint32(BValue);
						break;
						
					case (int)AVM.IDefine.ELP_MOV_uint8_local_A:
						Mem.Set_uint8(BValue, A);
						break;
					case (int)AVM.IDefine.ELP_MOV_uint8_global_A:
						Mem.Set_uint8(BValue, A);
						break;
					case (int)AVM.IDefine.ELP_MOV_uint8_addr_A:
						Mem.Set_uint8(BValue, A);
						break;
					case (int)AVM.IDefine.ELP_MOV_uint16_addr_A:
						Mem.Set_uint16(BValue, A);
						break;
					case (int)AVM.IDefine.ELP_MOV_uint24_addr_A:
						Mem.Set_uint24(BValue, A);
						break;
					case (int)AVM.IDefine.ELP_MOV_uint32_addr_A:
						Mem.Set_uint32(BValue, A);
						break;
					case (int)AVM.IDefine.ELP_MOV_sint8_addr_A:
						Mem.Set_sint8(BValue, A);
						break;
					case (int)AVM.IDefine.ELP_MOV_sint16_addr_A:
						Mem.Set_sint16(BValue, A);
						break;
					case (int)AVM.IDefine.ELP_MOV_sint24_addr_A:
						Mem.Set_sint24(BValue, A);
						break;
					case (int)AVM.IDefine.ELP_MOV_sint32_addr_A:
						Mem.Set_sint32(BValue, A);
						break;
						
						//******************
					case (int)AVM.IDefine.ELP_MOV_A_uint8_grole:
						// The grole, rrole and prole variants all address relative to DP, so the
						// same immediate reaches different bytes after DP moves.
						A = Mem.Get_uint8(DP + BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_A_uint8_rrole:
						A = Mem.Get_uint8(DP + BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_A_uint8_prole:
						A = Mem.Get_uint8(DP + BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_A_uint16_prole:
						A = Mem.Get_uint16(DP + BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_A_uint24_prole:
						A = Mem.Get_uint24(DP + BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_A_uint32_prole:
						A = Mem.Get_uint32(DP + BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_A_sint8_prole:
						A = Mem.Get_sint8(DP + BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_A_sint16_prole:
						A = Mem.Get_sint16(DP + BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_A_sint24_prole:
						A = Mem.Get_sint24(DP + BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_A_sint32_prole:
						A = Mem.Get_sint32(DP + BValue);
						break;
					
					case (int)AVM.IDefine.ELP_MOV_B_uint8_grole:
						B = Mem.Get_uint8(DP + BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_B_uint8_rrole:
						B = Mem.Get_uint8(DP + BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_B_uint8_prole:
						B = Mem.Get_uint8(DP + BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_B_uint16_prole:
						B = Mem.Get_uint16(DP + BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_B_uint24_prole:
						B = Mem.Get_uint24(DP + BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_B_uint32_prole:
						B = Mem.Get_uint32(DP + BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_B_sint8_prole:
						B = Mem.Get_sint8(DP + BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_B_sint16_prole:
						B = Mem.Get_sint16(DP + BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_B_sint24_prole:
						B = Mem.Get_sint24(DP + BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_B_sint32_prole:
						B = Mem.Get_sint32(DP + BValue);
						break;
						
					case (int)AVM.IDefine.ELP_MOV_uint8_grole_A:
						Mem.Set_uint8(DP + BValue, A);
						break;
					case (int)AVM.IDefine.ELP_MOV_uint8_rrole_A:
						Mem.Set_uint8(DP + BValue, A);
						break;
					case (int)AVM.IDefine.ELP_MOV_uint8_prole_A:
						Mem.Set_uint8(DP + BValue, A);
						break;
						
					case (int)AVM.IDefine.ELP_MOV_uint16_prole_A:
						Mem.Set_uint16(DP + BValue, A);
						break;
					case (int)AVM.IDefine.ELP_MOV_uint24_prole_A:
						Mem.Set_uint24(DP + BValue, A);
						break;
					case (int)AVM.IDefine.ELP_MOV_uint32_prole_A:
						Mem.Set_uint32(DP + BValue, A);
						break;
					
					case (int)AVM.IDefine.ELP_MOV_sint8_prole_A:
						Mem.Set_sint8(DP + BValue, A);
						break;
					case (int)AVM.IDefine.ELP_MOV_sint16_prole_A:
						Mem.Set_sint16(DP + BValue, A);
						break;
					case (int)AVM.IDefine.ELP_MOV_sint24_prole_A:
						Mem.Set_sint24(DP + BValue, A);
						break;
					case (int)AVM.IDefine.ELP_MOV_sint32_prole_A:
						Mem.Set_sint32(DP + BValue, A);
						break;
						
					//***********************************
					case (int)AVM.IDefine.ELP_SET_SP:
                        // SP is stored and loaded as a 16-bit value at DP + BValue, so only
                        // addresses below 65536 round-trip.
                        SP = (uint)Mem.Get_uint16(DP + BValue);
						break;
					case (int)AVM.IDefine.ELP_MOV_uint16_addr_SP:	
                        Mem.Set_uint16(DP + BValue, SP);
						break;
					
					case (int)AVM.IDefine.ELP_GTO_B:
				        // Indirect jump: the target is read from memory at DP + BValue with the
				        // same width as a code address.
				        if (n_VCODE.COM.GotoByteNumber == 2) PC = (uint)Mem.Get_uint16(DP + BValue);
					    if (n_VCODE.COM.GotoByteNumber == 3) PC = (uint)Mem.Get_uint24(DP + BValue);
					    if (n_VCODE.COM.GotoByteNumber == 4) PC = (uint)Mem.Get_uint32(DP + BValue);
					    PCnext = false;
						break;
						
						
						
						
						//***********************************
					case (int)AVM.IDefine.ELP_GET_CODE_uint8:
						// Bits 16 to 23 of B pick the source. For example, B = 0x000020 reads
						// BASE[0x20], while B = 0x010020 reads code byte 0x0020, because only the
						// low 16 bits are kept for the code address.
						if ((B & 0x00FF0000) == 0)
						{
							A = Mem.Get_uint8((uint)B);
						}
						else
						{
							A = Mem.GetCode_uint8((uint)B & 0xFFFF);
						}
						break;
					case (int)AVM.IDefine.ELP_GET_CODE_uint16:
						if ((B & 0x00FF0000) == 0)
						{
							A = Mem.Get_uint16((uint)B);
						}
						else
						{
						    A = Mem.GetCode_uint16((uint)B & 0xFFFF);
						}
						break;
					case (int)AVM.IDefine.ELP_GET_CODE_uint24:
						if ((B & 0x00FF0000) == 0)
						{
							A = Mem.Get_uint24((uint)B);
						}
						else
						{
							 A = Mem.GetCode_uint24((uint)B & 0xFFFF);                            
					    }
						break;
					case (int)AVM.IDefine.ELP_GET_CODE_uint32:
					    if ((B & 0x00FF0000) == 0)
						{
							A = Mem.Get_uint32((uint)B);
						}
						else
						{
							 A = Mem.GetCode_uint32((uint)B & 0xFFFF);                            
					    }
						break;
						
						
						
						
					case (int)AVM.IDefine.ELP_SET_CODE_uint8:
						// Unlike the GET_CODE reads, writes always go to BASE at B; the code area
						// is never written.
						Mem.Set_uint8((uint)B, A);
						break;
					case (int)AVM.IDefine.ELP_SET_CODE_uint16:
					    Mem.Set_uint16((uint)B, A);
						break;
					case (int)AVM.IDefine.ELP_SET_CODE_uint24:
						Mem.Set_uint24((uint)B, A);
						break;
					case (int)AVM.IDefine.ELP_SET_CODE_uint32:
					    Mem.Set_uint32((uint)B, A);
						break;
						
					//**********************************
					case (int)AVM.IDefine.ELP_APP8_A_T:
						// Appends the low bytes of A at TDP and advances TDP by the same width, so
						// consecutive APP instructions lay out arguments back to back.
						Mem.Set_uint8(TDP, A);
					    TDP += 1;
						break;
					case (int)AVM.IDefine.ELP_APPB8_A_T:
						Mem.Set_uint8(TDP, A);
					    TDP += 1;
						break;
					case (int)AVM.IDefine.ELP_APPd8_A_T:
						Mem.Set_uint8(TDP, A);
					    TDP += 1;
						break;
					case (int)AVM.IDefine.ELP_APP16_A_T:
						Mem.Set_uint16(TDP, A);
					    TDP += 2;
						break;
					case (int)AVM.IDefine.ELP_APP24_A_T:
						Mem.Set_uint24(TDP, A);
					    TDP += 3;
						break;
					case (int)AVM.IDefine.ELP_APP32_A_T:
						Mem.Set_uint32(TDP, A);
					    TDP += 4;
						break;
						
					case (int)AVM.IDefine.ELP_APP8_B_T:
						Mem.Set_uint8(TDP, B);
					    TDP += 1;
						break;
					case (int)AVM.IDefine.ELP_APP16_B_T:
						Mem.Set_uint16(TDP, B);
					    TDP += 2;
						break;
					case (int)AVM.IDefine.ELP_APP24_B_T:
						Mem.Set_uint24(TDP, B);
					    TDP += 3;
						break;
					case (int)AVM.IDefine.ELP_APP32_B_T:
						Mem.Set_uint32(TDP, B);
					    TDP += 4;
						break;
						
						
						
					//**********************************
					case (int)AVM.IDefine.ELP_ADDR_XOF_uintx_uintx:
						// Index-and-stride arithmetic on A, with B as the count and BValue as the
						// size; 结构偏移 adds a fixed offset instead.
						地址偏移_uintx_uintx_uintx();
						break;
					case (int)AVM.IDefine.ELP_MOV_A_ot_indexof_uintx_uintx:
						结构偏移_uintx_uintx();
						break;
						
					//**********************************
					case (int)AVM.IDefine.ELP_GET_SYS_SINT8:
						// Sign-extends a raw 8- to 32-bit pattern already in A, reusing the
						// helpers the arithmetic instructions call.
						读系统量_sint8();
						break;
					case (int)AVM.IDefine.ELP_GET_SYS_SINT16:
						读系统量_sint16();
						break;
					case (int)AVM.IDefine.ELP_GET_SYS_SINT24:
						读系统量_sint24();
						break;
					case (int)AVM.IDefine.ELP_GET_SYS_SINT32:
					    读系统量_sint32();
						break;
						
						//*****************************
					case (int)AVM.IDefine.ELP_NOT_bool_bool:
						// Boolean operations produce exactly 1 or 0 in A and treat any nonzero
						// input as true.
						非_bool_bool();
						break;
						
					case (int)AVM.IDefine.ELP_AND_bool_bool_bool:
						与_bool_bool_bool();
						break;
						
					case (int)AVM.IDefine.ELP_OR_bool_bool_bool:
						或_bool_bool_bool();
						break;
						
					// Narrowing casts mask A. Signed targets then sign-extend, and the
					// sint-to-uint opcodes only sign-extend.
					case (int)AVM.IDefine.ELP_TOUINT8_uint16:
						强制转换_uint8_uint16();
						break;
					case (int)AVM.IDefine.ELP_TOUINT8_uint32:
						强制转换_uint8_uint32();
						break;
					case (int)AVM.IDefine.ELP_TOUINT16_uint32:
						强制转换_uint16_uint32();
						break;
					case (int)AVM.IDefine.ELP_TOSINT8_sint16:
						强制转换_sint8_sint16();
						break;
					case (int)AVM.IDefine.ELP_TOSINT8_sint32:
						强制转换_sint8_sint32();
						break;
					case (int)AVM.IDefine.ELP_TOSINT16_sint32:
						强制转换_sint16_sint32();
						break;
					case (int)AVM.IDefine.ELP_TOUINT8_sint8:
						强制转换_sint8_uint8();
						break;
					case (int)AVM.IDefine.ELP_TOUINT16_sint16:
						强制转换_sint16_uint16();
						break;
					case (int)AVM.IDefine.ELP_TOUINT24_sint24:
						强制转换_sint24_uint24();
						break;
					case (int)AVM.IDefine.ELP_TOUINT32_sint32:
						强制转换_sint32_uint32();
						break;
					case (int)AVM.IDefine.ELP_TOSINT8_uint8:
						强制转换_uint8_sint8();
						break;
					case (int)AVM.IDefine.ELP_TOSINT16_uint16:
						强制转换_uint16_sint16();
						break;
					case (int)AVM.IDefine.ELP_TOSINT32_uint32:
                        强制转换_uint32_sint32();
						break;
						
					case (int)AVM.IDefine.ELP_NXCONV_sint16_sint8:
						隐式转换_sint16_sint8();
						break;
					case (int)AVM.IDefine.ELP_NXCONV_sint32_sint8:
						隐式转换_sint32_sint8();
						break;
					case (int)AVM.IDefine.ELP_NXCONV_sint32_sint16:
						隐式转换_sint32_sint16();
						break;
					case (int)AVM.IDefine.ELP_NXCONV_sint32_float:
						// Converts an integer to fixed point scaled by 1024 (3 becomes 3072); the
						// opcode name says float, but the value stays an integer.
						隐式转换_fix_sint32();
						break;
						
						//***************************
					case (int)AVM.IDefine.ELP_NEGA_sint8_sint8:
						取负_sint8_sint8();
						break;
					case (int)AVM.IDefine.ELP_NEGA_sint16_sint16:
						取负_sint16_sint16();
						break;
					case (int)AVM.IDefine.ELP_NEGA_sint24_sint24:
						取负_sint24_sint24();
						break;
					case (int)AVM.IDefine.ELP_NEGA_sint32_sint32:
						取负_sint32_sint32();
						break;
						
					// Works on the full 64-bit A with no width mask.
					case (int)AVM.IDefine.ELP_ABS_x_x:
						取绝对值_x_x();
						break;
						
					//****************************
					case (int)AVM.IDefine.ELP_ADD_uint8_uint8_uint8:
						// Each arithmetic handler combines A with B, keeps the result in A and
						// leaves B unchanged.
						加_uint8_uint8_uint8();
						break;
					case (int)AVM.IDefine.ELP_ADD_uint16_uint16_uint16:
						加_uint16_uint16_uint16();
						break;
					case (int)AVM.IDefine.ELP_ADD_uint24_uint24_uint24:
						加_uint24_uint24_uint24();
						break;
					case (int)AVM.IDefine.ELP_ADD_uint32_uint32_uint32:
						加_uint32_uint32_uint32();
						break;
					case (int)AVM.IDefine.ELP_ADD_sint8_sint8_sint8:
						加_sint8_sint8_sint8();
						break;
					case (int)AVM.IDefine.ELP_ADD_sint16_sint16_sint16:
						加_sint16_sint16_sint16();
						break;
					case (int)AVM.IDefine.ELP_ADD_sint24_sint24_sint24:
						加_sint24_sint24_sint24();
						break;
					case (int)AVM.IDefine.ELP_ADD_sint32_sint32_sint32:
					    加_sint32_sint32_sint32();
						break;
						
					case (int)AVM.IDefine.ELP_SUB_uint8_uint8_uint8:
						减_uint8_uint8_uint8();
						break;
					case (int)AVM.IDefine.ELP_SUB_uint16_uint16_uint16:
						减_uint16_uint16_uint16();
						break;
					case (int)AVM.IDefine.ELP_SUB_uint24_uint24_uint24:
						减_uint24_uint24_uint24();
						break;
					case (int)AVM.IDefine.ELP_SUB_uint32_uint32_uint32:
						减_uint32_uint32_uint32();
						break;
					case (int)AVM.IDefine.ELP_SUB_sint8_sint8_sint8:
						减_sint8_sint8_sint8();
						break;
					case (int)AVM.IDefine.ELP_SUB_sint16_sint16_sint16:
						减_sint16_sint16_sint16();
						break;
					case (int)AVM.IDefine.ELP_SUB_sint24_sint24_sint24:
						减_sint24_sint24_sint24();
						break;
					case (int)AVM.IDefine.ELP_SUB_sint32_sint32_sint32:
					    减_sint32_sint32_sint32();
						break;
						
					case (int)AVM.IDefine.ELP_MUL_uint8_uint8_uint8:
						乘_uint8_uint8_uint8();
						break;
					case (int)AVM.IDefine.ELP_MUL_uint16_uint16_uint16:
						乘_uint16_uint16_uint16();
						break;
					case (int)AVM.IDefine.ELP_MUL_uint24_uint24_uint24:
						乘_uint24_uint24_uint24();
						break;
					case (int)AVM.IDefine.ELP_MUL_uint32_uint32_uint32:
						乘_uint32_uint32_uint32();
						break;
					case (int)AVM.IDefine.ELP_MUL_sint8_sint8_sint8:
						乘_sint8_sint8_sint8();
						break;
					case (int)AVM.IDefine.ELP_MUL_sint16_sint16_sint16:
						乘_sint16_sint16_sint16();
						break;
					case (int)AVM.IDefine.ELP_MUL_sint24_sint24_sint24:
						乘_sint24_sint24_sint24();
						break;
					case (int)AVM.IDefine.ELP_MUL_sint32_sint32_sint32:
						乘_sint32_sint32_sint32();
						break;
					case (int)AVM.IDefine.ELP_MUL_float_float_float:
					    乘_fix_fix_fix();
						break;
						
					// Long division truncates toward zero, and a zero B throws
					// DivideByZeroException.
					case (int)AVM.IDefine.ELP_DIV_uint8_uint8_uint8:
						除_uint8_uint8_uint8();
						break;
					case (int)AVM.IDefine.ELP_DIV_uint16_uint16_uint16:
						除_uint16_uint16_uint16();
						break;
					case (int)AVM.IDefine.ELP_DIV_uint24_uint24_uint24:
						除_uint24_uint24_uint24();
						break;
					case (int)AVM.IDefine.ELP_DIV_uint32_uint32_uint32:
						除_uint32_uint32_uint32();
						break;
					case (int)AVM.IDefine.ELP_DIV_sint8_sint8_sint8:
						除_sint8_sint8_sint8();
						break;
					case (int)AVM.IDefine.ELP_DIV_sint16_sint16_sint16:
						除_sint16_sint16_sint16();
						break;
					case (int)AVM.IDefine.ELP_DIV_sint24_sint24_sint24:
						除_sint24_sint24_sint24();
						break;
					case (int)AVM.IDefine.ELP_DIV_sint32_sint32_sint32:
						除_sint32_sint32_sint32();
						break;
					case (int)AVM.IDefine.ELP_DIV_float_float_float:
					    除_fix_fix_fix();
						break;
						
					case (int)AVM.IDefine.ELP_MOD_uint8_uint8_uint8:
						余_uint8_uint8_uint8();
						break;
					case (int)AVM.IDefine.ELP_MOD_uint16_uint16_uint16:
						余_uint16_uint16_uint16();
						break;
					case (int)AVM.IDefine.ELP_MOD_uint24_uint24_uint24:
						余_uint24_uint24_uint24();
						break;
					case (int)AVM.IDefine.ELP_MOD_uint32_uint32_uint32:
						余_uint32_uint32_uint32();
						break;
					case (int)AVM.IDefine.ELP_MOD_sint8_sint8_sint8:
						余_sint8_sint8_sint8();
						break;
					case (int)AVM.IDefine.ELP_MOD_sint16_sint16_sint16:
						余_sint16_sint16_sint16();
						break;
					case (int)AVM.IDefine.ELP_MOD_sint24_sint24_sint24:
						余_sint24_sint24_sint24();
						break;
					case (int)AVM.IDefine.ELP_MOD_sint32_sint32_sint32:
					    余_sint32_sint32_sint32();
						break;
						
						//******************************
					case (int)AVM.IDefine.ELP_G_THEN_not_LT_bool_x_x:
					// Each pair of opcodes shares one comparison routine on the full 64-bit
					// values; A becomes 1 or 0.
					case (int)AVM.IDefine.ELP_G_THEN_EQ_bool_x_x:
						大于_bool_x_x();
						break;
						
					case (int)AVM.IDefine.ELP_LT_bool_x_x:
					case (int)AVM.IDefine.ELP_not_EQ_THEN_LT_bool_x_x:
						小于_bool_x_x();
						break;
						
					case (int)AVM.IDefine.ELP_G_THEN_OR_LT_bool_x_x:
					case (int)AVM.IDefine.ELP_not_LT_bool_x_x:
						大于等于_bool_x_x();
						break;
						
					case (int)AVM.IDefine.ELP_LT_OR_EQ_bool_x_x:
					case (int)AVM.IDefine.ELP_G_THEN_not_EQ_bool_x_x:
						小于等于_bool_x_x();
						break;
						
						
						
					case (int)AVM.IDefine.ELP_EQ_bool_x_x:
					case (int)AVM.IDefine.ELP_S_EQ_bool_x_x:
						等于_bool_x_x();
						break;
						
					case (int)AVM.IDefine.ELP_not_EQ_bool_x_x:
					case (int)AVM.IDefine.ELP_S_not_EQ_bool_x_x:
						不等于_bool_x_x();
						break;
					//**************************
					case (int)AVM.IDefine.ELP_NOT_bit_bit:
						// Each NOT handler XORs with its width mask, which assumes A already lies
						// in that range.
						取反_bit_bit();
						break;
						
					case (int)AVM.IDefine.ELP_NOT_uint8_uint8:
				        取反_uint8_uint8();
						break;
						
					case (int)AVM.IDefine.ELP_NOT_uint16_uint16:
						取反_uint16_uint16();
						break;
						
					case (int)AVM.IDefine.ELP_NOT_uint24_uint24:
						取反_uint24_uint24();
						break;
						
					case (int)AVM.IDefine.ELP_NOT_uint32_uint32:
						取反_uint32_uint32();
						break;
					//*****************
					case (int)AVM.IDefine.ELP_CYW_x_x_x:
						与_x_x_x();
						break;
						
					case (int)AVM.IDefine.ELP_CHW_x_x_x:
						或_x_x_x();
						break;
						
					case (int)AVM.IDefine.ELP_MXHW_x_x_x:
						异或_x_x_x();
						break;
				    //***********************
					case (int)AVM.IDefine.ELP_SVW_x_x:
						// One right-shift handler serves every width because a logical shift never
						// brings in high bits; the count comes from B.
						补0右移_x_x_x();
						break;
						
					case (int)AVM.IDefine.ELP_DVW_uint8_uint8_uint8:
						补0左移_uint8_uint8_uint8();
						break;
					case (int)AVM.IDefine.ELP_DVW_uint16_uint16_uint8:
						补0左移_uint16_uint16_uint8();
						break;
					case (int)AVM.IDefine.ELP_DVW_uint24_uint24_uint8:
						补0左移_uint24_uint24_uint8();
						break;
					case (int)AVM.IDefine.ELP_DVW_uint32_uint32_uint8:
						补0左移_uint32_uint32_uint8();
						break;
					//*************
					case (int)AVM.IDefine.ELP_COM_bit_init_uint8:
						// Field reads take the bit offset from the immediate BValue, not from B.
						读取分量_bit_uint8();
						break;
					case (int)AVM.IDefine.ELP_COM_bit_init_uint16:
						读取分量_bit_uint16();
						break;
					case (int)AVM.IDefine.ELP_COM_bit_init_uint32:
						读取分量_bit_uint32();
						break;
					case (int)AVM.IDefine.ELP_COM_uint8_init_uint32:
						读取分量_uint8_uint32();
						break;
					case (int)AVM.IDefine.ELP_COM_uint8_init_uint16:
						读取分量_uint8_uint16();
						break;
					case (int)AVM.IDefine.ELP_COM_uint16_init_uint32:
						读取分量_uint16_uint32();
						break;
						
					case (int)AVM.IDefine.ELP_MOVCB_uint8_uint8_bit:
						// Field writes take the offset from BValue and the new value from B, then
						// modify A in place.
						写入分量_uint8_uint8_bit();
						break;
					case (int)AVM.IDefine.ELP_MOVCB_uint16_uint16_bit:
						写入分量_uint16_uint16_bit();
						break;
					case (int)AVM.IDefine.ELP_MOVCB_uint32_uint32_bit:
						写入分量_uint32_uint32_bit();
						break;
					case (int)AVM.IDefine.ELP_MOVCB_uint16_uint16_uint8:
						写入分量_uint16_uint16_uint8();
						break;
					case (int)AVM.IDefine.ELP_MOVCB_uint32_uint32_uint16:
						写入分量_uint32_uint32_uint16();
						break;
					case (int)AVM.IDefine.ELP_MOVCB_uint32_uint32_uint8:
						写入分量_uint32_uint32_uint8();
						break;

					default:
						// Reports the opcode address and the two bytes before it, then asks the
						// host to stop. PCnext is still true, so PC still advances by 4 below.
						error8 = "<VM运行> 未知的虚拟机指令: ADDR:" + PC +
						"(0x" + PC.ToString("X") + ")" +
						"   Pins:" + ByteCodeList[PC - 2] +
						" Ins:" + ByteCodeList[PC - 1];
						n_OS.VIO.Show(error8);
						n_Interface.AVM.Stop();
						break;
			}
			
		
			#region 下条指令指针累加器
			// Runs after the handler, so an 8-byte instruction advances by 8 and a taken jump
			// keeps its target.
			if (PCnext)
			{
				if (DoubleWord)
				{
					PC += 8;
				}
				else
				{
					PC += 4;
				}
			}
			#endregion
			
			#region 检查中断
			// Checked after PC has advanced, so the address pushed is where execution resumes.
			// Clearing EA blocks nesting until 中断返回 sets it again.
			if (EA && InterruptReadIndex != InterruptAddIndex)
			{
				EA = false;
				uint TPC = PC;
				
				for (int i = 0; i < n_VCODE.COM.GotoByteNumber; i++)
				{
				    // Same layout as 函数调用: low byte first at the higher address, so 中断返回 rebuilds
				    // the address by popping the high byte first.
				    BASE[SP] = (byte)(TPC % 256);
				    SP--;
				    TPC /= 256;
				}
				
				uint Ta = InterruptList[InterruptReadIndex];
				// Event addresses are scaled by the code-slot size: with GotoByteNumber = 3 and Ta
				// = 5, PC becomes 5 * 4 = 20.
				PC = Ta * (1 + n_VCODE.COM.GotoByteNumber);
				VarInterruptIndex = InterruptReadIndex;
				InterruptReadIndex++;
				// Read index wraps at InterruptLength to match the add side.
				if (InterruptReadIndex == InterruptLength)
				{
					InterruptReadIndex = 0;
				}
			}
			#endregion
			return PC;
		}

		/// <summary>
		/// 添加一个中断事件
		/// </summary>
		public static void 添加中断事件(int Addr) 
		{
			// Stores the event in the slot whose argument row was just filled, then moves on. The
			// argument count is not saved, so the handler's 转移形参 decides how many bytes to copy.
			InterruptList[InterruptAddIndex] = (uint)Addr;
			InterruptAddIndex++;
			if (InterruptAddIndex == InterruptLength) 
			{
				InterruptAddIndex = 0;
			}
		}

		/// <summary>
		/// 清空系统参数
		/// </summary>
		public static void 清空系统参数() 
		{
			// Resets only the write offset; old bytes stay in the rows until they are overwritten.
			AVMParamNumber = 0;
		}
		
		public static void 添加系统参数_int(int Data) 
		{
			ulong DataU64;
			if (Data < 0) 
			{
				// Negative values become 32-bit two's complement: Data = -1 gives 1 ^ 0xFFFFFFFF +
				// 1 = 0xFFFFFFFF, stored as FF FF FF FF.
				DataU64 = (ulong)(-Data);
				DataU64 ^= 0xFFFFFFFF;
				DataU64 += (ulong)(1);
			} 
			else 
			{
				DataU64 = (ulong)Data;
			}
			// Written little-endian into the row of the upcoming event slot at the current offset.
			AVMParam[InterruptAddIndex][AVMParamNumber] = (byte)(DataU64 % 256);
			AVMParam[InterruptAddIndex][AVMParamNumber + 1] = (byte)((DataU64 / 256) % 256);
			AVMParam[InterruptAddIndex][AVMParamNumber + 2] = (byte)((DataU64 / 256 / 256) % 256);
			AVMParam[InterruptAddIndex][AVMParamNumber + 3] = (byte)((DataU64 / 256 / 256 / 256) % 256);
			AVMParamNumber += 4;
		}
		
		/// <summary>
		/// Same 4-byte little-endian layout as the int version, without the sign step.
		/// </summary>
		public static void 添加系统参数_uint(uint Data) 
		{
			AVMParam[InterruptAddIndex][AVMParamNumber] = (byte)(Data % 256);
			AVMParam[InterruptAddIndex][AVMParamNumber + 1] = (byte)((Data / 256) % 256);
			AVMParam[InterruptAddIndex][AVMParamNumber + 2] = (byte)((Data / 256 / 256) % 256);
			AVMParam[InterruptAddIndex][AVMParamNumber + 3] = (byte)((Data / 256 / 256 / 256) % 256);
			AVMParamNumber += 4;
		}

		private static void 转移形参() 
		{
			// BValue is the byte count to copy. Over 40 runs past the row, and the copy lands at
			// DP, so DP must already point at the handler's frame.
			uint T = BValue;
            for (uint i = 0; i < T; i++) 
			{
				BASE[DP + i] = AVMParam[VarInterruptIndex][i];
			}
		}

		/// <summary>
		/// Makes the block prepared with ELP_NEW_TABLE the callee's DP, pushes the return address
		/// and jumps to BValue.
		/// </summary>
		private static void 函数调用() 
		{
			DP = TTDP;
			// The instruction is 4 bytes, so PC + 4 makes the return land on the next instruction.
			long a = PC + 4;
			for (int i = 0; i < n_VCODE.COM.GotoByteNumber; i++) 
			{
				// With GotoByteNumber = 2 and a = 0x1234, BASE[SP] = 0x34 and BASE[SP - 1] = 0x12,
				// and SP drops by 2.
				BASE[SP] = (byte)(a % 256);
			    SP --;
			    a /= 256;
			}
			PC = BValue;
		}

		private static void 返回() 
		{
			// An empty stack means no caller, so isQuit is raised and PC stays put, because the
			// switch case has already cleared PCnext.
			if (SP >= BASE_LENGTH - 1) 
			{
				isQuit = true;
				return;
			}
			uint T = 0;
			
			// Pops the most significant byte first: 0x12 then 0x34 gives T = 0x12 * 256 + 0x34 =
			// 0x1234.
			for (int i = 0; i < n_VCODE.COM.GotoByteNumber; i++)
			{
				SP++;
				T *= 256;
				T += BASE[SP];
			}
			PC = T;
		}
		
		private static void 中断返回() 
		{
			// EA is re-enabled even when the stack is empty. Only PC and EA are restored;
			// registers return only through 恢复现场.
			if (SP >= BASE_LENGTH - 1) 
			{
				isQuit = true;
				EA = true;
				return;
			}
			uint T = 0;
			
			for (int i = 0; i < n_VCODE.COM.GotoByteNumber; i++)
			{
				SP++;
				T *= 256;
				T += BASE[SP];
			}
			PC = T;
			EA = true;
		}
		
		private static void 保护现场()
		{
			// Copies the frame pointers and both accumulators into the single save slot and then
			// moves DP to the fixed base 4000 until 恢复现场 runs.
			I_DP = DP;  
		    I_TDP = TDP;  
		    I_TTDP = TTDP; 
		    I_A = A;    
		    I_B = B;
		    
		    DP = 4000; //只兼容R39K
		}
		
		private static void 恢复现场()
		{
		    // Puts back everything 保护现场 saved; SP and PC are not part of the slot.
		    DP = I_DP;    
		    TDP = I_TDP;    
		    TTDP = I_TTDP;   
		    A = I_A;     
		    B = I_B;
		}

		private static void 出栈() 
		{
			// Reads the high byte first, matching 压栈: the bytes 0x12, 0x34 give DP = 0x1234.
			SP++;
			DP = 256u * ((uint)BASE[SP]);
			SP++;
			DP += ((uint)BASE[SP]);
		}

		private static void 压栈() 
		{
			// Saves only 16 bits, low byte at the higher address; a DP of 65536 or more comes back
			// truncated.
			BASE[SP] = (byte)(DP % 256);
		    SP --;
		    BASE[SP] = (byte)(DP / 256);
		    SP --;
		}

		/// <summary>
		/// 调用一个系统接口
		/// </summary>
		private static void 接口调用() 
		{
			// Reads the 32-bit interface number from the second word and sets DP to the prepared
			// argument block before handing control to n_Interface.Interface.Deal.
			BValue = 0;
			ulong W = 1;
			for (int i = 0; i < 4; i++) 
			{
				BValue += (uint)(W * ByteCodeList[PC + i + 4]);
				W *= 256;
			}
			DoubleWord = true;
			DP = TTDP;
			n_Interface.Interface.Deal(BValue); 
		}
		
		private static void SETA() 
		{
			// The 32-bit constant comes from bytes 4 to 7, overriding the short immediate decoded
			// in 运行.
			BValue = 0;
			ulong W = 1;
			for (int i = 0; i < 4; i++) 
			{
				BValue += (uint)(W * ByteCodeList[PC + i + 4]);
				W *= 256;
			}
			DoubleWord = true;
			A = BValue;
			// Signed opcodes reinterpret the 32 bits through int, so the operand must be stored
			// sign-extended to 32 bits: FF FF FF FF gives A = -1 for signed and 4294967295
			// otherwise.
			if (ByteCodeList[PC] == (int)AVM.IDefine.ELP_SET_A_sint8 || ByteCodeList[PC] == (int)AVM.IDefine.ELP_SET_A_sint16 || ByteCodeList[PC] == (int)AVM.IDefine.ELP_SET_A_sint32) A = (int)BValue;
		}
		
		private static void SETB() 
		{
			BValue = 0;
			ulong W = 1;
			for (int i = 0; i < 4; i++) 
			{
				BValue += (uint)(W * ByteCodeList[PC + i + 4]);
				W *= 256;
			}
			DoubleWord = true;
			B = BValue;
			// Same sign rule as SETA, applied to B.
			if (ByteCodeList[PC] == (int)AVM.IDefine.ELP_SET_B_sint8 || ByteCodeList[PC] == (int)AVM.IDefine.ELP_SET_B_sint16 || ByteCodeList[PC] == (int)AVM.IDefine.ELP_SET_B_sint32) B = (int)BValue;
		}
		
		private static void 读取地址_local_uint32() 
		{
			BValue = 0;
			ulong W = 1;
			for (int i = 0; i < 4; i++) 
			{
				BValue += (uint)(W * ByteCodeList[PC + i + 4]);
				W *= 256;
			}
			DoubleWord = true;
			// Adds the 32-bit offset to DP without masking.
			A = DP + BValue;
		}
#region 以下为指令
		private static void 肯定跳转_bool() 
		{
			// Jumps only on exactly 1, the value the compare and boolean handlers produce; other
			// nonzero values fall through.
			if (A==1) 
			{
				PC = BValue;
				PCnext = false;
			}
		}

		private static void 否定跳转_bool() 
		{
			// Jumps on exactly 0 and falls through on any other value.
			if (A==0) 
			{
				PC = BValue;
				PCnext = false;
			}
		}

		private static void 跳转递减_x() 
		{
			// Counting loop: with A = 2 it falls through twice (A becomes 1, then 0) and jumps on
			// the third execution.
			if (A==0) 
			{
				PC = BValue;
				PCnext = false;
			} 
			else 
			{
				A--;
			}
		}

		private static void 读系统量_sint8() 
		{
			// Expects A to hold a non-negative 8-bit pattern, which the arithmetic handlers ensure
			// by masking first. For example, 0xC8 ^ 0xFF = 0x37, plus 1 gives 0x38, so A = -56.
			if ((A & 0x80) != 0) 
			{
				A = -((A ^ 0xFF) + (long)1);
			}
		}

		private static void 读系统量_sint16() 
		{
			if ((A & 0x8000) != 0) 
			{
				A = -((A ^ 0xFFFF) + (long)1);
			}
		}

		private static void 读系统量_sint24() 
		{
			if ((A & 0x800000) != 0) 
			{
				A = -((A ^ 0xFFFFFF) + (long)1);
			}
		}

		private static void 读系统量_sint32() 
		{
			if ((A & 0x80000000) != 0) 
			{
				// Same sign extension at bit 31: 0xFFFFFFFE becomes -2.
				A = -((A ^ 0xFFFFFFFF) + (long)1);
			}
		}

		private static void 非_bool_bool() 
		{
			// Any nonzero A counts as true, so 5 becomes 0.
			if (A == 0) 
			{
				A = 1;
			} 
			else 
			{
				A = 0;
			}
		}

		private static void 与_bool_bool_bool() 
		{
			// Uses both accumulators; B is left unchanged.
			if ((A != 0) && (B != 0)) 
			{
				A = 1;
			} 
			else 
			{
				A = 0;
			}
		}

		private static void 或_bool_bool_bool() 
		{
			if ((A != 0) || (B != 0)) 
			{
				A = 1;
			} 
			else 
			{
				A = 0;
			}
		}

		private static void 强制转换_uint8_uint16() 
		{
			// Truncation keeps the low byte: 0x1234 becomes 0x34.
			A &= 0xFF;
		}

		private static void 强制转换_uint8_uint32() 
		{
			A &= 0xFF;
		}

		private static void 强制转换_uint16_uint32() 
		{
			A &= 0xFFFF;
		}

		private static void 强制转换_sint8_sint16() 
		{
			// Keeps the low byte and reads it as signed: 0x01FF becomes -1.
			A &= 0xFF;
			读系统量_sint8();
		}

		private static void 强制转换_sint8_sint32() 
		{
			A &= 0xFF;
			读系统量_sint8();
		}

		private static void 强制转换_sint16_sint32() 
		{
			A &= 0xFFFF;
			读系统量_sint16();
		}

		private static void 强制转换_sint8_uint8() 
		{
			// No mask here, so A must already lie in 0 to 255 for the sign step to be correct.
			读系统量_sint8();
		}

		private static void 强制转换_sint16_uint16() 
		{
			读系统量_sint16();
		}

		private static void 强制转换_sint24_uint24() 
		{
			读系统量_sint24();
		}

		private static void 强制转换_sint32_uint32() 
		{
			读系统量_sint32();
		}

		private static void 强制转换_uint8_sint8() 
		{
			A &= 0xFF;
		}

		private static void 强制转换_uint16_sint16() 
		{
			A &= 0xFFFF;
		}

		private static void 强制转换_uint32_sint32() 
		{
			// A negative A becomes its unsigned 32-bit pattern: -1 becomes 4294967295.
			A &= 0xFFFFFFFF;
		}

		private static void 隐式转换_sint16_sint8() 
		{
			A &= 0xFF;
			读系统量_sint8();
		}

		private static void 隐式转换_sint32_sint8() 
		{
			A &= 0xFF;
			读系统量_sint8();
		}

		private static void 隐式转换_sint32_sint16() 
		{
			A &= 0xFFFF;
			读系统量_sint16();
		}

		private static void 隐式转换_fix_sint32() 
		{
			// Scaling by 1024 leaves 10 fraction bits, so 3 becomes 3072; the result wraps and
			// sign-extends at 32 bits.
			A *= 1024;
			A &= 0xFFFFFFFF;
			读系统量_sint32();
		}

		private static void 取负_sint8_sint8() 
		{
			// Wraps like 8-bit hardware: -128 negates to 128, masks to 0x80 and sign-extends back
			// to -128.
			A = -A;
			A &= 0xFF;
			读系统量_sint8();
		}

		private static void 取负_sint16_sint16() 
		{
			A = -A;
			A &= 0xFFFF;
			读系统量_sint16();
		}

		private static void 取负_sint24_sint24() 
		{
			A = -A;
			A &= 0xFFFFFF;
			读系统量_sint24();
		}

		private static void 取负_sint32_sint32() 
		{
			A = -A;
			A &= 0xFFFFFFFF;
			读系统量_sint32();
		}

		private static void 取绝对值_x_x() 
		{
			if (A < 0) 
			{
				A = -A;
			}
		}

		private static void 加_uint8_uint8_uint8() 
		{
			// The mask gives modulo-256 results: 200 + 100 = 300 becomes 44.
			A += B;
			A &= 0xFF;
		}

		private static void 加_uint16_uint16_uint16() 
		{
			A += B;
			A &= 0xFFFF;
		}

		private static void 加_uint24_uint24_uint24() 
		{
			A += B;
			A &= 0xFFFFFF;
		}

		private static void 加_uint32_uint32_uint32() 
		{
			A += B;
			A &= 0xFFFFFFFF;
		}

		private static void 加_sint8_sint8_sint8() 
		{
			// 100 + 100 = 200 masks to 0xC8 and sign-extends to -56.
			A += B;
			A &= 0xFF;
			读系统量_sint8();
		}

		private static void 加_sint16_sint16_sint16() 
		{
			A += B;
			A &= 0xFFFF;
			读系统量_sint16();
		}

		private static void 加_sint24_sint24_sint24() 
		{
			A += B;
			A &= 0xFFFFFF;
			读系统量_sint24();
		}

		private static void 加_sint32_sint32_sint32() 
		{
			A += B;
			A &= 0xFFFFFFFF;
			读系统量_sint32();
		}

		
		
		
		
		private static void 减_uint8_uint8_uint8() 
		{
			// Borrow wraps through the mask: 3 - 5 = -2, and -2 & 0xFF = 254.
			A -= B;
			A &= 0xFF;
		}

		private static void 减_uint16_uint16_uint16() {
			A -= B;
			A &= 0xFFFF;
		}

		private static void 减_uint24_uint24_uint24() {
			A -= B;
			A &= 0xFFFFFF;
		}

		private static void 减_uint32_uint32_uint32() {
			A -= B;
			A &= 0xFFFFFFFF;
		}

		private static void 减_sint8_sint8_sint8() {
			A -= B;
			A &= 0xFF;
			读系统量_sint8();
		}

		private static void 减_sint16_sint16_sint16() {
			A -= B;
			A &= 0xFFFF;
			读系统量_sint16();
		}

		private static void 减_sint24_sint24_sint24() {
			A -= B;
			A &= 0xFFFFFF;
			读系统量_sint24();
		}

		private static void 减_sint32_sint32_sint32() {
			A -= B;
			A &= 0xFFFFFFFF;
			读系统量_sint32();
		}

		
		
		
		
		private static void 乘_uint8_uint8_uint8() {
			// The 64-bit product is masked, so 16 * 16 = 256 gives 0.
			A *= B;
			A &= 0xFF;
		}

		private static void 乘_uint16_uint16_uint16() {
			A *= B;
			A &= 0xFFFF;
		}

		private static void 乘_uint24_uint24_uint24() {
			A *= B;
			A &= 0xFFFFFF;
		}

		private static void 乘_uint32_uint32_uint32() {
			A *= B;
			A &= 0xFFFFFFFF;
		}

		private static void 乘_sint8_sint8_sint8() {
			A *= B;
			A &= 0xFF;
			读系统量_sint8();
		}

		private static void 乘_sint16_sint16_sint16() {
			A *= B;
			A &= 0xFFFF;
			读系统量_sint16();
		}

		private static void 乘_sint24_sint24_sint24() {
			A *= B;
			A &= 0xFFFFFF;
			读系统量_sint24();
		}

		private static void 乘_sint32_sint32_sint32() {
			A *= B;
			A &= 0xFFFFFFFF;
			读系统量_sint32();
		}

		private static void 乘_fix_fix_fix() {
			// Both operands are scaled by 1024, so dividing the product by 1024 rescales it: 3072
			// (3.0) * 1536 (1.5) / 1024 = 4608 (4.5).
			A *= B;
			A /= 1024;
			A &= 0xFFFFFFFF;
			读系统量_sint32();
		}

		private static void 除_uint8_uint8_uint8() {
			// Unsigned results assume both operands are non-negative on entry.
			A /= B;
			A &= 0xFF;
		}

		private static void 除_uint16_uint16_uint16() {
			A /= B;
			A &= 0xFFFF;
		}

		private static void 除_uint24_uint24_uint24() {
			A /= B;
			A &= 0xFFFFFF;
		}

		private static void 除_uint32_uint32_uint32() {
			A /= B;
			A &= 0xFFFFFFFF;
		}

		private static void 除_sint8_sint8_sint8() {
			A /= B;
			A &= 0xFF;
			读系统量_sint8();
		}

		private static void 除_sint16_sint16_sint16() {
			A /= B;
			A &= 0xFFFF;
			读系统量_sint16();
		}

		private static void 除_sint24_sint24_sint24() {
			A /= B;
			A &= 0xFFFFFF;
			读系统量_sint24();
		}

		private static void 除_sint32_sint32_sint32() {
			A /= B;
			A &= 0xFFFFFFFF;
			读系统量_sint32();
		}

		private static void 除_fix_fix_fix() {
			// The remainder keeps the fraction bits that plain division drops. For 3072 / 2048: R
			// = 1024, the quotient 1 becomes 1024, and 1024 * 1024 / 2048 adds 512, giving 1536
			// (1.5).
			long R = A % B;
			A /= B;
			A *= 1024;
			A += R * 1024 / B;
			A &= 0xFFFFFFFF;
			读系统量_sint32();
		}
		
		private static void 余_uint8_uint8_uint8() {
			// The C# remainder takes the dividend's sign, so for the signed variants -7 % 2 = -1,
			// which masks and sign-extends back to -1.
			A %= B;
			A &= 0xFF;
		}

		private static void 余_uint16_uint16_uint16() {
			A %= B;
			A &= 0xFFFF;
		}

		private static void 余_uint24_uint24_uint24() {
			A %= B;
			A &= 0xFFFFFF;
		}

		private static void 余_uint32_uint32_uint32() {
			A %= B;
			A &= 0xFFFFFFFF;
		}

		private static void 余_sint8_sint8_sint8() {
			A %= B;
			A &= 0xFF;
			读系统量_sint8();
		}

		private static void 余_sint16_sint16_sint16() {
			A %= B;
			A &= 0xFFFF;
			读系统量_sint16();
		}

		private static void 余_sint24_sint24_sint24() {
			A %= B;
			A &= 0xFFFFFF;
			读系统量_sint24();
		}

		private static void 余_sint32_sint32_sint32() {
			A %= B;
			A &= 0xFFFFFFFF;
			读系统量_sint32();
		}

		private static void 大于_bool_x_x() {
			// Compares as signed 64-bit longs, so the masking done by earlier instructions decides
			// which ordering applies.
			if (A > B) {
				A = 1;
			} else {
				A = 0;
			}
		}

		private static void 大于等于_bool_x_x() {
			if (A >= B) {
				A = 1;
			} else {
				A = 0;
			}
		}

		private static void 小于_bool_x_x() {
			if (A < B) {
				A = 1;
			} else {
				A = 0;
			}
		}

		private static void 小于等于_bool_x_x() {
			if (A <= B) {
				A = 1;
			} else {
				A = 0;
			}
		}

		private static void 等于_bool_x_x() {
			if (A == B) {
				A = 1;
			} else {
				A = 0;
			}
		}

		private static void 不等于_bool_x_x() {
			if (A != B) {
				A = 1;
			} else {
				A = 0;
			}
		}

		private static void 取反_bit_bit() {
			// Flips only bit 0, so a 1 or 0 flag swaps value.
			A ^= 1;
		}

		private static void 取反_uint8_uint8() {
			// 0x0F becomes 0xF0 only if A was already within 8 bits.
			A ^= 0xFF;
		}

		private static void 取反_uint16_uint16() {
			A ^= 0xFFFF;
		}

		private static void 取反_uint24_uint24() {
			A ^= 0xFFFFFF;
		}

		private static void 取反_uint32_uint32() {
			A ^= 0xFFFFFFFF;
		}

		private static void 与_x_x_x() {
			// Width-free, because AND, OR and XOR of two in-range values stay in range.
			A &= B;
		}

		private static void 或_x_x_x() {
			A |= B;
		}

		private static void 异或_x_x_x() {
			A ^= B;
		}

		private static void 补0右移_x_x_x() {
			// Casting to ulong makes the shift fill with zeros even for a negative A; the result
			// is not masked.
			int n = (int)(B);
			ulong UAA = (ulong)(A);
			UAA >>= (n);
			A = (long)(UAA);
		}

		private static void 补0左移_uint8_uint8_uint8() {
			int n = (int)(B);
			ulong UAA = (ulong)(A);
			// Shifts in 64 bits and then masks to the width: 0x81 << 1 = 0x102, masked to 0x02.
			UAA <<= (n);
			A = (long)(UAA);
			A &= 0xFF;
		}

		private static void 补0左移_uint16_uint16_uint8() {
			int n = (int)(B);
			ulong UAA = (ulong)(A);
			UAA <<= (n);
			A = (long)(UAA);
			A &= 0xFFFF;
		}

		private static void 补0左移_uint24_uint24_uint8() {
			int n = (int)(B);
			ulong UAA = (ulong)(A);
			UAA <<= (n);
			A = (long)(UAA);
			A &= 0xFFFFFF;
		}

		private static void 补0左移_uint32_uint32_uint8() {
			int n = (int)(B);
			ulong UAA = (ulong)(A);
			UAA <<= (n);
			A = (long)(UAA);
			A &= 0xFFFFFFFF;
		}

		private static void 读取分量_bit_uint8() {
			int n = (int)BValue;
			// Shifts the field down and masks its width: A = 0x1234 with n = 8 in the uint8
			// variant gives 0x12.
			A >>=  n;
			A &= 1;
		}

		private static void 读取分量_bit_uint16() {
			int n = (int)BValue;
			A >>= n;
			A &= 1;
		}

		private static void 读取分量_bit_uint32() {
			int n = (int)BValue;
			A >>= n;
			A &= 1;
		}

		private static void 读取分量_uint8_uint32() {
			int n = (int)BValue;
			A >>= n;
			A &= 0xFF;
		}

		private static void 读取分量_uint8_uint16() {
			int n = (int)BValue;
			A >>= n;
			A &= 0xFF;
		}

		private static void 读取分量_uint16_uint32() {
			int n = (int)BValue;
			A >>= n;
			A &= 0xFFFF;
		}

		private static void 写入分量_uint8_uint8_bit() {
			int n = (int)BValue;
			// B = 0 clears bit n and any other B sets it: A = 0x0F, n = 2, B = 0 gives Vn = 0xFB
			// and A = 0x0B.
			long V = (long)(1 << n) & 0xFF;
			long Vn = V ^ (long)(0xFF);
			if (B == 0) 
			{
				A &= Vn;
			} 
			else 
			{
				A |= V;
			}
		}

		private static void 写入分量_uint16_uint16_bit() {
			int n = (int)BValue;
			long V = (long)((1 << n)) & 0xFFFF;
			long Vn = V ^ (long)(0xFFFF);
			if (B == 0) 
			{
				A &= Vn;
			} 
			else 
			{
				A |= V;
			}
		}

		private static void 写入分量_uint32_uint32_bit() {
			int n = (int)BValue;
			long V = ((1 << n)) & 0xFFFFFFFF;
			long Vn = V ^ (0xFFFFFFFF);
			if (B == 0) 
			{
				A &= Vn;
			} 
			else 
			{
				A |= V;
			}
		}

		private static void 写入分量_uint16_uint16_uint8() {
			int n = (int)BValue;
			// Clears the 8-bit field at n and ORs in B << n: A = 0xFFFF, n = 8, B = 0x12 gives
			// 0x00FF | 0x1200 = 0x12FF. B is not masked, so it must already fit the field.
			long V = ((B) << n);
			long Vn = ((((uint)(0xFF << n)) ^ 0xFFFF));
			A &= Vn;
			A |= V;
		}

		private static void 写入分量_uint32_uint32_uint16() {
			int n = (int)BValue;
			long V = ((B) << n);
			long Vn = ((((uint)(0xFFFF << n)) ^ 0xFFFFFFFF));
			A &= Vn;
			A |= V;
		}

		private static void 写入分量_uint32_uint32_uint8() {
			int n = (int)BValue;
			long V = ((B) << n);
			long Vn = ((((uint)(0xFF << n)) ^ 0xFFFFFFFF));
			A &= Vn;
			A |= V;
		}
#endregion

		private static void 结构偏移_uintx_uintx() 
		{
			// Adds the field offset from the immediate to the address held in A.
			uint Part = BValue;
            A += Part;
		}

		private static void 地址偏移_uintx_uintx_uintx() 
		{
			uint Part = BValue;
            // With A = 100, B = 3 and Part = 4, A becomes 112.
            A += B * Part;
		}

		
		
		
		
		/// <summary>
		/// Sized little-endian access: Get_* and Set_* work on BASE, while GetCode_* read
		/// ByteCodeList.
		/// </summary>
		public static class Mem 
		{
			public static long Get_uint8(uint Addr) 
			{
				long Result = BASE[Addr];
				return Result;
			}

			public static long Get_sint8(uint Addr) 
			{
				long Result = BASE[Addr];
				
				// The byte 0xFE gives 0xFE ^ 0xFF = 1, plus 1 = 2, so the result is -2.
				if ((Result & 0x80) != 0) 
				{
					Result = -((Result ^ 0xFF) + (long)1);
				}
				return Result;
			}

			public static long Get_uint16(uint Addr) 
			{
				long Result = BASE[Addr];
				// Little-endian: the bytes 0x34, 0x12 give 0x1234.
				Result += ((long)(BASE[Addr + 1] * 256));
				return Result;
			}

			public static long Get_sint16(uint Addr) 
			{
				long Result = BASE[Addr];
				Result += ((long)(BASE[Addr + 1] * 256));
				if ((Result & 0x8000) != 0) 
				{
					Result = -((Result ^ 0xFFFF) + (long)1);
				}
				return Result;
			}

			public static long Get_uint24(uint Addr) 
			{
				long Result = BASE[Addr];
				Result += ((long)(BASE[Addr + 1] * 256));
				Result += ((long)(BASE[Addr + 2] * 256 * 256));
				return Result;
			}

			public static long Get_sint24(uint Addr) 
			{
				long Result = BASE[Addr];
				Result += ((long)(BASE[Addr + 1] * 256));
				Result += ((long)(BASE[Addr + 2] * 256 * 256));
				if ((Result & 0x800000) != 0) 
				{
					Result = -((Result ^ 0xFFFFFF) + (long)1);
				}
				return Result;
			}

			public static long Get_uint32(uint Addr) 
			{
				long Result = BASE[Addr];
				Result += ((long)(BASE[Addr + 1] * 256));
				Result += ((long)(BASE[Addr + 2] * 256 * 256));
				// The 256u keeps the top-byte product in uint, so 0xFF becomes 0xFF000000 as a
				// positive value.
				Result += ((long)(BASE[Addr + 3] * 256u * 256 * 256));
				return Result;
			}

			public static long Get_sint32(uint Addr) 
			{
				long Result = BASE[Addr];
				Result += ((long)(BASE[Addr + 1] * 256));
				Result += ((long)(BASE[Addr + 2] * 256 * 256));
				Result += ((long)(BASE[Addr + 3] * 256u * 256 * 256));
				if ((Result & 0x80000000) != 0) 
				{
					Result = -((Result ^ 0xFFFFFFFF) + (long)1);
				}
				return Result;
			}

			public static void Set_uint8(uint Addr, long Data) 
			{
				ulong DataU64;
				// A negative value becomes a 32-bit two's complement pattern, and only the low
				// byte is stored.
				if (Data < 0) 
				{
					DataU64 = (ulong)(-Data);
					DataU64 ^= 0xFFFFFFFF;
					DataU64 += (ulong)(1);
				} 
				else 
				{
					DataU64 = (ulong)Data;
				}
				BASE[Addr] = (byte)(DataU64 % 256);
			}

			/// <summary>
			/// Identical to Set_uint8; signedness only matters when the value is read back.
			/// </summary>
			public static void Set_sint8(uint Addr, long Data) 
			{
				ulong DataU64;
				if (Data < 0) 
				{
					DataU64 = (ulong)(-Data);
					DataU64 ^= 0xFFFFFFFF;
					DataU64 += (ulong)(1);
				} 
				else 
				{
					DataU64 = (ulong)Data;
				}
				BASE[Addr] = (byte)(DataU64 % 256);
			}

			public static void Set_uint16(uint Addr, long Data) 
			{
				ulong DataU64;
				// Set_uint16(addr, -2) gives 0xFFFFFFFE and stores FE FF, which Get_sint16 reads
				// back as -2.
				if (Data < 0) 
				{
					DataU64 = (ulong)(-Data);
					DataU64 ^= 0xFFFFFFFF;
					DataU64 += (ulong)(1);
				} 
				else 
				{
					DataU64 = (ulong)Data;
				}
				
				BASE[Addr] = (byte)(DataU64 % 256);
				BASE[Addr + 1] = (byte)((DataU64 / 256) % 256);
			}

			public static void Set_sint16(uint Addr, long Data) 
			{
				ulong DataU64;
				if (Data < 0) 
				{
					DataU64 = (ulong)(-Data);
					DataU64 ^= 0xFFFFFFFF;
					DataU64 += (ulong)(1);
				} 
				else 
				{
					DataU64 = (ulong)Data;
				}
				
				BASE[Addr] = (byte)(DataU64 % 256);
				BASE[Addr + 1] = (byte)((DataU64 / 256) % 256);
			}

			public static void Set_uint24(uint Addr, long Data) 
			{
				ulong DataU64;
				if (Data < 0) 
				{
					DataU64 = (ulong)(-Data);
					DataU64 ^= 0xFFFFFFFF;
					DataU64 += (ulong)(1);
				} 
				else 
				{
					DataU64 = (ulong)Data;
				}
				
				BASE[Addr] = (byte)(DataU64 % 256);
				BASE[Addr + 1] = (byte)((DataU64 / 256) % 256);
				BASE[Addr + 2] = (byte)((DataU64 / 256 / 256) % 256);
			}

			public static void Set_sint24(uint Addr, long Data) 
			{
				ulong DataU64;
				if (Data < 0) 
				{
					DataU64 = (ulong)(-Data);
					DataU64 ^= 0xFFFFFFFF;
					DataU64 += (ulong)(1);
				} 
				else 
				{
					DataU64 = (ulong)Data;
				}
				
				BASE[Addr] = (byte)(DataU64 % 256);
				BASE[Addr + 1] = (byte)((DataU64 / 256) % 256);
				BASE[Addr + 2] = (byte)((DataU64 / 256 / 256) % 256);
			}

			public static void Set_uint32(uint Addr, long Data) 
			{
				ulong DataU64;
				if (Data < 0) 
				{
					DataU64 = (ulong)(-Data);
					DataU64 ^= 0xFFFFFFFF;
					DataU64 += (ulong)(1);
				} 
				else 
				{
					DataU64 = (ulong)Data;
				}
				
				BASE[Addr] = (byte)(DataU64 % 256);
				BASE[Addr + 1] = (byte)((DataU64 / 256) % 256);
				BASE[Addr + 2] = (byte)((DataU64 / 256 / 256) % 256);
				BASE[Addr + 3] = (byte)((DataU64 / 256 / 256 / 256) % 256);
			}

			public static void Set_sint32(uint Addr, long Data) 
			{
				ulong DataU64;
				if (Data < 0) 
				{
					DataU64 = (ulong)(-Data);
					DataU64 ^= 0xFFFFFFFF;
					DataU64 += (ulong)(1);
				} 
				else 
				{
					DataU64 = (ulong)Data;
				}
				
				BASE[Addr] = (byte)(DataU64 % 256);
				BASE[Addr + 1] = (byte)((DataU64 / 256) % 256);
				BASE[Addr + 2] = (byte)((DataU64 / 256 / 256) % 256);
				BASE[Addr + 3] = (byte)((DataU64 / 256 / 256 / 256) % 256);
			}
			
			public static long GetCode_uint8(uint Addr) 
			{
				// Reads the code array rather than BASE; ELP_GET_CODE_* select these when bits 16
				// to 23 of B are set.
				long Result = ByteCodeList[Addr];
				return Result;
			}

			public static long GetCode_uint16(uint Addr) 
			{
				long Result = ByteCodeList[Addr];
				Result += ((long)(ByteCodeList[Addr + 1] * 256));
				return Result;
			}

			public static long GetCode_uint24(uint Addr) 
			{
				long Result = ByteCodeList[Addr];
				Result += ((long)(ByteCodeList[Addr + 1] * 256));
				Result += ((long)(ByteCodeList[Addr + 2] * 256 * 256));
				return Result;
			}

			public static long GetCode_uint32(uint Addr) 
			{
				long Result = ByteCodeList[Addr];
				Result += ((long)(ByteCodeList[Addr + 1] * 256));
				Result += ((long)(ByteCodeList[Addr + 2] * 256 * 256));
				Result += ((long)(ByteCodeList[Addr + 3] * 256u * 256 * 256));
				return Result;
			}
		}
	}
}
