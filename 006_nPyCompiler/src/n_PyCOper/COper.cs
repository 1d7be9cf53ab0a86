/*
 * Loads the operator list from oper.lst, keeping each line's text before "<line>", and answers by
 * linear search whether a string is a listed operator; LoadFile must run before isExist.
 */
using System;
using System.Collections.Generic;

namespace n_PyCOper
{
    public static class COper
    {
        public static string[] COperList;

        public static void LoadFile()
        {
            string File = i_Compiler.Compiler.OpenCompileFile("compiler" + n_OS.OS.PATH_S + "oper.lst");
            File = File.Remove(File.IndexOf("\n<end>"));
            string[] Lines = File.Split('\n');

            COperList = new string[Lines.Length];

            for (int i = 0; i < Lines.Length; i++)
            {
                // A line without "<line>" makes IndexOf return -1, and Remove throws.
                COperList[i] = Lines[i].Remove(Lines[i].IndexOf("<line>"));
            }
        }

        public static bool isExist(string Oper)
        {
            for (int i = 0; i < COperList.Length; i++)
            {
                if (COperList[i] == Oper)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
