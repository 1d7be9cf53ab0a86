/*
 * Runs compiled bytecode in the VM on the UI thread, driven by a Windows Forms timer. Init must
 * come before Run, because it creates the timer and wires RunTick. Run stops any running program,
 * clears and refills VM.ByteCodeList, resets the VM and enables the timer. Each tick executes up
 * to StepsPerTick instructions, and the VM stops on quit, on error or on an exception.
 * Interface.Deal serves system calls: it reads arguments from VM memory at VM.DP and passes module
 * reads and writes to the editor's callbacks and to G.CGPanel's module list.
 */
using System;
using System.Windows.Forms;
using n_VM;

namespace n_Interface
{
	//虚拟机运行器: 把字节码装入VM, 用定时器一批一批地执行指令
	public static class AVM
	{
		/// <summary>
		/// With a 10 ms interval this allows at most 2000 instructions per tick.
		/// </summary>
		public const int StepsPerTick = 2000;	//每个定时周期执行的指令数

		static Timer RunTimer;
		public static bool isRunning;

		public static void Init()
		{
			RunTimer = new Timer();
			RunTimer.Interval = 10;
			RunTimer.Tick += new EventHandler(RunTick);
			isRunning = false;
		}
		public static void Close()
		{
			Stop();
			RunTimer.Dispose();
		}
		//装入字节码并开始运行
		public static void Run(byte[] code, int length)
		{
			Stop();
			// The whole buffer is cleared so that bytes from a longer earlier program do not
			// remain past the new length.
			Array.Clear(VM.ByteCodeList, 0, VM.ByteCodeList.Length);
			Array.Copy(code, VM.ByteCodeList, length);
			VM.复位();
			isRunning = true;
			RunTimer.Enabled = true;
		}
		public static void Stop()
		{
			isRunning = false;
			// The null check lets Stop run before Init has created the timer.
			if(RunTimer != null) {
				RunTimer.Enabled = false;
			}
		}
		//执行一批指令, 遇到退出或错误时停止
		public static void RunSteps(int n)
		{
			// isRunning is checked before every step, so a Stop triggered inside the batch ends it
			// at once.
			for(int i = 0; i < n && isRunning; i++) {
				VM.运行();
				if(VM.isQuit || VM.isError) {
					Stop();
				}
			}
		}
		static void RunTick(object sender, EventArgs e)
		{
			try {
				RunSteps(StepsPerTick);
			}
			catch(Exception ex) {
				Stop();
				n_OS.VIO.Show("<VM运行> 运行出错: PC=" + VM.PC + "\n" + ex.Message);
			}
		}

		//虚拟机指令码, 与 compiler\CPU\VM\hexcode.lst 一致
		public enum IDefine
		{
			ELP_CAL = 0x01,
			ELP_LOOK_UP = 0x02,
			ELP_G_TO = 0x03,
			ELP_CAL_FUNC = 0x04,
			ELP_RETURN = 0x05,
			ELP_EXIT = 0x06,
			ELP_NEW_TABLE = 0x07,
			ELP_LEAVE_TABLE = 0x08,
			ELP_CHANGE_PARAMETER = 0x09,
			ELP_PROTECT_LIVE = 0x0A,
			ELP_RECOVERY_LIVE = 0x0B,
			ELP_NOTENOUGH = 0x0C,
			ELP_NOP = 0x0D,
			ELP_QSEA = 0x0E,
			ELP_OPEA = 0x0F,
			ELP_MOV_B_A = 0x10,
			ELP_POP = 0x11,
			ELP_PUSH = 0x12,
			ELP_SET_A_uint8 = 0x13,
			ELP_SET_A_sint8 = 0x14,
			ELP_SET_A_uint16 = 0x15,
			ELP_SET_A_sint16 = 0x16,
			ELP_SET_A_uint32 = 0x17,
			ELP_SET_A_sint32 = 0x18,
			ELP_SET_B_uint8 = 0x19,
			ELP_SET_B_sint8 = 0x1A,
			ELP_SET_B_uint16 = 0x1B,
			ELP_SET_B_sint16 = 0x1C,
			ELP_SET_B_uint32 = 0x1D,
			ELP_SET_B_sint32 = 0x1E,
			ELP_MOV_A_uintx = 0x1F,
			ELP_READ_ADDR = 0x20,
			ELP_Q_G_TO_bool = 0x21,
			ELP_F_G_TO_bool = 0x22,
			ELP_G_TO_x = 0x23,
			ELP_MOV_A_uint8_local = 0x24,
			ELP_MOV_A_uint8_global = 0x25,
			ELP_MOV_A_uint8_addr = 0x26,
			ELP_MOV_A_uint16_addr = 0x27,
			ELP_MOV_A_uint24_addr = 0x28,
			ELP_MOV_A_uint32_addr = 0x29,
			ELP_MOV_A_sint8_addr = 0x2A,
			ELP_MOV_A_sint16_addr = 0x2B,
			ELP_MOV_A_sint24_addr = 0x2C,
			ELP_MOV_A_sint32_addr = 0x2D,
			ELP_MOV_B_uint8_local = 0x2E,
			ELP_MOV_B_uint8_global = 0x2F,
			ELP_MOV_B_uint8_addr = 0x30,
			ELP_MOV_B_uint16_addr = 0x31,
			ELP_MOV_B_uint24_addr = 0x32,
			ELP_MOV_B_uint32_addr = 0x33,
			ELP_MOV_B_sint8_addr = 0x34,
			ELP_MOV_B_sint16_addr = 0x35,
			ELP_MOV_B_sint24_addr = 0x36,
			ELP_MOV_B_sint32_addr = 0x37,
			ELP_MOV_uint8_local_A = 0x38,
			ELP_MOV_uint8_global_A = 0x39,
			ELP_MOV_uint8_addr_A = 0x3A,
			ELP_MOV_uint16_addr_A = 0x3B,
			ELP_MOV_uint24_addr_A = 0x3C,
			ELP_MOV_uint32_addr_A = 0x3D,
			ELP_MOV_sint8_addr_A = 0x3E,
			ELP_MOV_sint16_addr_A = 0x3F,
			ELP_MOV_sint24_addr_A = 0x40,
			ELP_MOV_sint32_addr_A = 0x41,
			ELP_MOV_A_uint8_grole = 0x42,
			ELP_MOV_A_uint8_rrole = 0x43,
			ELP_MOV_A_uint8_prole = 0x44,
			ELP_MOV_A_uint16_prole = 0x45,
			ELP_MOV_A_uint24_prole = 0x46,
			ELP_MOV_A_uint32_prole = 0x47,
			ELP_MOV_A_sint8_prole = 0x48,
			ELP_MOV_A_sint16_prole = 0x49,
			ELP_MOV_A_sint24_prole = 0x4A,
			ELP_MOV_A_sint32_prole = 0x4B,
			ELP_MOV_B_uint8_grole = 0x4C,
			ELP_MOV_B_uint8_rrole = 0x4D,
			ELP_MOV_B_uint8_prole = 0x4E,
			ELP_MOV_B_uint16_prole = 0x4F,
			ELP_MOV_B_uint24_prole = 0x50,
			ELP_MOV_B_uint32_prole = 0x51,
			ELP_MOV_B_sint8_prole = 0x52,
			ELP_MOV_B_sint16_prole = 0x53,
			ELP_MOV_B_sint24_prole = 0x54,
			ELP_MOV_B_sint32_prole = 0x55,
			ELP_MOV_uint8_grole_A = 0x56,
			ELP_MOV_uint8_rrole_A = 0x57,
			ELP_MOV_uint8_prole_A = 0x58,
			ELP_MOV_uint16_prole_A = 0x59,
			ELP_MOV_uint24_prole_A = 0x5A,
			ELP_MOV_uint32_prole_A = 0x5B,
			ELP_MOV_sint8_prole_A = 0x5C,
			ELP_MOV_sint16_prole_A = 0x5D,
			ELP_MOV_sint24_prole_A = 0x5E,
			ELP_MOV_sint32_prole_A = 0x5F,
			ELP_SET_SP = 0x60,
			ELP_MOV_uint16_addr_SP = 0x61,
			ELP_GTO_B = 0x62,
			ELP_GET_CODE_uint8 = 0x63,
			ELP_GET_CODE_uint16 = 0x64,
			ELP_GET_CODE_uint24 = 0x65,
			ELP_GET_CODE_uint32 = 0x66,
			ELP_SET_CODE_uint8 = 0x67,
			ELP_SET_CODE_uint16 = 0x68,
			ELP_SET_CODE_uint24 = 0x69,
			ELP_SET_CODE_uint32 = 0x6A,
			ELP_APP8_A_T = 0x6B,
			ELP_APPB8_A_T = 0x6C,
			ELP_APPd8_A_T = 0x6D,
			ELP_APP16_A_T = 0x6E,
			ELP_APP24_A_T = 0x6F,
			ELP_APP32_A_T = 0x70,
			ELP_APP8_B_T = 0x71,
			ELP_APP16_B_T = 0x72,
			ELP_APP24_B_T = 0x73,
			ELP_APP32_B_T = 0x74,
			ELP_ADDR_XOF_uintx_uintx = 0x75,
			ELP_MOV_A_ot_indexof_uintx_uintx = 0x76,
			ELP_GET_SYS_SINT8 = 0x77,
			ELP_GET_SYS_SINT16 = 0x78,
			ELP_GET_SYS_SINT24 = 0x79,
			ELP_GET_SYS_SINT32 = 0x7A,
			ELP_NOT_bool_bool = 0x7B,
			ELP_AND_bool_bool_bool = 0x7C,
			ELP_OR_bool_bool_bool = 0x7D,
			ELP_TOUINT8_uint16 = 0x7E,
			ELP_TOUINT8_uint32 = 0x7F,
			ELP_TOUINT16_uint32 = 0x80,
			ELP_TOSINT8_sint16 = 0x81,
			ELP_TOSINT8_sint32 = 0x82,
			ELP_TOSINT16_sint32 = 0x83,
			ELP_TOUINT8_sint8 = 0x84,
			ELP_TOUINT16_sint16 = 0x85,
			ELP_TOUINT24_sint24 = 0x86,
			ELP_TOUINT32_sint32 = 0x87,
			ELP_TOSINT8_uint8 = 0x88,
			ELP_TOSINT16_uint16 = 0x89,
			ELP_TOSINT32_uint32 = 0x8A,
			ELP_NXCONV_sint16_sint8 = 0x8B,
			ELP_NXCONV_sint32_sint8 = 0x8C,
			ELP_NXCONV_sint32_sint16 = 0x8D,
			ELP_NXCONV_sint32_float = 0x8E,
			ELP_NEGA_sint8_sint8 = 0x8F,
			ELP_NEGA_sint16_sint16 = 0x90,
			ELP_NEGA_sint24_sint24 = 0x91,
			ELP_NEGA_sint32_sint32 = 0x92,
			ELP_ABS_x_x = 0x93,
			ELP_ADD_uint8_uint8_uint8 = 0x94,
			ELP_ADD_uint16_uint16_uint16 = 0x95,
			ELP_ADD_uint24_uint24_uint24 = 0x96,
			ELP_ADD_uint32_uint32_uint32 = 0x97,
			ELP_ADD_sint8_sint8_sint8 = 0x98,
			ELP_ADD_sint16_sint16_sint16 = 0x99,
			ELP_ADD_sint24_sint24_sint24 = 0x9A,
			ELP_ADD_sint32_sint32_sint32 = 0x9B,
			ELP_SUB_uint8_uint8_uint8 = 0x9C,
			ELP_SUB_uint16_uint16_uint16 = 0x9D,
			ELP_SUB_uint24_uint24_uint24 = 0x9E,
			ELP_SUB_uint32_uint32_uint32 = 0x9F,
			ELP_SUB_sint8_sint8_sint8 = 0xA0,
			ELP_SUB_sint16_sint16_sint16 = 0xA1,
			ELP_SUB_sint24_sint24_sint24 = 0xA2,
			ELP_SUB_sint32_sint32_sint32 = 0xA3,
			ELP_MUL_uint8_uint8_uint8 = 0xA4,
			ELP_MUL_uint16_uint16_uint16 = 0xA5,
			ELP_MUL_uint24_uint24_uint24 = 0xA6,
			ELP_MUL_uint32_uint32_uint32 = 0xA7,
			ELP_MUL_sint8_sint8_sint8 = 0xA8,
			ELP_MUL_sint16_sint16_sint16 = 0xA9,
			ELP_MUL_sint24_sint24_sint24 = 0xAA,
			ELP_MUL_sint32_sint32_sint32 = 0xAB,
			ELP_MUL_float_float_float = 0xAC,
			ELP_DIV_uint8_uint8_uint8 = 0xAD,
			ELP_DIV_uint16_uint16_uint16 = 0xAE,
			ELP_DIV_uint24_uint24_uint24 = 0xAF,
			ELP_DIV_uint32_uint32_uint32 = 0xB0,
			ELP_DIV_sint8_sint8_sint8 = 0xB1,
			ELP_DIV_sint16_sint16_sint16 = 0xB2,
			ELP_DIV_sint24_sint24_sint24 = 0xB3,
			ELP_DIV_sint32_sint32_sint32 = 0xB4,
			ELP_DIV_float_float_float = 0xB5,
			ELP_MOD_uint8_uint8_uint8 = 0xB6,
			ELP_MOD_uint16_uint16_uint16 = 0xB7,
			ELP_MOD_uint24_uint24_uint24 = 0xB8,
			ELP_MOD_uint32_uint32_uint32 = 0xB9,
			ELP_MOD_sint8_sint8_sint8 = 0xBA,
			ELP_MOD_sint16_sint16_sint16 = 0xBB,
			ELP_MOD_sint24_sint24_sint24 = 0xBC,
			ELP_MOD_sint32_sint32_sint32 = 0xBD,
			ELP_G_THEN_not_LT_bool_x_x = 0xBE,
			ELP_G_THEN_EQ_bool_x_x = 0xBF,
			ELP_LT_bool_x_x = 0xC0,
			ELP_not_EQ_THEN_LT_bool_x_x = 0xC1,
			ELP_G_THEN_OR_LT_bool_x_x = 0xC2,
			ELP_not_LT_bool_x_x = 0xC3,
			ELP_LT_OR_EQ_bool_x_x = 0xC4,
			ELP_G_THEN_not_EQ_bool_x_x = 0xC5,
			ELP_EQ_bool_x_x = 0xC6,
			ELP_S_EQ_bool_x_x = 0xC7,
			ELP_not_EQ_bool_x_x = 0xC8,
			ELP_S_not_EQ_bool_x_x = 0xC9,
			ELP_NOT_bit_bit = 0xCA,
			ELP_NOT_uint8_uint8 = 0xCB,
			ELP_NOT_uint16_uint16 = 0xCC,
			ELP_NOT_uint24_uint24 = 0xCD,
			ELP_NOT_uint32_uint32 = 0xCE,
			ELP_CYW_x_x_x = 0xCF,
			ELP_CHW_x_x_x = 0xD0,
			ELP_MXHW_x_x_x = 0xD1,
			ELP_SVW_x_x = 0xD2,
			ELP_DVW_uint8_uint8_uint8 = 0xD3,
			ELP_DVW_uint16_uint16_uint8 = 0xD4,
			ELP_DVW_uint24_uint24_uint8 = 0xD5,
			ELP_DVW_uint32_uint32_uint8 = 0xD6,
			ELP_COM_bit_init_uint8 = 0xD7,
			ELP_COM_bit_init_uint16 = 0xD8,
			ELP_COM_bit_init_uint32 = 0xD9,
			ELP_COM_uint8_init_uint32 = 0xDA,
			ELP_COM_uint8_init_uint16 = 0xDB,
			ELP_COM_uint16_init_uint32 = 0xDC,
			ELP_MOVCB_uint8_uint8_bit = 0xDD,
			ELP_MOVCB_uint16_uint16_bit = 0xDE,
			ELP_MOVCB_uint32_uint32_bit = 0xDF,
			ELP_MOVCB_uint16_uint16_uint8 = 0xE0,
			ELP_MOVCB_uint32_uint32_uint16 = 0xE1,
			ELP_MOVCB_uint32_uint32_uint8 = 0xE2,
		}
	}

	//虚拟机的系统接口调用(ELP_CAL), 参数在 VM.BASE[VM.DP..]
	//接口号与 compiler\CPU\VM\System.txt 中的 interface(...) 函数一致; 地址 = 模块号*65536+端口号, 模块0为主板引脚
	public static class Interface
	{
		//文本编辑器的仿真主板 (ArduinoSimPanel.ModuleWrite/ModuleRead), 由文本编辑器设置
		public delegate void D_ModuleWrite(int V1, int V2);
		public delegate int D_ModuleRead(int V1);
		public static D_ModuleWrite ModuleWrite;
		public static D_ModuleRead ModuleRead;

		public static void Deal(uint code)
		{
			// The first argument is always read as a signed 32-bit value at DP, even for unknown
			// codes.
			int V1 = (int)VM.Mem.Get_sint32(VM.DP);
			switch(code) {
				case 1:		//void ModuleWrite(int32 addr, int32 value)
					// The second argument is the next 32-bit value, at DP+4.
					int V2 = (int)VM.Mem.Get_sint32(VM.DP + 4);
					if(ModuleWrite != null) {
						ModuleWrite(V1, V2);
					}
					if(G.CGPanel != null) {
						// The address splits into module and port, so address 65539 gives module
						// 1, port 3.
						n_MyObject.MyObject m = G.CGPanel.myModuleList.ModuleList[V1 / 65536];
						m.DataList[V1 % 65536] = V2;
						m.DataListChanged = true;
					}
					break;
				case 2:		//int32 ModuleRead(int32 addr), 返回值在A
					if(ModuleRead != null) {
						VM.A = ModuleRead(V1);
					}
					// When both the callback and the panel exist, the panel's value is assigned
					// last and is the one left in A.
					if(G.CGPanel != null) {
						VM.A = G.CGPanel.myModuleList.ModuleList[V1 / 65536].DataList[V1 % 65536];
					}
					break;
				default:
					// An unknown code stops the VM.
					n_OS.VIO.Show("<VM运行> 未知的接口调用: " + code);
					AVM.Stop();
					break;
			}
		}
	}
}
