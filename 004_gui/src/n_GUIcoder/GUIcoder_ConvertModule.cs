/*
 * Turns one module of an object list into lines of generated source text, returning the text and
 * appending start-up assignments to the caller's VarInit. The hardware path walks the module's
 * ports, wires, parameters, interfaces, resource claims and extra settings, then emits its load
 * block and any simulation or shared reference code. The UI path does the same for parameters,
 * resources and interfaces only. Both read and update static state of the partial class (error
 * fields, used board ports, resource owners, shared reference loads, servo counter), so the order
 * in which modules are converted changes the IDs and messages produced.
 */
namespace n_GUIcoder {
	using n_Config;
	using n_Debug;
	using n_MyObject;
	using n_MyObjectList;
	using n_HardModule;
	using n_UIModule;
	using n_FlashForm;
	using System;
	using System.Reflection;
	using System.Windows.Forms;

	public static partial class GUIcoder {
		/// <summary>
		/// Problems do not stop generation: they set ExistError, ErrorMessage and ErrorObject, so a
		/// later error overwrites the message of an earlier one, and the partial text is still
		/// returned. Index becomes the module's numeric ID in the emitted code.
		/// </summary>
		private static string ConvertOneModule(MyObjectList ml, int Index, ref string VarInit) {
			HardModule Module = (HardModule) ml.ModuleList[Index];
			ResourceList rl = ml.myResourceList;
			string c = "";
			// Serial group of the first RxD/TxD board pin met on this module; reset for each
			// module, so the group check only compares one module's own pins.
			string findMaster = null;

			// 端口
			for(int portIndex = 0; portIndex < Module.PORTList.Length; portIndex ++) {
				// Power, reset, reference, pull and unused pins need no wire in the generated
				// code.
				if(Module.PORTList[portIndex].FuncName == ",GND,"
					|| Module.PORTList[portIndex].FuncName == ",VCC,"
					|| Module.PORTList[portIndex].FuncName == ",VCC3.3V,"
					|| Module.PORTList[portIndex].FuncName == ",VCC6V-9V,"
					|| Module.PORTList[portIndex].FuncName == ",UNUSED,"
					|| Module.PORTList[portIndex].FuncName == ",RESET,"
					|| Module.PORTList[portIndex].FuncName == ",AREF,"
					|| Module.PORTList[portIndex].FuncName == ",PULL,"
				) {
					continue;
				}
				if (Module.PORTList[portIndex].ClientType == "MASTER") {
					continue;
				}
				if(Module.PORTList[portIndex].TargetPort == null && Module.PORTList[portIndex].TargetModule == null) {
					// An unconnected port is only an error when the module is not the "mbb" image
					// and the port is not a LINE port.
					if(Module.ImageName != "mbb" && Module.PORTList[portIndex].FuncName != ",LINE," && Module.PORTList[portIndex].FuncName != ",PULL," && Module.PORTList[portIndex].FuncName != ",UNUSED,") {
						ExistError = true;
						ErrorMessage = "模块 [" + Module.Name + "] 的这个端口 [" + Module.PORTList[portIndex].Name + "] 需要连接到控制板的端口上.";
						ErrorObject = Module;
						G.FlashBox.Run(ErrorMessage);
					}
				}
				else {
					string PortName = Module.PORTList[portIndex].Name;

					// Interface ports link to a whole module, not to a board pin, so they are
					// assigned the target module's name and skip the pin handling below.
					if(Module.PORTList[portIndex].FuncName == ",INTERFACE,") {
						c += "\t" + Module.Name + "." + PortName + 
						" = " + Module.PORTList[portIndex].TargetModule.Name + ";\n";
						continue;
					}

					string SourcePoat = Module.PORTList[portIndex].TargetPort.Owner.Name + "." + Module.PORTList[portIndex].TargetPort.Name;

					HardModule TargetModule = Module.PORTList[portIndex].TargetPort.Owner;
					if(TargetModule.isControlModule) {
						string PortName2 = Module.PORTList[portIndex].TargetPort.Name;
						// UsedMasterPort is a shared comma-delimited list; matching the name with
						// commas on both sides keeps "D1" from matching "D10". A second module on
						// the same board pin gets an error and the pin is not added again.
						if(UsedMasterPort.IndexOf("," + PortName2 + ",") != -1) {
							ExistError = true;
							ErrorMessage = "模块 [" + Module.Name + "] 的这个端口 [" + Module.PORTList[portIndex].Name + "] 所连接到的主板端口 [" + PortName2 + "] 已经被占用"
								+ ", 请更换为其他空闲的端口.";
							ErrorObject = Module;
						} else {
							UsedMasterPort += PortName2 + ",";
						}
					}

					// Only in auto mode and only for ports whose pin cannot be moved: a fixed link
					// to a serial pin blocks debug mode, which needs the serial line, and
					// otherwise only produces a warning about program download.
					if(isAuto && !Module.PORTList[portIndex].CanChange && (Module.PORTList[portIndex].TargetPort.FuncName.IndexOf(",RxD,") != -1 || Module.PORTList[portIndex].TargetPort.FuncName.IndexOf(",TxD,") != -1)) {
						if(G.DebugMode) {
							ExistError = true;
							ErrorMessage = "串口通信已被模块" + Module.Name + "占用, 无法启动调试模式. 如需启动调试模式, 请删除此模块";
							ErrorObject = Module;
							G.FlashBox.Run(ErrorMessage);
						} else {
							Warning.WarningMessage = "请注意, 此硬件模块：" + Module.Name + "占用了arduino的D0或者D1端口（串口）, 由于arduino下载程序也是通过串口通信, 两者会冲突. \n因此在点击下载按钮前尽量先断开此硬件模块和实物主板的线路, 等下载完成后, 再用导线把它连接到实物主控板上.(程序界面的连线不需要断开)";
						}
					}

					string f7 = null;
					// The text after ",RxD" or ",TxD" starts with the serial group digit, e.g.
					// ",RxD1," leaves "1,", giving UART1. If a pin has both marks, the TxD result
					// wins because it is computed second.
					int f2 = Module.PORTList[portIndex].TargetPort.FuncName.IndexOf(",RxD");
					if(f2 != -1) {
						f7 = Module.PORTList[portIndex].TargetPort.FuncName.Remove(0, f2 + ",RxD".Length);
					}
					int f9 = Module.PORTList[portIndex].TargetPort.FuncName.IndexOf(",TxD");
					if(f9 != -1) {
						f7 = Module.PORTList[portIndex].TargetPort.FuncName.Remove(0, f9 + ",TxD".Length);
					}
					if(f7 != null) {
						string fU = "";
						switch(f7[0]) {
						case '0':
							fU = "UART0";
							break;
						case '1':
							fU = "UART1";
							break;
						case '2':
							fU = "UART2";
							break;
						case '3':
							fU = "UART3";
							break;
						default:
							fU = "UART0";
							break;
						}

						// The first serial pin fixes UART_NUMBER for this module; a later pin in
						// another group, such as RxD0 with TxD1, is an error.
						if(findMaster == null) {
							findMaster = fU;
							c += "#define UART_NUMBER " + findMaster + "\n";
						} else {
							if(findMaster != fU) {
								ExistError = true;
								ErrorMessage = "模块 [" + Module.Name + "] 的RX和TX引脚需要连接到主板同序号(同组)的串口引脚上, 不允许分开, 例如可连接到主板的 RX0和TX0, RX1和TX1... 但不允许分别连接到RX0和TX1";
								ErrorObject = Module;
							}
						}
					}

					c += "\t" + Module.Name + ".driver." + PortName + " = " + SourcePoat + ";\n";
				}
			}

			// Wires follow the port rules but have no exemption list: any unconnected wire other
			// than a POWER wire is an error.
			for(int portIndex = 0; portIndex < Module.ZWireList.Length; portIndex ++) {
				if (Module.ZWireList[portIndex].ClientType == "MASTER") {
					continue;
				}

				// 如果是电源模块，不用连线
				if(Module.ZWireList[portIndex].FuncName == ",POWER,") {
					continue;
				}

				if(Module.ZWireList[portIndex].TargetPort == null && Module.ZWireList[portIndex].TargetModule == null) {
					ExistError = true;
					ErrorMessage = "模块 [" + Module.Name + "] 的这个端口 [" + Module.ZWireList[portIndex].Name + "] 需要连接到控制板的端口上.";
					ErrorObject = Module;
					G.FlashBox.Run(ErrorMessage);
				} else {
					string PortName = Module.ZWireList[portIndex].Name;

					string SourcePoat = Module.ZWireList[portIndex].TargetPort.Owner.Name + "." + Module.ZWireList[portIndex].TargetPort.Name;
					c += "\t" + Module.Name + ".driver." + PortName + " = " + SourcePoat + ";\n";
				}
			}

			// VarList
			for (int Index2 = 0; Index2 < Module.VarList.Length; Index2 ++) {
				// Column 0 holds the user's value and column 1 a type descriptor split on '_':
				// part 0 selects const or variable, part 1 is the emitted type, and part 3 equal
				// to "秒" marks a value in seconds.
				if (Module.VarList[Index2][0] != "") {
					string[] A9 = Module.VarList[Index2][1].Split('_');
					// A constant parameter emits both the member assignment and a named const it
					// refers to.
					if(A9[0] + "_" == "linkconst_") {
						c += "\t" + Module.Name + "." + Module.VarList[Index2][Module.GetLC()] + " = " + Module.Name + "_" + Module.VarList[Index2][Module.GetLC()] + ";\n";
						if(A9.Length >= 4 && A9[3] == "秒") {
							// Seconds are stored as whole milliseconds, truncated: "1.5" becomes
							// 1500 and "0.0015" becomes 1.
							var t7 = ((int)((float.Parse(Module.VarList[Index2][0]) * 1000))).ToString();
							c += "const " + A9[1] + " " + Module.Name + "_" + Module.VarList[Index2][Module.GetLC()] + " = " + t7 + ";\n";
						} else {
							c += "const " + A9[1] + " " + Module.Name + "_" + Module.VarList[Index2][Module.GetLC()] + " = " + Module.VarList[Index2][0] + ";\n";
						}
					} else if(A9[0] + "_" == "linkvar_") {
						if(A9.Length >= 4 && A9[3] == "秒") {
							var t7 = ((int)((float.Parse(Module.VarList[Index2][0]) * 1000))).ToString();
							VarInit += "\t" + Module.Name + "." + Module.VarList[Index2][Module.GetLC()] + " = " + t7 + ";\n";
						} else {
							VarInit += "\t" + Module.Name + "." + Module.VarList[Index2][Module.GetLC()] + " = " + Module.VarList[Index2][0] + ";\n";
						}
					} else {
						MessageBox.Show("未知的配置参数类型：" + A9[0]);
					}
				} else {
					G.FlashBox.Run("这个组件需要您设置参数: " + Module.Name);
				}
			}

			// LinkInterfaceList
			for (int Index2 = 0; Index2 < Module.LinkInterfaceList.Length; Index2 ++) {
				string A8 = Module.LinkInterfaceList[Index2][0];
				if(A8 != "") {
					c += "\t" + Module.Name + "." + Module.LinkInterfaceList[Index2][Module.GetLC()] + " = " + A8 + ";\n";
				} else {
					G.FlashBox.Run("这个组件需要您设置接口: " + Module.Name);
				}
			}

			// 资源检测
			if(Module.ImageName != "servo") {
			// A resource list holding one empty string means the module claims no resources. Servo
			// modules skip this check entirely.
			if(Module.ResourceList != null && (Module.ResourceList.Length != 1 || Module.ResourceList[0] != "")) {
				for (int Index2 = 0; Index2 < Module.ResourceList.Length; Index2 ++) {
					string B3 = Module.ResourceList[Index2];
					int B4 = rl.GetIndex(B3);
					if(B4 == -1) {
						G.FlashBox.Run("未知的资源名称: " + B3);
					} else {
						//"EA"应该是个特殊情况，可以多个使用
						if(B3 == "EA") {
							if(isAuto && rl.ExistResUser != null) {
								Warning.WarningMessage += "[" + Module.Name + "] 读取传感器数值的时候会反复关闭中断, 可能会影响 [" + rl.ExistResUser + "] 使用的资源 <" + rl.ExistRes + ">, \n所以您应该降低传感器参数读取频率, 例如十秒钟读取一次. \n";
							}
						} else {
							// The reverse warning fires only when an EA user exists, the resource
							// is not TIMER0 and this module's image is "NOT_EA".
							if(isAuto && rl.ExistEAUser != null && B3 != "TIMER0" && Module.ImageName == "NOT_EA") {
								Warning.WarningMessage += "[" + rl.ExistEAUser + "] 读取传感器数值的时候会反复关闭中断, 可能会影响 [" + Module.Name + "] 使用的资源 <" + B3 + ">, \n所以您应该降低传感器参数读取频率, 例如十秒钟读取一次. \n";
							}

							string Temp2 = rl.GetUser(B4);
							// A resource already owned (USART excepted) adds a conflict error and
							// skips SetUser, so the first module keeps ownership.
							if(Temp2 != null && B3 != "USART") {
								Warning.ErrorMessage += "[" + Module.Name + "] 和 [" + Temp2 + "] 不能同时使用, 因为它们需要相同的资源 <" + B3 + "> \n";
								continue;
							}
						}
						// The same ownership check is made again for non-EA resources; when it
						// passes, or for EA, this module is recorded as the owner.
						if(B3 != "EA") {
							string Temp2 = rl.GetUser(B4);
							if(Temp2 != null && B3 != "USART") {
								Warning.ErrorMessage += "[" + Module.Name + "] 和 [" + Temp2 + "] 不能同时使用, 因为它们需要相同的资源 <" + B3 + "> \n";
								continue;
							}
						}
						rl.SetUser(B4, Module.Name, Module.ImageName);
					}
				}
			}
			}

			// This condition covers only the next statement, so keyboard modules skip the Mem
			// assignment but still get the time setting from ExtendValue1.
			if(Module.ImageName != "SYS_Keyboard")
			if(Module.ExtendValue != "") {
				c += "\t" + Module.Name + ".driver.Mem = " + Module.ExtendValue + ";\n";
			}
			if(Module.ExtendValue1 != "") {
				VarInit += "\t" + Module.Name + ".设置时间为_( " + Module.ExtendValue1 + " );\n";
			}

			// Config is a list of "name,value" pairs split on ';', e.g. "A,1;B,2" gives "#define
			// $A$ 1" and "#define $B$ 2".
			if(Module.Config != null && Module.Config != "") {
				var A6 = Module.Config.Split(';');
				for(var B2 = 0; B2 < A6.Length; B2 ++) {
					var A7 = A6[B2];
					var A9 = A7.Split(',');
					c += "#define $" + A9[0] + "$ " + A9[1] + "\n";
				}
			}

			c += "#define " + GetSysDefine("language") + " " + Module.Language + "\n";

			// 编译
			c += "public " + Module.Name + " =\n";
			// Everything up to and including the first space of the path is dropped; a path
			// without a space stays whole because IndexOf returns -1.
			c += Config.LOAD + " <" + Module.IncPackFilePath.Remove(0, Module.IncPackFilePath.IndexOf(' ') + 1);
			c += ">\n" + "const uint16 " + Module.Name + "_simsurport_ID = "
				+ Index + ";\n"
				+ "	" + Module.Name + ".driver.ID = " + Module.Name + "_simsurport_ID;\n";
			// Simulation type 2 adds a support object tied to the driver, type 1 needs nothing
			// extra, and any other type only shows a notice.
			if(SimulateMode) {
				if(Module.SimulateType == 2) {
					c += "	" + Module.Name + "_simsurport.ID = " + Module.Name + "_simsurport_ID;\n";
					c += "	" + Module.Name + "_simsurport.driver = " + Module.Name + ".driver;\n";
					c += "public " + Module.Name + "_simsurport =\n";
					// The support file name is the package file name after its last backslash with
					// its last two characters removed, plus "_surport.txt".
					var t9 = Module.IncPackFilePath.Remove(0, Module.IncPackFilePath.LastIndexOf('\\') + 1);
					t9 = t9.Remove(t9.Length - 2);
					c += Config.LOAD + " <" + Module.IncBasePath.Remove(0, Module.IncBasePath.IndexOf(' ') + 1) + "driver\\"
						+ t9 + "_surport.txt>\n";
				} else if(Module.SimulateType != 1) {
					MessageBox.Show("很抱歉的通知您, 这个模块暂时还不支持仿真: " + Module.Name);
				}
			}

			// Shared reference files are loaded once per conversion: UsedCommonRefCode collects
			// them joined by ';' and is searched by substring.
			if(!SimulateMode && Module.CommonRefFile != null) {
				if(UsedCommonRefCode.IndexOf(Module.CommonRefFile) == -1) {
					CommonRefLoad += Config.LOAD + " <" + Module.CommonRefFile;
					CommonRefLoad += ">\n";

					UsedCommonRefCode += Module.CommonRefFile + ";";

					// The first servo opens the bodies of the servo clear and pin-setting
					// functions; each servo then appends its own lines to them.
					if(Module.CommonRefFile == @"system\CommonRef\Servo.txt") {
						HaseServo = true;

						VarInit += "\tSYS_Servo.OS_init();\n";
						CommonRefFunc1 += "#param FUNCTION_USED\n";
						CommonRefFunc1 += "void SYS_Servo_Clear()\n";
						CommonRefFunc1 += "{\n";

						CommonRefFunc2 += "#param FUNCTION_USED\n";
						CommonRefFunc2 += "void SYS_Servo_SetPin()\n";
						CommonRefFunc2 += "{\n";
					}
				}
				// Each servo gets the current SYS_ServoID as its bit number and driver ID, then
				// the shared counter advances, so servo IDs follow conversion order.
				if(Module.CommonRefFile == @"system\CommonRef\Servo.txt") {
					CommonRefFunc1 += "	#." + Module.Name + ".driver.D.D0_OUT = 0;\n";
					CommonRefFunc2 += "	#asm \"sbrc r31," + SYS_ServoID + "\"\n";
					CommonRefFunc2 += "	#." + Module.Name + ".driver.D.D0_OUT = 1;\n";
					CommonRefFunc2 += "	#asm \"sbrs r31," + SYS_ServoID + "\"\n";
					CommonRefFunc2 += "	#." + Module.Name + ".driver.D.D0_OUT = 0;\n";
					c += "	" + Module.Name + ".driver.ID = SYS_ServoID"
						+ SYS_ServoID + ";\n";
					c += "const uint8 SYS_ServoID"
						+ SYS_ServoID + " = " + SYS_ServoID + ";\n";
					SYS_ServoID += 1;
				}
			}
			return c;
		}

		/// <summary>
		/// Handles UI controls: parameters and interfaces as for hardware modules, but variables
		/// get no seconds conversion, interfaces use "-&gt;", and there are no ports, simulation or
		/// shared references.
		/// </summary>
		private static string ConvertOneControl(MyObjectList ml, int Index, ref string VarInit) {
			UIModule Module = (UIModule) ml.ModuleList[Index];
			ResourceList rl = ml.myResourceList;
			string c = "";
			for (int Index2 = 0; Index2 < Module.VarList.Length; Index2 ++) {
				if (Module.VarList[Index2][0] != "") {
					string[] A2 = Module.VarList[Index2][1].Split('_');
					if(A2[0] + "_" == "linkconst_") {
						c += "\t" + Module.Name + "." + Module.VarList[Index2][Module.GetLC()] + " = " + Module.Name + "_" + Module.VarList[Index2][Module.GetLC()] + ";\n";
						if(A2.Length >= 4 && A2[3] == "秒") {
							var A3 = ((int)((float.Parse(Module.VarList[Index2][0]) * 1000))).ToString();
							c += "const " + A2[1] + " " + Module.Name + "_" + Module.VarList[Index2][Module.GetLC()] + " = " + A3 + ";\n";
						} else {
							c += "const " + A2[1] + " " + Module.Name + "_" + Module.VarList[Index2][Module.GetLC()] + " = " + Module.VarList[Index2][0] + ";\n";
						}
					} else if(A2[0] + "_" == "linkvar_") {
						VarInit += "\t" + Module.Name + "." + Module.VarList[Index2][Module.GetLC()] + " = " + Module.VarList[Index2][0] + ";\n";
					} else {
						MessageBox.Show("未知的配置参数类型：" + A2[0]);
					}
				} else {
					G.FlashBox.Run("这个组件需要您设置参数: " + Module.Name);
				}
			}
			if(Module.ResourceList != null && (Module.ResourceList.Length != 1 || Module.ResourceList[0] != "")) {
				for (int Index2 = 0; Index2 < Module.ResourceList.Length; Index2 ++) {
					string B = Module.ResourceList[Index2];
					int C = rl.GetIndex(B);
					if(C == -1) {
						G.FlashBox.Run("未知的资源名称: " + B);
					} else {
						string Temp2 = rl.GetUser(C);
						// Here a taken resource is only reported; this control is not recorded as
						// a user, and the previous owner is kept.
						if(Temp2 != null) {
							G.FlashBox.Run("模块[" + Module.Name + "]需要的资源<" + B + ">已被<" + Temp2 + ">占用");
						} else rl.SetUser(C, Module.Name, Module.ImageName);
					}
				}
			}

			for (int Index2 = 0; Index2 < Module.LinkInterfaceList.Length; Index2 ++) {
				string A3 = Module.LinkInterfaceList[Index2][0];
				if(A3 != "") {
					c += "\t" + Module.Name + "." + Module.LinkInterfaceList[Index2][Module.GetLC()] + " -> " + A3 + ";\n";
				} else {
					G.FlashBox.Run("这个组件需要您设置接口: " + Module.Name);
				}
			}
			c += "#define " + GetSysDefine("language") + " " + Module.Language + "\n";
			c += "public " + Module.Name + " =\n";
			c += Config.LOAD + " <" + Module.IncPackFilePath.Remove(0, Module.IncPackFilePath.IndexOf(' ') + 1);
			c += ">\n";
			return c;
		}
	}
}
