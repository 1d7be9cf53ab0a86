/*
 * Generates the startup source text for one chip: a main function named after the chip index that
 * initializes that chip's modules, registers their periodic handlers, and then starts either the
 * OS scheduler or a plain forever loop. A header is prepended that includes the OS, declares the
 * handler counts and sets the entry point. It walks the object list once, taking only file objects
 * on the given chip, and groups their OS_init calls into control, MEM_ and other modules. Periodic
 * handlers become either tick counters in the shared SMOS_ fields or CreateDriver calls, depending
 * on SMOS, and the OS_run count is written back to ml.RunNumber.
 */
using System;
using n_MyObjectList;
using n_GUIset;
using n_MyObject;
using n_MyFileObject;
using System.Windows.Forms;
using n_OS;
using n_HardModule;

namespace n_GUIcoder {
	public static partial class GUIcoder {

		private static string ConvertOSCode(int ChipIndex, MyObjectList ml, string VarInit, string ClientGUI, string ClientCode) {
			string buffer = "";
			int run_number = 0;
			int run100us_number = 0;

			if (GUIset.UseOS) {
				buffer = "void main" + ChipIndex + "()\n{\n\tOS" + ChipIndex + ".OS_init();\n";
			} else {
				buffer =  "void main" + ChipIndex + "()\n{\n";
			}

			string drivers_run_init = null;

			// The SMOS_ strings are class fields rebuilt on every call, so after this call they
			// hold only this chip's entries.
			SMOS_OS_runDefine = "";
			SMOS_OS_runInit = "";
			SMOS_OS_runList = "";
			SMOS_OS_run100usList ="";
		
			string control_init = null;
			string mem_init = null;
			string other_init = null;
			bool isVHRemo = false;

			foreach (MyObject mo in ml) {
				if ( mo.ChipIndex != ChipIndex) continue;
				if (mo is MyFileObject) {
					MyFileObject mf = (MyFileObject)mo;
					if (mf is HardModule) {
						HardModule h = (HardModule)mf;
						if (h.isVHRemoModule) {
							isVHRemo = true;
						}
					}
					if (Contain(mf,"function_","OS_init")) {
						if (mf != null && mf.isControlModule) {
							control_init += "\t" + mf.Name + ".OS_init();\n";
						} else if (mf.ImageName.StartsWith("MEM_")) {
							mem_init += "\t" + mf.Name + ".OS_init();\n";
						} else {
							other_init += "\t" + mf.Name + ".OS_init();\n";
						}
					}

					if (Contain(mf,"function_","OS_run")) {
						run_number++;
						if (SMOS) {
							// 缩小create driver 的代码长度
							SMOS_OS_runDefine += "uint8 Tick_" + mf.Name + ";\n";
							SMOS_OS_runInit += "\tTick_" + mf.Name + " = 0;\n";
							SMOS_OS_runList += "\tTick_" + mf.Name + " + 1;\n";
							// In SMOS mode each module gets a uint8 tick counter; when it equals
							// the module's OS_time, the counter is reset and OS_run is called.
							SMOS_OS_runList = SMOS_OS_runList + "\tif( Tick_" + mf.Name + " == " + mf.Name + ".OS_time ) {\n";
							SMOS_OS_runList = SMOS_OS_runList + "\t\tTick_" + mf.Name + " = 0;\n";
							SMOS_OS_runList = SMOS_OS_runList + "\t\t" + mf.Name + ".OS_run();\n";
							SMOS_OS_runList += "\t}\n";
						} else {
							// Otherwise the OS registers the handler by address together with its
							// period.
							drivers_run_init += "\tOS" + ChipIndex + ".CreateDriver( (#addr " + mf.Name + ".OS_run), " + mf.Name + ".OS_time );\n";
						}
					}
					if (Contain(mf,"function_","OS_run100us")) {
						run100us_number++;
						if (SMOS) {
							SMOS_OS_run100usList += mf.Name + ".OS_run100us();\n";
						} else {
							drivers_run_init += "\tOS" + ChipIndex + ".CreateDriver100us( #addr " + mf.Name + ".OS_run100us );\n";
						}
					}
				}
			}
			// This order makes control-module inits run before MEM_ ones, and those before the
			// rest; in C#, null parts concatenate as empty.
			string OS_VarInit = control_init + mem_init + other_init;

			if (isVHRemo) {
				buffer += "\t#.OS.REMO_DataChannelInit();\n";
			}

			// Without an OS, main runs the inits, enables interrupts with SEI, calls Start and
			// then loops forever.
			if (!GUIset.UseOS) {
				// No OS
				buffer = buffer + OS_VarInit +
					drivers_run_init + ClientGUI + VarInit + "\tOS_VarInit();\n" + "\t#asm \"SEI\"\n\tStart();\n" + "\tforever {}\n" +
					"}\n";
			} else {
				buffer += OS_VarInit;
				if (!SMOS) {
					buffer += drivers_run_init;
					if (os_type == OS_Type.DRIVER_TASK) {
						buffer = buffer + "\tx_TempAddEvent = OS" + ChipIndex + ".CreateTask( #addr dispatch );\n";
					}

				}
				if (G.DebugMode) {
					buffer += "\tSYS_Debug.OS_init();\n";
				}
                buffer = buffer + ClientGUI + VarInit + "\tOS_VarInit();\n" + "\tOS" + ChipIndex + ".Start();\n";
			}

			string OSheaders = "\n//*******************************************************\n";
			if (GUIset.UseOS) {
				string OS_path = "<system" + OS.PATH_S + "os" + OS.PATH_S + "os.txt>";
                
                // A panel-set OS path replaces the default os.txt include, except in simulation.
                if (!SimulateMode && ml.GPanel.OSPath != null) {
					OS_path = ml.GPanel.OSPath;
				}
				// With three OS_run modules and one OS_run100us module on chip 0, this emits
				// x0_OS_R0 = 3 and x0_OS_R1 = 1.
				OSheaders = OSheaders + "OS" + ChipIndex + " =\n#include " + OS_path + "\n"
				+ "const uint8 x" + ChipIndex + "_OS_R0 = " + run_number + "; OS" + ChipIndex + ".RUN_NUMBER = x" + ChipIndex + "_OS_R0;\n"
				+ "const uint8 x" + ChipIndex + "_OS_R1 = " + run100us_number + "; OS" + ChipIndex + ".RUN100us_NUMBER = x" + ChipIndex + "_OS_R1;\n";
			}

			OSheaders += ClientCode;
			OSheaders = OSheaders + "#.start = main" + ChipIndex + ";\n";
            
			if (GUIset.UseOS) {
				OSheaders = OSheaders + "#.OS = OS" + ChipIndex + ";\n";
			}
			// The header goes before main, so the OS include and ClientCode come first in the
			// output.
			buffer = OSheaders + buffer;
			ml.RunNumber = run_number;
			return buffer;
		}
	}
}
