/*
 * Converts constant text into upper-case hex of two or four digits. The text can be binary (suffix
 * b), hexadecimal (suffix h) or decimal, and a decimal may be a two-operand expression.
 * GetByteValue and GetDoubleValue are the entry points. They store the caller's line in ErrorLine,
 * which the private converters then use in their messages. Invalid text yields a zero value after
 * the message.
 */
using n_ET;
using n_OS;

namespace n_Number
{
    public static class Number
    {
        //当前处理的行数
        private static int ErrorLine = 0;

        //返回常量字符串的单字节表示,转换为十六进制数,并返回其字节型表示
        //CLine 处理的当前行
        public static string GetByteValue(string Const, int CLine)
        {
            ErrorLine = CLine;
            Const = ToHEX(Const);
            // Only a two-digit result fits in a byte: "300" becomes 012C, is rejected, and gives
            // 00.
            if (Const.Length != 2)
            {
                VIO.Show("EEE " + Const);
                ET.WriteLineError(0, ErrorLine, "常量应为字节型: " + Const);
                return "00";
            }
            return Const;
        }

        //返回常量字符串的双字节表示,转换为十六进制数,并返回其字节型表示
        //CLine 处理的当前行
        public static string GetDoubleValue(string Const, int CLine)
        {
            ErrorLine = CLine;
            Const = ToHEX(Const);
            // ToHEX returns only two or four digits, so widening the two-digit case with a leading
            // 00 makes every result four digits.
            if (Const.Length == 2)
            {
                return "00" + Const;
            }
            return Const;
        }

        //转换为HEX,80C51支持十进制、十六进制和二进制数
        private static string ToHEX(string Const)
        {
            string rst = "";
            // The last character decides the base; text without a b or h suffix, including
            // expressions, is treated as decimal.
            if (Const.EndsWith("b") || Const.EndsWith("B"))
            {//二进制
                rst = BINToHEX(Const);
            }
            else if (Const.EndsWith("h") || Const.EndsWith("H"))
            {//十六进制
                rst = HEXToHEX(Const);
            }
            else
            {
                rst = DECToHEX(Const);
            }

            // Converters return an empty string (hex "0h" after zero stripping), one to five
            // digits, or "0" after an error. These steps normalise that to two or four digits, so
            // A becomes 0A and 12C becomes 012C.
            if (rst.Length == 0)
            {
                rst = "00";
            }
            if (rst.Length == 1 || rst.Length == 3)
            {
                rst = "0" + rst;
            }
            // Five or more digits exceed 16 bits; decimal 99999, for example, passes DECToHEX as
            // 1869F and is rejected here.
            if (rst.Length > 4)
            {
                ET.WriteLineError(0, ErrorLine, "常量过大: " + Const);
                return "00";
            }
            return rst;
        }

        //十进制数字转换为16进制数字，并检查后缀和范围，
        //能够进行两个数的加减乘除求余
        private static string DECToHEX(string Const)
        {
            //两个数的加减乘除求余运算
            string[] rst;
            int Const1;
            int Const2;
            int rr;
            string[] rst2;
            try
            {
            // Only the first operator found is applied, checked in the order +, -, *, |, %, where
            // | means integer division. A trailing %m on the second operand takes the result
            // modulo m, so "10+7%4" gives 17 % 4 = 1.
            if (Const.IndexOf("+") != -1)
            {
                rst = Const.Split('+');
                Const1 = int.Parse(rst[0]);
                Const2 = 0;
                rr = -1;
                if (rst[1].IndexOf("%") != -1)
                {
                    rst2 = rst[1].Split('%');
                    Const2 = int.Parse(rst2[0]);
                    rr = int.Parse(rst2[1]);
                }
                else
                {
                    Const2 = int.Parse(rst[1]);
                }
                int ru = Const1 + Const2;
                if (rr != -1)
                {
                    ru %= rr;
                }
                Const = ru.ToString();
            }
            else if (Const.IndexOf("-") != -1)
            {
                rst = Const.Split('-');
                Const1 = int.Parse(rst[0]);
                Const2 = 0;
                rr = -1;
                if (rst[1].IndexOf("%") != -1)
                {
                    rst2 = rst[1].Split('%');
                    Const2 = int.Parse(rst2[0]);
                    rr = int.Parse(rst2[1]);
                }
                else
                {
                    Const2 = int.Parse(rst[1]);
                }
                int ru = Const1 - Const2;
                if (rr != -1)
                {
                    ru %= rr;
                }
                Const = ru.ToString();
            }
            else if (Const.IndexOf("*") != -1)
            {
                rst = Const.Split('*');
                Const1 = int.Parse(rst[0]);
                Const2 = 0;
                rr = -1;
                if (rst[1].IndexOf("%") != -1)
                {
                    rst2 = rst[1].Split('%');
                    Const2 = int.Parse(rst2[0]);
                    rr = int.Parse(rst2[1]);
                }
                else
                {
                    Const2 = int.Parse(rst[1]);
                }
                int ru = Const1 * Const2;
                if (rr != -1)
                {
                    ru %= rr;
                }
                Const = ru.ToString();
            }
            else if (Const.IndexOf("|") != -1)
            {
                rst = Const.Split('|');
                Const1 = int.Parse(rst[0]);
                Const2 = 0;
                rr = -1;
                if (rst[1].IndexOf("%") != -1)
                {
                    rst2 = rst[1].Split('%');
                    Const2 = int.Parse(rst2[0]);
                    rr = int.Parse(rst2[1]);
                }
                else
                {
                    Const2 = int.Parse(rst[1]);
                }
                int ru = Const1 / Const2;
                if (rr != -1)
                {
                    ru %= rr;
                }
                Const = ru.ToString();
            }
            else if (Const.IndexOf("%") != -1)
            {
                rst = Const.Split('%');
                Const1 = int.Parse(rst[0]);
                Const2 = 0;
                rr = -1;
                if (rst[1].IndexOf("%") != -1)
                {
                    rst2 = rst[1].Split('%');
                    Const2 = int.Parse(rst2[0]);
                    rr = int.Parse(rst2[1]);
                }
                else
                {
                    Const2 = int.Parse(rst[1]);
                }
                int ru = Const1 % Const2;
                if (rr != -1)
                {
                    ru %= rr;
                }
                Const = ru.ToString();
            }
            }
            catch (System.Exception)
            {
                ET.WriteLineError(0, ErrorLine, "常量表达式无效: " + Const);
                return "0";
            }
            //在没有运算符的情况下，其结果等于const本身.
            if (Const.Length > 5)//DEC.max=65535,超过5位
            {
                ET.WriteLineError(0, ErrorLine, "数字过大: " + Const);
                return "0";
            }
            // A negative result such as 3-5 = -2 fails here on its minus sign.
            for (int i = 0; i < Const.Length; i++)
            {
                if (Const[i] < '0' || Const[i] > '9')
                {
                    ET.WriteLineError(0, ErrorLine, "十进制数字中不能包含非数字符号: " + Const);
                    return "0";
                }
            }
            string result = "";
            int Number = int.Parse(Const);
            // Repeated division by 16 builds the digits from the right: 300 gives C, then 2, then
            // 1, so 12C.
            do
            {
                result = SwitchToHEX(Number % 16) + result;
                Number = Number / 16;
            } while (Number != 0);

            return result;
        }

        //十六进制，末尾放置一个‘h’字符，并检查其他字符
        private static string HEXToHEX(string Const)
        {
            // Up to six digits plus the suffix pass this check; after leading zeros are removed,
            // ToHEX still rejects more than four.
            if (Const.Length > 7)//最多4位数字+h
            {//HEX.MAX==FFFFh
                ET.WriteLineError(0, ErrorLine, "十六进制数字过大: " + Const);
                return "0";
            }
            for (int i = 0; i < Const.Length - 1; i++)//检查除去h的其他字符
            {
                if (!isHexNumber(Const[i]))
                {
                    ET.WriteLineError(0, ErrorLine, "十六进制数字中不能包含无效符号: " + Const);
                    return "0";
                }
            }
            // The suffix is dropped and leading zeros stripped, so 00ffh becomes FF and 0h becomes
            // an empty string.
            Const = Const.Remove(Const.Length - 1, 1);
            //删除字符串开头的零
            while (Const.StartsWith("0"))
            {
                Const = Const.Remove(0, 1);
            }
            return Const.ToUpper();
        }

        //二进制数字转换为十六进制数字，并检查后缀和范围
        private static string BINToHEX(string Const)
        {
            // At most sixteen binary digits plus the suffix are accepted, which keeps the value
            // within 65535.
            if (Const.Length > 17)//BIN.max=65535 65536b & 0xFFFF
            {
                ET.WriteLineError(0, ErrorLine, "二进制数字过大: " + Const);
                return "0";
            }
            for (int i = 0; i < Const.Length - 1; i++)//检查除去b的其他字符
            {
                if (Const[i] != '0' && Const[i] != '1')
                {
                    ET.WriteLineError(0, ErrorLine, "二进制数字中不能包含无效数字符号: " + Const);
                    return "0";
                }
            }
            int Number = 0;
            int Base = 1;
            // Digits are weighted from the one before the suffix leftwards, so 1010b gives 8 + 2 =
            // 10, which becomes the hex digit A.
            for (int i = Const.Length - 2; i >= 0; i--)
            {
                Number += (Const[i] - '0') * Base;
                Base *= 2;
            }
            string rst = "";
            do
            {//除16取余
                rst = SwitchToHEX(Number % 16) + rst;//添加到左边
                Number /= 16;
            } while (Number != 0);
            return rst;
        }

        //转换为十六进制数
        private static string SwitchToHEX(int n)
        {
            // Both callers pass the remainder modulo 16 of a non-negative number, so only 0 to 15
            // reach the lookup.
            if (n > 15)
            {
                ET.ShowError("系统错误: 数字大于15: " + n);
                return "0";
            }
            string rst = "0123456789ABCDEF";
            return rst[n].ToString();
        }

        //判断是否是16进制数字
        private static bool isHexNumber(char c)
        {
            if (c >= '0' && c <= '9' || c >= 'a' && c <= 'f' || c >= 'A' && c <= 'F')
            {
                return true;
            }
            return false;
        }
    }
}
