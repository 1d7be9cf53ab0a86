/*
 * Classifies tokens. isName checks only the first character, isUserName also rejects keywords, and
 * isIdentifier needs a letter, then letters or digits only, and no keyword.
 */
using System;
using n_CharType;

namespace n_ParseNet_inside
{
	public static class WordType
	{
		public static bool isName(string Name)
		{
			if (Name.Length==0)
				return false;
			if(!isNameChar(Name[0]))
				return false;
			return true;
		}
		public static bool isUserName(string Name)
		{
			if (Name.Length==0)
				return false;
			if(!isNameChar(Name[0]))
				return false;
			if(isKeyWord(Name))
				return false;
			return true;
		}
		public static bool isIdentifier(string Name)
		{
			if (Name.Length==0)
				return false;
			if(!CharType.isLetter(Name[0]))
				return false;
			for(int i=1;i<Name.Length;i++)
			{
				if(!CharType.isLetterOrNumber(Name[i]))
					return false;
			}
			if(isKeyWord(Name))
				return false;
			return true;
		}
		/// <summary>
		/// 关键字列表，用' '隔开
		/// </summary>
		private const string KeyWordList=" default void float fix bool bit uint int uint8 uint16 uint32 int8 int16 int32 ";
		/// <summary>
		/// 判断是否为关键字
		/// </summary>
		private static bool isKeyWord(string Name)
		{
			// Padding with spaces makes only whole entries match, so "int" is found and "in" is
			// not.
			return !(KeyWordList.IndexOf(" "+Name+" ")==-1);
		}
		private static bool isNameChar(char c)
		{
			// Quote characters also count as a valid first character of a name.
			if(CharType.isLetterOrNumber(c)||c=='\''||c=='\"')
				return true;
			return false;
		}
	}
}
