/*
 * Turns Intel HEX text into a flat byte image, renders that image as 16-byte rows of hex plus
 * ASCII, and turns an edited view back into Intel HEX through ATMEGA_Assembler.ToIntelHex.
 */
using System;
using System.Text;
using System.Collections.Generic;
using n_ATMEGA_Assembler;

namespace n_ISPcommon
{
	//HEX文件 (Intel HEX) 和十六进制显示文本之间的转换
	//显示格式: 每行16个字节 " XX XX ... XX" (48个字符), 然后4个空格和这些字节的ASCII字符
	public static class ISPcommon
	{
		//Intel HEX 文本 -> 从地址0开始的字节映像 (空白处为 0xFF, 长度为16的倍数)
		public static byte[] HexToBytes(string HexText)
		{
			List<byte> Image=new List<byte>();
			int Base=0;
			foreach(string l in HexText.Replace("\r","").Split('\n'))
			{
				string Line=l.Trim();
				if(!Line.StartsWith(":") || Line.Length<11)
					continue;
				// Record fields, each in hex digits: length at index 1, address at 3, type at 7,
				// data from 9.
				int Length=Convert.ToInt32(Line.Substring(1,2),16);
				int Address=Convert.ToInt32(Line.Substring(3,4),16);
				int Type=Convert.ToInt32(Line.Substring(7,2),16);
				if(Type==1)
					break;
				// Type 2 sets a segment base (value×16) and type 4 a linear base (value<<16). Type
				// 1 ends reading, and other non-data types are skipped.
				if(Type==2)
					Base=Convert.ToInt32(Line.Substring(9,4),16)*16;
				if(Type==4)
					Base=Convert.ToInt32(Line.Substring(9,4),16)<<16;
				if(Type!=0)
					continue;
				for(int i=0;i<Length;i++)
				{
					int a=Base+Address+i;
					// Gaps are filled with 0xFF, and the image is later padded to a multiple of
					// 16, so 20 bytes become 32.
					while(Image.Count<=a)
						Image.Add(0xFF);
					Image[a]=Convert.ToByte(Line.Substring(9+i*2,2),16);
				}
			}
			while(Image.Count%16!=0)
				Image.Add(0xFF);
			return Image.ToArray();
		}
		
		//Intel HEX 文本 -> 显示文本
		public static string SwitchCode(string HexText)
		{
			byte[] b=HexToBytes(HexText);
			StringBuilder sb=new StringBuilder();
			for(int k=0;k<b.Length;k+=16)
			{
				string c="";
				for(int i=k;i<k+16;i++)
				{
					sb.Append(" "+b[i].ToString("X2"));
					c+=(b[i]>=32 && b[i]<=126)? (char)b[i]: '.';
				}
				sb.Append("    "+c+"\n");
			}
			return sb.ToString();
		}
		
		//显示文本 (可能已被修改) -> Intel HEX 文本
		public static string ViewToHex(string ViewText)
		{
			SortedDictionary<int,byte> b=new SortedDictionary<int,byte>();
			foreach(string Line in ViewText.Split('\n'))
			{
				if(Line.Length<48)
					continue;
				// Bytes get consecutive addresses from 0 in view order. Lines shorter than 48
				// characters are skipped, and the ASCII part is cut off.
				foreach(string s in Line.Remove(48).Trim(' ').Split(' '))
					b.Add(b.Count,Convert.ToByte(s,16));
			}
			return ATMEGA_Assembler.ToIntelHex(b);
		}
	}
}
