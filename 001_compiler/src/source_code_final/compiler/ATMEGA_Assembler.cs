/*
 * Assembles AVR assembly text into Intel HEX in two passes. LoadFile must run first: it resets the
 * label table and loads HEXList, the opcode table whose rows hold a mnemonic, an operand format
 * and a bit template. Assemble processes one chip's source. It strips comments, records labels at
 * their word addresses and substitutes .equ names. Other identifiers become chip-qualified
 * placeholders, and one intermediate line is written per instruction or data directive. ToHexCode
 * then replaces the placeholders with addresses and encodes each instruction with Encode and
 * GetValue. It collects the bytes by address, and ToIntelHex writes them out as records.
 */
namespace n_ATMEGA_Assembler {
	using System;
	using System.Collections.Generic;
	using System.Text;
	using n_ATMEGA_Label;
	using n_ET;
	using n_OS;

	//AVR(ATMEGA)汇编器: 汇编代码 -> Intel HEX
	//Assemble 给每条指令分配字地址并登记标号(标号在中间代码中写作 _芯片@标号#_ ),
	//所有芯片汇编完后 ToHexCode 替换标号并按 hexcode.lst 的位模板生成机器码
	public static class ATMEGA_Assembler {
		//码表: 助记符, 操作数格式, 位模板
		static string[][] HEXList;

		public static void LoadFile() {
			ATMEGA_Label.Init();
			string Source = i_Compiler.Compiler.OpenCompileFile( "compiler" + OS.PATH_S + "CPU" + OS.PATH_S + "ATMEGA" + OS.PATH_S + "hexcode.lst" );
			// Everything from the "<end>" line onward is ignored.
			Source = Source.Remove( Source.IndexOf( "\n<end>" ) );
			List<string[]> List = new List<string[]>();
			foreach( string Line in Source.Split( '\n' ) ) {
				// Each line keeps only the text before its <<<< marker. Empty results are skipped,
				// and the rest is split on backslashes into the three table columns.
				string Code = Line.Remove( Line.IndexOf( "<<<<" ) );
				if( Code != "" ) {
					List.Add( Code.Split( '\\' ) );
				}
			}
			HEXList = List.ToArray();
		}

		//汇编一个芯片的程序, 返回中间代码: 类型 字地址 行号 内容
		public static string Assemble( string Source, int Index ) {
			n_Compiler.Compiler.CompilingStep( 9 );
			n_Compiler.Compiler.CompilingStep( 10 );

			// Both collections are created per call, so .equ names and duplicate-label checks
			// apply within one chip only.
			Dictionary<string, string> EQU = new Dictionary<string, string>();
			HashSet<string> Labels = new HashSet<string>();
			StringBuilder Result = new StringBuilder( "" );
			int Address = 0;
			string[] Lines = Source.Replace( '\t', ' ' ).Split( '\n' );
			for( int i = 0; i < Lines.Length; i++ ) {
				string Line = Lines[i];
				// The comment is cut off before the colon search, so a colon inside a comment is
				// not taken for a label.
				int Pos = Line.IndexOf( ';' );
				if( Pos != -1 ) {
					Line = Line.Remove( Pos );
				}
				Pos = Line.IndexOf( ':' );
				if( Pos != -1 ) {
					string Name = Line.Remove( Pos ).Trim( ' ' );
					if( !isName( Name ) ) {
						ET.WriteLineError( 0, i, "标号中有非法字符: " + Name );
					}
					else if( !Labels.Add( Name ) ) {
						ET.WriteLineError( 0, i, "已经定义的标号: " + Name );
					}
					else {
						// The key is the inner part of the "_chip@name#_" placeholders written for
						// operands below, and it maps to the current word address.
						ATMEGA_Label.AddNode( Index + "@" + Name + "#", Address.ToString() );
					}
					// Whatever follows the colon is still assembled, so a label and an instruction
					// may share a line.
					Line = Line.Remove( 0, Pos + 1 );
				}
				Line = Line.Trim( ' ' );
				if( Line == "" ) {
					continue;
				}
				Pos = Line.IndexOf( ' ' );
				string Mnemonic = ( Pos == -1 ? Line : Line.Remove( Pos ) ).ToLower();
				// Spaces inside the operand text are removed before splitting, so "r1, r2" becomes
				// ["r1","r2"].
				string[] Oper = Pos == -1 ? new string[0] : Line.Remove( 0, Pos + 1 ).Replace( " ", "" ).Split( ',' );
				for( int j = 0; j < Oper.Length; j++ ) {
					string Value;
					// The order of checks matters. .equ names are tried first. Then any plain
					// identifier that is neither a register nor a pointer name becomes a
					// placeholder. A lo8/hi8 wrapper keeps its wrapper, so lo8(main) on chip 0
					// becomes lo8(_0@main#_).
					if( EQU.TryGetValue( Oper[j], out Value ) ) {
						Oper[j] = Value;
					}
					else if( isName( Oper[j] ) && GetRegister( Oper[j] ) == -1 && !isPointer( Oper[j].ToUpper() ) ) {
						Oper[j] = "_" + Index + "@" + Oper[j] + "#_";
					}
					//lo8(标号) hi8(标号): 标号字地址的低/高字节 (函数地址)
					else if( ( Oper[j].StartsWith( "lo8(" ) || Oper[j].StartsWith( "hi8(" ) ) && Oper[j].EndsWith( ")" ) && isName( Oper[j].Substring( 4, Oper[j].Length - 5 ) ) ) {
						Oper[j] = Oper[j].Remove( 4 ) + "_" + Index + "@" + Oper[j].Substring( 4, Oper[j].Length - 5 ) + "#_)";
					}
				}
				if( Mnemonic == ".equ" ) {
					//.equ 名称 = 值
					string[] Cut = Line.Remove( 0, 4 ).Split( '=' );
					if( Cut.Length != 2 || GetNumber( Cut[1].Trim( ' ' ) ) == null ) {
						ET.WriteLineError( 0, i, ".equ 的格式不对: " + Line );
					}
					else {
						EQU[Cut[0].Trim( ' ' )] = Cut[1].Trim( ' ' );
					}
				}
				else if( Mnemonic == ".org" ) {
					long? Addr = Oper.Length == 1 ? GetNumber( Oper[0] ) : null;
					// .org may only move the address forward, or keep it the same.
					if( Addr == null || Addr < Address ) {
						ET.WriteLineError( 0, i, "org指令指定的地址无效: " + Line );
					}
					else {
						Address = (int)Addr;
					}
				}
				else if( Mnemonic == ".db" || Mnemonic == ".dw" ) {
					// The intermediate line holds the kind, word address, source line index and
					// operands, separated by spaces.
					Result.Append( Mnemonic + " " + Address + " " + i + " " + string.Join( ",", Oper ) + "\n" );
					// .db packs two bytes per word, rounded up, so 3 bytes take 2 words. .dw takes
					// one word per operand.
					Address += Mnemonic == ".db" ? ( Oper.Length + 1 ) / 2 : Oper.Length;
				}
				else {
					int Entry = FindEntry( Mnemonic, Oper );
					if( Entry == -1 ) {
						ET.WriteLineError( 0, i, "未知的指令或操作数格式不对: " + Line );
						continue;
					}
					Result.Append( "I " + Address + " " + i + " " + Entry + " " + string.Join( ",", Oper ) + "\n" );
					// Template length in bits divided by 16 gives the instruction's size in words,
					// so a 32-bit template advances the address by 2.
					Address += HEXList[Entry][2].Length / 16;
				}
			}
			return Result.ToString();
		}

		//替换标号, 生成 Intel HEX
		public static string ToHexCode( string Source ) {
			// Placeholders that remain after replacement later fail GetNumber and are reported as
			// undefined labels.
			Source = ATMEGA_Label.ReplaceLabel( Source );
			SortedDictionary<int, byte> Bytes = new SortedDictionary<int, byte>();
			foreach( string Line in Source.Split( '\n' ) ) {
				if( Line == "" ) {
					continue;
				}
				string[] Cut = Line.Split( ' ' );
				int Address = int.Parse( Cut[1] );
				int LineIndex = int.Parse( Cut[2] );
				// Operands are the last space-separated field. An instruction without operands
				// leaves this field empty, giving an empty array.
				string[] Oper = Cut[Cut.Length - 1] == "" ? new string[0] : Cut[Cut.Length - 1].Split( ',' );
				if( Cut[0] == "I" ) {
					string[] Entry = HEXList[int.Parse( Cut[3] )];
					string Bits = Encode( Entry, Oper, Address, LineIndex );
					for( int w = 0; w < Bits.Length / 16; w++ ) {
						int Word = Convert.ToInt32( Bits.Substring( w * 16, 16 ), 2 );
						// Words are stored little-endian at byte address word*2, for example word
						// 0x940C at word 3 gives bytes 6=0x0C and 7=0x94.
						Bytes[( Address + w ) * 2] = (byte)Word;
						Bytes[( Address + w ) * 2 + 1] = (byte)( Word >> 8 );
					}
					continue;
				}
				int ByteAddr = Address * 2;
				foreach( string o in Oper ) {
					long? Value = GetNumber( o );
					if( Value == null ) {
						ET.WriteLineError( 0, LineIndex, "无效的数据: " + o );
						Value = 0;
					}
					// Each .db value is cut to its low byte. For .dw the low byte is written
					// first, then the high byte.
					Bytes[ByteAddr++] = (byte)Value;
					if( Cut[0] == ".dw" ) {
						Bytes[ByteAddr++] = (byte)( Value >> 8 );
					}
				}
				// An odd .db byte count gets a zero pad byte. For example, 3 bytes at word 10 fill
				// bytes 20–22 and the pad goes at 23, so the next word stays aligned.
				if( ByteAddr % 2 == 1 ) {
					Bytes[ByteAddr] = 0;
				}
			}
			return ToIntelHex( Bytes );
		}

		//按位模板生成一条指令的二进制串
		static string Encode( string[] Entry, string[] Oper, int Address, int Line ) {
			// In a format item, the character before ':' is the operand type, any text before that
			// is a fixed prefix, and the letters after ':' name template positions. Text drops the
			// prefix by length. Width is the number of times the first letter appears in the
			// template. The value's bits are written high to low into the positions of each
			// letter.
			char[] Bits = Entry[2].ToCharArray();
			string[] Format = Entry[1] == "" ? new string[0] : Entry[1].Split( ',' );
			for( int i = 0; i < Format.Length; i++ ) {
				int Pos = Format[i].IndexOf( ':' );
				if( Pos == -1 ) {
					continue;
				}
				string Text = Oper[i].Substring( Pos - 1 );
				char Type = Format[i][Pos - 1];
				string Letters = Format[i].Remove( 0, Pos + 1 );
				int Width = Entry[2].Length - Entry[2].Replace( Letters[0].ToString(), "" ).Length;
				long Value;
				string Error = GetValue( Type, Text, Width, Address, out Value );
				if( Error != null ) {
					ET.WriteLineError( 0, Line, Error + ": " + Oper[i] );
					// On error an all-zero string of the same length is returned, so the word
					// count and all later addresses stay unchanged.
					return new string( '0', Bits.Length );
				}
				foreach( char Letter in Letters ) {
					int n = Width;
					for( int b = 0; b < Bits.Length; b++ ) {
						if( Entry[2][b] == Letter ) {
							n--;
							Bits[b] = ( ( Value >> n ) & 1 ) == 1 ? '1' : '0';
						}
					}
				}
			}
			return new string( Bits );
		}

		//按操作数类型求出要填入的值, 出错时返回错误描述
		static string GetValue( char Type, string Text, int Width, int Address, out long Value ) {
			Value = 0;
			// R takes any of r0–r31. H takes r16–r31 and Q takes r16–r23, both stored as r-16. W
			// takes even r24–r30, stored as (r-24)/2, so r26 gives 1. E takes any even register,
			// stored as r/2.
			if( Type == 'R' || Type == 'H' || Type == 'Q' || Type == 'W' || Type == 'E' ) {
				int r = GetRegister( Text );
				if( r == -1 ) return "应为寄存器";
				if( Type == 'H' && r < 16 || Type == 'Q' && ( r < 16 || r > 23 ) ) return "寄存器超出范围";
				if( Type == 'W' && ( r < 24 || r % 2 == 1 ) || Type == 'E' && r % 2 == 1 ) return "寄存器超出范围";
				Value = Type == 'H' || Type == 'Q' ? r - 16 : Type == 'W' ? ( r - 24 ) / 2 : Type == 'E' ? r / 2 : r;
				return null;
			}
			long? v = GetNumber( Text );
			if( v == null ) {
				return Text.StartsWith( "_" ) ? "未定义的标号" : "应为常数";
			}
			Value = (long)v;
			long Max = 1L << Width;
			if( Type == 'S' ) {
				// S is relative to the next word. A target of 10 from address 5 gives 4, and the
				// result must fit the signed range of Width bits.
				Value -= Address + 1;
				if( Value < -Max / 2 || Value >= Max / 2 ) return "跳转范围过大";
			}
			else if( Type == 'K' ) {
				// K accepts negative values down to -Max/2 as well as unsigned values up to Max-1.
				// The mask below turns -1 with width 8 into 255.
				if( Value < -Max / 2 || Value >= Max ) return "常量超出范围";
			}
			else if( Value < 0 || Value >= Max ) {
				return "常量超出范围";
			}
			Value &= Max - 1;
			return null;
		}

		//查找第一个助记符和操作数格式都相符的码表项
		static int FindEntry( string Mnemonic, string[] Oper ) {
			for( int i = 0; i < HEXList.Length; i++ ) {
				if( HEXList[i][0] != Mnemonic ) {
					continue;
				}
				string[] Format = HEXList[i][1] == "" ? new string[0] : HEXList[i][1].Split( ',' );
				if( Format.Length != Oper.Length ) {
					continue;
				}
				bool OK = true;
				for( int j = 0; j < Format.Length; j++ ) {
					int Pos = Format[j].IndexOf( ':' );
					string Fix = Pos == -1 ? Format[j] : Format[j].Remove( Pos - 1 );
					string Text = Oper[j].ToUpper();
					if( Pos == -1 ? Text != Fix : !Text.StartsWith( Fix ) || Fix == "" && isPointer( Text ) ) {
						OK = false;
					}
				}
				if( OK ) {
					return i;
				}
			}
			return -1;
		}

		static bool isPointer( string Text ) {
			// Leading and trailing '+' or '-' are trimmed, so "X+", "-Y" and "Z+5" all count as
			// pointers.
			Text = Text.Trim( '-', '+' );
			return Text == "X" || Text == "Y" || Text == "Z" || Text.StartsWith( "Y+" ) || Text.StartsWith( "Z+" );
		}

		//寄存器号, 不是寄存器时返回-1
		static int GetRegister( string Name ) {
			Name = Name.ToLower();
			switch( Name ) {
				case "xl": return 26;
				case "xh": return 27;
				case "yl": return 28;
				case "yh": return 29;
				case "zl": return 30;
				case "zh": return 31;
			}
			int r;
			// The round-trip comparison rejects forms such as "r05" or "r+1" that int.TryParse
			// would otherwise accept.
			if( Name.Length > 1 && Name[0] == 'r' && int.TryParse( Name.Remove( 0, 1 ), out r ) && r >= 0 && r < 32 && Name == "r" + r ) {
				return r;
			}
			return -1;
		}

		//解析常数: 十进制, 0x十六进制, $十六进制, 0b二进制, 负数
		static long? GetNumber( string Text ) {
			// For example, hi8(0x1234) gives 0x12 and lo8(0x1234) gives 0x34.
			if( ( Text.StartsWith( "lo8(" ) || Text.StartsWith( "hi8(" ) ) && Text.EndsWith( ")" ) ) {
				long? Word = GetNumber( Text.Substring( 4, Text.Length - 5 ) );
				return Word == null ? null : ( Text[0] == 'l' ? Word & 0xFF : ( Word >> 8 ) & 0xFF );
			}
			bool Neg = Text.StartsWith( "-" );
			if( Neg ) {
				Text = Text.Remove( 0, 1 );
			}
			long Value;
			try {
				if( Text.StartsWith( "0x" ) || Text.StartsWith( "0X" ) ) {
					Value = Convert.ToInt64( Text.Remove( 0, 2 ), 16 );
				}
				else if( Text.StartsWith( "$" ) ) {
					Value = Convert.ToInt64( Text.Remove( 0, 1 ), 16 );
				}
				else if( Text.StartsWith( "0b" ) || Text.StartsWith( "0B" ) ) {
					Value = Convert.ToInt64( Text.Remove( 0, 2 ), 2 );
				}
				else if( !long.TryParse( Text, out Value ) ) {
					return null;
				}
			}
			catch {
				return null;
			}
			// The sign is applied after the magnitude is parsed, so "-0x10" gives -16.
			return Neg ? -Value : Value;
		}

		static bool isName( string Name ) {
			// Names start with a letter or underscore and continue with letters, digits or
			// underscores. char.IsLetter also accepts non-Latin letters.
			if( Name == "" || !( char.IsLetter( Name[0] ) || Name[0] == '_' ) ) {
				return false;
			}
			foreach( char c in Name ) {
				if( !( char.IsLetterOrDigit( c ) || c == '_' ) ) {
					return false;
				}
			}
			return true;
		}

		//Intel HEX: 每条记录最多16字节, 超过64K时加扩展线性地址记录
		public static string ToIntelHex( SortedDictionary<int, byte> Bytes ) {
			StringBuilder Result = new StringBuilder( "" );
			List<int> Address = new List<int>( Bytes.Keys );
			int Segment = 0;
			int i = 0;
			while( i < Address.Count ) {
				int Start = Address[i];
				// An extended linear address record (type 4) holding the top 16 bits is written
				// whenever a byte's address crosses into a new 64K segment.
				if( Start >> 16 != Segment ) {
					Segment = Start >> 16;
					Result.Append( Record( 0, 4, new byte[] { (byte)( Segment >> 8 ), (byte)Segment } ) );
				}
				List<byte> Data = new List<byte>();
				// A data record ends at an address gap, at 16 bytes, or at a segment change.
				while( i < Address.Count && Address[i] == Start + Data.Count && Data.Count < 16 && Address[i] >> 16 == Segment ) {
					Data.Add( Bytes[Address[i]] );
					i++;
				}
				Result.Append( Record( Start & 0xFFFF, 0, Data.ToArray() ) );
			}
			// This is the fixed end-of-file record.
			Result.Append( ":00000001FF\n" );
			return Result.ToString();
		}

		static string Record( int Address, int Type, byte[] Data ) {
			// The checksum is the two's complement of the low byte of the sum of the count, both
			// address bytes, the type and the data bytes.
			int Sum = Data.Length + ( Address >> 8 ) + ( Address & 0xFF ) + Type;
			StringBuilder s = new StringBuilder( ":" + Data.Length.ToString( "X2" ) + Address.ToString( "X4" ) + Type.ToString( "X2" ) );
			foreach( byte b in Data ) {
				s.Append( b.ToString( "X2" ) );
				Sum += b;
			}
			return s.Append( ( ( 256 - Sum % 256 ) % 256 ).ToString( "X2" ) + "\n" ).ToString();
		}
	}
}
