/*
 * Runs pieces of the simulation directly, without compiling a program. It executes hand-built AVM
 * byte code, drives a simulated motor and keyboard through a module's DataList registers, reads
 * LCD font rows, paints each client widget, and answers a dialog from a timer. NewModule builds
 * modules without running constructors, so only the fields it sets hold values. The VM, AVM,
 * SimPanel, Keyboard and SG statics are shared between tests, so each test calls the Init it needs
 * before using them.
 */
using System;
using System.Runtime.Serialization;
using n_HardModule;
using n_Interface;
using n_Keyboard;
using n_SimModule;
using n_SimulateObj;
using n_VM;
using Xunit;

// Simulation side of the graphical IDE: the VM runner, simulated motors and keys, LCD fonts, client widgets.
public class ModuleTests
{
	// a module as the loader leaves it, with the simulation registers
	static HardModule NewModule(int simType)
	{
		// GetUninitializedObject skips the constructor, so every field not set below stays null or
		// zero. A test that needs Name or ImageName sets it itself.
		HardModule m = (HardModule)FormatterServices.GetUninitializedObject(typeof(HardModule));
		// Registers run from 0 to 1024. The motor reads its direction from index 0 and its speed
		// from index 1. The keyboard writes its state to index 1 and its count to index 2.
		m.DataList = new int[1025];
		// Only slot 0 is filled, and SimModule(hm, 0) takes its SimulateObj from there.
		m.SimList = new SimulateObj[32];
		SimulateObj s = (SimulateObj)FormatterServices.GetUninitializedObject(typeof(SimulateObj));
		s.SimType = simType;
		m.SimList[0] = s;
		return m;
	}

	[Fact]
	public void AvmRunsByteCodeUntilStopped()
	{
		byte[] code = new byte[16];
		// SET_A takes its value from the next word, at offset 4, so the MOV starts at offset 8.
		// The operands of MOV and G_TO sit in the byte after their opcode.
		code[0] = (byte)AVM.IDefine.ELP_SET_A_uint8; code[4] = 42;			// A = 42
		code[8] = (byte)AVM.IDefine.ELP_MOV_uint8_global_A; code[9] = 100;	// BASE[100] = A
		// G_TO jumps to its own address, 12, so once it is reached PC stays at 12. The PC
		// assertion relies on this.
		code[12] = (byte)AVM.IDefine.ELP_G_TO; code[13] = 12;				// loop here
		VM.Init();
		AVM.Init();
		AVM.Run(code, code.Length);
		AVM.RunSteps(10);
		Assert.Equal(42, VM.BASE[100]);
		Assert.Equal(12u, VM.PC);
		// After Stop, the VM drops out of running only on the following steps, which is why
		// RunSteps is called again.
		AVM.Stop();
		AVM.RunSteps(10);
		Assert.False(AVM.isRunning);
		AVM.Close();
	}

	[Fact]
	public void MotorDrivesByDirectionSpeedAndSwap()
	{
		n_SimPanel.SimPanel.Init();
		HardModule hm = NewModule(SimModule.SimType_Motor);
		SimModule m = new SimModule(hm, 0);
		Assert.True(m.isMotor);
		float moved = 0;
		m.LocChanged = (s, r) => moved = r;
		// With inertia at 0, one step moves by the full commanded speed instead of ramping up to
		// it.
		m.inertia = 0;
		// Direction 1 at speed 100 moves by 100 * SpeedDown / 1000 per step.
		hm.DataList[0] = 1;
		hm.DataList[1] = 100;
		m.RunStep(null, 1, 0, 0);
		Assert.Equal(100 * m.SpeedDown / 1000f, moved);
		hm.DataList[0] = 2;		// reverse
		m.RunStep(null, 1, 0, 0);
		Assert.Equal(-100 * m.SpeedDown / 1000f, moved);
		// Swapping the pins reverses direction 2 back to forward.
		m.SwapPin = true;
		m.RunStep(null, 1, 0, 0);
		Assert.Equal(100 * m.SpeedDown / 1000f, moved);
		// A speed one below StartPower leaves the motor stopped, so LocChanged reports nothing.
		hm.DataList[1] = m.StartPower - 1;	// below start power: stops
		moved = 0;
		m.RunStep(null, 1, 0, 0);
		Assert.Equal(0f, moved);
		Assert.False(new SimModule(NewModule(0), 1).isMotor);
	}

	// a module removed from the simulation is taken out of the scene's drawing chain
	[Fact]
	public void ModuleRemovedFromTheSceneLeavesItsDrawingChain()
	{
		DocumentTests.NewCanvas();
		n_SimForm.SimForm f = new n_SimForm.SimForm();
		HardModule hm = NewModule(SimModule.SimType_Motor);
		hm.Name = "M1";
		hm.ImageName = "";
		f.SPanel.Add(hm);
		// Add links the module right after O_Start in the drawing chain. Remove unlinks it, so
		// O_Start points straight at O_End again.
		Assert.Same(hm, n_SimPanel.SimPanel.O_Start.O_Next.Owner);
		f.SPanel.Remove(hm);
		Assert.Same(n_SimPanel.SimPanel.O_End, n_SimPanel.SimPanel.O_Start.O_Next);
		f.Dispose();
	}

	[Fact]
	public void KeyboardModuleCountsTriggersByInterval()
	{
		n_SimPanel.SimPanel.Init();
		HardModule hm = NewModule(0);
		// The text names the key the module answers to (A) and its interval. A second KeyDown
		// while A is held falls within that interval and is not counted.
		hm.v_ExtendValue = "A 100000";
		Keyboard.SetKeyTarget(hm);
		Keyboard.KeyDown((int)System.Windows.Forms.Keys.A);
		Keyboard.KeyDown((int)System.Windows.Forms.Keys.A);	// held: within the interval
		// DataList[1] is 1 while the key is down, and DataList[2] is the trigger count.
		Assert.Equal(1, hm.DataList[1]);
		Assert.Equal(1, hm.DataList[2]);
		Keyboard.KeyDown((int)System.Windows.Forms.Keys.B);	// not its key
		Assert.Equal(1, hm.DataList[2]);
		Keyboard.KeyUp((int)System.Windows.Forms.Keys.A);
		// KeyUp clears the state but keeps the count, so the next press makes it 2.
		Assert.Equal(0, hm.DataList[1]);
		Keyboard.KeyDown((int)System.Windows.Forms.Keys.A);	// pressed again
		Assert.Equal(2, hm.DataList[2]);
		Assert.Equal(System.Windows.Forms.Keys.D5, KeyNote.ParseKey("5"));
		Keyboard.Clear();
		Assert.Null(hm.myKeyNote);
	}

	[Fact]
	public void LcdFontRowsComeFromGlyphs()
	{
		int bits = 0;
		// Every one of the 16 rows of a space glyph must be 0, and the rows of 'H' together must
		// have at least one bit set.
		for(int r = 0; r < 16; r++) {
			Assert.Equal(0, n_SimCommon.SimCommon.GetAscii(' ', r));
			bits |= n_SimCommon.SimCommon.GetAscii('H', r);
		}
		Assert.NotEqual(0, bits);
	}

	[Fact]
	public void ClientWidgetsDrawOnTheCanvas()
	{
		System.Drawing.Color b = System.Drawing.Color.Blue, f = System.Drawing.Color.White;
		n_SG_MyControl.MyControl[] list = {
			new n_SG_MyPanel.MyPanel(0, 0, 60, 40), new n_SG_MyButton.MyButton(b, "OK", 9, f, 0, 0, 60, 40),
			new n_SG_MyLabel.MyLabel(b, "L", 9, f, 0, 0, 60, 40), new n_SG_MyCheckBox.MyCheckBox(b, "C", 9, f, 0, 0, 60, 40),
			new n_SG_MyNumberBox.MyNumberBox(b, 5, 9, f, 0, 0, 60, 40), new n_SG_MyTrackBar.MyTrackBar(b, f, 0, 0, 60, 40),
			new n_SG_MyWaveBox.MyWaveBox(b, 9, f, 0, 0, 60, 40), new n_SG_MyBitmapBox.MyBitmapBox(b, f, 0, 0, 60, 40),
			new n_SG_MyClock.MyClock(b, 9, f, 0, 0, 60, 40), new n_SG_MySprite.MySprite(0, 0, 60, 40),
		};
		n_SG.SG.Init();
		foreach(n_SG_MyControl.MyControl c in list) {
			using(System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(60, 40))
			using(System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp)) {
				// SetObject points SG's drawing at this bitmap's Graphics, so each widget paints
				// onto its own fresh bitmap.
				n_SG.SG.SetObject(g);
				c.Draw();
				// A new bitmap is fully transparent, so a non-zero alpha at the centre pixel shows
				// that the widget painted there.
				Assert.NotEqual(0, bmp.GetPixel(30, 20).A);
			}
		}
	}

	// clicks a button of the dialog once it is shown
	static bool Answer(n_EMesForm.EMesForm f, string button)
	{
		// The WinForms timer ticks on the UI thread while f.Run pumps messages. It waits until the
		// dialog is visible, stops itself, then sets DialogResult from the button whose text
		// matches, which ends the modal run.
		System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
		t.Interval = 50;
		t.Tick += (s, e) => {
			if(!f.Visible) return;
			t.Stop();
			foreach(System.Windows.Forms.Control c in f.Controls) {
				if(c.Text == button) f.DialogResult = ((System.Windows.Forms.Button)c).DialogResult;
			}
		};
		t.Start();
		return f.Run();
	}

	[Fact]
	public void ShowNumberWarningAbortsOnlyWhenAsked()
	{
		n_EMesForm.EMesForm f = new n_EMesForm.EMesForm();
		// The same form is shown twice: the button with the first text makes Run return true, and
		// the one with the second makes it return false.
		Assert.True(Answer(f, "中止下载"));
		Assert.False(Answer(f, "继续下载"));
	}
}
