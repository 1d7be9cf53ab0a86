using System;
using System.IO;
using Xunit;
using n_Compiler;
using n_ET;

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
		string[] r = Compiler.Compile(Write("#setcpu VM\n" + Body), 0);
		Assert.False(ET.isErrors(), ET.Show());
		Assert.Single(r);
		Assert.True(n_Decode.Decode.BCLength > 0);
	}

	[Fact]
	public void CompileMCS51()
	{
		string[] r = Compiler.Compile(Write("#setcpu MCS51\n" + Body), 0);
		Assert.False(ET.isErrors(), ET.Show());
		Assert.EndsWith(":00000001FF", r[0].TrimEnd());
	}

	[Fact]
	public void CompileMEGA328()
	{
		string[] r = Compiler.Compile(Write("#setcpu MEGA328\n" + Body), 0);
		Assert.False(ET.isErrors(), ET.Show());
		Assert.EndsWith(":00000001FF", r[0].TrimEnd());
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
}
