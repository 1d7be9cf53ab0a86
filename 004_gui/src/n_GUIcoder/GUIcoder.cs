/*
 * Turns a graphical workbench into its saved text and reads such text back. VarToText runs the
 * code-generation steps once per control to build SysCode, then writes a header, optionally the
 * user program, and a block of "//[key] fields," configuration lines covering the workbench, the
 * map, each module and each link. GetConfigFromText pulls that block out of a text and splits it
 * into fields, which LoadModule uses to fill ports, bus lines and flags from a module file.
 * CodeSplit separates a saved source into the user's part and the generated part. VarToText shares
 * static fields such as DefineCode, InitCode, SMOS and the error fields across its steps,
 * resetting them as it goes, so those steps must run in the order shown.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing;
using n_HardModule;
using n_ImagePanel;
using n_UserModule;
using n_UIModule;
using n_MyObject;
using n_MyObjectList;
using n_MyIns;
using n_EventIns;
using n_MidPortList;
using n_Debug;
using n_GUIset;
using n_GroupList;
using n_SimPanel;
using n_UserFunctionIns;
using c_MyObjectSet;

namespace n_GUIcoder
{
    public static partial class GUIcoder
    {
        public static bool isVmProgram = false;
        public static bool isClientProgram = false;

        /// <summary>
        /// When true, VarToText wraps SMOS_OS_runList and SMOS_OS_run100usList into OS_run and
        /// OS_run100us bodies for each control, and appends SMOS_OS_runDefine after DefineCode and
        /// SMOS_OS_runInit inside OS_VarInit.
        /// </summary>
        static bool SMOS = false;
        /// <summary>
        /// Generated code from the last VarToText call, without the configuration block; it is also
        /// written above the configuration block when SaveProgram is set.
        /// </summary>
        public static string SysCode;
        static MyObject[] ControlList;
        static int ControlNumber;
        /// <summary>
        /// VarToText resets this to the x_TempAddEvent declaration for each control and appends it
        /// after that control's generation calls, so anything added to it during those calls lands
        /// in the output.
        /// </summary>
        public static string DefineCode;
        /// <summary>
        /// Holds the opening of the OS_VarInit body for the current control; VarToText appends the
        /// closing brace itself after any SMOS init text.
        /// </summary>
        static string InitCode;
        /// <summary>
        /// Cleared at the start of VarToText; if it is true after the control loop, a single
        /// include of the string library is appended to SysCode.
        /// </summary>
        public static bool LoadStringLib;
        public static int ProtocalNumber = 0;
        public static bool ExistShowNumberIns;
        public static bool ExistClearNumberIns;
        static string CommonRefLoad;
        static string CommonRefFunc1;
        static string CommonRefFunc2;
        static string UsedCommonRefCode;
        static int SYS_ServoID;
        static string UsedMasterPort;
        static string SMOS_OS_runDefine;
        static string SMOS_OS_runInit;
        static string SMOS_OS_runList;
        static string SMOS_OS_run100usList;
        public static bool SimulateMode;
        static bool HaseServo;
        public static bool isAuto;

        /// <summary>
        /// Error state that VarToText clears at the start of each run, so it reflects only that
        /// run.
        /// </summary>
        public static bool ExistError;
        public static string ErrorMessage;
        public static MyObject ErrorObject;

        static OS_Type os_type;
        public static void Init()
        {

        }
        static string ModName;




        /// <summary>
        /// Splits Source on '\n'. Lines before the first line starting with either marker go to
        /// UserText, each followed by '\n'. That marker line and every later line go to GCode,
        /// joined by '\n' with no trailing newline. GCode keeps the caller's value when no marker
        /// is found. Example: "a\n//[图形界面],\nb" gives UserText "a\n" and GCode "//[图形界面],\nb". A
        /// source of "a" gives UserText "a\n".
        /// </summary>
        public static void CodeSplit(string Source, ref string UserText, ref string GCode)
        {
            bool FlashMode = true;
            StringBuilder sb_g = new StringBuilder("");
            StringBuilder sb_u = new StringBuilder("");
            string[] GGtext = Source.Split('\n');
            for (int i = 0; i < GGtext.Length; i++)
            {
                // The switch is one-way: FlashMode is never set back to true, so no line after the
                // first marker returns to the user text.
                if (GGtext[i].StartsWith("//[文字隐藏],"))
                {
                    FlashMode = false;
                }
                if (GGtext[i].StartsWith("//[图形界面],"))
                {
                    FlashMode = false;
                }
                if (FlashMode == true)
                {
                    sb_u.Append(GGtext[i]);
                    sb_u.Append("\n");
                }
                else
                {
                    sb_g.Append(GGtext[i]);
                    // Leaving out '\n' after the final piece stops GCode from gaining a newline
                    // that the source did not have at that point.
                    if (!(i == (GGtext.Length - 1)))
                    {
                        sb_g.Append("\n");
                    }
                }
            }
            if (FlashMode == false)
            {
                GCode = sb_g.ToString();
            }
            UserText = sb_u.ToString();
        }

        /// <summary>
        /// Restricts which types deserialization may create. Only string, or a type assignable to
        /// Image, is returned. Any other type name, including one that Type.GetType cannot resolve
        /// and so returns as null, throws SerializationException and aborts the load.
        /// </summary>
        sealed class ModuleFileBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type t = Type.GetType(typeName + ", " + assemblyName);
                if (t != null && (t == typeof(string) || typeof(Image).IsAssignableFrom(t)))
                {
                    return t;
                }
                throw new SerializationException("GUIcoder: unexpected type in module file: " + typeName);
            }
        }

        /// <summary>
        /// Reads a module file that holds two serialized objects, a configuration string and then
        /// an Image, and fills the ref arguments from the configuration lines. Port lines ("[端口]")
        /// and bus lines ("[总线]") go into fresh arrays, with their counts in PORTLength and
        /// ZWireLength. Version, SimValueList and BackFilePath are reset first. Other arguments
        /// keep the caller's values unless a line sets them. An unknown key shows a message box,
        /// and the loop moves on to the next line.
        /// </summary>
        public static void LoadModule(string FullPath,
            ref BasePort[] tPortList, ref BasePort[] tZWireList,
            ref int PORTLength, ref int ZWireLength,
            ref string BaseName, ref string BackFilePath, ref Image BackImage, ref string UserName,ref string ImageList,
            ref string DriverFilePath, ref string Config,
            ref Size sz, ref string InitDataList, ref string SimValueList,
            ref bool isControlModule, ref bool isClientModule, ref bool isClientControlPad, ref bool isClientChannel, ref bool isVHRemoModule, ref bool isYuanJian
            ,ref bool CanSwap,ref string Version)
        {
            // The two Deserialize calls must stay in the order the objects were written, string
            // first and then image; the binder admits only these two kinds of type.
            System.IO.Stream stream = System.IO.File.Open(FullPath, System.IO.FileMode.Open);
            BinaryFormatter iformatter = new BinaryFormatter();
            iformatter.Binder = new ModuleFileBinder();
            string Text = (string)iformatter.Deserialize(stream);
            BackImage = (Image)iformatter.Deserialize(stream);
            stream.Close();

            // Each row is one configuration line split on spaces, so Scmd[0] is the bracketed key
            // and the following elements are its arguments; the else-if chain acts on the first
            // key that matches.
            string[][] Cfg = GetConfigFromText(Text);

            // Each array has a fixed capacity of 310, and the counters index straight into it, so
            // a 311th port or bus line throws IndexOutOfRangeException.
            tPortList = new BasePort[310];
            tZWireList = new BasePort[310];
            PORTLength = 0;
            ZWireLength = 0;
            // Version defaults to "0" when the file has no [Version] line. Because ports are
            // parsed while the loop runs, [Version] only changes how coordinates are parsed for
            // port and bus lines that come after it.
            Version = "0";
            // Null means the file had no [Simulate] lines. Each such line appends its value and a
            // '\n', and the last newline is trimmed after the loop.
            SimValueList = null;
            BackFilePath = null;
            for (int i = 0; i < Cfg.Length; i++)
            {
                string[] Scmd = Cfg[i];

                if (Scmd[0] == "[Version]")
                {
                    Version = Scmd[1];
                }
                else if (Scmd[0] == "[基本名称]")
                {
                    BaseName = Scmd[1];
                }
                else if (Scmd[0] == "[驱动文件路径]")
                {
                }
                else if (Scmd[0] == "[背景图片路径]")
                {
                    BackFilePath = Scmd[1];
                }
                else if (Scmd[0] == "[UserName]")
                {
                    UserName = Scmd[1];
                }
                
                 else if(Scmd[0] == "[ImageList]")
                {
                    ImageList = Scmd[1];

                    // File names switch from .png to .jpg. Then, unless the list is empty or
                    // already starts with 'a', 'a' is put in front of each comma-separated name.
                    // Example: "x.png,y.png" becomes "ax.jpg,ay.jpg". A list whose first name
                    // already starts with 'a' gets no prefix on any of its names.
                    ImageList = ImageList.Replace(".png", ".jpg");
                    if ((ImageList != "") && (!ImageList.StartsWith("a")))
                    {
                        ImageList = "a" + ImageList.Replace(",", ",a");
                    }
                }
                else if (Scmd[0] == "[DriverFilePath]")
                {
                    DriverFilePath = Scmd[1];
                }
                else if (Scmd[0] == "[Config]")
                {
                    Config = Scmd[1];
                }
                else if (Scmd[0] == "[Init]")
                {
                    // [Init] values are joined with no separator onto whatever InitDataList held
                    // on entry.
                    InitDataList += Scmd[1];
                }
                else if (Scmd[0] == "[Simulate]")
                {
                    SimValueList += Scmd[1] + "\n";
                }
                else if (Scmd[0] == "[isControlModule]")
                {
                    // Only the exact text "True" sets the flag; any other value, including "true",
                    // clears it. The other flag keys below follow the same rule.
                    if (Scmd[1] == "True")
                    {
                        isControlModule = true;
                    }
                    else
                    {
                        isControlModule = false;
                    }
                }
                else if (Scmd[0] == "[isClientModule]")
                {
                    if (Scmd[1] == "True")
                    {
                        isClientModule = true;
                    }
                    else
                    {
                        isClientModule = false;
                    }
                }
                else if (Scmd[0] == "[isClientControlPad]")
                {
                    if (Scmd[1] == "True")
                    {
                        isClientControlPad = true;
                    }
                    else
                    {
                        isClientControlPad = false;
                    }
                }
                else if (Scmd[0] == "[isClientChannel]")
                {
                    if (Scmd[1] == "True")
                    {
                        isClientChannel = true;
                    }
                    else
                    {
                        isClientChannel = false;
                    }
                }
                else if (Scmd[0] == "[isVHRemoModule]")
                {
                    if (Scmd[1] == "True")
                    {
                        isVHRemoModule = true;
                    }
                    else
                    {
                        isVHRemoModule = false;
                    }
                }
                else if (Scmd[0] == "[isYuanJian]")
                {
                    if (Scmd[1] == "True")
                    {
                        isYuanJian = true;
                    }
                    else
                    {
                        isYuanJian = false;
                    }
                }
                else if (Scmd[0] == "[CanSwap]")
                {
                    if (Scmd[1] == "True")
                    {
                        CanSwap = true;
                    }
                    else
                    {
                        CanSwap = false;
                    }
                }
                else if (Scmd[0] == "[坐标]")
                {
                    Point p = new Point(int.Parse(Scmd[1]), int.Parse(Scmd[2]));
                }
                else if (Scmd[0] == "[Size]")
                {
                    // [Size] takes the width from the second field and the height from the third;
                    // int.Parse throws on text that is not a whole number.
                    sz.Width = int.Parse(Scmd[1]);
                    sz.Height = int.Parse(Scmd[2]);
                }
                else if (Scmd[0] == "[端口]")
                {
                    // Ports start as NONE. An unrecognised direction shows a message and keeps
                    // NONE, and the port is still added.
                    E_DirType DirType = E_DirType.NONE;
                    switch (Scmd[4])
                    {
                        case "UP": DirType = E_DirType.UP; break;
                        case "DOWN": DirType = E_DirType.DOWN; break;
                        case "LEFT": DirType = E_DirType.LEFT; break;
                        case "RIGHT": DirType = E_DirType.RIGHT; break;
                        case "NONE": DirType = E_DirType.NONE; break;
                        default: MessageBox.Show("GUIcoder: 未知的端口方向枚举类型: " + Scmd[4]); break;
                    }

                    // Wraps the third field in commas, so "VCC" becomes ",VCC,"; this is the form
                    // that VarToText compares FuncName against for ",VCC," and ",GND,".
                    Scmd[2] = "," + Scmd[2] + ",";
                    float X,Y;
                    // Files of version "0" store whole-number coordinates and are read with
                    // int.Parse. Later versions use float.Parse, which reads the decimal separator
                    // according to the current culture.
                    if (Version == "0")
                    {
                        X = int.Parse(Scmd[5]);
                        Y = int.Parse(Scmd[6]);
                    }
                    else
                    {
                        X = float.Parse(Scmd[5]);
                        Y = float.Parse(Scmd[6]);
                    }
                    string ext="";
                    // The eighth field is optional. PadRight turns a missing value into two spaces
                    // and pads a one-character value such as "0" to "0 ", so the string always has
                    // at least two characters.
                    if (Scmd.Length >= 8)
                    {
                        ext = Scmd[7];
                    }
                    ext = ext.PadRight(2, ' '); ;
                    BasePort bp = new BasePort(Scmd[3], Scmd[1], Scmd[2], null, null, DirType, X, Y, ext);

                    // Ports are stored in file order at the next free slot.
                    tPortList[PORTLength] = bp;
                    PORTLength++;          
                }
                else if (Scmd[0] == "[总线]")
                {
                    // Bus lines start as UP and have no NONE case, so "NONE" or any other unknown
                    // text shows a message and leaves the line pointing UP.
                    E_DirType DirType = E_DirType.UP;
                    switch (Scmd[4])
                    {
                        case "UP": DirType = E_DirType.UP; break;
                        case "DOWN": DirType = E_DirType.DOWN; break;
                        case "LEFT": DirType = E_DirType.LEFT; break;
                        case "RIGHT": DirType = E_DirType.RIGHT; break;
                        default: MessageBox.Show("GUIcoder: 未知的总线方向枚举类型: " + Scmd[4]); break;
                    }

                    Scmd[2] = "," + Scmd[2] + ",";
                    string DefaultConnect = null;
                    // DefaultConnect and FuncName come from the optional eighth and ninth fields
                    // and stay null when those fields are absent.
                    if (Scmd.Length > 7)
                    {
                       DefaultConnect = Scmd[7];
                    }
                    string FuncName = null;
                    if (Scmd.Length > 8)
                    {
                        FuncName = Scmd[8];
                    }
                    float X, Y;
                    if (Version == "0")
                    {
                        X = int.Parse(Scmd[5]);
                        Y = int.Parse(Scmd[6]);
                    }
                    else
                    {
                        X = float.Parse(Scmd[5]);
                        Y = float.Parse(Scmd[6]);
                    }
                    // Unlike ports, bus lines get an empty extension string, and their third field
                    // keeps the comma wrapping added above.
                    BasePort bp = new BasePort(Scmd[3], Scmd[1], Scmd[2], DefaultConnect, FuncName, DirType, X, Y, "");
                    tZWireList[ZWireLength] = bp;
                    ZWireLength++;
                }
                else
                {
                    // The unknown line is only reported; nothing is stored for it.
                    MessageBox.Show("<组件配置> 未知的配置项: " + Scmd[0]);
                }
            }
            if (SimValueList != null)
            {
                SimValueList = SimValueList.TrimEnd('\n');
            }
        }

        /// <summary>
        /// Returns the lines that lie strictly between "//[配置信息开始]," and "//[配置信息结束],". Each line
        /// loses its leading "//" and trailing ',' and is split on single spaces. Lines before the
        /// start marker are ignored, and with no end marker everything up to the end of the text is
        /// taken. Example: "//[Size] 40 30," yields ["[Size]", "40", "30"]. Because the text is
        /// split on '\n' only, a line still ending in '\r' will not match either marker.
        /// </summary>
        public static string[][] GetConfigFromText(string Text)
        {
            string[] str = Text.Split('\n');
            string[][] t = new string[str.Length][];//过大没有关系,少多了加速
            int length = 0;
            bool mode = false;
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == "//[配置信息开始],")
                {
                    mode = true;
                    continue;
                }
                if (mode == true)
                {
                    if (str[i] == "//[配置信息结束],")
                    {
                        break;
                    }
                    // A malformed line only triggers a message and is still trimmed and split. A
                    // line shorter than three characters makes Remove throw
                    // ArgumentOutOfRangeException.
                    if ((str[i].StartsWith("//") == false) || (str[i].EndsWith(",") == false))
                    {
                        MessageBox.Show("<GetConfigFromText> 系统错误, 图形界面语法解析异常: " + str[i]);
                    }
                    string msg = str[i].Remove(str[i].Length - 1).Remove(0, 2);
                    t[length] = msg.Split(' ');
                    length++;
                }
            }
            // Copies only the filled rows, so the returned array's Length equals the number of
            // configuration lines.
            string[][] ErrorFlag = new string[length][];
            for (int i = 0; i < length; i++)
            {
                ErrorFlag[i] = t[i];
            }
            return ErrorFlag;
        }


        /// <summary>
        /// Builds the complete saved text for the panel. The first phase runs the generation steps
        /// for each control and stores the result in SysCode. The second phase writes the header
        /// marker, optionally the user program and SysCode, and then the configuration block that
        /// GetConfigFromText reads back. G.FlashBox messages are turned off for the whole run and
        /// turned back on just before the return.
        /// </summary>
        public static string VarToText(ImagePanel GPanel)
        {
            G.FlashBox.isShowMes = false;

            GUIcoder.ExistError = false;
            GUIcoder.ErrorMessage = null;
            GUIcoder.ErrorObject = null;
            Warning.ErrorMessage = null;
            GUIcoder.LoadStringLib = false;
            // The loop below runs ControlNumber times. With zero controls, SysCode holds only the
            // AddPreDefine output and possibly the string-library include.
            ClearControlList(GPanel);
            string PreCode = "";
            PreCode += AddPreDefine();


            // ConvertCode fills OSState by ref, and AutoFlowCode then reads it. It is declared
            // outside the loop, so its value carries over from one control to the next.
            string OSState = null;
            for (int i = 0; i < ControlNumber; i++)
            {
                // Both texts are reset for each control, so each control's declarations and its
                // OS_VarInit body start fresh.
                GUIcoder.DefineCode = "uint8 x_TempAddEvent;\n";
                GUIcoder.InitCode = "void OS_VarInit()\n{\n";

                #region 代码段
                // GroupReplace stays true only while the four generation calls run, and it is
                // cleared before the SMOS, define and init text is appended.
                MyObject.GroupReplace = true;

                PreCode += AddBoxCode(i, GPanel.myModuleList);

                PreCode += ConvertCode(i, GPanel.myModuleList, ref OSState);

                // The flow code step runs only when the OS option in GUIset is on.
                if (n_GUIset.GUIset.UseOS == true)
                {
                    PreCode += AutoFlowCode(i, GPanel.myModuleList, OSState);
                }

                PreCode += AutoDefineCode(i, GPanel.myModuleList);
                MyObject.GroupReplace = false;

                if (GUIcoder.SMOS == true)
                {
                    // With SMOS on, each control's output also gets OS_run and OS_run100us
                    // functions built from the collected lists, placed before that control's
                    // DefineCode.
                    PreCode += "void OS_run()\n";
                    PreCode += "{\n";
                    PreCode += SMOS_OS_runList;
                    PreCode += "}\n";

                    PreCode += "void OS_run100us()\n";
                    PreCode += "{\n";
                    PreCode += SMOS_OS_run100usList;
                    PreCode += "}\n";
                }

                PreCode += GUIcoder.DefineCode;
                if (GUIcoder.SMOS == true)
                {
                    PreCode += GUIcoder.SMOS_OS_runDefine;
                }
                PreCode += ("\n");//预编译需要空一行
                PreCode += GUIcoder.InitCode;
                if (GUIcoder.SMOS == true)
                {
                    PreCode += GUIcoder.SMOS_OS_runInit;
                }
                // Closes the OS_VarInit body that InitCode opened, after any SMOS init text.
                PreCode += "}\n";
                #endregion
            }

            if (GUIcoder.LoadStringLib)
            {
                PreCode += "#include <system\\CommonRef\\sys_string_lib.txt>\n\n";
            }
            // SysCode keeps only the generated code; PreCode is emptied and reused for the saved
            // text.
            GUIcoder.SysCode = PreCode;
            PreCode = "";

            #region 写配置信息
            PreCode += "//[图形界面],\n";
            PreCode += "//以下配置信息和程序代码由linkboy图形界面自动生成,请勿手动修改\n";
            PreCode += "//可在www.downloads.example下载最新版软件打开此文件\n\n";
            if (GUIcoder.SaveProgram)
            {
                // When SaveProgram is set, the user program and the generated code sit between the
                // header and the configuration block; otherwise the saved text holds only the
                // header and the configuration.
                PreCode += GetUserProgram() + "\n" + GUIcoder.SysCode;
            }
            PreCode += "//-----------------------------------------------";
            PreCode += "\n";
            // This start line and the end line below must match, character for character, the
            // markers that GetConfigFromText looks for, including the trailing comma.
            PreCode += "//[配置信息开始],\n";

            PreCode += "//[工作台],\n";
            PreCode += "//[语言] " + (GPanel.myModuleList.Language) + ",\n";
            PreCode += "//[模块放缩] " + HardModule.Scale + ",\n";
            PreCode += "//[软件加速] " + (GPanel.voffset) + ",\n";
            string GroupStr = GPanel.mGroupList.GetConfig();
            if (GroupStr != null)
            {
                // Unlike the other lines, no comma is added here, so GroupStr must end with ','
                // itself or GetConfigFromText will report the line when it is read back.
                PreCode += "//[分组] " + GroupStr + "\n";
            }
            if (GPanel.OSPath != null)
            {
                PreCode += "//[操作系统] " + GPanel.OSPath + ",\n";
            }
            if (GPanel.SysMes != null)
            {
                PreCode += "//[系统信息] " + GPanel.SysMes + ",\n";
            }
            if (GPanel.UserMes != null)
            {
                // Newlines and spaces in the user text are escaped as \n and \s because
                // GetConfigFromText splits the text into lines on '\n' and each line into fields
                // on spaces.
                PreCode += "//[用户信息] " + GPanel.UserMes.Replace("\n", "\\n").Replace(" ", "\\s") + ",\n";
            }
            PreCode += "//[版本号] " + "3.2.0224" + ",\n";
            PreCode += "//[工作台结束],\n";

            PreCode += "//[地图],\n";
            PreCode += "//[路径] " + (SimPanel.BackImgFile) + ",\n";
            PreCode += "//[放大] " + (SimPanel.BackDotNumber) + ",\n";
            // The background colour is written as three space-separated values, which the space
            // split reads back as three separate fields.
            PreCode += "//[颜色] " + (SimPanel.myBackColor.R) + " " + (SimPanel.myBackColor.G) + " " + (SimPanel.myBackColor.B) + ",\n";
            PreCode += "//[CamMidX] " + (SimPanel.BackCamMidX) + ",\n";
            PreCode += "//[CamMidY] " + (SimPanel.BackCamMidY) + ",\n";
            PreCode += "//[CamAngle] " + (SimPanel.BackCamAngle) + ",\n";
            PreCode += "//[CamScale] " + (SimPanel.BackCamZ) + ",\n";
            PreCode += "//[地图结束],\n";
            // The first pass writes one block per object, handling UIModule objects inline and all
            // other objects through SaveConfig. Links are written in the second pass, so every
            // object block comes before any link line.
            foreach (MyObject Mo in GPanel.myModuleList)
            {
                if (Mo is UIModule)
                {
                    UIModule obj_uiModule = (UIModule)Mo;

                    #region
                    string EventStr = null;
                    for (int j = 0; j < obj_uiModule.EventList.Length; j++)
                    {
                        // Only entries with a non-empty element 0 are written, as element 2 then
                        // element 0. A null string concatenates as empty, so a module with no such
                        // entries adds nothing.
                        if (obj_uiModule.EventList[j][0] != "")
                        {
                            EventStr += ("//[事件] " + (obj_uiModule.EventList[j][2]) + " -> " + (obj_uiModule.EventList[j][0]) + ",\n");
                        }
                    }

                    string VarStr = null;
                    for (int j = 0; j < obj_uiModule.VarList.Length; j++)
                    {
                        if (obj_uiModule.VarList[j][0] != "")
                        {
                            VarStr += ("//[参数] " + (obj_uiModule.VarList[j][2]) + " = " + (obj_uiModule.VarList[j][0]) + ",\n");
                        }
                    }

                    string LinkInterStr = null;
                    for (int j = 0; j < obj_uiModule.LinkInterfaceList.Length; j++)
                    {
                        if (obj_uiModule.LinkInterfaceList[j][0] != "")
                        {
                            LinkInterStr += ("//[接口] " + (obj_uiModule.LinkInterfaceList[j][2]) + " -> " + (obj_uiModule.LinkInterfaceList[j][0]) + ",\n");
                        }
                    }
                    string UIModuleEXStr = null;
                    if (obj_uiModule.UIModuleEXList != null)
                    {
                        string[] Arg = obj_uiModule.UIModuleEXList;
                        for (int j = 0; j < Arg.Length; j++)
                        {
                            // Each extra attribute named in UIModuleEXList becomes its own line.
                            // Colours are written as ToArgb integers, and the font is written
                            // through Common.GetStringFromFont.
                            if (Arg[j] == "背景颜色")
                            {
                                UIModuleEXStr += ("//[背景颜色] " + (obj_uiModule.BackColor.ToArgb()) + ",\n");
                            }
                            else if (Arg[j] == "边框颜色")
                            {
                                UIModuleEXStr += ("//[边框颜色] " + (obj_uiModule.FrameColor.ToArgb()) + ",\n");
                            }
                            else if (Arg[j] == "文字颜色")
                            {
                                UIModuleEXStr += ("//[文字颜色] " + (obj_uiModule.ForeColor.ToArgb()) + ",\n");
                            }
                            else if (Arg[j] == "文字")
                            {
                                UIModuleEXStr += ("//[文字] " + (obj_uiModule.Text) + ",\n");
                            }
                            else if (Arg[j].StartsWith("button+"))
                            {
                                UIModuleEXStr += ("//[扩展参数] " + (obj_uiModule.ExtendValue) + ",\n");
                            }
                            else if (Arg[j] == "字体")
                            {
                                UIModuleEXStr += ("//[字体] " + (Common.GetStringFromFont(obj_uiModule.TextFont)) + ",\n");
                            }
                            else
                            {
                                G.FlashBox.Run("<VarToText> 未处理的控件属性: " + Arg[j]);
                            }
                        }
                    }
                    PreCode += "//[组件],\n";
                    PreCode += "//[组件路径] " + (obj_uiModule.IncPackFilePath) + ",\n";
                    PreCode += "//[名称] " + (obj_uiModule.Name) + ",\n";
                    PreCode += "//[语言] " + (obj_uiModule.Language) + ",\n";
                    PreCode += EventStr;
                    PreCode += VarStr;
                    PreCode += LinkInterStr;
                    PreCode += UIModuleEXStr;
                    PreCode += "//[坐标] X = " + (obj_uiModule.SX) + ",\n";
                    PreCode += "//[坐标] Y = " + (obj_uiModule.SY) + ",\n";
                    // Width and height are written only for GUI controls whose type is not
                    // MachineArm.
                    if (obj_uiModule.isGUIControl() && obj_uiModule.GetControlType() != "MachineArm")
                    {
                        PreCode += "//[尺寸] Width = " + (obj_uiModule.Width) + ",\n";
                        PreCode += "//[尺寸] Height = " + (obj_uiModule.Height) + ",\n";
                    }
                    PreCode += "//[角度] " + (obj_uiModule.Angle) + ",\n";
                    PreCode += "//[组件结束],\n";
                    #endregion
                }
                else
                {
                    // SaveConfig returns null for a type it does not handle; such an object is
                    // reported and left out of the saved text.
                    string s = SaveConfig(Mo);
                    if (s != null)
                    {
                        PreCode += s;
                    }
                    else G.FlashBox.Run("<VarToText>解析图形界面时发现未知的类型: " + Mo.GetType());
                }
            }
            foreach (MyObject Mo in GPanel.myModuleList)
            {
                if (Mo is HardModule)
                {
                    HardModule obj_hardoModule = (HardModule)Mo;

                    #region
                    for (int j = 0; j < obj_hardoModule.PORTList.Length; j++)
                    {
                        if (obj_hardoModule.PORTList[j].TargetPort != null)
                        {
                            string PortName = obj_hardoModule.PORTList[j].Name;
                            string tarName = obj_hardoModule.PORTList[j].TargetPort.Name;

                            // A port whose extension value starts with '0' is treated like a
                            // changeable port.
                            bool PExtChange = (obj_hardoModule.PORTList[j].ExtValue[0] == '0');
                            bool TExtChange = (obj_hardoModule.PORTList[j].TargetPort.ExtValue[0] == '0');

                            // Changeable, VCC, GND and '0'-extension ports are saved by "#"
                            // followed by their index instead of by name, and the target port
                            // follows the same rule. Example: index 3 is written as "#3".
                            if ((obj_hardoModule.PORTList[j].CanChange == true) || (obj_hardoModule.PORTList[j].FuncName == ",VCC,") || (obj_hardoModule.PORTList[j].FuncName == ",GND,") || PExtChange)
                            {
                                PortName = "#" + (obj_hardoModule.PORTList[j].Index);
                            }
                            if ((obj_hardoModule.PORTList[j].TargetPort.CanChange == true) || (obj_hardoModule.PORTList[j].TargetPort.FuncName == ",VCC,") || (obj_hardoModule.PORTList[j].TargetPort.FuncName == ",GND,") || TExtChange)
                            {
                                tarName = "#" + (obj_hardoModule.PORTList[j].TargetPort.Index);
                            }
                            string tarPortName = obj_hardoModule.PORTList[j].TargetPort.Owner.Name + " " + tarName;
                            // The link line takes the form "//[链接] owner port ->#colour
                            // targetOwner targetPort". Example: module A, port #2, colour 1,
                            // linked to port P5 on B with no path, gives "//[链接] A #2 ->#1 B P5,".
                            PreCode += ("//[链接] " + obj_hardoModule.Name + " " + PortName + " ->#" + (obj_hardoModule.PORTList[j].ColorIndex) + " " + tarPortName);
                            // An index of -1 means the link has no path. Otherwise the path index
                            // is written, followed by each of its points as "X,Y".
                            if (obj_hardoModule.PORTList[j].MidPortIndex != -1)
                            {
                                PreCode += (" " + (obj_hardoModule.PORTList[j].MidPortIndex));
                                int PointNumber = GPanel.myMidPortList.GetLength(obj_hardoModule.PORTList[j].MidPortIndex);
                                for (int m = 0; m < PointNumber; m++)
                                {
                                    MidPort mp = GPanel.myMidPortList.GetPoint(obj_hardoModule.PORTList[j].MidPortIndex, m);
                                    PreCode += (" " + mp.X + "," + mp.Y);
                                }
                            }
                            PreCode += (",\n");

                        }
                        // A link to a whole module uses " -> " with a space and no colour, unlike
                        // the "->#colour" form that port targets use.
                        if (obj_hardoModule.PORTList[j].TargetModule != null)
                        {
                            string tarPortName = obj_hardoModule.PORTList[j].TargetModule.Name;
                            PreCode += ("//[链接] " + obj_hardoModule.Name + " " + obj_hardoModule.PORTList[j].Name + " -> " + tarPortName + ",\n");
                        }
                    }
                    // Bus-line links always use plain names, with no index substitution, colour or
                    // path.
                    for (int j = 0; j < obj_hardoModule.ZWireList.Length; j++)
                    {
                        if (obj_hardoModule.ZWireList[j].TargetPort != null)
                        {
                            string tarPortName = obj_hardoModule.ZWireList[j].TargetPort.Owner.Name + " " + obj_hardoModule.ZWireList[j].TargetPort.Name;
                            PreCode += ("//[链接] " + obj_hardoModule.Name + " " + obj_hardoModule.ZWireList[j].Name + " -> " + tarPortName + ",\n");
                        }
                        if (obj_hardoModule.ZWireList[j].TargetModule != null)
                        {
                            string tarPortName = obj_hardoModule.ZWireList[j].TargetModule.Name;
                            PreCode += ("//[链接] " + obj_hardoModule.Name + " " + obj_hardoModule.ZWireList[j].Name + " -> " + tarPortName + ",\n");
                        }
                    }
                    #endregion
                }
                if (Mo is MyIns)
                {
                    MyIns mi = (MyIns)Mo;
                    // Links from MyIns objects are written by SaveInsLink and appended in list
                    // order, mixed in with the hardware link lines.
                    PreCode += SaveInsLink(mi);
                }
            }


            PreCode += "//[配置信息结束],\n";
            #endregion

            // Turns messages back on only on a normal return; an exception earlier in the method
            // would leave them off.
            G.FlashBox.isShowMes = true;
            return PreCode;
        }

        /// <summary>
        /// Runs as a pass over a loaded object list. It hides followers of EventIns and
        /// UserFunctionIns objects whose ShowFollow is false. It links each event UserFunctionIns
        /// with the UserFunctionIns named by its tempTargetName, in both directions. It also
        /// registers any group named by an object's GroupMes that is missing, and collapses the
        /// groups listed in the panel's comma-separated tempGroupMes.
        /// </summary>
        public static void SetFollowVisible(MyObjectList mlist, ImagePanel CGPanel)
        {
            foreach (MyObject Mo in mlist)
            {
                if (Mo is EventIns)
                {
                    EventIns cmd = (EventIns)Mo;
                    // SetFollowVisible is called only when ShowFollow is false, so it always
                    // receives false here; objects that show followers are left unchanged.
                    if (cmd.ShowFollow == false)
                    {
                        cmd.SetFollowVisible(cmd.ShowFollow);
                    }
                }
                if (Mo is UserFunctionIns)
                {
                    UserFunctionIns cmd = (UserFunctionIns)Mo;
                    if (cmd.ShowFollow == false)
                    {
                        cmd.SetFollowVisible(cmd.ShowFollow);
                    }

                    if (cmd.isEvent == true)
                    {
                        // The inner search takes the first UserFunctionIns whose name matches. If
                        // none matches, Target keeps whatever value it already had.
                        foreach (MyObject Mp in mlist)
                        {
                            if (Mp is UserFunctionIns)
                            {
                                if (Mp.Name == cmd.tempTargetName)
                                {
                                    cmd.Target = (UserFunctionIns)Mp;
                                    ((UserFunctionIns)Mp).Target = (UserFunctionIns)cmd;
                                    break;
                                }
                            }
                        }
                    }
                }
                if (Mo.GroupMes != null)
                {
                    // FindGroup keeps a group from being added twice when several objects share
                    // the same GroupMes.
                    if (CGPanel.mGroupList.FindGroup(Mo.GroupMes) == null)
                    {
                        CGPanel.mGroupList.AddGroup(Mo.GroupMes);
                    }
                }
            }
            if (CGPanel.tempGroupMes != null)
            {
                foreach (Group g in CGPanel.mGroupList)
                {
                    // The list is split again for each group. A group is collapsed and refreshed
                    // once if its name appears anywhere in the list, and groups that are not
                    // listed keep their current expand state.
                    string[] GroupList = CGPanel.tempGroupMes.Split(',');
                    for (int i = 0; i < GroupList.Length; i++)
                    {
                        if (g.Name == GroupList[i])
                        {
                            g.Expand = false;
                            g.RefreshExpandStatus(CGPanel);
                            break;
                        }
                    }
                }
            }
        }
    }
}
