/*
 * Loads the keyword colouring table from c_english_UL.txt and looks words up in it. Lines starting
 * with "color " define colour classes, and every other line is a word assigned to the most recent
 * class. isKeyWord finds a word by linear search and returns its class number through Index, so
 * Init must run first.
 */
using System;
using System.Collections.Generic;

namespace n_PyKeyWord
{
    public static class KeyWord
    {
        private static int ColorWordListLength;
        private static string[] ColorWordList;
        private static int[] ColorList;

        private static int ColorTypeListLength;
        private static string[] ColorTypeList;

        public static void Init()
        {
            string SUB_FILE = "english_UL";

            string File = i_Compiler.Compiler.OpenCompileFile("py-compiler" + n_OS.OS.PATH_S + "c_" + SUB_FILE + ".txt");
            File = File.Remove(File.IndexOf("\n<end>"));
            string[] Lines = File.Split('\n');

            ColorWordListLength = 0;
            // Both lists are sized to the line count as an upper bound; the Length fields track
            // how many entries are filled.
            ColorWordList = new string[Lines.Length];
            ColorList = new int[Lines.Length];

            ColorTypeListLength = 0;
            ColorTypeList = new string[Lines.Length];

            for (int i = 0; i < Lines.Length; i++)
            {
                // Every line must contain "<<<<", or Remove throws on the -1 index.
                string Line = Lines[i].Remove(Lines[i].IndexOf("<<<<"));

                #region 如果这一行是颜色定义
                if (Line.StartsWith("color "))
                {
                    ColorTypeList[ColorTypeListLength] = Line.Remove(0, 6);
                    ColorTypeListLength++;

                    continue;
                }
                #endregion 如果这一行是颜色定义

                // ColorTypeListLength - 1 is the index of the latest colour line; a word that
                // comes before any colour line gets -1.
                ColorList[ColorWordListLength] = ColorTypeListLength - 1;
                ColorWordList[ColorWordListLength] = Line;
                ColorWordListLength++;
            }
        }


        public static bool isKeyWord(string name, ref int Index)
        {
            for (int i = 0; i < ColorWordListLength; i++)
            {
                if (name == ColorWordList[i])
                {
                    Index = ColorList[i];
                    return true;
                }
            }

            return false;
        }
    }
}
