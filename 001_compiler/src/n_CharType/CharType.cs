/*
 * Character classification: letters are ASCII letters, '_', '#', '$' and any char above 127.
 * Digits are '0' to '9', and isLetterOrNumber accepts either.
 */
namespace n_CharType
{
    public static class CharType
    {
        public static bool isLetter(char c)
        {
            // Every UTF-16 code unit above 127 counts as a letter, each half of a surrogate pair
            // included, so any non-ASCII identifier character passes.
            if ((c >= 'a' && c <= 'z')
               || (c >= 'A' && c <= 'Z')
               || (c == '_' || c == '#' || c == '$')
               || (c > 127)
                )
                return true;
            else
                return false;
        }
        //------------
        public static bool isLetterOrNumber(char c)
        {
            if (isLetter(c) || (c >= '0' && c <= '9'))
                return true;
            else return false;
        }
        //--------
        public static bool isNumber(char c)
        {
            if (c >= '0' && c <= '9')
                return true;
            else return false;
        }
    }//class
}//namespace
