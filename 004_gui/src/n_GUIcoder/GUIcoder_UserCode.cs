/*
 * Turns the visual program into the target-language source text for one chip. AutoDefineCode turns
 * global variables into declarations. SwitchLoopCode builds the dispatch loop that polls each
 * module's event flag bits and runs or schedules its handlers. GetUserCode and the two
 * ConvertOneMyIns methods walk each event or user-function chain and emit its body, in the native
 * syntax or in Python. Several steps also append to the shared static DefineCode and InitCode
 * strings, so callers must read those only after these methods have run.
 */
namespace n_GUIcoder
{
    using n_CondiEndIns;
    using n_Debug;
    using n_ElseIns;
    using n_EventIns;
    using n_EXP;
    using n_FuncIns;
    using n_GroupList;
    using n_GVar;
    using n_IfElseIns;
    using n_LoopIns;
    using n_MyFileObject;
    using n_MyIns;
    using n_MyObject;
    using n_MyObjectList;
    using n_ForeverIns;
    using n_UserFunctionIns;
    using n_WaitIns;
    using n_WhileIns;
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using n_ExtIns;

    public static partial class GUIcoder
    {
        /// <summary>
        /// Emits one declaration per GVar whose ChipIndex matches, in list order, and adds
        /// icon-creation lines to InitCode as a side effect. Other object kinds and other chips'
        /// variables are skipped.
        /// </summary>
        private static string AutoDefineCode(int ChipIndex, MyObjectList myModuleList)
        {
            // Starts as null, so a chip with no matching variables and no icon buffer yields null
            // rather than an empty string.
            string str = null;
            int BufferLength = 0;
            foreach (MyObject obj2 in myModuleList)
            {
                if (!(obj2 is GVar))
                {
                    continue;
                }
                GVar var = (GVar) obj2;
                if (var.ChipIndex != ChipIndex)
                {
                    continue;
                }
                // A non-empty StoreType is written first, so it prefixes whichever declaration
                // form follows.
                if (var.StoreType != "")
                {
                    str = str + var.StoreType + " ";
                }
                if (!var.isConst)
                {
                    str = str + var.VarType + " " + var.Name + ";\n";
                }
                else if (var.VarType == "int32")
                {
                    str = str + "const " + var.VarType + " " + var.Name + " = " + var.Value + ";\n";
                }
                else if (var.VarType == "fix")
                {
                    str = str + "const " + var.VarType + " " + var.Name + " = " + var.Value + ";\n";
                }
                else if (var.VarType == "Astring")
                {
                    // String constants become arrays placed in the code area; Astring uses signed
                    // int8 elements and Rstring uses unsigned uint8. The Value text is inserted as
                    // written.
                    str = str + "[#.code int8*?] " + var.Name + " = " + var.Value + ";\n";
                }
                else if (var.VarType == "Rstring")
                {
                    str = str + "[#.code uint8*?] " + var.Name + " = " + var.Value + ";\n";
                }
                else if (var.VarType == "bitmap" || var.VarType == "font")
                {
                    if (var.Value != "")
                    {
                        string str2 = var.Value;
                        // "V1_RightDown" is 12 characters, so Remove(0, 13) drops that prefix and
                        // the one character after it. The remaining text is used as the array
                        // body.
                        if (str2.StartsWith("V1_RightDown"))
                        {
                            str2 = str2.Remove(0, 13);
                        }
                        str = str + "[#.code uint8*?] " + var.Name + " =\n[\n" + str2 + "\n];\n";
                    }
                    else
                    {
                        // A bitmap or font with no data becomes an empty icon struct. It is
                        // created at init time from BitmapWidth and BitmapHeight, and its size is
                        // added to the shared buffer total.
                        str = str + "->struct GUI.icon " + var.Name + ";\n";
                        int width = var.BitmapWidth;
                        int height = var.BitmapHeight;
                        InitCode = InitCode + "\t" + var.Name + " -> GUI.OS_CreateIcon( " + width + ", " + height + " );\n";
                        // Height is divided by 8 with integer truncation before multiplying. For
                        // example, width 16 and height 12 give 9 + 16 * 1 = 25 bytes.
                        BufferLength += 9 + width * (height / 8);
                    }
                }
                else if (var.VarType == "music")
                {
                    string music = var.Value;
                    if (music == "")
                    {
                        music = "\n\n";
                    }
                    // Requires at least three newline-separated parts, because parts 1 and 2 are
                    // read and part 0 is ignored. An empty value is replaced with two newlines so
                    // the split yields three empty strings. Each of the two data lines gets a
                    // trailing "255," entry.
                    string[] strArray = music.Split(new char[] { '\n' });
                    strArray[1] = strArray[1] + "255,";
                    strArray[2] = strArray[2] + "255,";
                    // Counts six header values plus one for each comma in the first data line
                    // after "255," is appended. For example, "1,2," becomes "1,2,255,", which has
                    // three commas, giving a length of 9.
                    int length = 6;
                    for (int n = 0; n < strArray[1].Length; n++)
                    {
                        if (strArray[1][n] == ',')
                        {
                            length++;
                        }
                    }
                    str = str + "[#.code uint8*?] " + var.Name + " =\n[\n";
                    // The length is written as two values, the low byte (length % 256) and then
                    // the high byte (length / 256). For example, 300 is written as 44,1.
                    str = str + "2,0,6,0," + (length % 256) + "," + (length / 256) + ",\n";
                    str = str + strArray[1] + "\n" + strArray[2] + "\n];\n";
                }
                else
                {
                    // An unrecognised type shows a message box and emits nothing for that
                    // variable, but the loop carries on.
                    MessageBox.Show("<AutoDefineCode> 未处理的变量类型: " + var.VarType);
                }
            }
            // Emitted only when at least one empty icon was declared. The buffer-length assignment
            // is written before the constant it names.
            if (BufferLength != 0)
            {
                str = str + "GUI.OS_BufferLength = GUI_OS_BufferLength;\n";
                str = str + "const int16 GUI_OS_BufferLength = " + BufferLength + ";\n";
            }
            return str;
        }

        /// <summary>
        /// Wraps the code of every EventIns and UserFunctionIns chain in the
        /// userspaceon/userspaceoff parameter lines. CodePython picks the output syntax.
        /// </summary>
        public static string GetUserCode(bool c, int ChipIndex, MyObjectList myModuleList)
        {
            string str = "#param userspaceon\n";
            foreach (MyObject obj2 in myModuleList)
            {
                if (!(obj2 is EventIns) && !(obj2 is UserFunctionIns))
                {
                    continue;
                }
                if (obj2 is UserFunctionIns)
                {
                    UserFunctionIns ins = (UserFunctionIns) obj2;
                    // A user function marked as an event and bound to a Target is skipped here, so
                    // its chain is not emitted by this method.
                    if (ins.isEvent && (ins.Target != null))
                    {
                        continue;
                    }
                }
                if (CodePython)
                {
                    str = str + ConvertOneMyInsForPython(ChipIndex, (MyIns) obj2);
                }
                else
                {
                    str = str + ConvertOneMyIns(ChipIndex, (MyIns) obj2);
                }
            }
            return (str + "#param userspaceoff\n");
        }

        /// <summary>
        /// Chip 0 gets the user code appended after its dispatch loop. Any other chip gets only a
        /// further closing brace after the loop.
        /// </summary>
        private static string AutoFlowCode(int ChipIndex, MyObjectList myModuleList, string ClientChannelName)
        {
            string str = SwitchLoopCode(ChipIndex, myModuleList, ClientChannelName);
            if (ChipIndex != 0)
            {
                return (str + "}\n");
            }
            return (str + GetUserCode(true, ChipIndex, myModuleList));
        }

        /// <summary>
        /// Builds the forever dispatch loop for one chip. For each module event, an if block tests
        /// and clears that event's flag bit, then either calls the handler directly or creates and
        /// triggers a task for it. Depending on the OS mode, it then appends OS_thread calls, a
        /// Schedule call, an optional debug dump and a watchdog clear.
        /// </summary>
        private static string SwitchLoopCode(int ChipIndex, MyObjectList myModuleList, string ClientChannelName)
        {
            string str2 = null;
            string str3 = null;
            foreach (object obj2 in myModuleList)
            {
                MyObject obj3 = (MyObject) obj2;
                if (obj3.ChipIndex != ChipIndex)
                {
                    continue;
                }
                if (!(obj3 is MyFileObject))
                {
                    continue;
                }
                MyFileObject myFileObject = (MyFileObject) obj3;
                // If several control modules share a chip, the last one in the list provides the
                // name used for the watchdog call.
                if ((myFileObject != null) && myFileObject.isControlModule)
                {
                    str3 = myFileObject.Name;
                }
                string str = "";
                for (int j = 0; j < myFileObject.EventList.Length; j++)
                {
                    // Events with an empty entry name get no flag test, and their index j is
                    // skipped.
                    if (myFileObject.EventList[j][0] == "")
                    {
                        continue;
                    }
                    // In task mode, each event gets a uint8 resource counter and a bool enable
                    // flag, added to DefineCode. InitCode sets the flag to true so the event
                    // starts enabled.
                    if (os_type == OS_Type.DRIVER_TASK)
                    {
                        DefineCode = DefineCode + "uint8 x_" + myFileObject.Name + "_" + j + "_ResCount;\n";
                        DefineCode = DefineCode + "bool " + Group.GetFullName(myFileObject.GroupMes, myFileObject.EventList[j][0]) + "_enable;\n";
                        InitCode = InitCode + "\t" + Group.GetFullName(myFileObject.GroupMes, myFileObject.EventList[j][0]) + "_enable = true;\n";
                    }
                    // Events 0 to 31 map onto bits of OS_EventFlag, and events 32 and up map onto
                    // OS_EventFlag1 at bit j - 32. For example, j = 35 tests OS_EventFlag1.3.
                    if (j < 0x20)
                    {
                        str = str + "\t\tif( " + myFileObject.Name + ".OS_EventFlag." + j + "(bit) == 1 ) {\n";
                        str = str + "\t\t\t" + myFileObject.Name + ".OS_EventFlag." + j + "(bit) = 0;\n";
                    }
                    else
                    {
                        str = str + "\t\tif( " + myFileObject.Name + ".OS_EventFlag1." + (j - 0x20) + "(bit) == 1 ) {\n";
                        str = str + "\t\t\t" + myFileObject.Name + ".OS_EventFlag1." + (j - 0x20) + "(bit) = 0;\n";
                    }
                    // Under SMOS or plain driver mode, the handler runs inline inside the dispatch
                    // loop, so no task, enable flag or resource counter is used.
                    if (SMOS || (os_type == OS_Type.DRIVER))
                    {
                        str = str + "\t\t\t" + myFileObject.EventList[j][0] + "();\n";
                    }
                    else
                    {
                        // The task is created only while the event's enable flag is set and its
                        // resource counter is zero. This stops a second task for the same event
                        // from starting while the first is still counted.
                        string str4 = Group.GetFullName(myFileObject.GroupMes, myFileObject.EventList[j][0]) + "_enable";
                        if (myFileObject.ImageName == "SYS_Sprite")
                        {
                            str = str + "\t\t\tif( " + str4 + " && x_" + myFileObject.Name + "_" + j + "_ResCount == 0 ) {\n";
                        }
                        else
                        {
                            str = str + "\t\t\tif( " + str4 + " && x_" + myFileObject.Name + "_" + j + "_ResCount == 0 ) {\n";
                        }
                        // Points the current task's e_res_count at this event's counter, so the
                        // task code can track it through that pointer.
                        str = str + "\t\t\t\tOS0.AppTCB[OS0.CurrentTaskIndex].e_res_count -> x_" + myFileObject.Name + "_" + j + "_ResCount;\n";
                        if (myFileObject.EventList[j][0] != "")
                        {
                            // Only modules whose ImageName is "SYS_Sprite" have the new task's id
                            // passed to them before the event is triggered. For any other module
                            // the extra call is blanked out.
                            string str5 = myFileObject.Name + ".设置事件ID_( x_TempAddEvent ); ";
                            if (myFileObject.ImageName != "SYS_Sprite")
                            {
                                str5 = "";
                            }
                            str = str + "\t\t\t\tx_TempAddEvent = OS" + ChipIndex + ".CreateTask( #addr " + Group.GetFullName(myFileObject.GroupMes, myFileObject.EventList[j][0]) + " ); " + str5 + "OS" + ChipIndex + ".TrigEvent( x_TempAddEvent );\n";
                        }
                        else
                        {
                            str = str + "\t\t\t\tx_TempAddEvent = OS" + ChipIndex + ".CreateTask( #addr " + myFileObject.Name + "_" + myFileObject.EventList[j][myFileObject.GetLC()] + " ); OS" + ChipIndex + ".TrigEvent( x_TempAddEvent );\n";
                        }
                        str = str + "\t\t\t}\n";
                    }
                    str = str + "\t\t}\n";
                }
                // The control module's block is put in front of everything collected so far, so
                // its flags are tested first in each pass. All other modules keep their list order
                // after it.
                if ((myFileObject != null) && myFileObject.isControlModule)
                {
                    str2 = str + str2;
                }
                else
                {
                    str2 = str2 + str;
                }
            }
            // The label and loop header are prepended only after every module's block has been
            // gathered, because control-module blocks are inserted at the front.
            str2 = "\tdispatch:\n\tforever {\n" + str2;
            foreach (object obj4 in myModuleList)
            {
                MyObject obj5 = (MyObject) obj4;
                if (obj5.ChipIndex != ChipIndex)
                {
                    continue;
                }
                if (obj5 is MyFileObject)
                {
                    MyFileObject obj6 = (MyFileObject)obj5;
                    // Modules that Contain reports as having the function "OS_thread" get it
                    // called once on every pass of the loop.
                    if (Contain(obj6, "function_", "OS_thread"))
                    {
                        str2 = str2 + "\t\t" + obj5.Name + ".OS_thread();\n";
                    }
                }
            }
            // In task mode without SMOS, each pass ends by calling Schedule. In debug mode, a
            // block also sends the debug values whenever OS0.DebugTick exceeds 100 and then resets
            // the tick.
            if (!SMOS && (os_type == OS_Type.DRIVER_TASK))
            {
                str2 = str2 + "\t\tOS" + ChipIndex + ".Schedule();\n";
                if (G.DebugMode)
                {
                    str2 = str2 + "\t\tif( OS0.DebugTick > 100 ) {\n";
                    str2 = str2 + "\t\t\tOS0.DebugTick = 0;\n";
                    str2 = str2 + GetModuleMember();
                    str2 = str2 + "\t\t}\n";
                }
            }
            // The watchdog is cleared on every pass only in task mode, and only when a control
            // module was found on this chip.
            if ((os_type == OS_Type.DRIVER_TASK) && (str3 != null))
            {
                str2 = str2 + "\t\t" + str3 + ".OS_ClearWatchDog();\n";
            }
            // Closes the forever block opened above, then adds one more closing brace.
            str2 = str2 + "\t}\n";
            return (str2 + "}\n");
        }

        /// <summary>
        /// Builds send_data calls for every value marked for debug. It reads G.CGPanel.myModuleList
        /// directly, covering all chips, and emits each call with the owning object's Index.
        /// </summary>
        private static string GetModuleMember()
        {
            string Data = "";
            foreach (MyObject obj2 in G.CGPanel.myModuleList)
            {
                if (obj2 is MyFileObject)
                {
                    MyFileObject myModuleFile = (MyFileObject) obj2;
                    // In auto mode, every module's and variable's DebugOpen is reset to false
                    // while the list is walked.
                    if (isAuto)
                    {
                        myModuleFile.DebugOpen = false;
                    }
                    for (int i = 0; i < myModuleFile.ElementList.Length; i++)
                    {
                        // An element qualifies when its kind code in column 1 splits on "_" into
                        // at least three parts, with "debug" as the third. For example,
                        // "function_a_debug" qualifies. Names in column 2 that start with "OS_"
                        // are excluded, and function elements are sent as call expressions.
                        if (myModuleFile.ElementList[i][1].StartsWith("function_") && !myModuleFile.ElementList[i][2].StartsWith("OS_"))
                        {
                            string[] strArray = myModuleFile.ElementList[i][1].Split(new char[] { '_' });
                            if ((strArray.Length >= 3) && (strArray[2] == "debug"))
                            {
                                Data = Data + AddValue(obj2.Index, myModuleFile.Name + "." + myModuleFile.ElementList[i][myModuleFile.GetLC()] + "()");
                            }
                        }
                        if ((myModuleFile.ElementList[i][1].StartsWith("var_") || myModuleFile.ElementList[i][1].StartsWith("linkvar_")) && !myModuleFile.ElementList[i][2].StartsWith("OS_"))
                        {
                            string[] strArray2 = myModuleFile.ElementList[i][1].Split(new char[] { '_' });
                            if ((strArray2.Length >= 3) && (strArray2[2] == "debug"))
                            {
                                Data = Data + AddValue(obj2.Index, myModuleFile.Name + "." + myModuleFile.ElementList[i][myModuleFile.GetLC()]);
                            }
                        }
                    }
                }
                if (obj2 is GVar)
                {
                    GVar gvar = (GVar) obj2;
                    if (isAuto)
                    {
                        gvar.DebugOpen = false;
                    }
                    // Only global variables of type int32 are sent. The "?" prefix on both sides
                    // does not change the result of the comparison.
                    if (("?" + gvar.VarType) == "?int32")
                    {
                        Data = Data + AddValue(obj2.Index, gvar.Name);
                    }
                }
            }
            return Data;
        }

        /// <summary>
        /// Produces one indented debug-send line: the object index i first, then the expression
        /// whose value is sent.
        /// </summary>
        private static string AddValue(int i, string Data)
        {
            return ("\t\t\tSYS_Debug.send_data( " + i + ", " + Data + " );\n");
        }

        /// <summary>
        /// Walks one instruction chain through NextIns and emits native code. Block openers add a
        /// tab, CondiEndIns removes one and writes the closing brace, and ElseIns closes and
        /// reopens at the same depth. The body of the leading function or event starts at one tab,
        /// so its own closing brace appears when a CondiEndIns brings the indent back to zero.
        /// </summary>
        private static string ConvertOneMyIns(int ChipIndex, MyIns m)
        {
            // Keeps the chain's first instruction, because its GroupMes decides the final renaming
            // after m has been advanced to null.
            MyIns obj2 = m;
            string Code = null;
            string Tab = "\t";
            while (m != null)
            {
                if (m is UserFunctionIns)
                {
                    UserFunctionIns oneIns = (UserFunctionIns) m;
                    Code = Code + oneIns.GetFuncDefine() + AddNoteForIns(m) + "\n";
                    Code = Code + "{\n";
                    Tab = "\t";
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                    m = m.NextIns;
                    // These two branches advance m themselves and restart the loop, skipping the
                    // shared advance at the bottom.
                    continue;
                }
                if (m is EventIns)
                {
                    EventIns ins2 = (EventIns) m;
                    // An event with no owner is still emitted, but in auto mode a warning tells
                    // the user its code can never run.
                    if (isAuto && (ins2.owner == null))
                    {
                        Warning.WarningMessage = "此事件<" + ins2.EventEntry + ">为无效事件, 其中的程序永远都不会执行! 请删除此事件或者点击对应模块的事件按钮重新连接激活";
                    }
                    Code = Code + "void " + ins2.EventEntry + "()\n";
                    Code = Code + "{\n";
                    Tab = "\t";
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                    m = m.NextIns;
                    continue;
                }
                if (m is FuncIns)
                {
                    FuncIns ins4 = (FuncIns) m;
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                    Code = Code + Tab + ins4.MyEXP.GetExpCode() + ";" + AddNoteForIns(m) + "\n";
                }
                else if (m is WaitIns)
                {
                    WaitIns ins5 = (WaitIns) m;
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                    // Waiting is a loop that calls Schedule on every check, so other tasks keep
                    // running until the condition holds.
                    Code = Code + Tab + "while( !(" + ins5.MyEXP.GetExpCode() + ") ) { OS" + ChipIndex + ".Schedule(); }" + AddNoteForIns(m) + "\n";
                }
                else if (m is ForeverIns)
                {
                    ForeverIns ins6 = (ForeverIns) m;
                    Code = Code + Tab + "forever {\n";
                    Tab = Tab + "\t";
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                    // The Schedule call is written at the top of the forever body, before any of
                    // the body's instructions.
                    Code = Code + Tab + "OS" + ChipIndex + ".Schedule();\n";
                }
                else if (m is LoopIns)
                {
                    LoopIns ins7 = (LoopIns) m;
                    Code = Code + Tab + "loop( " + ins7.MyEXP.GetExpCode() + " ) {" + AddNoteForIns(m) + "\n";
                    Tab = Tab + "\t";
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                }
                else if (m is ExtIns)
                {
                    ExtIns ins8 = (ExtIns) m;
                    // Stores the iterated expression in the shared ModName field. The loop first
                    // positions on the first or last item according to ShunXu, then repeats while
                    // the item is non-empty.
                    ModName = ins8.MyEXP.GetExpCode();
                    if (ins8.ShunXu)
                    {
                        Code = Code + Tab + ModName + ".设置为第一个();" + AddNoteForIns(m) + "\n";
                    }
                    else
                    {
                        Code = Code + Tab + ModName + ".设置为最后一个();" + AddNoteForIns(m) + "\n";
                    }
                    Code = Code + Tab + "while( " + ModName + ".非空() ) {" + AddNoteForIns(m) + "\n";
                    Tab = Tab + "\t";
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                }
                else if (m is WhileIns)
                {
                    WhileIns ins9 = (WhileIns) m;
                    Code = Code + Tab + "while( " + ins9.MyEXP.GetExpCode() + " ) {" + AddNoteForIns(m) + "\n";
                    Tab = Tab + "\t";
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                }
                else if (m is IfElseIns)
                {
                    IfElseIns ins10 = (IfElseIns) m;
                    Code = Code + Tab + "if( " + ins10.MyEXP.GetExpCode() + " ) {" + AddNoteForIns(m) + "\n";
                    Tab = Tab + "\t";
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                }
                else if (m is CondiEndIns)
                {
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                    // The end of an ExtIns loop steps to the next or previous item, matching the
                    // direction chosen at the start, before the closing brace.
                    if (((CondiEndIns) m).InsStart is ExtIns)
                    {
                        ExtIns ins11 = (ExtIns) ((CondiEndIns) m).InsStart;
                        if (ins11.ShunXu)
                        {
                            Code = Code + Tab + ins11.MyEXP.GetExpCode() + ".设置为下一个();\n";
                        }
                        else
                        {
                            Code = Code + Tab + ins11.MyEXP.GetExpCode() + ".设置为上一个();\n";
                        }
                    }
                    // If the indent is already empty, the brace is still written with no indent
                    // and ErrorMessage is set, instead of throwing.
                    if (Tab.Length != 0)
                    {
                        Tab = Tab.Remove(0, 1);
                    }
                    else
                    {
                        Warning.ErrorMessage = "用户您好, 刚刚捕获了一个小小的软件异常, 应该不会影响您的后续操作.";
                    }
                    Code = Code + Tab + "}\n";
                }
                else if (m is ElseIns)
                {
                    // Drops one tab to close the if branch and opens else at the same depth, then
                    // restores the tab for the else body. This relies on an earlier IfElseIns
                    // having added that tab.
                    Tab = Tab.Remove(0, 1);
                    Code = Code + Tab + "}\n";
                    Code = Code + Tab + "else {\n";
                    Tab = Tab + "\t";
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                }
                else
                {
                    // An unknown instruction type stops the conversion and returns null, so any
                    // code built so far for this chain is discarded.
                    MessageBox.Show("<ConvertOneMyIns> 未知的指令: " + m.GetType());
                    return null;
                }
                m = m.NextIns;
            }
            // When the chain's first instruction belongs to a group, the whole generated text is
            // passed through Group.GetFullName.
            if (obj2.GroupMes != null)
            {
                Code = Group.GetFullName(obj2.GroupMes, Code);
            }
            return Code;
        }

        /// <summary>
        /// Appends a trailing "//#index" comment that ties the generated line to the instruction's
        /// Index.
        /// </summary>
        private static string AddNoteForIns(MyIns m)
        {
            return (" //#" + m.Index + " ");
        }

        /// <summary>
        /// Python form of ConvertOneMyIns. Indentation alone marks blocks, so CondiEndIns only
        /// removes a tab and writes an empty line. No Schedule calls, note markers or group
        /// renaming are emitted.
        /// </summary>
        private static string ConvertOneMyInsForPython(int ChipIndex, MyIns m)
        {
            string Code = null;
            string Tab = "\t";
            while (m != null)
            {
                if (m is UserFunctionIns)
                {
                    UserFunctionIns ins = (UserFunctionIns) m;
                    Code = Code + ins.GetFuncDefinePython() + "\n";
                    Tab = "\t";
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                    m = m.NextIns;
                }
                else if (m is EventIns)
                {
                    EventIns ins2 = (EventIns) m;
                    Code = Code + "# 当事件：" + ins2.EventEntry + " 成立则执行以下代码\n";
                    // The event entry name is passed through GetPinYin to form the function name,
                    // and a comment line above it keeps the original name.
                    Code = Code + "def " + GetPinYin(ins2.EventEntry) + "():\n";
                    Tab = "\t";
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                    m = m.NextIns;
                }
                else if (m is FuncIns)
                {
                    FuncIns ins3 = (FuncIns) m;
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                    Code = Code + Tab + ins3.MyEXP.GetExpCode() + "\n";
                    m = m.NextIns;
                }
                else if (m is WaitIns)
                {
                    WaitIns ins4 = (WaitIns) m;
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                    // Waiting becomes a busy loop with pass, because nothing is scheduled here.
                    Code = Code + Tab + "while not (" + ins4.MyEXP.GetExpCode() + "): pass\n";
                    m = m.NextIns;
                }
                else if (m is ForeverIns)
                {
                    ForeverIns ins5 = (ForeverIns) m;
                    Code = Code + Tab + "while True:\n";
                    Tab = Tab + "\t";
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                    m = m.NextIns;
                }
                else if (m is LoopIns)
                {
                    LoopIns ins6 = (LoopIns) m;
                    Code = Code + Tab + "for n in range(" + ins6.MyEXP.GetExpCode() + "):\n";
                    Tab = Tab + "\t";
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                    m = m.NextIns;
                }
                else if (m is ExtIns)
                {
                    ExtIns ins7 = (ExtIns) m;
                    // The iteration is written as a foreach(...) header with a colon, not as the
                    // native first/next stepping calls.
                    Code = Code + Tab + "foreach(" + ins7.MyEXP.GetExpCode() + "):\n";
                    Tab = Tab + "\t";
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                    m = m.NextIns;
                }
                else if (m is WhileIns)
                {
                    WhileIns ins8 = (WhileIns) m;
                    Code = Code + Tab + "while " + ins8.MyEXP.GetExpCode() + ":\n";
                    Tab = Tab + "\t";
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                    m = m.NextIns;
                }
                else if (m is IfElseIns)
                {
                    IfElseIns ins9 = (IfElseIns) m;
                    Code = Code + Tab + "if " + ins9.MyEXP.GetExpCode() + ":\n";
                    Tab = Tab + "\t";
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                    m = m.NextIns;
                }
                else if (m is CondiEndIns)
                {
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                    if (Tab.Length != 0)
                    {
                        Tab = Tab.Remove(0, 1);
                    }
                    else
                    {
                        Warning.ErrorMessage = "用户您好, 刚刚捕获了一个小小的软件异常, 应该不会影响您的后续操作.";
                    }
                    // Writes an empty line at the reduced indent in place of a closing brace.
                    Code = Code + Tab + "\n";
                    m = m.NextIns;
                }
                else if (m is ElseIns)
                {
                    Tab = Tab.Remove(0, 1);
                    Code = Code + Tab + "else :\n";
                    Tab = Tab + "\t";
                    Code = Code + AddInsSim(Tab, ChipIndex, m);
                    m = m.NextIns;
                }
                else
                {
                    MessageBox.Show("<ConvertOneMyIns> 未知的指令: " + m.GetType());
                    return null;
                }
            }
            return Code;
        }

        /// <summary>
        /// In SimulateMode, returns two lines to place before an instruction's code: a
        /// REMO_ModuleWrite carrying the instruction index and the setting of CInsIndex. Otherwise
        /// it returns null, which adds nothing when concatenated.
        /// </summary>
        private static string AddInsSim(string Tab, int ChipIndex, MyIns m)
        {
            if (SimulateMode)
            {
                // The index is packed into the upper 16 bits with 2 in the low bits. For example,
                // Index 3 gives 3 * 65536 + 2 = 196610.
                return (Tab + "OS" + ChipIndex + ".REMO_ModuleWrite( " + ((m.Index * 0x10000) + 2) + ", 2 );\n" + Tab + "#.CInsIndex = " + m.Index + ";\n");
            }
            return null;
        }

        /// <summary>
        /// Returns a fixed set of scratch variables: three int32 values D1 to D3 and three bools B1
        /// to B3.
        /// </summary>
        private static string LocalVarDefine()
        {
            string str = ""; 
            str += ("int32 D1;\n");
            str += ("int32 D2;\n");
            str += ("int32 D3;\n");
            str += ("bool B1;\n");
            str += ("bool B2;\n");
            return (str + "bool B3;\n");
        }
    }
}
