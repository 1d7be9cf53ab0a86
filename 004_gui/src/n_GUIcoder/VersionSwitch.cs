/*
 * Loads a table of module file renames once, then maps old library file names to current ones and
 * returns the full path under the module library. Init must run before Switch, because Switch
 * walks the table that Init builds.
 */
using System;
using n_OS;

namespace n_GUIcoder
{
    internal static class VersionSwitch
    {
        public static void Init()
        {
            // The file has one mapping per line, split on '\n', with comma-separated fields:
            // column 0 is the old name and column 1 the new one.
            string text = VIO.OpenTextFile(OS.ModuleLibPath + "versionswitch" + OS.PATH_S + "2017.10.8.txt");
            string[] lines = text.Trim(new char[]
            {
                '\n'
            }).Split(new char[]
            {
                '\n'
            });
            VersionSwitch.LibVersion = new string[lines.Length][];
            int i = 0;
            while (i < VersionSwitch.LibVersion.Length)
            {
                VersionSwitch.LibVersion[i] = lines[i].Split(new char[]
                {
                    ','
                });
                i++;
            }
        }

        /// <summary>
        /// First replaces every "valletix" substring with "group1", then uses the first row whose
        /// column 0 equals the result exactly. An unmatched name passes through unchanged, e.g.
        /// "x.txt" returns ModuleLibPath + "x.txt".
        /// </summary>
        public static string Switch(string FileName)
        {
            if (FileName.IndexOf("valletix") != -1)
            {
                FileName = FileName.Replace("valletix", "group1");
            }
            for (int i = 0; i < VersionSwitch.LibVersion.Length; i++)
            {
                if (FileName == VersionSwitch.LibVersion[i][0])
                {
                    FileName = VersionSwitch.LibVersion[i][1];
                    break;
                }
            }
            return (OS.ModuleLibPath + FileName);
        }

        private static string[][] LibVersion;
    }
}
