/*
 * Turns a constant token into its value as decimal text, plus the type or candidate list that
 * Operation later narrows. GetValue handles true and false, then strips an optional trailing "s",
 * then parses the token as a quoted character, 0x hex, 0b binary or decimal (with a point for
 * fixed-point). Each private parser reports problems through ET.WriteParseError at the token index
 * saved in ErrorIndex and returns 0, so the caller still receives a value. The candidate type
 * comes from the smallest width that holds the value.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace n_PyConstString
{
    public static class ConstString
    {
        /// <summary>
        /// Set at the start of every GetValue call, so that the private parsers can report at the
        /// current token without taking it as a parameter.
        /// </summary>
        private static int ErrorIndex;

        public static string GetValue(ref string Type, string Const, int Index)
        {
            ErrorIndex = Index;

            if (Const == "true")
            {
                Type = "bool";
                return "1";
            }
            else if (Const == "false")
            {
                Type = "bool";
                return "0";
            }
            else
            {
                long temp_value = 0;
                bool isL = false;

                // A trailing "s" forces the type "uint32,int32" below, whatever the value, e.g.
                // "5s" gives "5" typed "uint32,int32".
                if (Const.EndsWith("s"))
                {
                    Const = Const.Remove(Const.Length - 1);
                    isL = true;
                }

                #region 取数值表达式值
                if (Const.StartsWith("\'") && Const.EndsWith("\'"))
                {
                    temp_value = SwitchChar(Const);
                }
                else if (Const.StartsWith("0x") || Const.StartsWith("0X"))
                {
                    temp_value = SwitchHex(Const);
                }
                else if (Const.StartsWith("0b") || Const.StartsWith("0B"))
                {
                    temp_value = SwitchBin(Const);
                }
                else
                {
                    temp_value = SwitchDec(Const);
                }
                #endregion 取数值表达式值

                #region 取数值类型
                // For example, 200 gives "uint8,int16", and 1 gives "uint8,int8" with ",bit"
                // appended below.
                string uType = "uint" + GetUnsignedWidth(temp_value);
                string sType = "int" + GetSignedWidth(temp_value);

                Type = uType + "," + sType;

                if (temp_value == 0 || temp_value == 1)
                {
                    Type += ",bit";
                }

                if(isL)
                {
                    Type = "uint32,int32";
                }
                #endregion 取数值类型
                return temp_value.ToString();
            }
        }

        /// <summary>
        /// Only the first character is checked, so Const must be non-empty.
        /// </summary>
        public static bool isValue(string Const)
        {
            if ((Const[0] >= '0' && Const[0] <= '9') || Const.StartsWith("\'"))
            {
                return true;
            }

            if (Const == "true" || Const == "false")
            {
                return true;
            }

            return false;
        }

        #region 解析数值表达式值
        private static long SwitchChar(string Const)
        {
            // Strips the surrounding quotes; the four escapes listed below are the only
            // multi-character bodies that are accepted.
            Const = Const.Substring(1, Const.Length - 2);

            //转义字符返回ASCII码
            if (Const == "\\r")
            {
                return 0x0d;
            }
            if (Const == "\\n")
            {
                return 0x0a;
            }
            if (Const == "\\t")
            {
                return 0x09;
            }
            if (Const == "\\\\")
            {
                return 0x5c;
            }

            if (Const.Length != 1)
            {
                n_PyET.ET.WriteParseError(ErrorIndex, "字符常量的有效字符数只能是1个: " + Const);
                return 0;
            }

            long temp_value = (long)Const[0];

            // A character at or above 128 is encoded as GBK, and its first two bytes are combined
            // high byte first, as bt[0] * 256 + bt[1].
            if (temp_value >= 128)
            {
                byte[] bt = System.Text.Encoding.GetEncoding("GBK").GetBytes(Const);

                temp_value = bt[0] * 256 + bt[1];
            }

            return temp_value;
        }

        private static long SwitchHex(string Const)
        {
            // Underscores only separate digits: "0x12_34" becomes "0x1234", whose length 6 passes,
            // and whose value comes out as 4660.
            Const = string.Join("", Const.Split('_'));

            if (Const.Length != 4 && Const.Length != 6 && Const.Length != 8 && Const.Length != 10)
            {
                n_PyET.ET.WriteParseError(ErrorIndex, "十六进制常量的数值符号数目要求为: 2, 4, 6, 8");
                return 0;
            }

            Const = Const.Remove(0, 2);

            for (int i = 0; i < Const.Length; i++)
            {
                if (!isHexNumber(Const[i]))
                {
                    n_PyET.ET.WriteParseError(ErrorIndex, "十六进制常量中不能有非数值符号");
                    return 0;
                }
            }

            if (Const.Length > 8)
            {
                n_PyET.ET.WriteParseError(ErrorIndex, "十六进制常量的数值已经超出最大范围");
                return 0;
            }

            long temp_value = 0;
            long base_n = 1;

            for (int i = Const.Length - 1; i >= 0; i--)
            {
                temp_value += HexToInteger(Const[i]) * base_n;

                base_n *= 0x10;
            }

            return temp_value;
        }

        private static long SwitchBin(string Const)
        {
            Const = string.Join("", Const.Split('_'));

            // The lengths count the "0b" prefix, so 8, 16, 24 or 32 binary digits are required;
            // "0b0000_0101" gives 5.
            if (Const.Length != 8 + 2 && Const.Length != 16 + 2 && Const.Length != 24 + 2 && Const.Length != 32 + 2)
            {
                n_PyET.ET.WriteParseError(ErrorIndex, "二进制常量的数值符号数目要求为: 8, 16, 24, 32");
                return 0;
            }

            Const = Const.Remove(0, 2);

            for (int i = 0; i < Const.Length; i++)
            {
                if (Const[i] != '0' && Const[i] != '1')
                {
                    n_PyET.ET.WriteParseError(ErrorIndex, "二进制常量的数值符号只能为 0 或 1");
                    return 0;
                }
            }

            if (Const.Length > 32)
            {
                n_PyET.ET.WriteParseError(ErrorIndex, "二进制常量的数值已经超出最大范围");
                return 0;
            }

            long temp_value = 0;
            long base_n = 1;

            for (int i = Const.Length - 1; i >= 0; i--)
            {
                temp_value += (Const[i] - 0x30) * base_n;

                base_n *= 2;
            }

            return temp_value;
        }

        private static long SwitchDec(string Const)
        {
            // At most 10 characters, decimal point included; "9999999999" still fits a long and is
            // typed "uint64,int64".
            if (Const.Length > 10)
            {
                n_PyET.ET.WriteParseError(ErrorIndex, "数值过大: " + Const);
                return 0;
            }

            int passPoint = 0;

            for (int i = 0; i < Const.Length; i++)
            {
                if (Const[i] == '.')
                {
                    passPoint++;

                    continue;
                }

                if (!isDecNumber(Const[i]))
                {
                    n_PyET.ET.WriteParseError(ErrorIndex, "十进制常量中不能有非数字符号: " + Const);
                    return 0;
                }
            }

            if (passPoint > 1)
            {
                n_PyET.ET.WriteParseError(ErrorIndex, "小数点只能有一个: " + Const);
                return 0;
            }
            
            if (passPoint != 0)
            {
                // Fixed point keeps three decimals, and the uint cast truncates the rest. For
                // example, "1.5" becomes 1500, then 1500 | 0x40000000, which is 1073743324 and is
                // typed "uint32,int32".
                float fixedValue = float.Parse(Const) * 1000;
                // Scaled values that would reach bit 30 are rejected, so the OR below never merges
                // with the value.
                if (fixedValue >= 0x40000000)
                {
                    n_PyET.ET.WriteParseError(ErrorIndex, "数值过大: " + Const);
                    return 0;
                }
                return checked((uint)fixedValue) | 0x40000000; //XX.XXX
            }

            return long.Parse(Const);
        }
        #endregion 解析数值表达式值

        private static int GetSignedWidth(long n)
        {
            if (n <= 127) return 8;
            if (n <= 32767) return 16;
            if (n <= 2147483647) return 32;
            return 64;
        }

        private static int GetUnsignedWidth(long n)
        {
            if (n <= 255) return 8;
            if (n <= 65535) return 16;
            if (n <= 4294967295) return 32;
            return 64;
        }

        #region 字符判定
        private static bool isDecNumber(char c)
        {
            if (c >= '0' && c <= '9')
            {
                return true;
            }
            
            return false;
        }

        private static bool isHexNumber(char c)
        {
            if (c >= '0' && c <= '9' || c >= 'a' && c <= 'f' || c >= 'A' && c <= 'F')
            {
                return true;
            }
            
            return false;
        }
        #endregion 字符判定

        /// <summary>
        /// Returns -1 for a non-hex character; SwitchHex validates every digit before calling it.
        /// </summary>
        private static int HexToInteger(char c)
        {
            if (isDecNumber(c))
            {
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

            return -1;
        }
    }
}
