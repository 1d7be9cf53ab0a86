/*
 * Builds the generated source text for the modules placed on one chip index. AddBoxCode finds the
 * control module on that chip, derives board, clock, chip and tick values from its image name, and
 * emits them as #define lines; it also sets AVRdude.BoardType, the warning image, SMOS and
 * os_type. ConvertCode resets the shared static accumulators and joins the output of each hardware
 * module and UI control on the chip. It then appends debug and common reference code, followed by
 * the OS code built from the client GUI output.
 */
namespace n_GUIcoder {
    using n_AVRdude;
    using n_HardModule;
    using n_MyFileObject;
    using n_MyObject;
    using n_MyObjectList;
    using n_OS;
    using n_UIModule;
    using System;
    using System.Windows.Forms;

    public static partial class GUIcoder {

        /// <summary>
        /// Image names of the form prefix-chip are split, e.g. "ISP1-MEGA328" gives board "ISP1",
        /// chip "MEGA328" and frequency 11059200; when there are several dashes, only the first two
        /// parts are used.
        /// </summary>
        private static string AddBoxCode(int ChipIndex, MyObjectList myModuleList) {
            string text = null;

            // This is cleared first so that a board type from an earlier chip does not survive
            // when this chip's control module name has no dash.
            AVRdude.BoardType = null;
            // check board type
            string s2 = "VM";
            foreach( MyObject obj2 in myModuleList) {
                if(obj2.ChipIndex == ChipIndex) {
                    if(obj2 is MyFileObject) {
                        MyFileObject obj3 = (MyFileObject)obj2;
                        if((obj3 != null) && obj3.isControlModule) {
                            s2 = obj3.ImageName;
                            if(s2.IndexOf("-") != -1) {
                                string[] strArray = s2.Split(new char[] { '-' });
                                text = strArray[0];
                                s2 = strArray[1];
                                if(AVRdude.tempISP) {
                                    AVRdude.BoardType = "ISP";
                                } else {
                                    AVRdude.BoardType = text;
                                }
                            }
                            MyFileObject module = (MyFileObject)obj3;
                            // The last comma-separated entry becomes the warning image, e.g.
                            // "a.jpg,aw.jpg" gives BasePath + "aw.jpg".
                            if(module.ModuleImageList.EndsWith(",aw.jpg")) {
                                string[] strArray2 = module.ModuleImageList.Split(new char[] { ',' });
                                string fileName = module.BasePath + strArray2[strArray2.Length - 1];
                                AVRdude.myAVRdudeSetForm.SetWarningImage(fileName);
                            } else {
                                // Otherwise a system message starting with "download:" names an
                                // image path relative to OS.SystemRoot; with no such message the
                                // warning image is cleared.
                                if(((G.CGPanel != null) && (G.CGPanel.SysMes != null)) && G.CGPanel.SysMes.StartsWith("download:")) {
                                    string str2 = OS.SystemRoot + G.CGPanel.SysMes.Remove(0, "download:".Length);
                                    AVRdude.myAVRdudeSetForm.SetWarningImage(str2);
                                } else {
                                    AVRdude.myAVRdudeSetForm.SetWarningImage(null);
                                }
                            }
                        }
                    }
                }
            }
            // s keeps the real chip name for the cpu define before s2 is replaced with "VM" for
            // ControlPad or simulation.
            string s = s2;
            if((s2 == "ControlPad") || SimulateMode) {
                s2 = "VM";
            }
            string str5 = "run";
            if(SimulateMode) {
                str5 = "sim";
            }
            string str6 = "";
            // Any board prefix other than the three ISP names keeps 16000000.
            string value = "16000000";
            string str8 = "1";
            if(text == "ISP") {
                value = "16000000";
            }
            if(text == "ISP1") {
                value = "11059200";
            }
            if(text == "ISP2") {
                value = "8000000";
            }
            // The Nucleo tick of 10 applies only when running, not when simulating.
            if(!SimulateMode && (text == "Nucleo")) {
                str8 = "10";
            }
            string str9 = str6 + "#define " + GetSysDefine("run") + " " + str5 + "\n";
            string str10 = str9 + "#define " + GetSysDefine("board") + " " + text + "\n";
            string str11 = str10 + "#define " + GetSysDefine("freq") + " " + value + "\n";
            string str12 = str11 + "#define " + GetSysDefine("chip") + " " + s2 + "\n";
            string str13 = str12 + "#define " + GetSysDefine("cpu") + " " + s + "\n";
            string str14 = str13 + "#define " + GetSysDefine("tick") + " " + str8 + "\n";
            string str3 = str14 + "#define " + GetSysDefine("voffset") + " " + myModuleList.GPanel.voffset + "\n";
            str3 = str3 + "#setcpu " + GetSysDefine("chip") + "\n";
            str3 = str3 + "#." + GetSysDefine("chip") + " = #.COM_MCU;\n";

            // The flags are recomputed on every call, so a previous chip's values never carry
            // over.
            SMOS = false;
            if(s2.StartsWith("MCS")) {
                SMOS = true;
            }
            if(s2 == "MEGA8") {
                os_type = n_GUIcoder.GUIcoder.OS_Type.DRIVER;
            } else {
                os_type = n_GUIcoder.GUIcoder.OS_Type.DRIVER_TASK;
            }
            // Only chips other than index 0 get #resetcompiler appended.
            if(ChipIndex == 0) {
                return str3;
            }
            return (str3 + "#resetcompiler\n");
        }

        // add predefine
        private static string AddPreDefine() {
            string str1 = "#include <system" + OS.PATH_S + "predefine.txt>\n";
            return str1;
        }

        private static string ConvertCode(int ChipIndex, MyObjectList myModuleList, ref string ClientChannelName) {
            string text = null;
            string str2 = null;
            // These statics are filled by the converters called below, so they must be reset
            // before the loop or earlier chips' code would be repeated.
            CommonRefLoad = "";
            CommonRefFunc1 = "";
            CommonRefFunc2 = "";
            UsedCommonRefCode = ";";
            SYS_ServoID = 0;
            HaseServo = false;
            ProtocalNumber = 0;
            UsedMasterPort = ",";
            myModuleList.myResourceList.Clear();
            foreach(MyObject obj2 in myModuleList) {
                if(obj2.ChipIndex == ChipIndex) {
                    // hardmodule
                    if(obj2 is HardModule) {
                        // A failing hardware module conversion shows its names in a message box;
                        // the loop then continues without that module's text.
                        try {
                            // str2 is threaded by reference through every converter and finally
                            // handed to ConvertOSCode.
                            text += ConvertOneModule(myModuleList, obj2.Index, ref str2);
                        } catch {
                            MessageBox.Show(obj2.Name + "," + myModuleList.ModuleList[obj2.Index].Name);
                        }
                    }
                    // ui control
                    if(obj2 is UIModule) {
                        text += ConvertOneControl(myModuleList, obj2.Index, ref str2);
                    }
                }
            }
            // debug mode
            if(G.DebugMode) {
                text += "SYS_Debug =\n";
                text += "#include <system\\debug\\Pack.txt>\n";
            }
            // add common code
            if(CommonRefLoad != "") {
                // The closing braces for the two servo function bodies are added only when a servo
                // was converted.
                if(HaseServo) {
                    CommonRefFunc1 += "}\n";
                    CommonRefFunc2 += "}\n";
                    text = text + CommonRefLoad + CommonRefFunc1 + CommonRefFunc2;
                } else {
                    text += CommonRefLoad;
                }
            }
            string GUI_code = null;
            // ConvertClientGUI fills GUI_code and may change ClientChannelName; both results feed
            // ConvertOSCode.
            string ChannelNameCode = ConvertClientGUI(ChipIndex, myModuleList, ref GUI_code, ref ClientChannelName);
            return (text + ConvertOSCode(ChipIndex, myModuleList, str2, ChannelNameCode, GUI_code));
        }
    }
}
