using System;
using System.IO;
using System.Reflection;
using Xunit;
using n_Compiler;
using n_ET;
using n_Interface;
using n_VarList;
using n_VM;

// 编译器的状态都是静态的: 测试不能并行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// 编译器的每个作业, 像 ccc 那样调用: OS.Init, Compiler.FileLoadInit, Compiler.Check/Compile
public class CompilerTests
{
	static bool Loaded;

	static string Write(string text)
	{
		if (!Loaded) {
			TestHost.ProgramBase();
			n_OS.OS.Init();
			Compiler.FileLoadInit();
			Loaded = true;
		}
		string path = Path.Combine(Path.GetTempPath(), "ccc_test_" + Guid.NewGuid().ToString("N") + ".c");
		File.WriteAllText(path, text);
		return path;
	}

	// 单元库, 静态变量, 函数, 循环, 分支
	const string Body =
		"#include <common\\math.txt>\n" +
		"uint8 count;\n" +
		"void main()\n" +
		"{\n" +
		"\tcount = 0;\n" +
		"\tloop( 5 ) {\n" +
		"\t\tcount += 3;\n" +
		"\t}\n" +
		"\twhile( count < 18 ) {\n" +
		"\t\tcount += 1;\n" +
		"\t}\n" +
		"\tswitch( count ) {\n" +
		"\t\tcase 18: count = math.max( count, 20 ); break;\n" +
		"\t\tdefault: count = 1;\n" +
		"\t}\n" +
		"\tif( count == 20 ) {\n" +
		"\t\tcount = 5;\n" +
		"\t}\n" +
		"}\n";

	[Fact]
	public void CheckAcceptsProgram()
	{
		Compiler.Check(Write("#setcpu VM\n" + Body));
		Assert.False(ET.isErrors(), ET.Show());
	}

	[Fact]
	public void CompileVM()
	{
		CompilesFor("VM", Body);
		Assert.Equal(5, VM.Mem.Get_uint8(Addr("count")));
	}

	// 最后的 count = 5: mov 36,#5; mov 32,36; ret
	[Fact]
	public void CompileMCS51()
	{
		CompilesFor("MCS51", Body, "75240585242022");
	}

	// 最后的 count = 5: ldi r24,5; sts 256,r24; ret
	[Fact]
	public void CompileMEGA328()
	{
		CompilesFor("MEGA328", Body, "85E0809300010895");
	}

	// 两个芯片: 其后的芯片以 #setcpu 和 #resetcompiler 开始, 各芯片有起始函数; ccc 按芯片序号写出各自格式的文件
	[Fact]
	public void TwoChipsEachWriteTheirFile()
	{
		string path = Write("#setcpu VM\nuint8 a;\nvoid main0()\n{\n\ta = 42;\n}\n#.start = main0;\n" +
			"#setcpu MEGA328\n#resetcompiler\nuint8 b;\nvoid main1()\n{\n\tb = 5;\n}\n#.start = main1;\n");
		Assert.Equal(0, typeof(Compiler).Assembly.GetType("ccc.Program").GetMethod("Build", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { path }));
		path = Path.ChangeExtension(path, null);
		byte[] vex = File.ReadAllBytes(path + "0.vex");
		Run(vex, vex.Length);
		Assert.Equal(42, VM.Mem.Get_uint8(Addr("a")));
		Assert.Contains("85E0809300010895", Data(File.ReadAllText(path + "1.hex")));
	}

	// 形参只有引用类型时报错 (不崩溃)
	[Fact]
	public void ReferenceParameterIsReported()
	{
		Assert.Null(Compiler.Compile(Write("#setcpu VM\nuint8 a;\nvoid f( ->uint8 p )\n{\n}\nvoid main()\n{\n\tf( a );\n}\n"), 0));
		Assert.Contains("第3行有错: 形参不能为引用类型", ET.Show());
	}

	[Fact]
	public void UndeclaredNameIsReportedWithItsLine()
	{
		string[] r = Compiler.Compile(Write("#setcpu VM\nvoid main()\n{\n\tnothing = 1;\n}\n"), 0);
		Assert.Null(r);
		Assert.Contains("第4行", ET.Show());
	}

	[Fact]
	public void SyntaxErrorIsReportedWithItsLine()
	{
		string[] r = Compiler.Compile(Write("#setcpu VM\nuint8 a;\nvoid main()\n{\n\ta = ;\n}\n"), 0);
		Assert.Null(r);
		Assert.Contains("第5行", ET.Show());
	}

	[Fact]
	public void ConditionMustBeBool()
	{
		string[] r = Compiler.Compile(Write("#setcpu VM\nuint8 a;\nvoid main()\n{\n\tif( a ) {\n\t\ta = 1;\n\t}\n}\n"), 0);
		Assert.Null(r);
		Assert.Contains("第5行", ET.Show());
	}

	[Fact]
	public void MissingMainIsReported()
	{
		Assert.Null(Compiler.Compile(Write("#setcpu VM\nuint8 a;\nvoid f()\n{\n\ta = 1;\n}\n"), 0));
		Assert.Contains("#.main", ET.Show());
		// 其后还有芯片时, 第一个芯片没有 #.start
		Assert.Null(Compiler.Compile(Write("#setcpu VM\nvoid main0()\n{\n}\n#setcpu MEGA328\n#resetcompiler\nvoid main1()\n{\n}\n#.start = main1;\n"), 0));
		Assert.Contains("第1行有错: 起始函数未定义", ET.Show());
	}

	[Fact]
	public void RecursionIsReportedForMCS51()
	{
		Assert.Null(Compiler.Compile(Write("#setcpu MCS51\nvoid main()\n{\n\tmain();\n}\n"), 0));
		Assert.Contains("递归", ET.Show());
	}

	[Fact]
	public void MisspeltCpuIsReported()
	{
		string[] r = Compiler.Compile(Write("#setcpu VMX\n" + Body), 0);
		Assert.Null(r);
		Assert.Contains("VMX", ET.Show());
	}

	// 编译; 芯片的 HEX 数据须含 code (机器码的十六进制串, 正则), VM 的字节码在虚拟机中运行
	static void CompilesFor(string cpu, string text, string code = null)
	{
		string[] r = Compiler.Compile(Write("#setcpu " + cpu + "\n" + text), 0);
		Assert.False(ET.isErrors(), cpu + ": " + ET.Show());
		Assert.Single(r);
		if (cpu == "VM")
			Run(n_Decode.Decode.ByteCodeList, n_Decode.Decode.BCLength);
		else if (code != null)
			Assert.Matches(code, Data(r[0]));
	}

	// 字节码装入虚拟机, 由 AVM.RunSteps 运行到 main 返回 (不经 AVM 的窗体定时器, ccc 的测试不连接 X)
	static void Run(byte[] code, int length)
	{
		VM.Init();
		Array.Copy(code, VM.ByteCodeList, length);
		VM.复位();
		AVM.isRunning = true;
		AVM.RunSteps(100000);
	}

	static uint Addr(string name)
	{
		return uint.Parse(VarList.GetAddr(VarList.GetStaticIndex("#." + name)));
	}

	// Intel HEX 各记录的数据
	static string Data(string hex)
	{
		string d = "";
		foreach (string l in hex.Split('\n'))
			if (l.StartsWith(":"))
				d += l.Substring(9, 2 * Convert.ToInt32(l.Substring(1, 2), 16));
		return d;
	}

	// 图形界面生成的程序: 登记任务用函数和标号的地址 (#addr); job 取其后的循环的地址
	// MEGA328: ldi r24,lo8(D); ldi r25,hi8(D); sts 256,r24; sts 257,r25; D: jmp D   MCS51: mov dptr,#D; ... D: ljmp D
	[Theory]
	[InlineData("VM", null)]
	[InlineData("MEGA328", @"8(.)E(.)9(.)E(.)80930001909301010C94\2\1\4\3")]
	[InlineData("MCS51", @"90(....)85822285832385222085232102\1")]
	public void FunctionAndLabelAddress(string cpu, string code)
	{
		string t = cpu == "VM" ? "uint24" : "uint16";
		CompilesFor(cpu, t + " job;\nvoid on()\n{\n}\nvoid main()\n{\n\tjob = #addr on;\n\tjob = #addr dispatch;\n\tdispatch:\n\tforever {\n\t}\n}\n", code);
		if (cpu == "VM")
			Assert.Equal(VM.PC, VM.Mem.Get_uint24(Addr("job")));
	}

	// 整型变量的位分量: 事件标志 flag.0(bit); 读 flag 的第3位 (bst r24,3 / anl a,#8), 写入 (bld r24,3 / anl a,#247; orl a,b)
	[Theory]
	[InlineData("VM", null)]
	[InlineData("MEGA328", "8091000183FB.*40FB83F980930001")]
	[InlineData("MCS51", "E5205408.*E52054F745F0F520")]
	public void BitComponentReadAndWrite(string cpu, string code)
	{
		CompilesFor(cpu, "uint8 flag;\nvoid main()\n{\n\tflag = 13;\n\tif( flag.3(bit) == 1 ) {\n\t\tflag.3(bit) = 0;\n\t}\n}\n", code);
		if (cpu == "VM")
			Assert.Equal(5, VM.Mem.Get_uint8(Addr("flag")));
	}

	// 数组下标, 结构体成员, 引用成员 (-> 连接和经引用写入) 经过芯片系统单元 base 的读写接口
	// 装入 300 求补得 -300, 其后 tcb 的元素长 3 (ldi r16,3; mul r20,r16) / 2 (MCS51 的引用长 1: mov b,#2; mul ab)
	[Theory]
	[InlineData("VM", null)]
	[InlineData("MEGA328", "8CE291E0909581959F4F.*03E0409F")]
	[InlineData("MCS51", "75362C753701C3E49536F536E49537F537.*75F002A4")]
	public void ArrayStructAndReferenceMembers(string cpu, string code)
	{
		CompilesFor(cpu,
			"struct TCB\n{\n\t->uint8 e;\n\tuint8 k;\n}\n[struct TCB*4] tcb;\n[int16*4] w;\nuint8 n;\nuint8 x;\n" +
			"void main()\n{\n\tw[n] = -300;\n\ttcb[n].k = 9;\n\ttcb[n].e -> x;\n\ttcb[n].e = 200;\n\tx = tcb[n].k + 1;\n}\n", code);
		if (cpu == "VM") {
			Assert.Equal(-300, VM.Mem.Get_sint16(Addr("w")));
			Assert.Equal(10, VM.Mem.Get_uint8(Addr("x")));
		}
	}

	// 结构体的成员可以是其后定义的结构体: B 长 4 (A 长 3, 再加 z), x[1].z 在 x 之后第 7 个字节
	[Fact]
	public void StructMemberOfAStructDefinedLater()
	{
		CompilesFor("VM", "struct B\n{\n\tstruct A q;\n\tuint8 z;\n}\nstruct A\n{\n\tuint8 p;\n\tuint16 r;\n}\n[struct B*2] x;\nvoid main()\n{\n\tx[1].z = 7;\n}\n");
		Assert.Equal(7, VM.Mem.Get_uint8(Addr("x") + 7));
	}

	// 字符 '\\' 之后同一行的代码照常编译; 字符串里的 \t 是 9
	[Fact]
	public void EscapedBackslashAndTab()
	{
		CompilesFor("VM", "[#.code uint8*?] s = \"a\\tb\";\nuint8 a;\nuint8 b;\nvoid main()\n{\n\ta = '\\\\'; b = s[1];\n}\n");
		Assert.Equal(92, VM.Mem.Get_uint8(Addr("a")));
		Assert.Equal(9, VM.Mem.Get_uint8(Addr("b")));
	}

	// #define 只替换完整的名字, 不替换更长的名字和字符串中的; $k$ 这样的名字在名字中也替换
	[Fact]
	public void DefineReplacesWholeNames()
	{
		CompilesFor("VM", "#define N 3\n#define $k$ 4\n[#.code uint8*?] s = \"N\";\nuint8 NN;\nuint8 x_$k$;\nuint8 c;\nvoid main()\n{\n\tNN = N;\n\tx_$k$ = $k$;\n\tc = s[0];\n}\n");
		Assert.Equal(3, VM.Mem.Get_uint8(Addr("NN")));
		Assert.Equal(4, VM.Mem.Get_uint8(Addr("x_4")));
		Assert.Equal('N', VM.Mem.Get_uint8(Addr("c")));
	}

	// 连接到另一个常量的常量取那个常量的值 (生成的程序: 模块.driver.ID = 模块_simsurport_ID;)
	[Fact]
	public void ConstantLinkTakesTheLinkedValue()
	{
		string[] r = Compiler.Compile(Write("#setcpu VM\nunit M\n{\n\tpublic unit driver\n\t{\n\t\tpublic const uint8 ID = 5;\n\t}\n\tpublic uint8 v;\n\tpublic void f()\n\t{\n\t\tv = driver.ID;\n\t}\n}\n" +
			"const uint8 M_ID = 72;\nM.driver.ID = M_ID;\nvoid main()\n{\n\tM.f();\n}\n"), 0);
		Assert.False(ET.isErrors(), ET.Show());
		Assert.Contains("立即数_A_uint8 72", r[0]);
	}

	// 32位整数 (图形界面的数值变量是 int32): 运算, 比较, 转换, 函数的形参和返回值
	// a = -100000: 装入 100000 (0x000186A0) 的四个字节, 求补
	[Theory]
	[InlineData("MEGA328", "60EA76E881E090E090958095709561957F4F8F4F9F4F")]
	[InlineData("MCS51", "7536A0753786753801753900C3E49536F536E49537F537")]
	public void Int32Arithmetic(string cpu, string code)
	{
		CompilesFor(cpu, "int32 a;\nint32 b;\nuint32 u;\nint8 s;\nbool ok;\nint32 f( int32 x )\n{\n\treturn x * 3;\n}\n" +
			"void main()\n{\n\ta = -100000;\n\ts = -5;\n\tb = f( a ) / 7 % s - -a;\n\tu = 100000;\n\tu = u << 4 >> 1;\n\tok = a < b && (int16)b != 0;\n}\n", code);
	}

	// 程序存储器中的字符串和常量数组: 经芯片系统单元 CODE 的读接口; 芯片的代码中有 t 和 "AB"
	[Theory]
	[InlineData("VM")]
	[InlineData("MEGA328")]
	[InlineData("MCS51")]
	public void StringsInCode(string cpu)
	{
		CompilesFor(cpu, "[#.code uint16*3] t = [ 5, 300, 7 ];\nuint8 x;\nuint8 f( [#.code uint8*?] p )\n{\n\treturn p[1];\n}\n" +
			"void main()\n{\n\tx = f( \"AB\" ) - 65;\n\tif( t[x] == 300 ) {\n\t\tx = 9;\n\t}\n}\n", "05002C0107004142");
		if (cpu == "VM")
			Assert.Equal(9, VM.Mem.Get_uint8(Addr("x")));
	}
	// 小数 fix (数值*1024, 图形界面的"小数"变量): 运算, 比较, 函数的形参和返回值; 乘除用运行库
	[Theory]
	[InlineData("MEGA328")]
	[InlineData("MCS51")]
	public void FixArithmetic(string cpu)
	{
		CompilesFor(cpu, "fix a;\nfix b;\nbool ok;\nfix f( fix x, fix y )\n{\n\treturn x * y;\n}\n" +
			"void main()\n{\n\ta = f( a, b ) / b + a - b % a;\n\tok = a <= b || a != b;\n}\n");
		string asm = string.Join("\n", Compiler.ASMList);
		Assert.Contains("sys_fmul", asm);
		Assert.Contains("sys_fdiv", asm);
	}

	// 有符号 8/16 位的除法和求余: 扩展为 32 位的有符号除法
	[Theory]
	[InlineData("MEGA328")]
	[InlineData("MCS51")]
	public void SignedSmallDivision(string cpu)
	{
		CompilesFor(cpu, "int8 a;\nint8 b;\nint16 c;\nint16 d;\nvoid main()\n{\n\ta = a / b % b;\n\tc = c / d % d;\n}\n");
		Assert.Contains("sys_sdiv32", string.Join("\n", Compiler.ASMList));
	}

	// bit 的位运算, 16/32 位无符号数按变量移位; x >> x 的循环: lsr r25; ror r24; ror r23; ror r22; dec r18; brne
	// (MCS51: clr c; 从高字节起四次 mov a,d; rrc a; mov d,a; djnz 14h)
	[Theory]
	[InlineData("MEGA328", "96958795779567952A95D1F7")]
	[InlineData("MCS51", "C3E52C13F52CE52B13F52BE52A13F52AE52913F529D514E8")]
	public void BitOperatorsAndShifts(string cpu, string code)
	{
		CompilesFor(cpu, "bit k;\nbit m;\nuint16 w;\nuint32 x;\nuint8 n;\nvoid main()\n{\n\tk = ~m & k | m ^ k;\n\tw = w << n >> w;\n\tx = x << x >> x;\n}\n", code);
	}
	// 超出 int32 范围的常量: 可赋给 uint32, 赋给 int32 时报错 (不崩溃)
	[Fact]
	public void ConstantAboveInt32Range()
	{
		CompilesFor("VM", "uint32 x;\nvoid main()\n{\n\tx = 0x89ABCDEF;\n}\n");
		Assert.Equal(0x89ABCDEF, VM.Mem.Get_uint32(Addr("x")));
		Assert.Null(Compiler.Compile(Write("#setcpu VM\nint32 y;\nvoid main()\n{\n\ty = 4000000000;\n}\n"), 0));
		Assert.Contains("第5行", ET.Show());
	}

	// 小数 fix: 常量和小数常数的存储值为数值*1024 (四舍五入, 负数为32位补码); 整型常量不能取小数
	[Fact]
	public void FixConstantsAndLiterals()
	{
		string[] r = Compiler.Compile(Write("#setcpu VM\nconst fix K = -1.5 * 2;\nfix a;\nvoid main()\n{\n\ta = K * 0.7;\n}\n"), 0);
		Assert.False(ET.isErrors(), ET.Show());
		Assert.Contains("立即数_A_sint32 4294964224", r[0]);
		Assert.Contains("立即数_B_sint32 717", r[0]);
		Assert.Null(Compiler.Compile(Write("#setcpu VM\nconst int32 N = 1.5;\nint32 n;\nvoid main()\n{\n\tn = N;\n}\n"), 0));
		Assert.Contains("第2行", ET.Show());
	}
}

// AVM.cs 的接口调用也写图形界面的模块; ccc 没有图形界面, 只给它这些名字
static class G { public static Panel CGPanel; public class Panel { public Panel myModuleList; public n_MyObject.MyObject[] ModuleList; } }
namespace n_MyObject { class MyObject { public int[] DataList; public bool DataListChanged; } }
