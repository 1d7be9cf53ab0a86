/*
 * Classifies token text as a name, a user name or an identifier, using CharType for single
 * characters and a space-delimited keyword string for reserved words.
 */
using System;
using n_PyCharType;

namespace n_PyParseNet_inside
{
	//单词类型判定
	public static class WordType
	{
		//关键字列表
		private const string KeyWordList = " default void float bool bit uint int uint8 uint16 uint32 int8 int16 int32 ";
		
		//判断是否是单词
		public static bool isName(string Name)
		{
			// Only the first character is checked, and a leading quote passes, so quoted strings
			// also count as names.
			if (Name.Length == 0 || !isNameChar(Name[0]))
			{
				return false;
			}
			
			return true;
		}
		
		//判断是否是用户名称
		public static bool isUserName(string Name)
		{
			if (Name.Length == 0 || !isNameChar(Name[0]) || isKeyWord(Name))
			{
				return false;
			}
			
			return true;
		}
		
		//是否是标识符
		public static bool isIdentifier(string Name)
		{
			if (Name.Length == 0 || !CharType.isLetter(Name[0]))
			{
				return false;
			}
			
			// Unlike the other checks, every character is tested here, and quotes are rejected.
			for (int i = 1; i < Name.Length; i++)
			{
				if (!CharType.isLetterOrNumber(Name[i]))
				{
					return false;
				}
			}
			
			//如果是关键字
			if (isKeyWord(Name))
			{
				return false;
			}
			
			return true;
		}
		
		//===========================================
		//判断是否是关键字
		//Name:单词
		private static bool isKeyWord(string Name)
		{
			// Padding Name with spaces matches whole words only: "int" is found, but "in" is not.
			return KeyWordList.IndexOf(" " + Name + " ") != -1;
		}
		
		//===========================================
		//判断是否是单词或者字符串
		private static bool isNameChar(char c)
		{
			if (CharType.isLetterOrNumber(c) || c == '\'' || c == '"')
			{
				return true;
			}
			
			return false;
		}
	}
}
