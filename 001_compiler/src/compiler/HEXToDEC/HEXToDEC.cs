/*
 * Converts a hexadecimal digit string to its integer value. It reads from the rightmost digit,
 * multiplying each by a growing power of 16, so "1A" gives 10 + 1*16 = 26 and an empty string
 * gives 0.
 */
namespace n_HEXToDEC
{
    public static class HEXToDEC
    {
        public static int GetDecValue(string Const)
        {
            int Base = 1;
            int rst = 0;
            for (int i = Const.Length - 1; i >= 0; i--)
            {
                rst += HexToInteger(Const[i]) * Base;
                Base *= 16;
            }
            return rst;
        }

        //判断是否是基本数字
        private static bool isDecNumber(char c)
        {
            if (c >= '0' && c <= '9')
            {
                return true;
            }
            return false;
        }

        //转换为基本数字
        private static int HexToInteger(char c)
        {
            if (isDecNumber(c))
            {//基本数字
                return int.Parse(c.ToString());
            }
            if (c >= 'A' && c <= 'F')
            {
                return c - 'A' + 10;
            }
            if (c >= 'a' && c <= 'f')
            {
                return c - 'a' + 10;
            }
            // Characters outside 0-9, A-F and a-f map to -1.
            return -1;
        }
    }
}
