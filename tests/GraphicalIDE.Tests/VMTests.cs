using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using n_Compiler;
using n_ET;
using n_HardModule;
using n_ImagePanel;
using n_Interface;
using n_MyObjectList;
using n_VarList;
using n_VM;
using Xunit;

// Simulation: the VM runs what the C-like compiler writes for "#setcpu VM", as the IDEs' simulate does
// (Compiler.Compile, then AVM.Run(Decode.ByteCodeList, Decode.BCLength)); one test per instruction family.
public class VMTests
{
	/// <summary>
	/// Compiler and OS set-up runs once per process. Later calls only compile and reset the VM.
	/// </summary>
	static bool Loaded;

	// compiles the program (as the IDEs start the compiler) and starts its byte code in the VM
	public static void Start(string code)
	{
		if(!Loaded) {
			TestHost.ProgramBase();
			n_OS.OS.Init();
			Compiler.FileLoadInit();
			Loaded = true;
		}
		// A unique file per call keeps tests from colliding. It is deleted right after compiling.
		string path = Path.Combine(Path.GetTempPath(), "vm_test_" + Guid.NewGuid().ToString("N") + ".c");
		File.WriteAllText(path, code);
		Compiler.Compile(path, 0);
		File.Delete(path);
		// ET.Show() becomes the failure message, so a compile error shows as the compiler reports
		// it.
		Assert.False(ET.isErrors(), ET.Show());
		// Both machines are reset for every program, so no memory or state carries over from an
		// earlier test.
		VM.Init();
		AVM.Init();
		AVM.Run(n_Decode.Decode.ByteCodeList, n_Decode.Decode.BCLength);
	}

	// compiles the program and runs it in the VM until it quits
	static void Run(string body)
	{
		Start("#setcpu VM\n" + body);
		AVM.RunSteps(100000);
		Assert.True(VM.isQuit);		// main returned on the empty stack
		Assert.False(AVM.isRunning);
		AVM.Close();
	}

	// an int32 static, read at its address as the graphical IDE reads its variables
	static long Static(string name)
	{
		return VM.Mem.Get_sint32(uint.Parse(VarList.GetAddr(VarList.GetStaticIndex("#." + name))));
	}

	[Fact]
	public void ArithmeticCountsAndDivides()
	{
		Run("int32 count;\nint32 sum;\nint32 q;\n" +
			"void main()\n{\n\tcount = 0;\n\tsum = 100;\n" +
			"\tloop( 5 ) {\n\t\tcount += 1;\n\t\tsum -= count * 9;\n\t}\n" +
			"\tq = sum / 4 + sum % 4 * 10;\n}\n");
		Assert.Equal(5, Static("count"));
		Assert.Equal(-35, Static("sum"));
		// sum = 100 - 9*(1+2+3+4+5) = -35. Truncating division gives -35/4 = -8 and -35%4 = -3, so
		// q = -8 + -30.
		Assert.Equal(-8 - 30, Static("q"));
	}

	// instructions the compiler does not emit yet (fix has no operators in its table; no argument is passed from B)
	[Fact]
	public void FixedPointDivideAndAppendFromB()
	{
		byte[] code = new byte[40];
		// A SET spans 8 bytes: the opcode, then a little-endian value at +4. Every other
		// instruction spans 4. Here 1024 stands for 1.0.
		code[0] = (byte)AVM.IDefine.ELP_SET_A_sint32; code[4] = 0x00; code[5] = 0x04;	// A = 1.0 (1024)
		code[8] = (byte)AVM.IDefine.ELP_SET_B_sint32; code[12] = 0x00; code[13] = 0x0C;	// B = 3.0 (3072)
		code[16] = (byte)AVM.IDefine.ELP_DIV_float_float_float;
		code[20] = (byte)AVM.IDefine.ELP_NEW_TABLE; code[21] = 100;						// TDP = 100
		code[24] = (byte)AVM.IDefine.ELP_APP32_A_T;
		code[28] = (byte)AVM.IDefine.ELP_APP16_B_T;
		code[32] = (byte)AVM.IDefine.ELP_RETURN;
		VM.Init();
		AVM.Init();
		AVM.Run(code, code.Length);
		// Ten steps cover the seven instructions, and RETURN on the empty stack quits.
		AVM.RunSteps(10);
		Assert.True(VM.isQuit);
		// 1.0 / 3.0 in this fixed point is 1024/3 = 341. A is appended at TDP 100, then B's 16
		// bits at 104.
		Assert.Equal(1024 / 3, VM.Mem.Get_sint32(100));
		Assert.Equal(3072, VM.Mem.Get_uint16(104));
		AVM.Close();
	}

	[Fact]
	public void CompareAndBranch()
	{
		Run("int32 n;\nint32 big;\nint32 small;\nconst int32 M = -5;\n" +
			"void main()\n{\n\tn = -3;\n\tbig = 0;\n\tsmall = 0;\n" +
			"\twhile( n < 10 ) {\n\t\tn += 1;\n" +
			"\t\tif( n > 6 ) {\n\t\t\tbig += 1;\n\t\t}\n\t\telse {\n\t\t\tsmall += 1;\n\t\t}\n" +
			"\t\tif( n >= 8 && n != 9 ) {\n\t\t\tbreak;\n\t\t}\n\t}\n" +
			"\tif( n > M ) {\n\t\tbig += 100;\n\t}\n}\n");
		// n runs -2..8 over 11 rounds and breaks at 8 (8 >= 8, 8 != 9). -2..6 gives 9 small, 7 and
		// 8 give 2 big, and 8 > -5 adds 100.
		Assert.Equal(8, Static("n"));
		Assert.Equal(102, Static("big"));
		Assert.Equal(9, Static("small"));
	}

	[Fact]
	public void CallReturnsValuesRecursively()
	{
		Run("int32 r;\nint32 calls;\n" +
			"int32 fact( int32 x )\n{\n\tcalls += 1;\n\tif( x <= 1 ) {\n\t\treturn 1;\n\t}\n\treturn x * fact( x - 1 );\n}\n" +
			"void main()\n{\n\tcalls = 0;\n\tr = fact( 6 ) + fact( 2 );\n}\n");
		// fact(6) = 720 with 6 calls and fact(2) = 2 with 2 calls, giving 722 and 8.
		Assert.Equal(722, Static("r"));
		Assert.Equal(8, Static("calls"));
	}

	[Fact]
	public void SystemCallsWriteAndReadPinsAndModules()
	{
		const string prog = "void main()\n{\n\tI0.ModuleWrite( 13, I0.ModuleRead( 22 ) );\n" +
			"\tI0.ModuleWrite( 0x010003, I0.ModuleRead( 0x010002 ) + 1 );\n}\n";
		// the graphical IDE: module n's data list; module 0 is the board
		ImagePanel saved = G.CGPanel;
		// Built without running constructors: only the module list and each module's DataList are
		// set.
		ImagePanel panel = (ImagePanel)FormatterServices.GetUninitializedObject(typeof(ImagePanel));
		panel.myModuleList = (MyObjectList)FormatterServices.GetUninitializedObject(typeof(MyObjectList));
		panel.myModuleList.ModuleList = new n_MyObject.MyObject[2];
		for(int i = 0; i < 2; i++) {
			HardModule m = (HardModule)FormatterServices.GetUninitializedObject(typeof(HardModule));
			m.DataList = new int[1100];
			panel.myModuleList.ModuleList[i] = m;
		}
		// Module 0's port 22 is copied to its port 13. 0x010002 is module 1, port 2, so 41 + 1
		// lands at port 3.
		panel.myModuleList.ModuleList[0].DataList[22] = 1;
		panel.myModuleList.ModuleList[1].DataList[2] = 41;
		G.CGPanel = panel;
		try {
			Run(prog);
		}
		finally {
			// Restored in finally, so later tests see the panel they had.
			G.CGPanel = saved;
		}
		Assert.Equal(1, panel.myModuleList.ModuleList[0].DataList[13]);
		Assert.Equal(42, panel.myModuleList.ModuleList[1].DataList[3]);
		Assert.True(panel.myModuleList.ModuleList[1].DataListChanged);

		// the text IDE: its simulated board, handed over as Interface.ModuleWrite/ModuleRead (address = module*65536+port)
		int[] board = new int[0x20000];
		board[22] = 1;
		// 0x10002 = 1*65536 + 2, so 6 + 1 = 7 is expected at 0x10003.
		board[0x10002] = 6;
		Interface.ModuleWrite = (a, v) => board[a] = v;
		Interface.ModuleRead = a => board[a];
		G.CGPanel = null;	// the text IDE has no canvas
		try {
			Run(prog);
		}
		finally {
			// Interface holds these statically. They are cleared so no later test reaches this
			// board.
			Interface.ModuleWrite = null;
			Interface.ModuleRead = null;
			G.CGPanel = saved;
		}
		Assert.Equal(1, board[13]);
		Assert.Equal(7, board[0x010003]);
	}
}
