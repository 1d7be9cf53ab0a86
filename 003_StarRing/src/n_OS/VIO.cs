/*
 * Static helpers that read and write UTF-8 text files and show messages. Every path first goes
 * through Local, which turns backslashes into the running platform's separator.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
namespace n_OS
{
    //文件读写 (paths may be written with '\' : they are read with this machine's separator)
    public static class VIO
    {
        public static void Init()
        {
        }
        static string Local(string path)
        {
            // For example "data\a.txt" becomes "data/a.txt" where '/' is the separator.
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }
        public static string OpenTextFile(string path)
        {
            return File.ReadAllText(Local(path), Encoding.UTF8);
        }
        public static void SaveTextFile(string path, string text)
        {
            // UTF8Encoding(false) writes no byte-order mark.
            File.WriteAllText(Local(path), text, new UTF8Encoding(false));
        }
        public static bool FileExists(string path)
        {
            return File.Exists(Local(path));
        }
        public static void Show(string m)
        {
            // With a message loop on this thread the text goes to a dialog box; without one it
            // goes to the console.
            if (Application.MessageLoop) {
                MessageBox.Show(m);
            }
            else {
                Console.WriteLine(m);
            }
        }
    }
}
