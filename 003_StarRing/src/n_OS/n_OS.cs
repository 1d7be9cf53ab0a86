/*
 * Sets process-wide paths and the current user from the executable's folder and a config file.
 * Init must run before these fields are read, and DefaultUser must be set before Init to override
 * the config.
 */
using System;
namespace n_OS
{
    public static class OS
    {
        public const string USER_linkboy = "linkboy";

        public static string SystemPrePath;
        public static string SystemRoot;
        public static string ModuleLibPath;
        public static string CompileRoot;
        public static string PATH_S;
        public static char PATH_SC;
        public static string USER;
        public static string LinkboyFile;

        public static string DefaultUser=null;
        public static string DefaultUserFile=null;

        public static void Init()
        {
            PATH_SC = System.IO.Path.DirectorySeparatorChar;
            PATH_S = PATH_SC.ToString();
            SystemRoot = AppDomain.CurrentDomain.BaseDirectory;
            // Drops the trailing separator, then finds the one before it: for a base of C:\a\b\
            // the index is 4, so SystemPrePath becomes C:\a\, the parent folder.
            int lastSeparator = SystemRoot.Remove(SystemRoot.Length - 1).LastIndexOf(PATH_SC);
            SystemPrePath = SystemRoot.Remove(lastSeparator + 1);

            VIO.Init();
            ModuleLibPath = SystemRoot + "Lib" + PATH_S;
            CompileRoot = SystemRoot;
            // Only the first line counts, split on single spaces; unless DefaultUser is set, item
            // 0 becomes USER and item 1 LinkboyFile.
            string[] configItems = VIO.OpenTextFile(SystemRoot + "Resource" + PATH_S + "config.txt").Split('\n')[0].Split(' ');
            if (DefaultUser == null)
            {
                USER = configItems[0];
                LinkboyFile = configItems[1];
            }
            else
            {
                USER = DefaultUser;
                LinkboyFile = DefaultUserFile;
            }
        }
    }
}
