/*
 * Sends the compiler's file reads, existence checks and messages to n_OS.VIO. Compile files
 * resolve against OS.CompileRoot, while include and program files use the path as given.
 */
namespace i_Compiler
{
    public static  class  Compiler
    {
        public static string OpenCompileFile(string FileName)
        {
            // Until OS.Init sets CompileRoot, the null prefix leaves FileName unchanged.
            return n_OS.VIO.OpenTextFile(n_OS.OS.CompileRoot+FileName);
        }
        public static string OpenIncludeFile(string Path)
        {
            return n_OS.VIO.OpenTextFile(Path);
        }
       public static  string OpenProgFile( string Path)
        {
            return n_OS.VIO.OpenTextFile(Path);
        }
        public static bool FileExists(string Path)
        {
            return n_OS.VIO.FileExists(Path);
        }
        public static void Show(string m)
        {
            n_OS.VIO.Show(m);
        }
    }
}
