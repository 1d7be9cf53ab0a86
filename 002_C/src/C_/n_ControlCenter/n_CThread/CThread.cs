using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;
using System.Threading;

using n_Decode;
using n_ET;
using n_Compiler;
using n_GUIcoder;
using n_Config;
using n_OS;
using n_MainSystemData;
using n_VM;
using n_TargetFile;
using n_AVRdude;
using n_ControlCenter;

namespace n_ControlCenter.n_CThread{
    /// <summary>
    /// Runs compile and check on a worker thread; results go back through Command, which the UI
    /// timer Th turns into delegate calls on the UI thread.
    /// </summary>
    static public class CThread{
        //      常量
        const int WAIT       = 0;
        const int SHOW_ERROR = 1;
        const int CLOSE_ERROR= 2;
        const int SHOW_PY_ERROR= 3;
        //      委托
        public delegate void deleHiddError();
        public delegate void deleShowError(bool d);
        static public deleShowError  D_ShowError;
        static public deleHiddError  D_HiddError;
        //      运行标记
        public enum RunType {Wait , Compiling , Check}
        static public RunType runType;
        //      变量
        static int Command;
        static System.Windows.Forms.Timer Th;
    
        //      通信变量
        static Thread       RecordT;
        static ProcessStartInfo Info;
        static Process          Proc;
    
        static public void Init(){
            Info = new ProcessStartInfo();
            Info.WindowStyle = ProcessWindowStyle.Normal;
            Info.WorkingDirectory = OS.SystemRoot;
            Info.FileName = "remo-base.exe";

            Command = WAIT;

            Th = new System.Windows.Forms.Timer();
            Th.Interval = 100;
            Th.Tick += new System.EventHandler(Th_Tick);
            Th.Enabled = true;
            
            runType = RunType.Wait ;
                
            // A new Thread is a foreground thread by default, so Close must abort it or the
            // process keeps running.
            RecordT = new Thread(new ThreadStart(RecordThread));
            RecordT.Priority = ThreadPriority.Normal;
            RecordT.Start();
        }
    
        static public void Close(){
            if (RecordT != null && RecordT.IsAlive)
                RecordT.Abort();
        }
    
        static void Th_Tick(Object sender, EventArgs e) {
            if (Command == WAIT) return;
            if (Command == SHOW_ERROR) {
                // Reset before the delegate call so a command the worker sets during the call is
                // not overwritten.
                Command = WAIT;
                if (D_ShowError != null) D_ShowError(true);
            }   
            else if (Command == SHOW_PY_ERROR) {
                Command = WAIT;
                if (D_ShowError != null) D_ShowError(false);
            }
            else if (Command == CLOSE_ERROR) {
                Command = WAIT;
                if (D_HiddError != null) D_HiddError();
            }   
            else Command = WAIT;
        }
    
        //      运行程序
        static void RecordThread() {
            while (true) {
                // Polls every 100 ms; ControlCenter sets runType from the UI thread to hand over a
                // job.
                while (runType == RunType.Wait) {
                    Thread.Sleep(100);
                }

                if (runType == RunType.Compiling) {
                    try {
                        Compile(SystemData.CreateHEXFile);
                    }catch (Exception e) {
                        MessageBox.Show(e.ToString());
                    }
                }
                else if (runType == RunType.Check) {
                    try {
                        Check();
                    }catch (Exception e) {
                        MessageBox.Show(e.ToString());
                    }
                }
                // Returns to Wait whether the job succeeded or threw; ControlCenter.TimerTick
                // waits for this.
                runType = RunType.Wait;
            }
        }
    
        /// <summary>
        /// False selects the Python compiler, whose result has no downloadable target.
        /// </summary>
        static public bool DefaultL = true;
        //python程序的编译结果 (没有可下载的目标文件)
        static public string PyList;

        //      编译
        static public void Compile(bool HEXFile) {
            string filePath  = G.ccode.FilePath;
            string AppName   = G.ccode.FileName;
            string pathAndName   = G.ccode.PathAndName;

            if(!DefaultL) {
                string list;
                list = n_PyCompiler.Compiler.Compile(pathAndName);
                PyList = list;
                // Cleared so a later download cannot pick up targets from an earlier build.
                TargetFile.TargetFileList = null;
                if(n_PyET.ET.isErrors()) {
                    Command = SHOW_PY_ERROR;
                }
                else {
                    Command = CLOSE_ERROR;
                }
                return;
            }

            string[] HEXFileList;
            HEXFileList = Compiler.Compile(pathAndName , SystemData.OptimizeFlag);
            if (!ET.isErrors()) {
                string[] TargetFileList = new string[HEXFileList.Length];
                for (int i = 0; i < HEXFileList.Length; i++) {
                    Config.SetChipIndex(i);
                    string ext;
                    if (Config.GetCPU() == "VM") ext = ".vex"; else {
                        if (Config.GetCPU() == "PC80X86") ext = ".exe"; else ext = ".hex";
                    }
                    // One chip gives AppName plus ext; with several chips, each chip's name is
                    // inserted before the extension.
                    string targetFile = filePath + AppName + (HEXFileList.Length == 1 ? "" : Config.GetChipName()) + ext;
                    TargetFileList[i] = targetFile;

                    if (Config.GetCPU() == "VM" && !ControlCenter.SetSimMode) {
                        // FileMode.Truncate throws if the file is missing, so the file is created
                        // first.
                        FileStream file  = File.Open(targetFile , FileMode.OpenOrCreate);
                        file.Close();
                        Thread.Sleep(100);
                        file  = File.Open(targetFile , FileMode.Truncate);
                        file.Write(Decode.ByteCodeList , 0 , Decode.BCLength);
                        file.Close();

                        string warnning = "是否调用虚拟机运行这个程序?\n如果现在不启动的话, 您也可以稍后双击 vex 文件直接运行.";
                        if(GUIcoder.isClientProgram && MessageBox.Show(warnning, "启动虚拟机", MessageBoxButtons.YesNo) == DialogResult.Yes) {
                            Info.Arguments = "\"" + targetFile + "\"";
                            Proc = System.Diagnostics.Process.Start(Info);
                            if(Proc == null)    MessageBox.Show("启动失败");
                        }
                    }

                    // A null HEX entry still keeps its target name in the list, but no file is
                    // written for it.
                    if(HEXFileList[i] == null)  continue;
                    bool isMega644 = false;// 1.7的功能
                    if (((AVRdude.BoardType != "ISP") && (
                        (Config.GetCPU() == "MEGA328") || (Config.GetCPU() == "MEGA644") || (Config.GetCPU() == "MEGA2560") || (Config.GetCPU().StartsWith("MCS")) )) || isMega644 || HEXFile) {
                        VIO.SaveTextFile(targetFile, HEXFileList[i]);
                        if(HEXFile) MessageBox.Show("目标文件已经生成并保存");
                    }
                }
                // Published only after the loop over all chips; on errors the previous lists stay.
                TargetFile.TargetFileList = TargetFileList;
                TargetFile.TargetHEXFileList = HEXFileList;
                Command = CLOSE_ERROR;
            }
            else {
                Command = SHOW_ERROR;
            }
        }

        static public void Check() {
            // Only checks; no target files are produced.
            string pathAndName   = G.ccode.PathAndName;
            Compiler.Check(pathAndName);

            if (!ET.isErrors()) {
                Command = CLOSE_ERROR;                
            }
            else {
                Command = SHOW_ERROR;
            }
        }
    }
}
