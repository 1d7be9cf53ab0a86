/*
 * Rebuilds a saved graphical program from config rows that are already split into tokens.
 * ModuleConfig reads one component block and loads the module definition through
 * GetModuleFromMacroFile. It then applies the saved placement, appearance, event, parameter and
 * simulation values and adds the module to the module list. Module definitions come from macro
 * files, read by GetModuleFromMacroFileBase, which sorts element rows into interface,
 * link-interface, event and variable lists and loads per-language extend files through
 * LoadExtendFile and ParseExtendMes. The Link*Config methods each handle one row, looking modules
 * up by name to wire ports and to pair instruction blocks with their end markers, so those modules
 * must already be in the list. Every config method takes the current row index and returns where
 * it stopped, so the caller can keep scanning.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using n_OS;
using c_MyObjectSet;
using n_HardModule;
using n_GUIset;
using n_MyObjectList;
using n_ImagePanel;
using n_EventLink;
using n_UIModule;
using n_MidPortList;
using n_MyIns;
using n_UserFunctionIns;
using n_CondiEndIns;
using n_EventIns;
using n_LoopIns;
using n_ExtIns;
using n_ForeverIns;
using n_WhileIns;
using n_IfElseIns;
using n_ElseIns;

namespace n_GUIcoder
{
    public static partial class GUIcoder
    {
        /// <summary>
        /// Consumes rows from index i up to the "[组件结束]" row and returns the index it stopped at:
        /// that end row, or ConfigList.Length if there is none. Placement and appearance values are
        /// held in locals and applied after the loop, so their order inside the block does not
        /// matter. Event, interface, parameter and simulation rows write straight into cModule, so
        /// they must come after the "[组件路径]" row. When no module could be loaded, nothing is added.
        /// </summary>
        static int ModuleConfig(ImagePanel vGPanel, MyObjectList myModuleList, string[][] ConfigList, int i)
        {
            string OuterName = null;
            string FunctionName = null;
            string DriveFilePath = null;
            string PackOwner = null;

            // Width and Height use -1 to mean "not given"; only other values overwrite the
            // module's own size after the loop.
            int PX = 0;
            int PY = 0;
            int Width = -1;
            int Height = -1;

            int ModuleAngle = 0;

            HardModule cModule = null;

            string DllFilePath;

            // Color.Empty and null mark a value as absent, so only the colors, font, text and
            // extend values found in the block replace the module's defaults.
            Color BackColor = Color.Empty;
            Color FrameColor = Color.Empty;
            Color ForeColor = Color.Empty;
            Font TextFont = null;
            string Text = null;

            string ExtendValue = null;
            string ExtendValue1 = null;

            bool Flip = false;

            for (; i < ConfigList.Length; i++)
            {
                string[] cConfig = ConfigList[i];

                // The start tag carries no data.
                if ((cConfig[0] == "[组件]"))
                {
                    continue;
                }
                else if ((cConfig[0] == "[组件结束]"))
                {
                    break;
                }
                else if ((cConfig[0] == "[组件路径]"))
                {
                    // Rejoins the tokens from index 2 onward with single spaces, so a library path
                    // that contains spaces survives the space-based split; tokens [tag, x, "a",
                    // "b.B"] give "a b.B". Token 1 is not read.
                    string tDriveFilePath = null;
                    for (int j = 2; j < cConfig.Length; j++)
                    {
                        tDriveFilePath += cConfig[j];
                        if (j != cConfig.Length - 1)
                        {
                            tDriveFilePath += " ";
                        }
                    }
                    DllFilePath = OS.ModuleLibPath + tDriveFilePath;

                    // When the file is not under the module library, VersionSwitch.Switch supplies
                    // a replacement path. If that also fails, a warning is stored, i moves to the
                    // end row and the loop exits with cModule still null, so the block is skipped.
                    if (! File.Exists(DllFilePath))
                    {
                        DllFilePath = VersionSwitch.Switch(tDriveFilePath);

                        if (DllFilePath == null || ! File.Exists(DllFilePath))
                        {
                            n_Debug.Warning.ErrorLoadMessage = "<ModuleConfig> 不存在的文件: " + DllFilePath
                                                          + "\n系统打开文件时遇到了一个严重问题, 您的文件中用到了一个过时的模块导致无法正常工作. 一般每种过时模块都会有对应的新版模块, 可直接删除替换即可. "
                                                          + "\n如果用到了旧版音乐库, 目前也已经不支持, 请直接拖进来新的音乐变量, 然后通过打开按钮导入音乐库即可. "
                                                          + "\n如果不解决问题的话, 这个黄色提示框会一直显示. 请尝试按照上述解决步骤操作并保存, 关闭软件后再重新打开此文件即可.";
                            while (ConfigList[i][0] != "[组件结束]") i++;
                            break;
                        }
                    }

                    // GetModuleFromMacroFile reports its own error and returns null on failure;
                    // moving i to the end row keeps the caller's scan aligned with the next block.
                    cModule = GetModuleFromMacroFile(DllFilePath);
                    if (cModule == null)
                    {
                        while (ConfigList[i][0] != "[组件结束]") i++;
                        break;
                    }
                }
                else if ((cConfig[0] == "[名称]"))
                {
                    // Single-token values are read from index 1; any further tokens on these rows
                    // are not used.
                    OuterName = cConfig[1];
                }
                else if ((cConfig[0] == "[分组]"))
                {
                    FunctionName = cConfig[1];
                }
                else if ((cConfig[0] == "[语言]"))
                {
                    DriveFilePath = cConfig[1];
                }
                else if ((cConfig[0] == "[封包]"))
                {
                    PackOwner = cConfig[1];
                }
                else if ((cConfig[0] == "[文字]"))
                {
                    // Blanking the tag and joining with spaces gives a leading space, which
                    // Remove(0, 1) drops, so internal spaces are kept: [tag, "Hello", "world"]
                    // becomes "Hello world". This also overwrites the tag inside ConfigList
                    // itself.
                    cConfig[0] = "";
                    Text = String.Join(" ", cConfig).Remove(0, 1);
                }
                else if ((cConfig[0] == "[扩展参数]"))
                {
                    cConfig[0] = "";
                    ExtendValue = String.Join(" ", cConfig).Remove(0, 1);
                }
                else if ((cConfig[0] == "[扩展参数1]"))
                {
                    cConfig[0] = "";
                    ExtendValue1 = String.Join(" ", cConfig).Remove(0, 1);
                }
                else if ((cConfig[0] == "[背景颜色]"))
                {
                    // Colors are stored as a signed 32-bit ARGB integer.
                    BackColor = Color.FromArgb(Int32.Parse(cConfig[1]));
                }
                else if ((cConfig[0] == "[边框颜色]"))
                {
                    FrameColor = Color.FromArgb(Int32.Parse(cConfig[1]));
                }
                else if ((cConfig[0] == "[文字颜色]"))
                {
                    ForeColor = Color.FromArgb(Int32.Parse(cConfig[1]));
                }
                else if ((cConfig[0] == "[字体]"))
                {
                    cConfig[0] = "";
                    string cConfigString = String.Join(" ", cConfig).Remove(0, 1);
                    TextFont = Common.GetFontFromString(cConfigString);

                    // A font row also sets Height to the measured height of "0" in that font. A
                    // "[尺寸]" Height row that comes later overrides it, and one that comes earlier
                    // is overwritten by it.
                    Height = (int)GUIset.mg.MeasureString("0", TextFont).Height;
                }
                else if ((cConfig[0] == "[坐标]"))
                {
                    // Coordinate and size rows have four tokens: tag, axis or dimension name, an
                    // unread token at index 2, and the integer value at index 3.
                    if ((cConfig[1] == "X"))
                    {
                        PX = Int32.Parse(cConfig[3]);
                    }
                    else if ((cConfig[1] == "Y"))
                    {
                        PY = Int32.Parse(cConfig[3]);
                    }
                    else
                    {
                        // An unknown axis only raises a message; the row is otherwise ignored.
                        G.FlashBox.Run("<ModuleConfig> 未知的坐标配置项: " + cConfig[1]);
                    }
                }
                else if ((cConfig[0] == "[尺寸]"))
                {
                    if ((cConfig[1] == "Width"))
                    {
                        Width = Int32.Parse(cConfig[3]);
                    }
                    else if ((cConfig[1] == "Height"))
                    {
                        Height = Int32.Parse(cConfig[3]);
                    }
                    else
                    {
                        G.FlashBox.Run("<ModuleConfig> 未知的尺寸配置项: " + cConfig[1]);
                    }
                }
                else if ((cConfig[0] == "[角度]"))
                {
                    // The angle is an integer passed to SetUserValue with the position and flip
                    // after the loop.
                    ModuleAngle = Int32.Parse(cConfig[1]);
                }
                else if ((cConfig[0] == "[翻转]"))
                {
                    // Only the exact string "True" counts as flipped.
                    Flip = (cConfig[1] == "True");
                }
                else if ((cConfig[0] == "[事件]"))
                {
                    // Token 1 is the event path and token 3 the handler name. Names containing
                    // "_系统空闲时" or "_系统启动时" have that part replaced by "_反复执行" or "_初始化" before
                    // use.
                    string tEventPath = cConfig[1];
                    string tEventName = cConfig[3];

                    if (tEventName.IndexOf("_系统空闲时") != -1)
                    {
                        string t = tEventName.Replace("_系统空闲时", "_反复执行");
                        tEventName = t;
                    }

                    if (tEventName.IndexOf("_系统启动时") != -1)
                    {
                        string t = tEventName.Replace("_系统启动时", "_初始化");
                        tEventName = t;
                    }

                    // The first EventList entry whose path in slot 2 matches gets the handler name
                    // in slot 0. The ELNote is added to the panel's EL list whether or not a match
                    // was found.
                    for (int j = 0; j < cModule.EventList.Length; j++)
                    {
                        if (cModule.EventList[j][2] == tEventPath)
                        {
                            cModule.EventList[j][0] = tEventName;
                            break;
                        }
                    }

                    ELNote cElement = new ELNote(OuterName, tEventPath, tEventName);
                    vGPanel.EL.Add(cElement);
                }
                else if ((cConfig[0] == "[接口]"))
                {
                    string tEventPath = cConfig[1];

                    // Same lookup for link interfaces: only the first matching entry is renamed,
                    // using token 3.
                    for (int j = 0; j < cModule.LinkInterfaceList.Length; j++)
                    {
                        if (cModule.LinkInterfaceList[j][2] == tEventPath)
                        {
                            cModule.LinkInterfaceList[j][0] = cConfig[3];
                            break;
                        }
                    }
                }
                else if ((cConfig[0] == "[参数]"))
                {
                    string tEventPath = cConfig[1];
                    string tEventName = cConfig[3];

                    // There is no break here, so every VarList entry with the matching path
                    // receives the value, not just the first.
                    for (int j = 0; j < cModule.VarList.Length; j++)
                    {
                        if (cModule.VarList[j][2] == tEventPath)
                        {
                            cModule.VarList[j][0] = tEventName;
                        }
                    }
                }
                else if ((cConfig[0] == "[仿真]"))
                {
                    // Comma-separated values: mid X, mid Y and angle, optionally followed by a
                    // visibility flag and then width and height. "10,20,90,True,30,40" sets all
                    // six.
                    string tPos = cConfig[1];
                    if (tPos != null)
                    {
                        cModule.ExistSimValue = true;
                        string[] tValue = tPos.Split(',');
                        cModule.SimMidX = float.Parse(tValue[0]);
                        cModule.SimMidY = float.Parse(tValue[1]);
                        cModule.SimAngle = float.Parse(tValue[2]);
                        if (tValue.Length >= 4)
                        {
                            cModule.SimVisible = (tValue[3] == "True");
                        }
                        if (tValue.Length >= 5)
                        {
                            cModule.SimWidth = float.Parse(tValue[4]);
                            cModule.SimHeight = float.Parse(tValue[5]);
                        }
                    }
                }
                else if ((cConfig[0] == "[S_Image]"))
                {
                    // Each of the sprite and simulation rows below sets ExistSimValue, even if no
                    // "[仿真]" row is present.
                    cModule.ExistSimValue = true;

                    string cSpriteFilePath = null;
                    // The sprite path is rejoined from token 1 onward with spaces, so paths with
                    // spaces stay whole.
                    for (int j = 1; j < cConfig.Length; j++)
                    {
                        cSpriteFilePath += cConfig[j];
                        if (j != cConfig.Length - 1)
                        {
                            cSpriteFilePath += " ";
                        }
                    }

                    cModule.SpriteFilePath = cSpriteFilePath;
                }
                else if ((cConfig[0] == "[S_Value]"))
                {
                    cModule.ExistSimValue = true;

                    // Three comma-separated floats fill SimRolX, SimRolY and SimimgAngle in that
                    // order.
                    string[] Value = cConfig[1].Split(',');
                    cModule.SimRolX = float.Parse(Value[0]);
                    cModule.SimRolY = float.Parse(Value[1]);
                    cModule.SimimgAngle = float.Parse(Value[2]);
                }
                else if ((cConfig[0] == "[S_NotHit]"))
                {
                    cModule.ExistSimValue = true;
                    cModule.NotHitList = cConfig[1];
                }
                else if ((cConfig[0] == "[仿真M]"))
                {
                    cModule.ExistSimValue = true;

                    // Four comma-separated values: a flag that is true only for "True", followed
                    // by three integers for start power, speed down and inertia.
                    string[] Value = cConfig[1].Split(',');
                    cModule.SimSwapPin = Value[0] == "True";
                    cModule.SimStartPower = Int32.Parse(Value[1]);
                    cModule.SimSpeedDown = Int32.Parse(Value[2]);
                    cModule.SimInertia = Int32.Parse(Value[3]);
                }
                else if ((cConfig[0] == "[键值]"))
                {
                    // Key bindings are handed over as a comma-split array.
                    string[] Value = cConfig[1].Split(',');
                    cModule.SetBindKeyList(Value);
                }
                else
                {
                    // Unknown tags only raise a message box; parsing continues with the next row.
                    ConfigError("<ModuleConfig> 未知的配置项: " + cConfig[0]);
                }
            }

            // Reached when the block had no path row or loading failed. i already points at the
            // end row, so the caller resumes after this block.
            if (cModule == null)
            {
                return i;
            }

            // Placement is applied first; an explicit Width or Height then replaces whatever the
            // module file or SetUserValue provided.
            cModule.SetUserValue(OuterName, FunctionName, DriveFilePath, PX, PY, ModuleAngle, Flip);
            if (Width != -1)
            {
                cModule.Width = Width;
            }
            if (Height != -1)
            {
                cModule.Height = Height;
            }

            if (PackOwner != null)
            {
                cModule.PackOwner = PackOwner;

                // PackOwner is a comma-separated string. A first field of "hid" marks the module
                // as hidden in the pack and also lets it float.
                string[] PackMes = PackOwner.Split(',');
                if (PackMes[0] == "hid")
                {
                    cModule.PackHid = true;
                    cModule.CanFloat = true; //**//防止“拾取底板值后换成浮动”变异成“没换值就浮动”
                }
            }

            // Pad-shape modules are always allowed to float.
            if (cModule.ImageName == "SYS_PADSHAP")
            {
                cModule.CanFloat = true; //**//防止“没换值就浮动”
            }

            if (BackColor != Color.Empty)
            {
                cModule.BackColor = BackColor;
            }
            if (FrameColor != Color.Empty)
            {
                cModule.FrameColor = FrameColor;
            }
            if (ForeColor != Color.Empty)
            {
                cModule.ForeColor = ForeColor;
            }

            if (TextFont != null)
            {
                cModule.TextFont = TextFont;
            }
            if (Text != null)
            {
                cModule.Text = Text;
            }

            if (ExtendValue != null)
            {
                cModule.ExtendValue = ExtendValue;
            }
            if (ExtendValue1 != null)
            {
                cModule.ExtendValue1 = ExtendValue1;
            }

            // Client modules are wrapped in a UIModule before being listed, and other modules are
            // added as they are. Either way, later link rows find them by name through
            // myModuleList.
            if (cModule.isClientModule)
            {
                UIModule tCModule = new UIModule(cModule);
                myModuleList.Add(tCModule);
            }
            else
            {
                myModuleList.Add(cModule);
            }
            return i;
        }
        /// <summary>
        /// Shows the message behind a prefix that suggests opening the file with a newer release of
        /// the software.
        /// </summary>
        static void ConfigError(string Mes)
        {
            System.Windows.Forms.MessageBox.Show("遇到未知条目，建议您在官网下载最新版软件打开此文件：\n" + Mes);
        }

        /// <summary>
        /// Files ending in ".B" are parsed as macro files directly. Any other file is treated as a
        /// module file whose driver path leads to a macro file. Any exception is shown in a message
        /// box and turned into null, which ModuleConfig uses to skip the block.
        /// </summary>
        public static HardModule GetModuleFromMacroFile(string FilePath)
        {
            try
            {
                if (FilePath.EndsWith(".B"))
                {
                    return (GetModuleFromMacroFileBase(null, FilePath, null));
                }
                else
                {
                    return (GetModuleFromModuleFile(FilePath));
                }
            }
            catch (Exception t)
            {
                System.Windows.Forms.MessageBox.Show(t.ToString());
                return null;
            }
        }

        /// <summary>
        /// Reads the macro file at FilePath and fills a HardModule with names, languages,
        /// resources, images, simulation type and element lists, then builds its port list. A
        /// module passed in as cModule is filled in place, but a "[组件文件]" row creates a new one. A
        /// non-null RealPath replaces FilePath as the recorded macro path and base folder.
        /// </summary>
        static HardModule GetModuleFromMacroFileBase(string RealPath,string FilePath, HardModule cModule)
        {
            string[] Pt = null;
            string[] Pm = null;

            // Strips the OS.ModuleLibPath prefix and puts Config.PathPre_ModuleLib and a space in
            // front, so FilePath must start with the module library path.
            string IncPackFilePath = n_Config.Config.PathPre_ModuleLib + " " + FilePath.Remove(0, n_OS.OS.ModuleLibPath.Length);

            string cFileString = VIO.OpenTextFile(FilePath);

            int ElementNum = 0;
            string[][] ElementList = null;

            string[] ResourceList = null;
            string[] UIModuleEXList = null;

            ModuleMessage[] mml = null;
            string CommonRefFile = null;

            int SimulateType = 0;

            string ModuleImage = "";
            string ChipType = "";

            string[][] cConfig = GetConfigFromText(cFileString);
            for (int i = 0; i < cConfig.Length; i++)
            {
                switch (cConfig[i][0])
                {
                    case "[组件文件]":
                        // The component file named in the row is resolved against the macro file's
                        // folder, found by cutting after the last backslash or OS.PATH_SC.
                        string MacroFilePath = FilePath.Remove(FilePath.LastIndexOfAny(new char[] { '\\', OS.PATH_SC }) + 1);
                        cModule = new HardModule(MacroFilePath + cConfig[i][1]);
                        break;
                    case "[公共引用]":
                        CommonRefFile = cConfig[i][1];
                        break;
                    case "[实物图片]":
                        // Each image name has ".png" changed to ".jpg" and, unless the list
                        // already starts with "a", gets an "a" prefix per comma-separated entry:
                        // "x.png,y.png" becomes "ax.jpg,ay.jpg". Only the first entry is checked
                        // for the prefix.
                        ModuleImage = cConfig[i][1];
                        ModuleImage = ModuleImage.Replace(".png", ".jpg");

                        if (ModuleImage != "")
                        {
                            bool exis = ModuleImage.StartsWith("a");
                            if (!exis)
                                ModuleImage = "a" + ModuleImage.Replace(",", ",a");
                        }

                        break;
                    case "[组件名称]":
                        Pt = cConfig[i];
                        break;
                    case "[模块型号]":
                        ChipType = cConfig[i][1];
                        break;
                    case "[资源占用]":
                        cConfig[i][0] = "";
                        // Joining with commas after blanking the tag gives a leading comma that
                        // Trim(',') removes; the remaining tokens become the resource list.
                        string[] ConsumeList = string.Join(",", cConfig[i]).Trim(',').Split(',');
                        ResourceList = ConsumeList;
                        break;
                    case "[控件属性]":
                        string[] EXList = (cConfig[i][1]).Split(',');
                        UIModuleEXList = EXList;
                        break;
                    case "[仿真类型]":
                        SimulateType = Int32.Parse(cConfig[i][1]);
                        break;
                    case "[语言列表]":
                        // Extend files are looked for in a folder named after the macro file
                        // without its extension. ElementList is sized to the row count minus one,
                        // an upper bound on element rows. It stays null until this row, so element
                        // rows must come after the language row.
                        string ExtendPathBase = FilePath.Remove(FilePath.LastIndexOf("."));
                        mml = LoadExtendFile(ExtendPathBase, cConfig[i]);

                        cConfig[i][0] = null;
                        // Blanking the tag to null and trimming the leading space leaves only the
                        // language codes in Pm.
                        Pm = string.Join(" ", cConfig[i]).TrimStart(' ').Split(' ');
                        ElementList = new String[cConfig.Length - 1][];
                        break;
                    case "[元素子项]":
                        // The whole row is kept with its tag at index 0; index 1 holds the element
                        // kind tested below and index 2 the path that ModuleConfig matches
                        // against.
                        string[] t = string.Join(" ", cConfig[i]).Split(' ');
                        ElementList[ElementNum] = t;
                        ElementNum++;
                        break;
                    default:
                        System.Windows.Forms.MessageBox.Show("<ModuleConfig> 未知的配置项: " + cConfig[i][0]);
                        break;
                }
            }

            // Values not found in the file stay null, or empty for ChipType, and are still
            // assigned.
            cModule.ResourceList = ResourceList;
            cModule.UIModuleEXList = UIModuleEXList;
            cModule.CommonRefFile = CommonRefFile;
            cModule.ChipType = ChipType;

            // A non-empty ImageList from the module takes priority; the file's image row is used
            // only when ImageList is null or empty.
            if (cModule.ImageList == null || cModule.ImageList == "")
            {
                cModule.ModuleImageList = ModuleImage;
            }
            else
            {
                cModule.ModuleImageList = cModule.ImageList;
            }

            // The second comma field of UserName replaces name token 3 and the user name of the
            // second language entry. This needs at least four name tokens and a loaded extend file
            // in slot 1 of mml.
            if (cModule.UserName != null && cModule.UserName != "")
            {
                Pt[3] = cModule.UserName.Split(',')[1];
                mml[1].UserName = Pt[3];
            }

            cModule.SimulateType = SimulateType;

            // Element rows are copied into an array of exact size. The next four passes pick
            // subsets by the kind token at index 1: prefix "interface_", prefix "linkinterface_",
            // exactly "event", and prefix "linkconst_" or "linkvar_".
            cModule.ElementList = new String[ElementNum][];
            for (int i = 0; i < ElementNum; i++)
            {
                cModule.ElementList[i] = ElementList[i];
            }

            int InterfaceElementNum = 0;
            string[][] InterfaceElementList = new String[ElementNum][];
            for (int i = 0; i < ElementNum; i++)
            {
                if (ElementList[i][1].StartsWith("interface_"))
                {
                    InterfaceElementList[InterfaceElementNum] = ElementList[i];
                    InterfaceElementNum++;
                }
            }
            cModule.InterfaceList = new String[InterfaceElementNum][];
            for (int i = 0; i < InterfaceElementNum; i++)
            {
                cModule.InterfaceList[i] = InterfaceElementList[i];
            }

            int LinkInterfaceElementNum = 0;
            string[][] LinkInterfaceElementList = new String[ElementNum][];
            for (int i = 0; i < ElementNum; i++)
            {
                if (ElementList[i][1].StartsWith("linkinterface_"))
                {
                    LinkInterfaceElementList[LinkInterfaceElementNum] = ElementList[i];
                    // Slot 0 is cleared because it later holds the user's name written by
                    // ModuleConfig. These subset lists hold the same row arrays as ElementList, so
                    // the clearing shows there as well.
                    LinkInterfaceElementList[LinkInterfaceElementNum][0] = "";
                    LinkInterfaceElementNum++;
                }
            }
            cModule.LinkInterfaceList = new String[LinkInterfaceElementNum][];
            for (int i = 0; i < LinkInterfaceElementNum; i++)
            {
                cModule.LinkInterfaceList[i] = LinkInterfaceElementList[i];
            }

            int EventElementNum = 0;
            string[][] EventElementList = new String[ElementNum][];
            for (int i = 0; i < ElementNum; i++)
            {
                if (ElementList[i][1] == "event")
                {
                    EventElementList[EventElementNum] = ElementList[i];
                    EventElementList[EventElementNum][0] = "";
                    EventElementNum++;
                }
            }
            cModule.EventList = new String[EventElementNum][];
            for (int i = 0; i < EventElementNum; i++)
            {
                cModule.EventList[i] = EventElementList[i];
            }

            int VarElementNum = 0;
            string[][] VarList = new String[ElementNum][];
            for (int i = 0; i < ElementNum; i++)
            {
                if (ElementList[i][1].StartsWith("linkconst_") || ElementList[i][1].StartsWith("linkvar_"))
                {
                    VarList[VarElementNum] = ElementList[i];
                    VarList[VarElementNum][0] = "";
                    VarElementNum++;
                }
            }
            cModule.VarList = new String[VarElementNum][];
            for (int i = 0; i < VarElementNum; i++)
            {
                cModule.VarList[i] = VarList[i];
            }

            cModule.mm = mml;

            cModule.IncPackFilePath = IncPackFilePath;
            cModule.NameList = Pt;
            cModule.LanguageList = Pm;

            // BasePath is the folder part of the recorded macro path, up to and including the last
            // OS.PATH_S.
            if (RealPath != null)
            {
                cModule.MacroFilePath = RealPath;
                cModule.BasePath = RealPath.Remove(RealPath.LastIndexOf(OS.PATH_S) + 1);
            }
            else
            {
                cModule.MacroFilePath = FilePath;
                cModule.BasePath = FilePath.Remove(FilePath.LastIndexOf(OS.PATH_S) + 1);
            }

            cModule.MacroFilePathPart = n_Config.Config.PathPre_ModuleLib + " " + cModule.MacroFilePath.Remove(0, n_OS.OS.ModuleLibPath.Length); //内嵌语言包引用组件路径，给下载库占位转录到LibPart目录下用的

            // IncBasePath is the folder part of the library-relative path, cut the same way.
            cModule.IncBasePath = IncPackFilePath.Remove(IncPackFilePath.LastIndexOf(OS.PATH_S) + 1);

            // Ports are built only after every element list is in place.
            cModule.CreateIPortList();

            // A missing "[组件名称]" row only warns; the module is still returned with NameList null.
            if (Pt == null)
            {
                System.Windows.Forms.MessageBox.Show("组件包封装的格式不对,未发现组件名称项:\n" + FilePath);
            }
            return cModule;
        }

        /// <summary>
        /// Creates the module from the module file and then fills that same object from the macro
        /// file at its DriverFilePath, taken relative to the module library. FilePath is passed as
        /// RealPath so the recorded paths point at the module file. Only fModule is returned, so
        /// the macro data counts only when it is written into that object.
        /// </summary>
        static HardModule GetModuleFromModuleFile(string FilePath)
        {
            HardModule fModule = new HardModule(FilePath);

            //此处补充组件名称:
            GetModuleFromMacroFileBase(FilePath, n_OS.OS.ModuleLibPath + fModule.DriverFilePath, fModule);

            return fModule;
        }

        /// <summary>
        /// LanguageList[0] is the tag, so language k goes to slot k-1. [tag, "c", "en"] looks for
        /// extend_c.txt and extend_en.txt and fills slots 0 and 1. A language without a file leaves
        /// a null slot.
        /// </summary>
        public static ModuleMessage[] LoadExtendFile(string Folder, string[] LanguageList)
        {
            string[] LanguageFilePathList = new string[LanguageList.Length - 1];
            ModuleMessage[] mml = new ModuleMessage[LanguageList.Length - 1];
            for (int i = 1; i < LanguageList.Length; i++)
            {
                string FilePath = Folder + OS.PATH_S + "extend_" + LanguageList[i] + ".txt";
                if (! File.Exists(FilePath))
                {
                    continue;
                }

                string Mes = VIO.OpenTextFile(FilePath);
                mml[i - 1] = new ModuleMessage();
                mml[i - 1].Language = LanguageList[i];
                ParseExtendMes(Mes, mml[i - 1]);
            }
            return mml;
        }

        /// <summary>
        /// Splits the text on '\n' and scans for &lt;module&gt;, &lt;name&gt; and &lt;member&gt;
        /// blocks. Block bodies are joined with "\n" and trailing newlines are trimmed. Non-empty
        /// name text replaces the module text. Members go into MemberMesList in file order.
        /// </summary>
        public static void ParseExtendMes(string Mes, ModuleMessage mm)
        {
            string tMes = Mes;

            string[] MesList = (tMes.Split('\n'));
            string moduleMes = "";
            string nameMes = "";
            // The buffer holds up to 100 members and is copied into an exact-size array at the
            // end.
            MemberMes[] memberMesList = new MemberMes[100];
            int num = 0;

            for (int i = 0; i < MesList.Length; i++)
            {
                // After a module block, i points at the closing line, which then fails the name
                // and member checks in this same pass.
                if (MesList[i].StartsWith("<module>"))
                {
                    for (int j = i + 1; j < MesList.Length; j++)
                    {
                        if (MesList[j].StartsWith("</module>"))
                        {
                            i = j;
                            moduleMes = moduleMes.TrimEnd('\n');
                            break;
                        }
                        moduleMes += MesList[j] + "\n";
                    }
                }

                if (MesList[i].StartsWith("<name>"))
                {
                    // The header's last character is dropped before splitting on spaces; token 1
                    // becomes InnerName and token 2 UserName.
                    string MesBase = MesList[i].Remove(MesList[i].Length - 1);
                    string[] namenamenameString = MesBase.Split(' ');
                    string letterName = namenamenameString[1];
                    string chineseName = namenamenameString[2];
                    mm.InnerName = letterName;
                    mm.UserName = chineseName;

                    for (int j = i + 1; j < MesList.Length; j++)
                    {
                        if (MesList[j].StartsWith("</name>"))
                        {
                            i = j;
                            nameMes = nameMes.TrimEnd('\n');
                            if (nameMes != "")
                            {
                                moduleMes = nameMes;
                            }
                            break;
                        }
                        nameMes += MesList[j] + "\n";
                    }
                }
                else if (MesList[i].StartsWith("<member>"))
                {
                    string MesBase = MesList[i].Remove(MesList[i].Length - 1);
                    string[] memberMesBase = MesBase.Split(' ');

                    string letterType = "";
                    string letterName = "";
                    string chineseName = "";
                    // A two-token header gives only a name. Longer headers give a type, a name,
                    // and a user name rejoined from the remaining tokens: "<member int count A B>"
                    // yields type "int", name "count" and user name "A B" once the last character
                    // is dropped.
                    if (memberMesBase.Length == 2)
                    {
                        letterName = memberMesBase[1];
                    }
                    else
                    {
                        letterType = memberMesBase[1];
                        letterName = memberMesBase[2];
                        for (int j = 3; j < memberMesBase.Length; j++)
                        {
                            chineseName += memberMesBase[j] + " ";
                        }
                        chineseName = chineseName.TrimEnd(' ');
                    }

                    memberMesList[num] = new MemberMes();
                    memberMesList[num].InnerName = letterName;
                    memberMesList[num].UserName = chineseName;
                    memberMesList[num].Type = letterType;

                    string memberMes = "";

                    // The member body runs to the next "</member>" line, and i jumps there so body
                    // lines are not scanned as headers.
                    for (int j = i + 1; j < MesList.Length; j++)
                    {
                        if (MesList[j].StartsWith("</member>"))
                        {
                            i = j;
                            memberMes = memberMes.TrimEnd('\n');
                            break;
                        }
                        memberMes += MesList[j] + "\n";
                    }

                    memberMesList[num].Mes = memberMes;

                    num++;
                }
            }

            mm.MemberMesList = new MemberMes[num];
            for (int i = 0; i < num; i++)
            {
                mm.MemberMesList[i] = memberMesList[i];
            }
            mm.ModuleMes = moduleMes;
        }

        /// <summary>
        /// Row tokens: 1 source module, 2 source port, 3 a string whose part after '#' is a color
        /// index, 4 target module, 5 target port, then optionally 6 a mid-point list number and 7
        /// onward "x,y" points. A link takes one row, so i is returned unchanged.
        /// </summary>
        static int LinkConfig(MyObjectList myModuleList, MidPortList myMidPortList, string[][] ConfigList, int i)
        {
            string[] cConfig = ConfigList[i];
            HardModule cModule = (HardModule)myModuleList.GetModuleFromName(cConfig[1]);

            // Links whose source module is not in the list are skipped without a message.
            if (cModule == null)
            {
                return i;
            }

            Port Port1 = cModule.GetPort(cConfig[2]);
            // Interface ports link to a whole module, so only TargetModule is set; other ports are
            // linked to the named port on the target.
            if (Port1.FuncName == ",INTERFACE,")
            {
                Port1.TargetModule = (HardModule)myModuleList.GetModuleFromName(cConfig[4]);
            }
            else
            {
                try
                {
                    Port1.TargetPort = ((HardModule)myModuleList.GetModuleFromName(cConfig[4])).GetPort(cConfig[5]);
                }
                catch
                {
                    // If the target cannot be resolved, its module and port names are shown and
                    // TargetPort is left unset.
                    System.Windows.Forms.MessageBox.Show(cConfig[4] + "," + cConfig[5]);
                }
            }

            // "abc#3" gives ColorIndex 3; without a '#' the color is left unchanged.
            int vColorIndex = cConfig[3].IndexOf('#');
            if (vColorIndex != -1)
            {
                string vColorString = cConfig[3].Remove(0, vColorIndex + 1);
                Port1.ColorIndex = Int32.Parse(vColorString);
            }

            if (cConfig.Length > 6)
            {
                // The number in token 6 becomes the port's MidPortIndex and selects the
                // MidPortList entry that later points are added to.
                int ConnectNum = Int32.Parse(cConfig[6]);
                Port1.MidPortIndex = ConnectNum;
                myMidPortList.SetList(ConnectNum);

                // Each remaining token such as "12.5,40" adds one bend point, in row order.
                for (int j = 7; j < cConfig.Length; j++)
                {
                    string MPosHalf = cConfig[j];
                    string[] MPos = MPosHalf.Split(',');
                    float MX = float.Parse(MPos[0]);
                    float MY = float.Parse(MPos[1]);

                    myMidPortList.AddPort(ConnectNum, MX, MY);
                }
            }
            return i;
        }

        /// <summary>
        /// Token 2 picks which pointer of the first instruction (token 1) is set to the second
        /// (token 4): "PreIns" or "NextIns".
        /// </summary>
        static int LinkInsConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
        {
            string[] cConfig = ConfigList[i];
            MyIns cIns1 = (MyIns)myModuleList.GetModuleFromName(cConfig[1]);
            MyIns cIns2 = (MyIns)myModuleList.GetModuleFromName(cConfig[4]);
            if (cConfig[2] == "PreIns")
            {
                cIns1.PreIns = cIns2;
            }
            else if (cConfig[2] == "NextIns")
            {
                cIns1.NextIns = cIns2;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("<LinkInsConfig> 未知的配置项: " + cConfig[2]);
            }
            return i;
        }

        /// <summary>
        /// Pairs the function start with its end marker in both directions and sets the end's
        /// CanLinked to false; LinkEventConfig does the same for events.
        /// </summary>
        static int LinkUserFunctionConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
        {
            string[] cConfig = ConfigList[i];
            UserFunctionIns cIns_1 = (UserFunctionIns)myModuleList.GetModuleFromName(cConfig[1]);
            CondiEndIns cIns_2 = (CondiEndIns)myModuleList.GetModuleFromName(cConfig[4]);
            cIns_1.InsEnd = cIns_2;
            cIns_2.InsStart = cIns_1;
            cIns_2.CanLinked = false;
            return i;
        }

        static int LinkEventConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
        {
            string[] cConfig = ConfigList[i];
            EventIns cIns_1 = (EventIns)myModuleList.GetModuleFromName(cConfig[1]);
            CondiEndIns cIns_2 = (CondiEndIns)myModuleList.GetModuleFromName(cConfig[4]);
            cIns_1.InsEnd = cIns_2;
            cIns_2.InsStart = cIns_1;
            cIns_2.CanLinked = false;
            return i;
        }

        /// <summary>
        /// Loop, extension, forever and while blocks are paired with their end markers in the same
        /// way, without changing CanLinked.
        /// </summary>
        static int LinkLoopConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
        {
            string[] cConfig = ConfigList[i];
            LoopIns cIns_1 = (LoopIns)myModuleList.GetModuleFromName(cConfig[1]);
            CondiEndIns cIns_2 = (CondiEndIns)myModuleList.GetModuleFromName(cConfig[4]);
            cIns_1.InsEnd = cIns_2;
            cIns_2.InsStart = cIns_1;
            return i;
        }

        static int LinkExtConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
        {
            string[] cConfig = ConfigList[i];
            ExtIns cIns_1 = (ExtIns)myModuleList.GetModuleFromName(cConfig[1]);
            CondiEndIns cIns_2 = (CondiEndIns)myModuleList.GetModuleFromName(cConfig[4]);
            cIns_1.InsEnd = cIns_2;
            cIns_2.InsStart = cIns_1;
            return i;
        }

        static int LinkForeverConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
        {
            string[] cConfig = ConfigList[i];
            ForeverIns cIns_1 = (ForeverIns)myModuleList.GetModuleFromName(cConfig[1]);
            CondiEndIns cIns_2 = (CondiEndIns)myModuleList.GetModuleFromName(cConfig[4]);
            cIns_1.InsEnd = cIns_2;
            cIns_2.InsStart = cIns_1;
            return i;
        }

        static int LinkWhileConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
        {
            string[] cConfig = ConfigList[i];
            WhileIns cIns_1 = (WhileIns)myModuleList.GetModuleFromName(cConfig[1]);
            CondiEndIns cIns_2 = (CondiEndIns)myModuleList.GetModuleFromName(cConfig[4]);
            cIns_1.InsEnd = cIns_2;
            cIns_2.InsStart = cIns_1;
            return i;
        }

        /// <summary>
        /// Links an if block to its else block; the end marker is attached by a separate else row.
        /// </summary>
        static int LinkIfElseConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
        {
            string[] cConfig = ConfigList[i];
            IfElseIns cIns_1 = (IfElseIns)myModuleList.GetModuleFromName(cConfig[1]);
            ElseIns cIns_2 = (ElseIns)myModuleList.GetModuleFromName(cConfig[4]);
            cIns_1.ElseIns = cIns_2;
            cIns_2.InsStart = cIns_1;
            return i;
        }

        /// <summary>
        /// For an if without an else, ElseIns is cleared and the end marker is linked directly to
        /// the if.
        /// </summary>
        static int LinkIfElseEndConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
        {
            string[] cConfig = ConfigList[i];
            IfElseIns cIns_1 = (IfElseIns)myModuleList.GetModuleFromName(cConfig[1]);
            CondiEndIns cIns_3 = (CondiEndIns)myModuleList.GetModuleFromName(cConfig[4]);
            cIns_1.ElseIns = null;
            cIns_1.InsEnd = cIns_3;
            cIns_3.InsStart = cIns_1;
            return i;
        }

        /// <summary>
        /// The else's InsStart must already be set by an earlier if/else row. Both the else and its
        /// if end at the same marker, and the marker's start is the if, not the else.
        /// </summary>
        static int LinkElseConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
        {
            string[] cConfig = ConfigList[i];
            ElseIns cIns_1 = (ElseIns)myModuleList.GetModuleFromName(cConfig[1]);
            CondiEndIns cIns_3 = (CondiEndIns)myModuleList.GetModuleFromName(cConfig[4]);
            cIns_1.InsEnd = cIns_3;
            cIns_1.InsStart.InsEnd = cIns_3;
            cIns_3.InsStart = cIns_1.InsStart;
            return i;
        }
    }
}
