using System;
using System.IO;
using System.Linq;
using n_CCode;
using n_CondiEndIns;
using n_Compiler;
using n_ET;
using n_EventIns;
using n_FuncIns;
using n_GUIcoder;
using n_HardModule;
using n_ImagePanel;
using n_Interface;
using n_MyIns;
using n_VM;
using n_WaitIns;
using Xunit;

// A graphical program runs: the example board + LED + key with event blocks, generated in the simulation form as the
// simulate command does (CCode.Save, GetUserProgram + SysCode), compiled for the VM and run by AVM: the OS runs the
// event tasks, the key's simulated state reaches the program and the LED's state reaches the simulated LED.
public class RunTests
{
	ImagePanel P;

	HardModule Module(string name)
	{
		// First throws if the loaded example has no module of that name, so a renamed module fails
		// here.
		return P.myModuleList.ModuleList.OfType<HardModule>().First(h => h.Name == name);
	}

	// the example program, with an event block of the key (as its panel's event button makes it) holding the given blocks
	void Open(params string[] events)
	{
		P = DocumentTests.NewCanvas();
		// Each test gets a fresh temp copy, because CCode.Save writes to it and Simulate deletes
		// it afterwards.
		string path = Path.Combine(Path.GetTempPath(), "run_test_" + Guid.NewGuid().ToString("N") + ".linkboy");
		File.Copy(AppDomain.CurrentDomain.BaseDirectory + "example/指示灯和按键.linkboy", path);
		G.ccode = new CCode(path);
		GUIcoder.TextToVar(P, P.myModuleList, P.myMidPortList, G.ccode.GUIText);
		HardModule key = Module("按钮");
		// events comes in pairs: an event index of the key, then its blocks separated by '|'. An
		// odd count throws at events[i + 1].
		for (int i = 0; i < events.Length; i += 2) {
			int e = int.Parse(events[i]);
			// The event is named by the key's name plus its entry in column GetLC(), as the
			// panel's event button names it.
			key.EventList[e][0] = key.Name + "_" + key.EventList[e][key.GetLC()];
			EventIns ev = new EventIns();
			// Events sit 200 apart per pair index: x = 100, 500, 900 for i = 0, 2, 4.
			ev.SetUserValue("EV" + i, null, key.EventList[e][0], 100 + 200 * i, 400, 0, true);
			P.myModuleList.Add(ev);
			MyIns last = ev;
			foreach (string exp in events[i + 1].Split('|')) {
				MyIns m;
				// An expression starting with ?bool becomes a wait block; every other one becomes
				// a function-call block.
				if (exp.StartsWith("?bool")) {
					WaitIns w = new WaitIns();
					w.SetUserValue("W" + i, null, exp, 0, 0, 0);
					m = w;
				}
				else {
					FuncIns f = new FuncIns();
					f.SetUserValue("F" + i + exp.Length, null, exp, 0, 0, 0);
					m = f;
				}
				P.myModuleList.Add(m);
				// Blocks are chained both ways, and the chain closes on a CondiEndIns that points
				// back at its event.
				last.NextIns = m; m.PreIns = last;
				last = m;
			}
			CondiEndIns end = new CondiEndIns();
			end.SetUserValue("E" + i, null, 0, 0, 0);
			end.CanLinked = false;
			end.InsStart = ev;
			P.myModuleList.Add(end);
			ev.InsEnd = end;
			last.NextIns = end; end.PreIns = last;
		}
	}

	// generates the simulation form, compiles it for the VM and starts it on the reset modules
	void Simulate()
	{
		// SimulateMode is on only while the simulation form is saved and generated.
		GUIcoder.SimulateMode = true;
		Assert.True(G.ccode.Save());
		string code = GUIcoder.GetUserProgram() + "\n" + GUIcoder.SysCode;
		GUIcoder.SimulateMode = false;
		File.Delete(G.ccode.PathAndName);
		// This proves the key's event became a task in the generated code before the VM starts.
		Assert.Contains("CreateTask( #addr 按钮_按下时 )", code);
		P.myModuleList.ResetSim();
		VMTests.Start(code);
		AVM.RunSteps(20000);
	}

	// the simulated key pressed or released with the mouse on its button
	void Key(bool down)
	{
		n_SimulateObj.SimulateObj s = Module("按钮").SimList[0];
		if (down) {
			// The press lands one pixel inside the button's top-left corner, so it hits the
			// button.
			s.UserMouseDown((int)s.X + 1, (int)s.Y + 1);
		}
		else {
			s.UserMouseUp();
		}
		AVM.RunSteps(20000);
	}

	int Led { get { return Module("指示灯").DataList[0]; } }

	[Fact]
	public void Job7_TheKeyEventsLightAndDarkenTheSimulatedLed()
	{
		Open("0", "?void @MFUNC 指示灯 点亮", "1", "?void @MFUNC 指示灯 熄灭");
		Simulate();
		try {
			Assert.False(VM.isQuit);
			Assert.Equal(0, Led);
			Key(true);
			Assert.Equal(1, Led);
			Key(false);
			Assert.Equal(0, Led);
			Key(true);
			Assert.Equal(1, Led);
		}
		finally {
			// Closed in finally, so a failing assert does not leave the VM running into the next
			// test.
			AVM.Close();
		}
	}

	static long Static(string name)
	{
		// This reads one byte, because these statics are uint8. VMTests.Static reads int32.
		return VM.Mem.Get_uint8(uint.Parse(n_VarList.VarList.GetAddr(n_VarList.VarList.GetStaticIndex("#." + name))));
	}

	// the OS rules: a task waiting in its loop lets the other ready tasks run, its event count holds while it runs,
	// a driver runs every "time" rounds, DeleteTask drops a task not yet run
	[Fact]
	public void TheOSRunsReadyTasksWhileOneWaitsAndCountsItsEvent()
	{
		const string os = "#include <system/predefine.txt>\n#define $chip$ VM\n#setcpu VM\n#.VM = #.COM_MCU;\nOS0 =\n#include <system/os/os.txt>\n" +
			"const uint8 R0 = 0; OS0.RUN_NUMBER = R0;\nconst uint8 R1 = 0; OS0.RUN100us_NUMBER = R1;\n#.OS = OS0;\n";
		VMTests.Start(os +
			"uint8 a;\nuint8 b;\nuint8 c;\nuint8 drv;\nuint8 rc;\nuint8 seen;\nuint8 t;\n" +
			"void A()\n{\n\ta += 1;\n\twhile( b == 0 ) { OS0.Schedule(); }\n\tseen = rc;\n}\n" +
			"void B()\n{\n\tb += 1;\n}\nvoid C()\n{\n\tc += 1;\n}\nvoid D()\n{\n\tdrv += 1;\n}\n" +
			"void main()\n{\n\tOS0.OS_init();\n\tOS0.CreateDriver( #addr D, 3 );\n\tt = OS0.CreateTask( #addr main );\n" +
			"\tOS0.AppTCB[OS0.CurrentTaskIndex].e_res_count -> rc;\n\tt = OS0.CreateTask( #addr A ); OS0.TrigEvent( t );\n" +
			"\tt = OS0.CreateTask( #addr C ); OS0.TrigEvent( t ); OS0.DeleteTask( #addr C );\n" +
			"\tt = OS0.CreateTask( #addr B ); OS0.TrigEvent( t );\n\tloop( 8 ) {\n\t\tOS0.Schedule();\n\t}\n}\n");
		AVM.RunSteps(100000);
		Assert.True(VM.isQuit);
		AVM.Close();
		Assert.Equal(1, Static("a"));
		Assert.Equal(1, Static("b"));
		// C was deleted before any Schedule, so it never ran.
		Assert.Equal(0, Static("c"));
		Assert.Equal(1, Static("seen"));
		Assert.Equal(0, Static("rc"));
		Assert.Equal(3, Static("drv"));
	}
}
