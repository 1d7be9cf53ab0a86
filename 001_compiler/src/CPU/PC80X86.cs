/*
 * Builds Windows executables with external tools. LoadFile must run first: it reads the
 * instruction-to-machine-code table and prepares the shared process settings that Assemble uses.
 * Assemble writes the source to result.asm, runs ml.exe and then link.exe in the PC80X86 folder,
 * and moves the resulting EXE next to the first source file.
 */
using System.Diagnostics;
using System.IO;
using n_Compiler;
using n_OS;

namespace n_PC80X86_Assembler {
    public static class PC80X86_Assembler {

        // 指令对应的机器码集合
        private static string[][] HEXList;

        // 汇编进程启动信息
        static ProcessStartInfo Info;

        // 加载亚编译信息
        public static void LoadFile() {
            // 打开机器码列表
            string Source = i_Compiler.Compiler.OpenCompileFile("compiler" + OS.PATH_S + "CPU" + OS.PATH_S + "PC80X86" + OS.PATH_S + "hexcode.lst");
            // Cuts the text at the "\n<end>" marker; if the marker is absent, IndexOf returns -1
            // and Remove throws.
            Source = Source.Remove(Source.IndexOf("\n<end>"));
            string[] HexCode = Source.Split('\n');

            // 生成机器码生成"指令/机器码"集合
            HEXList = new string[HexCode.Length][];
            for (int i = 0; i < HexCode.Length; i++) {
                // Each line keeps the text before "<<<<" and splits it on backslashes, so
                // "a\b<<<<x" becomes ["a","b"].
                HEXList[i] = HexCode[i].Remove(HexCode[i].IndexOf("<<<<")).Split('\\');
            }

            Info = new ProcessStartInfo();
            Info.WindowStyle = ProcessWindowStyle.Hidden;
            Info.WorkingDirectory = OS.SystemRoot + "compiler" + OS.PATH_S + "CPU" + OS.PATH_S + "PC80X86";
        }

        public static string Assemble(string Source, int Index) {

            Compiler.CompilingStep(9);
            Compiler.CompilingStep(10);
            File.WriteAllText(Info.WorkingDirectory + OS.PATH_S + "result.asm", Source);
            Info.FileName = "ml.exe";
            Info.Arguments = "/c /coff result.asm";
            Process Pro = Process.Start(Info);
            // Waits until the assembler exits so result.obj exists before linking.
            while (!Pro.HasExited) { }

            Info.FileName = "link.exe";
            Info.Arguments = "/subsystem:windows result.obj";
            Pro = Process.Start(Info);
            while (!Pro.HasExited) { }

            //EXE文件放在源文件旁边, 与源文件同名
            string ExeFileName = Path.ChangeExtension(n_UseFileList.UseFileList.GetPath(0), ".exe");
            if (!File.Exists(OS.SystemRoot + "compiler" + OS.PATH_S + "CPU" + OS.PATH_S + "PC80X86" + OS.PATH_S + "result.exe")) {
                n_ET.ET.ShowError("汇编出错! 未生成EXE文件");
                return null;
            }
            // Deletes the old EXE first because File.Move throws if the destination already
            // exists.
            File.Delete(ExeFileName);
            File.Move(OS.SystemRoot + "compiler" + OS.PATH_S + "CPU" + OS.PATH_S + "PC80X86" + OS.PATH_S + "result.exe", ExeFileName);

            return null;
        }
    }
}
