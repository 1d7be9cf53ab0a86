/*
 * Tests the back ends directly: AVR and MCS51 assembler text is turned into Intel HEX, and a VM
 * instruction listing into byte code. Load initialises the OS layer and compiler files only on its
 * first call, but clears the static error list before every case. Without that clearing, errors
 * from one test would show up in the next. Each test then checks the output text or bytes, or the
 * line-numbered messages.
 */
using System;
using System.IO;
using Xunit;
using n_ET;

// 后端: AVR 汇编器, MCS51 汇编器, 虚拟机解码器 (码表在 compiler/CPU/<CPU>/hexcode.lst)
public class BackendAssemblerTests
{
	static bool Loaded;

	static void Load()
	{
		if (!Loaded) {
			TestHost.ProgramBase();
			n_OS.OS.Init();
			n_Compiler.Compiler.FileLoadInit();
			Loaded = true;
		}
		// Errors accumulate in static state, so they are cleared on every call, not just the
		// first.
		ET.Clear();
	}

	static string Avr(string asm)
	{
		Load();
		// Labels from an earlier case must not carry over into this assembly.
		n_ATMEGA_Label.ATMEGA_Label.Clear();
		// Assemble produces intermediate text, and ToHexCode turns it into Intel HEX records
		// ending with the end-of-file record ":00000001FF".
		string mid = n_ATMEGA_Assembler.ATMEGA_Assembler.Assemble(asm, 0);
		return n_ATMEGA_Assembler.ATMEGA_Assembler.ToHexCode(mid);
	}

	[Fact]
	public void AvrProgramToIntelHex()
	{
		// rjmp main(C000) ldi r16,0xFF(EF0F) out 0x04,r16(B904) ldi r16,42(E20A) out 0x05,r16(B905) rjmp -1(CFFF)
		string hex = Avr(".org 0\nrjmp main\nmain:\n\tldi r16,0xFF\n\tout 0x04,r16 ; DDRB\n\tldi r16,42\n\tout 0x05,r16\nloop: rjmp loop\n");
		Assert.False(ET.isErrors(), ET.Show());
		Assert.Equal(":0C00000000C00FEF04B90AE205B9FFCF01\n:00000001FF\n", hex);
	}

	[Fact]
	public void AvrAbsoluteJumpAndDisplacement()
	{
		// jmp 到字地址 0x40: 940C 0040;  ldd r24,Y+5: 818D;  st X+,r24: 938D
		string hex = Avr("\tjmp f1\n.org 0x40\nf1:\n\tldd r24,Y+5\n\tst X+,r24\n");
		Assert.False(ET.isErrors(), ET.Show());
		Assert.Equal(":040000000C9440001C\n:040080008D818D934E\n:00000001FF\n", hex);
	}

	[Fact]
	public void AvrBranchOutOfRangeIsReportedWithItsLine()
	{
		Avr("\tbreq far\n.org 100\nfar:\n\tnop\n");
		Assert.True(ET.isErrors());
		Assert.Contains("第1行", ET.Show());
	}

	[Fact]
	public void AvrRegisterOutOfRangeIsReported()
	{
		Avr("\tnop\n\tldi r3,1\n");
		Assert.Contains("第2行", ET.Show());
	}

	[Fact]
	public void Mcs51ProgramToIntelHex()
	{
		Load();
		string hex = n_MCS51_Assembler.MCS51_Assembler.Assemble("mov a,#5\nadd a,#37\nmov 90h,a\nhere: sjmp here\nend\n");
		Assert.False(ET.isErrors(), ET.Show());
		Assert.Equal(":0800000074052425F59080FE33\n:00000001FF\n", hex);
	}

	[Fact]
	public void Mcs51UndefinedLabelIsReported()
	{
		Load();
		n_MCS51_Assembler.MCS51_Assembler.Assemble("ljmp nowhere\nend\n");
		Assert.Contains("nowhere", ET.Show());
	}

	[Fact]
	public void VmListingToByteCode()
	{
		Load();
		// 跳转 的操作数是指令行号, 解码为字节地址: 第2行在 4 + 8 = 12; 立即数指令长8字节; CODE 数据后对齐到4字节
		n_Decode.Decode.SetInsList("跳转 2\n立即数_A_uint8 7\n返回\nCODE 1,2\n指令对齐\n加_uint8_uint8_uint8\n");
		Assert.False(ET.isErrors(), ET.Show());
		byte[] expected = { 0x03, 12, 0, 0, 0x13, 0, 0, 0, 7, 0, 0, 0, 0x05, 0, 0, 0, 1, 2, 0, 0, 0x94, 0, 0, 0 };
		Assert.Equal(expected.Length, n_Decode.Decode.BCLength);
		Assert.Equal(expected, n_Decode.Decode.ByteCodeList);
	}

	[Fact]
	public void VmUnknownInstructionIsReported()
	{
		Load();
		// The unknown mnemonic on the second line is named in the error text.
		n_Decode.Decode.SetInsList("返回\n飞行 3\n");
		Assert.Contains("飞行", ET.Show());
	}
}
