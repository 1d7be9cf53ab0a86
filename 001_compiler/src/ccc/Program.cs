/*
 * Command-line entry that compiles one source file and writes one output file per chip next to it.
 * Main joins all arguments with spaces into the path, so an unquoted path containing spaces still
 * works, then passes its full path to Build and uses the result as the exit code. Build
 * initializes the OS layer and compiler file loading, compiles, and on any error prints the error
 * list and returns 1.
 */
using System;
using System.IO;
using n_Config;
using n_ET;
namespace ccc
{
    class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine("Hello World!");
            // Waits for a key only on an interactive console, so piped or scripted runs do not
            // block.
            if(!Console.IsInputRedirected)
            {
                Console.Write("Press any key to continue . . . ");
                Console.ReadKey(true);
            }
            string SourceFile=null;
            if(args!=null&&args.Length>0)
            {
                string fPath="";
                for(int i=0;i<args.Length;i++)
                {
                    fPath+=" "+args[i];
                }
                SourceFile=fPath.Trim(' ');
            }
            if(SourceFile==null)
            {
                Console.WriteLine("usage: ccc <source file>");
                return;
            }
            Environment.ExitCode=Build(Path.GetFullPath(SourceFile));
        }

        //编译源文件, 像 CThread.Compile 一样保存每个芯片的目标文件
        static int Build(string PathAndName)
        {
            n_OS.OS.Init();
            n_Compiler.Compiler.FileLoadInit();
            string[] HEXFileList=n_Compiler.Compiler.Compile(PathAndName,0);
            if(ET.isErrors()||HEXFileList==null)
            {
                Console.WriteLine(ET.Show());
                n_Compiler.Compiler.Close();
                return 1;
            }
            string filePath=Path.GetDirectoryName(PathAndName)+Path.DirectorySeparatorChar;
            string AppName=Path.GetFileNameWithoutExtension(PathAndName);
            for(int i=0;i<HEXFileList.Length;i++)
            {
                // Set first, because GetCPU and GetChipName read the current chip.
                Config.SetChipIndex(i);
                if(HEXFileList[i]==null) continue;
                string ext=Config.GetCPU()=="VM"?".vex":".hex";
                // For "/p/app.c" with one chip this gives "/p/app.hex"; with several chips the
                // chip name is inserted between "/p/app" and the extension.
                string targetFile=filePath+AppName+(HEXFileList.Length==1?"":Config.GetChipName())+ext;
                if(Config.GetCPU()=="VM")
                {
                    using(FileStream file=File.Create(targetFile))
                    {
                        // The VM case writes the bytes held in Decode.ByteCodeList, BCLength of
                        // them, rather than the text in HEXFileList.
                        file.Write(n_Decode.Decode.ByteCodeList,0,n_Decode.Decode.BCLength);
                    }
                }
                else
                {
                    n_OS.VIO.SaveTextFile(targetFile,HEXFileList[i]);
                }
                Console.WriteLine(targetFile);
            }
            n_Compiler.Compiler.Close();
            return 0;
        }
    }
}
