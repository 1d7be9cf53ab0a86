/*
 * Classifies single characters. isLetter accepts ASCII letters, '_', '#', '$' and any char above
 * 127, isLetterOrNumber adds the digits '0'–'9', and isNumber tests that digit range alone.
 */
using System;

namespace n_PyCharType
{
    //判断字符类型
    public static class CharType
    {
        //判断是不是字母
        public static Boolean isLetter(char c)
        {
            if (c >= 'a' && c <= 'z' ||
                c >= 'A' && c <= 'Z' ||
                c == '_' || c == '#' || c == '$' || c > 127) return (true);
            else return (false);
        }

        //判断是不是字母或数字
        public static Boolean isLetterOrNumber(char c)
        {
            if (isLetter(c) || (c >= '0' && c <= '9')) return (true);
            return (false);
        }

        //判断是否是数字
        public static Boolean isNumber(char c)
        {
            if (c >= '0' && c <= '9') return (true);
            return (false);
        }
    }
}
