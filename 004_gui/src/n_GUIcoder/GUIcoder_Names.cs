/*
 * Naming helpers for the coder. They wrap a name as a system define, look up a typed element in a
 * file object, build a file name from the modules on one chip, and turn text into pinyin with each
 * word after the first capitalised. The class also carries a few shared coder flags.
 */
using System;
using n_MyFileObject;
using n_MyObject;
using n_MyObjectList;

namespace n_GUIcoder
{
    public static partial class GUIcoder
    {
        /// <summary>
        /// Wraps the name in dollar signs, e.g. "ABC" becomes "$ABC$".
        /// </summary>
        public static string GetSysDefine(string s)
        {
            return "$" + s + "$";
        }

        /// <summary>
        /// Returns true on the first row whose column 1 starts with Type and whose column 2 equals
        /// Name exactly. It returns false when ElementList is empty.
        /// </summary>
        public static bool Contain(MyFileObject m, string Type, string Name)
        {
            for (int i = 0; i < m.ElementList.Length; i++)
            {
                if (m.ElementList[i][1].StartsWith(Type) && m.ElementList[i][2] == Name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Joins names of the MyFileObject modules on the given chip, each followed by "_", e.g. A
        /// and B give "A_B_". A control module adds the part of its ImageName before the first '-',
        /// or nothing if there is no hyphen; it still counts and still adds its "_". After the
        /// sixth name the loop breaks before adding "_", so a long list ends without an underscore.
        /// </summary>
        public static string GetUserFileName(int ChipIndex, MyObjectList myModuleList)
        {
            string result = "";
            int num = 0;
            foreach (MyObject val in myModuleList)
            {
                if (val.ChipIndex != ChipIndex || !(val is MyFileObject))
                {
                    continue;
                }

                MyFileObject val2 = (MyFileObject)val;
                if (val2 != null && val2.isControlModule)
                {
                    string imageName = val2.ImageName;
                    if (imageName.IndexOf("-") != -1)
                    {
                        string[] array = imageName.Split(new char[] { '-' });
                        result += array[0];
                    }
                }
                else
                {
                    result += val2.Name;
                }
                num++;
                if (num > 5)
                {
                    break;
                }
                result += "_";
            }
            return result;
        }

        /// <summary>
        /// After the NPinyin conversion, each space that has a character after it is dropped, and
        /// that character is lowered by 32 (the code of ' '). For ASCII lowercase letters this
        /// gives the uppercase letter, so "ni hao" becomes "niHao". An underscore after a space is
        /// kept unchanged, and a trailing space is kept.
        /// </summary>
        public static string GetPinYin(string mes)
        {
            mes = (NPinyin.Pinyin.GetPinyin(mes));
            string text = "";
            for (int i = 0; i < mes.Length; i++)
            {
                if (mes[i] == ' ' && i < mes.Length - 1)
                {
                    i++;
                    if (mes[i] != '_')
                    {
                        text += (char)(mes[i] - ' ');
                    }
                    else
                    {
                        text += mes[i];
                    }
                }
                else
                {
                    text += mes[i];
                }
            }
            return text;
        }

        public static bool isMakerLib = false;

        public static bool SaveProgram = false;

        public static bool AutoMove = false;

        public static bool CodePython = false;

        private enum OS_Type
        {
            NONE,
            DRIVER,
            DRIVER_TASK
        }
    }
}
