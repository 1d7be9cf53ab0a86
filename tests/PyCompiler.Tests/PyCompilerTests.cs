/*
 * xUnit tests drive the Python-like compiler through its static state. The static constructor
 * initializes everything once, and Compile feeds text through SimTempSource under a fixed file
 * name. Checks cover the bytecode listing, preprocessor and include handling, and errors read back
 * from n_PyET.ET. They also check that the listing can sit in front of a C program given to the C
 * compiler.
 */
using Xunit;

// python-like 编译器, 像图形界面那样调用: OS.Init, FileLoadInit, 设置 SimTempSource 后 Compile
public class PyCompilerTests
{
	/// <summary>
	/// Runs once before any test: host setup, then OS, then file loading for the C compiler and
	/// then for the Python compiler.
	/// </summary>
	static PyCompilerTests()
	{
		TestHost.ProgramBase();
		n_OS.OS.Init();
		n_Compiler.Compiler.FileLoadInit();
		n_PyCompiler.Compiler.FileLoadInit();
	}

	/// <summary>
	/// Tests expect null back when compilation reports errors.
	/// </summary>
	static string Compile(string text)
	{
		n_PyCompiler.Compiler.SimTempSource = text;
		return n_PyCompiler.Compiler.Compile("prog.py");
	}

	/// <summary>
	/// Its leading comment and blank line pass through pythontoc without moving line numbers.
	/// </summary>
	const string Program =
		"# 求和\n" +
		"def add(a, b):\n" +
		"    return a + b\n" +
		"\n" +
		"t = 0\n" +
		"i = 0\n" +
		"while i < 3:\n" +
		"    if i == 1:\n" +
		"        t = t + add(i, 10)\n" +
		"    else:\n" +
		"        t = t // 2\n" +
		"    t[i] = t * 2\n" +
		"    i = i + 1\n";

	[Fact]
	public void CompilesToListingWithJumpsResolved()
	{
		// Jump operands are instruction indices: POP_JUMP_IF_FALSE 36 goes to POP_BLOCK, and
		// JUMP_ABSOLUTE 5 returns to the loop condition.
		string r = Compile(Program);
		Assert.False(n_PyET.ET.isErrors(), n_PyET.ET.Show());
		// add=1, a=2, b=3, t=4, i=5
		Assert.Equal(
			"//__main__:\n" +
			"//0 LOAD_CONST 0\n//1 STORE_FAST 4\n//2 LOAD_CONST 0\n//3 STORE_FAST 5\n" +
			"//4 SETUP_LOOP 37\n//while_start_1:\n" +
			"//5 LOAD_FAST 5\n//6 LOAD_CONST 3\n//7 COMPARE_OP 0\n//8 POP_JUMP_IF_FALSE 36\n" +
			"//9 LOAD_FAST 5\n//10 LOAD_CONST 1\n//11 COMPARE_OP 2\n//12 POP_JUMP_IF_FALSE 21\n" +
			"//13 LOAD_FAST 4\n//14 LOAD_GLOBAL 1\n//15 LOAD_FAST 5\n//16 LOAD_CONST 10\n//17 CALL_FUNCTION\n" +
			"//18 BINARY_ADD\n//19 STORE_FAST 4\n//20 JUMP_FORWARD 25\n//ifelse_2:\n" +
			"//21 LOAD_FAST 4\n//22 LOAD_CONST 2\n//23 BINARY_FLOOR_DIVIDE\n//24 STORE_FAST 4\n//ifend_2:\n" +
			"//25 LOAD_FAST 4\n//26 LOAD_CONST 2\n//27 BINARY_MULTIPLY\n//28 LOAD_FAST 4\n//29 LOAD_FAST 5\n//30 STORE_SUBSCR\n" +
			"//31 LOAD_FAST 5\n//32 LOAD_CONST 1\n//33 BINARY_ADD\n//34 STORE_FAST 5\n" +
			"//while_end_1:\n//35 JUMP_ABSOLUTE 5\n//while_cond_false_1:\n//36 POP_BLOCK\n//while_loop_end_1:\n" +
			"//37 LOAD_CONST 0\n//38 RETURN_VALUE\n" +
			"//add:\n//39 LOAD_FAST 2\n//40 LOAD_FAST 3\n//41 BINARY_ADD\n//42 RETURN_VALUE\n" +
			"//43 LOAD_CONST 0\n//44 RETURN_VALUE\n", r);
	}

	// #define 只有名字时没有值; 字符 '\\' 之后的行照常编译; 宏只替换完整的名字, 不替换更长的名字和字符中的
	[Fact]
	public void DefineWithoutValueAndEscapedBackslash()
	{
		// '\\' is char 92, and the valueless DEBUG define emits no instructions.
		Assert.Equal("//__main__:\n//0 LOAD_CONST 92\n//1 STORE_FAST 1\n//2 LOAD_CONST 1\n//3 STORE_FAST 2\n//4 LOAD_CONST 0\n//5 RETURN_VALUE\n",
			Compile("#define DEBUG\nc = '\\\\'\nd = 1\n"));
		// Only the whole name N is replaced, so NN receives 3 while 'N' stays 78.
		Assert.Equal("//__main__:\n//0 LOAD_CONST 3\n//1 STORE_FAST 1\n//2 LOAD_CONST 78\n//3 STORE_FAST 2\n//4 LOAD_CONST 0\n//5 RETURN_VALUE\n",
			Compile("#define N 3\nNN = N\nc = 'N'\n"));
	}

	// #include "文件" 取程序文件所在文件夹中的文件
	[Fact]
	public void IncludeTakesTheFileBesideTheProgram()
	{
		// A unique folder is used so that lib.py is found beside main.py.
		string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "py_" + System.Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(dir);
		System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "lib.py"), "d = 7\n");
		System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "main.py"), "#include \"lib.py\"\nc = 2\n");
		// Cleared so that the source comes from main.py on disk.
		n_PyCompiler.Compiler.SimTempSource = null;
		string r = n_PyCompiler.Compiler.Compile(System.IO.Path.Combine(dir, "main.py"));
		Assert.False(n_PyET.ET.isErrors(), n_PyET.ET.Show());
		// The included d = 7 compiles first into slot 1, ahead of c = 2.
		Assert.StartsWith("//__main__:\n//0 LOAD_CONST 7\n//1 STORE_FAST 1\n//2 LOAD_CONST 2\n", r);
	}

	// 小数常数存为 数值*1000, 其标志位之下放不下的报错
	[Fact]
	public void TooLargeDecimalIsReported()
	{
		Assert.Null(Compile("x = 2000000.0\n"));
		Assert.Contains("第1行有错: 数值过大: 2000000.0", n_PyET.ET.Show());
	}

	[Fact]
	public void SyntaxErrorIsReportedWithLine()
	{
		Assert.Null(Compile("x = 1\ny = (x + 2\n"));
		Assert.Contains("第2行", n_PyET.ET.Show());
	}

	[Fact]
	public void BadIndentIsReportedWithLine()
	{
		Assert.Null(Compile("x = 1\n  y = 2\n"));
		Assert.Contains("第2行有错: 缩进错误", n_PyET.ET.Show());
	}

	[Fact]
	public void CallOfUnknownFunctionIsReported()
	{
		Assert.Null(Compile("x = 1\nprint(x)\n"));
		Assert.Contains("第2行有错: 未定义的函数: print", n_PyET.ET.Show());
	}

	[Fact]
	public void ResultCompilesInFrontOfCProgram()
	{
		string py = Compile(Program);
		// Every listing line starts with //, so the C compiler reads them as comments ahead of the
		// C code.
		n_Compiler.Compiler.SimTempSource = py + "\n" +
			"#setcpu VM\n" +
			"uint8 count;\n" +
			"void main()\n" +
			"{\n" +
			"\twhile( count < 10 ) {\n" +
			"\t\tcount += 1;\n" +
			"\t}\n" +
			"}\n";
		string[] r = n_Compiler.Compiler.Compile("prog.c", 0);
		// Reset so that later compiles do not reuse this text.
		n_Compiler.Compiler.SimTempSource = null;
		Assert.False(n_ET.ET.isErrors(), n_ET.ET.Show());
		Assert.Single(r);
	}
}
