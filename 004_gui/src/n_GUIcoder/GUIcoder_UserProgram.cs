/*
 * Turns saved workbench text into editable objects on an ImagePanel, and produces the compiled
 * user program and the workbench header text. GetConfigFromText splits the text into rows whose
 * first cell is a section tag, and a switch hands each tag to its own Config method, which fills a
 * MyObjectList. TextToVar loads a whole document into the panel's list, then links file-object
 * interfaces by name and centres the view. AddTextToGPanel builds pasted text into a separate list
 * and then appends its objects, selected and flagged for paste movement. GetUserProgram compiles
 * the Python user text, and GetCommonMes writes the workbench and group header.
 */
using n_ExtIns;
using n_FuncIns;
using n_GUIcoder;
using n_IfElseIns;
using n_LoopIns;
using n_MyFileObject;
using n_MyIns;
using n_MyObject;
using n_MyObjectList;
using n_Shape;
using n_WhileIns;
using System;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Windows.Forms;
using n_OS;
using n_MidPortList;
using n_ImagePanel;
using n_WaitIns;
using n_GUICommon;
using n_ModuleLibPanel;
using n_UserFunctionIns;
using n_MainSystemData;

namespace n_GUIcoder
{
    static public partial class GUIcoder
    {
        // 将文本导入到文件面板上
        //==========================================
        static public void TextToVar(ImagePanel vGPanel, MyObjectList myModuleList, MidPortList myMidPortList, string GUItext)
        {
            // Null text leaves the panel and both lists untouched.
            if (GUItext == null) return;
            // When the switch flag is set, fixed hardware file paths are rewritten before parsing,
            // so the Config methods only see the replacement paths. Replace works on the whole
            // text, so every occurrence changes, not only those in path fields.
            if (SystemData.SwitchOldFile)
            {
                GUItext = GUItext.Replace("Xhardware\\MEGA32\\MEGA32.B", "Xhardware\\MEGA\\MEGA.B");
                GUItext = GUItext.Replace("Xhardware\\key_1\\single_key.B", "Xhardware\\key_1\\single_key_blue.B");
                GUItext = GUItext.Replace("Xhardware\\key_1\\single_keyRED.B", "Xhardware\\key_1\\single_key_red.B");
                GUItext = GUItext.Replace("Xhardware\\LED_SEG4\\number.B", "Xhardware\\LED_SEG4\\LED_SEG4.B");
                GUItext = GUItext.Replace("Xhardware\\servo_driver_i2c\\servo_driver_i2c.B", "Xhardware\\servo_motor_linker\\servo_driver_i2c.B");
                GUItext = GUItext.Replace("Xhardware\\motor_2C\\motor.B", "Xhardware\\motor_linker\\motor_2C.B");
                GUItext = GUItext.Replace("Xhardware\\RF\\RF.B", "Xhardware\\RFpad_linker\\RFpad_linker.B");


            }
            // Each row's element 0 is the tag the switch below tests; the handler decides how many
            // of the following rows belong to that section.
            String[][] mDataConfig = GetConfigFromText(GUItext);

            // Each handler's return value replaces i, and the loop's i++ then moves past it. A
            // handler that returns 7 for a section starting at row 3 makes the next tag be read
            // from row 8.
            for (int i = 0; i < mDataConfig.Length; i++)
            {
                switch (mDataConfig[i][0])
                {
                    case "[工作台]":
                        i = TableConfig(vGPanel, mDataConfig, i);
                        break;
                    case "[地图]":
                        i = MapConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[描述]":
                        i = NoteConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[组件]":
                        i = ModuleConfig(vGPanel, myModuleList, mDataConfig, i);
                        break;
                    case "[变量]":
                        i = VarConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[EventIns]":
                        i = EventInsConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[ForeverIns]":
                        i = ForeverInsConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[LoopIns]":
                        i = LoopInsConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[ExtIns]":
                        i = ExtInsConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[IfIns]":
                        // The "[IfIns]" tag is built by WhileInsConfig, and its links come from
                        // the "[While结构链接]" case.
                        i = WhileInsConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[IfElseIns]":
                        i = IfElseInsConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[ElseIns]":
                        i = ElseInsConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[CondiEndIns]":
                        i = CondiEndInsConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[WaitIns]":
                        i = WaitInsConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[FuncIns]":
                        i = FuncInsConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[UserFunctionIns]":
                        i = UserFunctionInsConfig(myModuleList, mDataConfig, i);
                        break;

                    // Only this loader handles "[链接]" and uses myMidPortList; AddTextToGPanel has
                    // no such case.
                    case "[链接]":
                        i = LinkConfig(myModuleList, myMidPortList, mDataConfig, i);
                        break;

                    case "[指令链接]":
                        i = LinkInsConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[UserFunction结构链接]":
                        i = LinkUserFunctionConfig(myModuleList, mDataConfig, i);
                        break;
                    
                    case "[Event结构链接]":
                        i = LinkEventConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[Loop结构链接]":
                        i = LinkLoopConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[Ext结构链接]":
                        i = LinkExtConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[Forever结构链接]":
                        i = LinkForeverConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[While结构链接]":
                        i = LinkWhileConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[IfElse结构链接]":
                        i = LinkIfElseConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[Else结构链接]":
                        i = LinkElseConfig(myModuleList, mDataConfig, i);
                        break;
                    case "[IfElseEnd结构链接]":
                        i = LinkIfElseEndConfig(myModuleList, mDataConfig, i);
                        break;

                    // An unknown tag is reported through ConfigError and the loop goes on with the
                    // next row, so one bad row does not stop the load.
                    default:
                        ConfigError("<配置类型解析> 未知的配置项: " + mDataConfig[i][0]);
                        break;

                }
            }

            // 连接组件间的连接关系
            SetFollowVisible(vGPanel.myModuleList, vGPanel);
            // Interface links can only be resolved after every section is parsed, because a link
            // may name a module defined later in the text.
            foreach (MyObject tmpModule in vGPanel.myModuleList)
            {
                if (!(tmpModule is MyFileObject)) continue;
                MyFileObject tmpFileObject = (MyFileObject)tmpModule;
                // Interface 遍历
                for (int i = 0; i < tmpFileObject.LinkInterfaceList.Length; i++)
                {
                    // An empty first cell marks an interface slot with no link.
                    if (tmpFileObject.LinkInterfaceList[i][0] != "")
                    {
                        string VarTargetFatherInterfaceName = tmpFileObject.LinkInterfaceList[i][0];
                        // A link entry has the form "Module.Interface": the part before the first
                        // dot is the target module's Name and the part after it is the target
                        // interface name.
                        string TargetFatherInterfaceName = VarTargetFatherInterfaceName.Split('.')[0];
                        string TargetInterfaceName = VarTargetFatherInterfaceName.Split('.')[1];

                        bool found = false;
                        foreach (MyObject tmp in vGPanel.myModuleList)
                        {
                            if (!(tmp is MyFileObject)) continue;
                            MyFileObject tmp2 = (MyFileObject)tmp;
                            if (tmp2.Name != TargetFatherInterfaceName) continue;
                            for (int j = 0; j < tmp2.InterfaceList.Length; j++)
                            {
                                // The target interface is matched on column 2 of the target
                                // module's InterfaceList, and its index j is also used to pick the
                                // target port.
                                if (tmp2.InterfaceList[j][2] != TargetInterfaceName) continue;
                                try
                                {
                                    // A file object's IPortList holds its own interface ports
                                    // first and its link ports after them, so link i sits at
                                    // InterfaceList.Length + i. With 3 interfaces, link 1 uses
                                    // IPortList[4].
                                    tmpFileObject.IPortList[tmpFileObject.InterfaceList.Length + i].TargetIPort
                                        = tmp2.IPortList[j];
                                }
                                catch
                                {
                                    // An index error shows the interface count, link index and
                                    // port count, and then processing goes on; found is still set,
                                    // so the search for this link ends.
                                    VIO.Show("出现异常: + " + tmpFileObject.InterfaceList.Length + ","
                                                           + i + "," + tmpFileObject.IPortList.Length);
                                }
                                // The first module with a matching name and interface wins, and
                                // both loops stop there.
                                found = true;
                                break;
                            }
                            if (found) break;
                        }
                    }
                }
            }

            // 视口中心在最中间了
            float x1 = 0, x2 = 0, y1 = 0, y2 = 0;
            // GetArea fills x1..x2 and y1..y2 with the bounding box of all modules on the panel.
            Shape.GetArea(vGPanel, vGPanel.myModuleList, ref x1, ref y1, ref x2, ref y2);

            // The horizontal view excludes ModuleTree.Width.
            int viewWidth = vGPanel.Width - ModuleTree.Width;
            // StartX becomes viewWidth/2 + ModuleTree.Width - centreX, so the content centre lands
            // in the middle of the area past the tree. With a panel 1000 wide, a tree 200 wide and
            // content from 100 to 300, viewWidth is 800 and StartX is 400 + 200 - 200 = 400.
            // viewWidth / 2 is integer division.
            vGPanel.StartX = (int)(-((x2 + x1) / 2 - viewWidth / 2 - ModuleTree.Width));

            // Vertically the full panel height is used, so the content's mid-height maps to Height
            // / 2.
            vGPanel.StartY = (int)(-((y2 + y1) / 2 - vGPanel.Height / 2));


        }
        // 将文本文件转换为可以编辑的对象
        static public MyObject AddTextToGPanel(ImagePanel vGPanel, string GUItext)
        {
            // Unlike TextToVar, there is no null check and no old-path rewriting here.
            String[][] mDataConfig = GetConfigFromText(GUItext);
            // Parsed objects go into a new list bound to the panel, so the panel's list gets them
            // only in the loop after parsing, and the interface-link pass of TextToVar is not run.
            MyObjectList newMyObjectList = new MyObjectList(vGPanel);
            for (int i = 0; i < mDataConfig.Length; i++)
            {
                switch (mDataConfig[i][0])
                {
                    // The "[工作台]" section still writes straight to vGPanel, not to the new list.
                    case "[工作台]":
                        i = TableConfig(vGPanel, mDataConfig, i);
                        break;
                    case "[描述]":
                        i = NoteConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[组件]":
                        i = ModuleConfig(vGPanel, newMyObjectList, mDataConfig, i);
                        break;
                    case "[变量]":
                        i = VarConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[EventIns]":
                        i = EventInsConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[ForeverIns]":
                        i = ForeverInsConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[LoopIns]":
                        i = LoopInsConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[IfIns]":
                        i = WhileInsConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[IfElseIns]":
                        i = IfElseInsConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[ElseIns]":
                        i = ElseInsConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[CondiEndIns]":
                        i = CondiEndInsConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[WaitIns]":
                        i = WaitInsConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[FuncIns]":
                        i = FuncInsConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[ExtIns]":
                        i = ExtInsConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[UserFunctionIns]":
                        i = UserFunctionInsConfig(newMyObjectList, mDataConfig, i);
                        break;

                    case "[指令链接]":
                        i = LinkInsConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[UserFunction结构链接]":
                        i = LinkUserFunctionConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[Event结构链接]":
                        i = LinkEventConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[Loop结构链接]":
                        i = LinkLoopConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[Ext结构链接]":
                        i = LinkExtConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[Forever结构链接]":
                        i = LinkForeverConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[While结构链接]":
                        i = LinkWhileConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[IfElse结构链接]":
                        i = LinkIfElseConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[Else结构链接]":
                        i = LinkElseConfig(newMyObjectList, mDataConfig, i);
                        break;
                    case "[IfElseEnd结构链接]":
                        i = LinkIfElseEndConfig(newMyObjectList, mDataConfig, i);
                        break;

                    default:
                        // Unknown tags here open a MessageBox instead of going to ConfigError.
                        MessageBox.Show("<配置类型解析> 未知的配置项: " + mDataConfig[i][0]);
                        break;
                }
            }
            foreach (MyObject tmp in newMyObjectList)
            {
                if (tmp is MyIns)
                {
                    // Each MyIns gets its name from GUICommon.SearchName(vGPanel) before it is
                    // added to the panel list; other objects keep their parsed names.
                    tmp.Name = GUICommon.SearchName(vGPanel);
                }
                // Pasted objects are selected and marked with NeedPasteMove so they can be moved
                // together as one pasted group.
                tmp.isSelect = true;
                tmp.NeedPasteMove = true;
                vGPanel.myModuleList.Add(tmp);
            }
            
            // SetFollowVisible is run on the pasted list only, not on the panel's whole list.
            SetFollowVisible(newMyObjectList, vGPanel);
            // MyObject.PasteMoveTime is a shared static, so every pasted object uses this one
            // value.
            MyObject.PasteMoveTime = 100;

            // The first pasted object is returned; empty text, or a null first entry, gives null.
            if (newMyObjectList.MLength > 0 &&
                newMyObjectList.ModuleList[0] != null)
            {
                return newMyObjectList.ModuleList[0];
            }
            return null;
        }
        // 获得用户程序
        static public string GetUserProgram()
        {
            // With no Python code the result is an empty string, while a failed compile below
            // gives null, so callers can tell the two cases apart.
            if (G.ccode.ExistPython() == false) return "";
            // SimTempSource must be set before Compile, so the current editor text is compiled
            // rather than the file named by PathAndName.
            n_PyCompiler.Compiler.SimTempSource = G.ccode.UserText;
            string tmpCompiledProgram = n_PyCompiler.Compiler.Compile(G.ccode.PathAndName);

            // Errors are gathered in n_PyET.ET; they are shown in one MessageBox and nothing goes
            // to the code view.
            if (n_PyET.ET.isErrors())
            {
                MessageBox.Show(n_PyET.ET.Show());
                return null;
            }

            // Only a compile without errors is shown in the code view, and the same string is
            // returned.
            G.CodeViewBox.SetSysText(tmpCompiledProgram);

            return tmpCompiledProgram;
        }
        // 获得设置信息
        static public string GetCommonMes()
        {
            // Every header line starts with "//". With groups the result is three lines:
            // "//[工作台],", "//[分组] " plus the group config, and "//[工作台结束],".
            string re = "//[工作台],\n";

            string tmpInform = G.CGPanel.mGroupList.GetConfig();
            if (tmpInform != null)
            {
                // The group line is written only when the group list returns a non-null config.
                re += "//[分组] " + tmpInform + "\n";
            }
            re += "//[工作台结束],\n";
            return re;
        }

    }
}
