/*
 * Coordinates compiling, downloading, simulating and serial debugging through static state shared
 * by the editor. Auto, PyAuto and Simulate save the current code and reject graphical errors. They
 * then either compile on the calling thread or set CThread.runType and enable ISPTimer, so
 * TimerTick polls until CThread returns to Wait. TimerTick maps compiler errors back to a
 * graphical module, starts the AVM simulator when SetSimMode and CThread.DefaultL hold, or
 * otherwise calls DownLoad. In debug mode, a successful download opens the board's serial port,
 * and a second timer feeds its bytes to a frame parser that pushes values to modules.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO.Ports;

using n_Debug;
using n_ET;
using n_Decode;
using n_Config;
using n_ISP;
using n_AVRdude;
using n_OS;
using n_GUIcoder;
using n_Compiler;
using n_Interface;
using n_MainSystemData;
using n_TargetFile;
using n_VM;
using n_UserModule;
using n_ControlCenter.n_CThread;
using n_ESP8266;
using n_SimForm;
using n_SimPanel;
using n_MyObject;

namespace n_ControlCenter{
    static public class ControlCenter{
        public delegate void D_UseSerialPort();
        public delegate void deleEnd();
        public delegate void deleStartCompile(bool ShowForm);

        /// <summary>
        /// Called with the ShowForm flag just before compiling starts. A null delegate is skipped.
        /// </summary>
        static public deleStartCompile   D_StartCompile;
        /// <summary>
        /// Called by TimerTick once a compile has finished, on both the error and the success path.
        /// </summary>
        static public deleEnd            DealEnd          ;
        /// <summary>
        /// Called just before a board upload in the Curie, Nucleo and default AVRdude branches of
        /// DownLoad.
        /// </summary>
        static public D_UseSerialPort    deleUseSerialPort;

        /// <summary>
        /// Polls every 100 ms for the end of a threaded compile. It is enabled only when work is
        /// handed to CThread.
        /// </summary>
        static Timer      ISPTimer ;
        static ProcessStartInfo Info;
        static Process          Proc;

        /// <summary>
        /// When true, TimerTick starts the simulator instead of downloading. Simulate sets it,
        /// PyAuto copies its sim argument into it, and Auto clears it.
        /// </summary>
        static public bool SetSimMode = false;
        /// <summary>
        /// Decides whether StopSim and TimerTick touch the module list and the simulate button.
        /// Init sets it and PyAuto clears it.
        /// </summary>
        static public bool linkboySim = false;
        /// <summary>
        /// When true, Simulate stops right after building Compiler.SimTempSource, before anything
        /// is compiled.
        /// </summary>
        static public bool OnlyPython = false;

        /// <summary>
        /// Debug serial port. It is null when no debug session is open or when opening failed.
        /// </summary>
        static System.IO.Ports.SerialPort port;

        /// <summary>
        /// Must run before any other member, because it creates both timers used by the compile and
        /// debug paths.
        /// </summary>
        static public void Init() {
            Proc = null;
            Info = new ProcessStartInfo();
            Info.WindowStyle = ProcessWindowStyle.Hidden;
            Info.WorkingDirectory = OS.SystemRoot;
            Info.FileName = "linka.exe";

            ISPTimer = new Timer();
            ISPTimer.Interval = 100;
            ISPTimer.Enabled = false;
            ISPTimer.Tick += new System.EventHandler(TimerTick);

            CThread.Init();
            AVM.Init();
            VM.Init();
            // Copied after VM.Init, so UserModule receives the value VM.Init has set up.
            UserModule.BASE = VM.BASE;
            linkboySim = true;
            // Lets the simulation form start or stop simulation through the same toggle as the
            // toolbar.
            SimForm.Simlate = Simulate;
            DebugInit();
        }

        static public void Close() {
            CThread.Close();
            AVM.Close();
        }

//      全局函数

        static public void Check(bool isShowForm , bool isThread) {
            // Without a compile target, only a message is shown.
            if (G.ccode == null) {
                A.FlashBox.Run("无法编译, 没有编译目标");
                return;
            }

            if(D_StartCompile != null)  D_StartCompile(isShowForm);

            // A failed save aborts the check.
            if(G.ccode.isChanged) {
                if(!G.ccode.Save())    return;
            }

            // Only the worker thread is signalled here. ISPTimer is not enabled, so TimerTick does
            // not follow up a threaded check.
            if (isThread) CThread.runType = CThread.RunType.Check;
            else CThread.Check();
        }

        static public void Compile(bool isShowForm , bool isThread) {
            if (G.ccode != null) {
                // A start file is always saved, whether or not isChanged is set. A failed save
                // cancels the compile.
                if (G.ccode.isStartFile) {
                    if(!G.ccode.Save())    return;
                }
                
                if(D_StartCompile != null)  D_StartCompile(isShowForm);

                if (isThread) {
                    ISPTimer.Enabled = true;
                    CThread.runType = CThread.RunType.Compiling;
                }
                else CThread.Compile(SystemData.CreateHEXFile) ;
            }
            else if (G.CGPanel != null) {// ISP 下载中断
                G.CGPanel.EndDownLoad();
            }
        }

        static public void Debug(bool isShowForm , bool isThread) {
            // Acts as a toggle: a running session closes the port and clears the flag and button.
            // Otherwise any simulation is stopped, debug mode is flagged, and Auto runs; the port
            // is opened after the download succeeds.
            if (G.DebugMode) {
                StopDebug();
                CancelDebug();
            }
            else {
                if (G.SimulateMode) StopSim();
                G.DebugMode = true;
                G.CGPanel.GHead.DebugButton.tempValue = "停止调试";

                Auto(isShowForm , isThread);
            }
        }

        //		停止调试
        static public void StopDebug() {
            // The poll timer is stopped before the port is closed, so t_Tick does not read from a
            // closing port.
            t.Enabled = false;
            if (port != null)    port.Close();
            port = null;
        }

        //		取消调试
        static public void CancelDebug() {
            G.DebugMode = false;
            G.CGPanel.GHead.DebugButton.tempValue = null;
        }

        static public void Auto(bool isShowForm ,bool isThread) {
            // The user may cancel here when show-number instructions have no matching clear.
            if (AbortForShowNumber()) return;
            if (G.SimulateMode) StopSim();
            // This runs only when a port is open. A fresh Debug call has already set DebugMode but
            // has no port yet, so the new session is kept.
            if(G.DebugMode && port != null) {
                StopDebug();
                CancelDebug();
            }

            SetSimMode = false;
            // isAuto stays true for the duration of the call and is reset at the end or when the
            // save fails.
            GUIcoder.isAuto = true;
            GUIcoder.SimulateMode = false;
            if (G.ccode != null) {
                if (!G.ccode.Save()) {
                    GUIcoder.isAuto = false;
                    if(G.DebugMode)    CancelDebug();
                    return;
                }
                if (GUIcoderExistError()) return;
                
                if(D_StartCompile != null)  D_StartCompile(isShowForm);

                // Kept so that TimerTick can map compiler error lines back to modules through
                // their "//#" markers.
                Compiler.SimTempSource = GUIcoder.GetUserProgram() + "\n" + GUIcoder.SysCode;
                if (isThread) {
                    ISPTimer.Enabled = true;
                    CThread.runType = CThread.RunType.Compiling ;
                }
                else {
                    // TimerTick is called directly so that the synchronous path gets the same
                    // result handling. TimerTick acts only if CThread.runType is Wait.
                    CThread.Compile(SystemData.CreateHEXFile);
                    TimerTick(null, null);
                }
            }
            else {
                // Without a compile target, the existing target file is downloaded as is.
                DownLoad(0);
                if (G.CGPanel != null) G.CGPanel.EndDownLoad();
            }
            GUIcoder.isAuto = false;
        }

        /// <summary>
        /// Like Auto, except that it clears linkboySim and only stops a running simulation. It also
        /// takes SetSimMode from sim and neither builds SimTempSource nor touches debug mode.
        /// </summary>
        static public void PyAuto(bool isShowForm ,bool isThread , bool sim) {
            if (AbortForShowNumber()) return;

            linkboySim = false;
            if(G.SimulateMode) {
                StopSim();
                return;            
            }

            SetSimMode = sim;
            GUIcoder.isAuto = true;
            GUIcoder.SimulateMode = false;
            if (G.ccode != null) {
                if (!G.ccode.Save()) {
                    GUIcoder.isAuto = false;
                    return;
                }
                if (GUIcoderExistError()) return;
                
                if(D_StartCompile != null)  D_StartCompile(isShowForm);
                if (isThread) {
                    ISPTimer.Enabled = true;
                    CThread.runType = CThread.RunType.Compiling ;
                }
                else {
                    CThread.Compile(SystemData.CreateHEXFile);
                    TimerTick(null, null);
                }
            }
            else {
                DownLoad(0);
                if (G.CGPanel != null) G.CGPanel.EndDownLoad();
            }
            GUIcoder.isAuto = false;
        }

        //      模拟
        static public void Simulate() {
            // Acts as a toggle: a second call stops the running simulation.
            if (G.SimulateMode) {
                StopSim();
                return;
            }
            if(G.DebugMode) {
                StopDebug();
                CancelDebug();
            }

            if (AbortForShowNumber()) return;
            
            if (G.ccode != null) {
                // SimulateMode is true only across the save, the error check and the source
                // capture. It is reset before compiling.
                GUIcoder.SimulateMode = true;
                if(!G.ccode.Save())    return;
                if (GUIcoder.isClientProgram) {
                    MessageBox.Show("动画类型的程序不支持仿真, 请点击左侧按钮直接编译运行");                
                    return;
                }

                if(GUIcoderExistError()) return;
                Compiler.SimTempSource = GUIcoder.GetUserProgram() + "\n" + GUIcoder.SysCode;
                if(OnlyPython) return;

                GUIcoder.SimulateMode = false;
                G.ccode.isChanged = false;

                SetSimMode = true;
                // Yes turns the setting off and marks SystemData as changed. No writes the current
                // SimTempSource through SaveSim.
                if(SystemData.CreatTempSimFile) {
                    if(MessageBox.Show("本次的临时的仿真文件已生成, 是否需要停止后续文件生成?", "是否停止后续仿真文件生成", MessageBoxButtons.YesNo) == DialogResult.Yes) {
                        SystemData.CreatTempSimFile = false;
                        SystemData.isChanged = true;
                    }
                    else {
                        G.ccode.SaveSim(Compiler.SimTempSource);
                    }
                }

                // Passes false, so no compile form is requested for a simulation.
                if(D_StartCompile != null)  D_StartCompile(false);

                ISPTimer.Enabled = true;
                CThread.runType = CThread.RunType.Compiling ;
            }
        }

        static public void StopSim() {
            // AVM and the ESP8266 simulation are stopped on every call. The module list and the
            // button label are handled only when linkboySim is set.
            AVM.Stop();
            ESP8266.CloseSim();
            if(linkboySim) {
                G.CGPanel.myModuleList.StopSim();
                G.CGPanel.GHead.SimButton.tempValue = null;
            }
            G.SimulateMode = false;
        }

//      函数过程

        static bool AbortForShowNumber() {
            // Returns true only when such an instruction mismatch exists and EMesBox.Run returns
            // true.
            if(GUIcoder.ExistShowNumberIns && !GUIcoder.ExistClearNumberIns) {
                if(A.EMesBox.Run()) {
                    return true;
                }
            }
            return false;
        }

        static bool GUIcoderExistError() {
            if (!GUIcoder.ExistError)    return false;
            
            // Posts the error with level 3 and its object, sets AutoMove, and leaves debug mode,
            // so callers just return.
            G.CGPanel.AddMesPanel(GUIcoder.ErrorMessage , 3 , GUIcoder.ErrorObject);
            GUIcoder.AutoMove = true;
            if(G.DebugMode)    CancelDebug();
            return true;
        }

        static public bool isBusy() {
            return (CThread.runType != CThread.RunType.Wait);
        }

        //		计时器事件
        static void TimerTick(Object sender, EventArgs e) {
            // While the worker is busy the timer keeps firing. Once it is in Wait, the timer
            // disables itself, so each result is handled once.
            if (CThread.runType != CThread.RunType.Wait) return;            
            ISPTimer.Enabled = false;

            if (ET.isErrors()) {
                try {
                    G.CGPanel.GHead.isCompile = false;
                    G.CGPanel.GHead.isDownLoad = false;
                    G.CGPanel.Invalidate();
                    if(DealEnd != null)    DealEnd();
                } catch {
                }
                if (G.FlashBox != null) {
                    if (A.isGForm) {
                        // Each error line is split on spaces. A "词" line carries a 1-based line
                        // number in field 2, then column and length. A "行" line carries only the
                        // line number.
                        string[] ErrLines = ET.Show().Split('\n');
                        for (int n = 0; n < ErrLines.Length; n++) {
                            string[] Cut = ErrLines[n].Split(' ');
                            try {
                                int Line = 0;
                                if (Cut[0] == "词") {
                                    Line = int.Parse(Cut[2]) - 1;
                                    int Column = int.Parse(Cut[3]);
                                    int Length = int.Parse(Cut[4]);
                                }
                                if (Cut[0] == "行") {
                                    Line = int.Parse(Cut[2]) - 1;
                                }
                                string[] SourceLines = Compiler.SimTempSource.Split('\n');
                                string Index = SourceLines[Line].Remove(0, SourceLines[Line].LastIndexOf("//#") + 3).TrimEnd(' ');
                                int ModuleIndex = int.Parse(Index);
                                GUIcoder.SetErrorMes(G.CGPanel.myModuleList.ModuleList[ModuleIndex], ErrLines[n]);
                                if (GUIcoderExistError()) return;
                            } catch {
                                G.FlashBox.Run("无法定位图形界面出错点(请报告给linkboy团队):\n" + ET.Show());
                                continue;
                            }
                            // Stops after the first error line that maps without exception.
                            break;
                        }
                    }
                    else {
                        G.FlashBox.Run("出现了语法错误:\n" + ET.Show());
                    }
                }
                GUIcoder.SimulateMode = false;
                if (G.DebugMode) CancelDebug();
            }
            else {
                // On success the simulator starts only when simulation was requested and
                // CThread.DefaultL holds; otherwise the program is downloaded.
                if(SetSimMode && CThread.DefaultL) {
                    if(linkboySim) {
                        G.CGPanel.myModuleList.ResetSim();
                        if(G.ccode.ExistPython()) {
                            G.CodeViewBox.ResetSim();
                        }
                        G.CGPanel.GHead.SimButton.tempValue = "停止仿真";
                    }
                    ESP8266.OpenSim();
                    // AVM runs the byte code produced by Decode.
                    AVM.Run(Decode.ByteCodeList, Decode.BCLength);
                    SimPanel.FirstPress = 2;
                    G.SimulateMode = true;
                }
                else {
                    DownLoad(0);
                }

                if (G.CGPanel != null) {
                    G.CGPanel.GHead.isCompile = false;
                    G.CGPanel.GHead.isDownLoad = false;
                    G.CGPanel.Invalidate();
                    if(DealEnd != null)    DealEnd();
                }
            }
        }

        /// <summary>
        /// CI selects which target file ISP downloads. A nonzero CI also shows a message.
        /// </summary>
        static public void DownLoad(int CI) {
            string filePath;

            filePath = TargetFile.GetTargetFilePath();
            if (filePath == null) return;

            // CPUs whose name starts with "MCS" are never downloaded here.
            if(Config.GetCPU().StartsWith("MCS"))       return;
            // An .exe target is started as a process instead of being flashed.
            if(filePath.EndsWith(".exe") || filePath.EndsWith("." + "exe".ToLower())) {
                MessageBox.Show(filePath);
                ProcessStartInfo Info;
                Process Proc;
                Info = new ProcessStartInfo();
                Info.FileName = filePath;
                Proc = Process.Start(Info);
                return;
            }

            if (CI != 0) {
                MessageBox.Show("下载副板程序");
            }
            // The branch is chosen by board type. Curie and Nucleo both load the first target file
            // through VexLoaderBox, while Edison and ControlPad do nothing.
            if (AVRdude.BoardType == "ISP") {
                ISP.DownLoad(TargetFile.GetTargetFile(CI));
            } else if (AVRdude.BoardType == "Curie"){
                if(deleUseSerialPort != null)    deleUseSerialPort();

                A.VexLoaderBox.Run(TargetFile.TargetFileList[0]);
            }
            else if (AVRdude.BoardType == "Nucleo"){
                if(deleUseSerialPort != null)    deleUseSerialPort();

                A.VexLoaderBox.Run(TargetFile.TargetFileList[0]);
            }
            else if (AVRdude.BoardType == "Edison"){
            }
            else if (Config.GetCPU() == "ControlPad"){
            }
            else {
                // .vex files are not passed to AVRdude.
                if (filePath.EndsWith(".vex")) return;

                if(G.CGPanel != null && G.CGPanel.ShowLimitWarning) {
                    MessageBox.Show("程序量已超出主板容量, 解决方案是删除一些模块和指令, 或者更换为更大容量的主板, 如2560主板");
                    // Yes stops the download; No continues despite the size warning.
                    if(MessageBox.Show("由于程序量过大, 现通知您停止下载过程. 如果您要执意下载程序, 可能导致arduino主板报废. 点击'是'即可停止下载过程", "下载中断提示", MessageBoxButtons.YesNo) == DialogResult.Yes)   return;
                }

                if(deleUseSerialPort != null)    deleUseSerialPort();

                if(!AVRdude.Download(TargetFile.TargetFileList[0], SystemData.CreateHEXFile, true)) {// 可能由于串口未开启, 导致问题
                    AVRdude.Download(TargetFile.TargetFileList[0], SystemData.CreateHEXFile, true);// 再来一遍
                }
            }

            // After a good download in debug mode, the port AVRdude used is reopened at 115200
            // baud for debug frames. A failure in debug mode cancels the session.
            if (AVRdude.OK && G.CGPanel != null) {
                if (G.DebugMode) {
                    Open(AVRdude.Port , 115200);
                    G.CGPanel.ShowMessage = false;
                }
                else G.CGPanel.ShowMessage = true;
            } else if (G.DebugMode) {
                CancelDebug();
            }
        }

        //      调试
        static byte[] buffer;
        /// <summary>
        /// Number of bytes of the current frame already stored in buffer. It is reset to 0 after
        /// each frame or error.
        /// </summary>
        static int PIndex;
        static Timer t;
        /// <summary>
        /// Running count of frame errors, used as a prefix in the warning messages.
        /// </summary>
        static int ErrorNumber;

        static void DebugInit() {
            // AddByte uses only the first seven bytes of this array.
            buffer = new byte[2000];
            PIndex = 0;

            t = new Timer();
            t.Tick += new System.EventHandler(t_Tick);
            t.Enabled = false;
        }

        /// <summary>
        /// Opens 8N1 with a 1 ms read timeout and DTR and RTS off. port is set to null if Open
        /// throws.
        /// </summary>
        static void Open(string COMNumber, int Baud) {
            port = new System.IO.Ports.SerialPort(COMNumber);
            port.BaudRate = Baud;
            port.DataBits = 8;
            port.Parity = System.IO.Ports.Parity.None;
            port.StopBits = System.IO.Ports.StopBits.One;
            port.ReadTimeout = 1;
            port.DtrEnable = false;
            port.RtsEnable = false;
            try {
                port.Open();
            } catch (Exception e) {
                MessageBox.Show("OPEN ERROR:" + e);
                port = null;
            }
            t.Enabled = true;
        }

        /// <summary>
        /// Reads all pending bytes into a fresh array and feeds them one by one to AddByte.
        /// Exceptions are ignored.
        /// </summary>
        static void t_Tick(Object sender, EventArgs e) {
            byte b;
            int i, d;

            try {
                if (port.BytesToRead != 0) {
                    byte[] rx = new byte[port.BytesToRead];
                    d = port.Read(rx, 0, rx.Length);
                    if (d != 0) {
                        for (i = 0; i < d; i++) {
                            b = rx[i];
                            AddByte(b);
                        }
                    }
                }
            } catch {
            }
        }

        static void DataReceived(Object sender, EventArgs e) {
            byte b;
            int i, d;

            try {
                d = port.Read(buffer, 0, port.BytesToRead);
                if (d == 0) return;
                for (i = 0; i < d; i++) {
                    b = buffer[i];
                    AddByte(b);
                }
            }catch(Exception ex) {
                n_Debug.Debug.Message = PIndex + "," + buffer.Length + "," + ex.ToString();
            }
        }

        /// <summary>
        /// Each frame is seven bytes: 0xAA, a module index, a little-endian 32-bit value, and a
        /// checksum equal to the sum of bytes 1 to 5 mod 256. For example, AA 02 FF FF FF FF FE
        /// sums to 1022, and 1022 mod 256 = 254 = 0xFE. This frame gives module 2 the value -1.
        /// </summary>
        static void AddByte(byte b) {
            int s;
            int Number;
            long Debug;
            MyObject[] List;

            buffer[PIndex ++] = b;
            // A wrong start byte is dropped on its own, so the parser resynchronizes one byte at a
            // time.
            if(PIndex == 1){
                if(b != 0xAA){
                    Warning.DebugMessage = ErrorNumber + "-起始错误:" + b;
                    ErrorNumber ++;
                    PIndex = 0;
                }
            } else if(PIndex == 7) {
                s = buffer[1] + buffer[2] + buffer[3] + buffer[4] + buffer[5];
                // A checksum mismatch discards the whole frame.
                if (s % 256 != buffer[6]){
                    PIndex = 0;
                    Warning.DebugMessage = ErrorNumber + "-校验异常";
                    ErrorNumber ++;
                    return;
                }

                Number = buffer[1];
                Debug = buffer[2];
                Debug += buffer[3] * 256u;
                Debug += buffer[4] * 256u * 256u;
                Debug += buffer[5] * 256u * 256u * 256u;
                // A set top bit means a negative value in two's complement. For example,
                // 0xFFFFFFFF becomes 0 - (0 + 1) = -1.
                if ((Debug & 0x80000000) != 0) Debug = 0 - ((Debug ^ 0xFFFFFFFF) + 1);
                List = G.CGPanel.myModuleList.ModuleList;
                // The index byte is used directly as a position in the module list.
                List[Number].AddDebugData((int)Debug);
                List[Number].DebugOpen = true;
                PIndex = 0;
                // Repaints the panel so the new debug value is shown.
                G.CGPanel.Invalidate();
            }
        }
    }
}
