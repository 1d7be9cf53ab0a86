/*
 * Builds the text of a client program that sets up a remote GUI through one communication channel
 * object. ConvertClientGUI first scans the object list for the channel (a HardModule or
 * MyFileObject flagged as a client channel) and a control pad. If there is no channel it returns
 * null. Otherwise it fills three strings in one pass over the UI modules: `code` holds the connect
 * and register calls and the geometry and colour settings, `others` holds the ID constant
 * declarations, and `other_code` holds the text, font, image and extension calls. `other_code` is
 * appended after the final 0x02 call. The method writes the static isClientProgram and reads
 * isVmProgram, MyControl.Y_Default and G.ccode.
 */
using System;

using n_MyObject;
using n_SG_MyBitmapBox;
using n_SG_MyControl;
using n_SG_MySprite;
using n_MyObjectList;
using n_UIModule;
using n_HardModule;
using n_ValueSet;
using n_MyFileObject;

namespace n_GUIcoder{
public static partial class GUIcoder
{
	/// <summary>
	/// ClientCode and ClientChannelName are written only when a channel is found, so callers keep
	/// their old values when null comes back.
	/// </summary>
	static string ConvertClientGUI( int ChipIndex, MyObjectList ml, ref string ClientCode, ref string ClientChannelName )
	{
		// Cleared first so that a list with no channel leaves the flag false for later code that
		// reads it.
		isClientProgram = false;

		MyFileObject ClientLinker = null;
		UIModule ClientControlPad = null;

		// First pass only picks objects. A duplicate channel or pad flashes a warning, but the
		// later object still replaces the earlier one.
		foreach( MyObject mo in ml ){
			if( mo is HardModule ){
				HardModule hm = (HardModule)mo;

				if( hm.isClientChannel	){
					if( ClientLinker != null ) G.FlashBox.Run( "注意: 最多只能有一个通信通道" );			
					ClientLinker = hm;
				}
			}
			// File objects are considered only while no channel is chosen yet. A HardModule found
			// later in the list still replaces a file-object channel.
			if( ClientLinker == null ){
				if( mo is MyFileObject ){
					MyFileObject fo = (MyFileObject)mo;
				
					if( fo.isClientChannel	){
						if( ClientLinker != null ) G.FlashBox.Run( "注意: 最多只能有一个通信通道" );			
						ClientLinker = fo;
					}
				}				
			}
			if( mo is UIModule ){
				UIModule ui = (UIModule)mo;

				if( ui.isClientControlPad ){
					if( ClientControlPad != null ) G.FlashBox.Run( "注意: 最多只能有一个控制面板" );				
					ClientControlPad = ui;
				}
			}
		}

		// No channel means no client program: the caller gets null and both ref outputs are left
		// unchanged.
		if( ClientLinker == null ) return null;

		isClientProgram = true;
		ClientChannelName = ClientLinker.Name;

        // Starting from null works because C# concatenation treats a null string as empty, so the
        // first += yields just the appended text.
        string code = null;
        code += "\t" + ClientLinker.Name + ".Connect();\n";

		// Backslashes are doubled so the path stays intact inside the generated string literal.
		// For example, C:\a\b becomes C:\\a\\b.
		if( !isVmProgram ){
			string filepath = G.ccode.FilePath.Replace( "\\", "\\\\" );
        	code += "\t" + ClientLinker.Name + ".SetString( 0, 0x03, \"" + filepath + "\" );\n";
		}

		// Collected separately and emitted only after the SetValue( 0, 0x02, 0 ) line, so every
		// call in it runs after all controls are registered.
		string other_code = null;
		string others = null;

		// Starts at 1 and advances once for each UI module emitted. The same number becomes the
		// control's OS_C constant, the low part of its registration value and its FlagList slot.
		int ntype_index = 1;
		foreach( MyObject mo in ml ){
			if( !( mo is UIModule ) ) continue;

			// Without a control pad no UI module is emitted at all. The output is then just
			// Connect, the optional SetString and the 0x02 call.
			if( ClientControlPad == null ) continue;

			UIModule ui = (UIModule)mo;

			string type = ui.GetControlType();
			int ntype = 0;

			// An unrecognised type only flashes a warning. The control is still registered, with
			// ntype left at 0.
			if( type == "ControlPad" ) ntype = 1;
			else if( type == "Panel" ) ntype = 3;
			else if( type == "Button" ) ntype = 2;
			else if( type == "NumberBox" ) ntype = 4;
			else if( type == "Label" ) ntype = 5;
			else if( type == "TrackBar" ) ntype = 6;
			else if( type == "CheckBox" ) ntype = 7;
			else if( type == "ImagePanel" ) ntype = 8;

			else if( type == "MIDI" ) ntype = 20;
			else if( type == "KeyBoard" ) ntype = 21;
			else if( type == "Sound" ) ntype = 22;
			else if( type == "SerialPort" ) ntype = 23;
			else if( type == "Clock" ) ntype = 24;
			else if( type == "KeyTrig" ) ntype = 25;

			else if( type == "MachineArm" ) ntype = 15;
			else if( type == "WaveBox" ) ntype = 16;
			else if( type == "BitmapBox" ) ntype = 17;
			else if( type == "Sprite" ) ntype = 40;
			else if( type == "Ble20" ) ntype = 70;
			else if( type == "Ble40" ) ntype = 72;
			else if( type == "Telephone" ) ntype = 71;
			else if( type == "VHTest" ) ntype = 73;
			else if( type == "OpenCV" ) ntype = 74;
			else if( type == "Camera" ) ntype = 75;
			else G.FlashBox.Run( "未处理的控件类型: " + type );

			// For index 3 and a control named B this yields "const uint8 OS_C3 = 3; B.ID =
			// OS_C3;".
			others += "const uint8 OS_C" + ntype_index + " = " + ntype_index + "; " + ui.Name + ".ID = OS_C" + ntype_index + ";\n";

			// Every control's registration is preceded by its own wait call on the channel.
			code += "\t" + ClientLinker.Name + ".OS_WaitOk();\n";
			// Packs the index into the low byte and the type above it. For example, the second
			// control, a Button, sends 2 + 2*256 = 514. The index reads back from the low byte
			// only while it stays below 256.
			code += "\t" + ClientLinker.Name + ".SetValue( 0, 0x01, " + (ntype_index+ntype*256) + " );\n";//第二值为序列号，第三值为控件类型

			// Coordinates are made relative to the control pad's corner.
			int SX = ui.SX - ClientControlPad.SX;
			int SY = ui.SY - ClientControlPad.SY;
			// When Y_Default is false the Y axis is flipped within the pad: a pad 300 high with SY
			// 50 gives 250.
			SY = MyControl.Y_Default ? SY : ClientControlPad.Height - SY; 
			
			// The pad itself gets size and colour but no X/Y, since the other positions are
			// measured from it.
			if( type == "ControlPad" ){
				code += "\t" + ui.Name + ".宽度 = " + ui.Width + ";\n";
				code += "\t" + ui.Name + ".高度 = " + ui.Height + ";\n";
				code += "\t" + ui.Name + ".背景颜色 = " + ui.BackColor.ToArgb() + ";\n";

				// An empty title falls back to the current file's name.
				if( ui.Text != "" ) other_code += "\t" + ui.Name + ".设置标题_( \"" + ui.Text + "\" );\n";
				else other_code += "\t" + ui.Name + ".设置标题_( \"" + G.ccode.FileName + "\" );\n";

				if( ui.ExtendValue != "" ){
					string ev = ui.ExtendValue.Replace("\\", "\\\\");
					code += "\t" + ui.Name + ".设置背景图片_( \"" + ev + "\" );\n";
				}
			}
			if( type == "Panel" ){
				code += "\t" + ui.Name + ".X = " + (SX) + ";\n";
				code += "\t" + ui.Name + ".Y = " + (SY) + ";\n";
				code += "\t" + ui.Name + ".宽度 = " + ui.Width + ";\n";
				code += "\t" + ui.Name + ".高度 = " + ui.Height + ";\n";
				code += "\t" + ui.Name + ".背景颜色 = " + ui.BackColor.ToArgb() + ";\n";
				code += "\t" + ui.Name + ".边框颜色 = " + ui.FrameColor.ToArgb() + ";\n";
			}
			// Size and colours go into `code`; text and font are deferred to `other_code`, after
			// registration ends.
			if( type == "Button" ){
				code += "\t" + ui.Name + ".X = " + (SX) + ";\n";
				code += "\t" + ui.Name + ".Y = " + (SY) + ";\n";
				code += "\t" + ui.Name + ".宽度 = " + ui.Width + ";\n";
				code += "\t" + ui.Name + ".高度 = " + ui.Height + ";\n";
				code += "\t" + ui.Name + ".背景颜色 = " + ui.BackColor.ToArgb() + ";\n";
				code += "\t" + ui.Name + ".文字颜色 = " + ui.ForeColor.ToArgb() + ";\n";

				other_code += "\t" + ui.Name + ".设置内容_( \"" + ui.Text + "\" );\n";

				other_code += "\t" + ui.Name + ".设置字体_( \"" + c_MyObjectSet.Common.GetStringFromFont( ui.TextFont ) + "\" );\n";
			}
			if( type == "NumberBox" ){
				code += "\t" + ui.Name + ".X = " + (SX) + ";\n";
				code += "\t" + ui.Name + ".Y = " + (SY) + ";\n";
				code += "\t" + ui.Name + ".宽度 = " + ui.Width + ";\n";
				code += "\t" + ui.Name + ".高度 = " + ui.Height + ";\n";
				code += "\t" + ui.Name + ".背景颜色 = " + ui.BackColor.ToArgb() + ";\n";
				code += "\t" + ui.Name + ".文字颜色 = " + ui.ForeColor.ToArgb() + ";\n";

				other_code += "\t" + ui.Name + ".设置内容_( \"" + ui.Text + "\" );\n";

				other_code += "\t" + ui.Name + ".设置字体_( \"" + c_MyObjectSet.Common.GetStringFromFont( ui.TextFont ) + "\" );\n";
			}
			if( type == "TrackBar" ){
				code += "\t" + ui.Name + ".X = " + (SX) + ";\n";
				code += "\t" + ui.Name + ".Y = " + (SY) + ";\n";
				code += "\t" + ui.Name + ".宽度 = " + ui.Width + ";\n";
				code += "\t" + ui.Name + ".高度 = " + ui.Height + ";\n";
				code += "\t" + ui.Name + ".背景颜色 = " + ui.BackColor.ToArgb() + ";\n";
				code += "\t" + ui.Name + ".前景颜色 = " + ui.ForeColor.ToArgb() + ";\n";
			}
			if( type == "CheckBox" ){
				code += "\t" + ui.Name + ".X = " + (SX) + ";\n";
				code += "\t" + ui.Name + ".Y = " + (SY) + ";\n";
				code += "\t" + ui.Name + ".宽度 = " + ui.Width + ";\n";
				code += "\t" + ui.Name + ".高度 = " + ui.Height + ";\n";
				code += "\t" + ui.Name + ".背景颜色 = " + ui.BackColor.ToArgb() + ";\n";
				code += "\t" + ui.Name + ".文字颜色 = " + ui.ForeColor.ToArgb() + ";\n";

				other_code += "\t" + ui.Name + ".设置内容_( \"" + ui.Text + "\" );\n";

				other_code += "\t" + ui.Name + ".设置字体_( \"" + c_MyObjectSet.Common.GetStringFromFont( ui.TextFont ) + "\" );\n";
			}
			if( type == "Label" ){
				code += "\t" + ui.Name + ".X = " + (SX) + ";\n";
				code += "\t" + ui.Name + ".Y = " + (SY) + ";\n";
				code += "\t" + ui.Name + ".宽度 = " + ui.Width + ";\n";
				code += "\t" + ui.Name + ".高度 = " + ui.Height + ";\n";
				code += "\t" + ui.Name + ".背景颜色 = " + ui.BackColor.ToArgb() + ";\n";
				code += "\t" + ui.Name + ".文字颜色 = " + ui.ForeColor.ToArgb() + ";\n";

				other_code += "\t" + ui.Name + ".设置内容_( \"" + ui.Text + "\" );\n";

				other_code += "\t" + ui.Name + ".设置字体_( \"" + c_MyObjectSet.Common.GetStringFromFont( ui.TextFont ) + "\" );\n";
			}
			if( type == "ImagePanel" ){
				code += "\t" + ui.Name + ".X = " + (SX) + ";\n";
				code += "\t" + ui.Name + ".Y = " + (SY) + ";\n";
				code += "\t" + ui.Name + ".宽度 = " + ui.Width + ";\n";
				code += "\t" + ui.Name + ".高度 = " + ui.Height + ";\n";

				// The image path is escaped like the file path above. Unlike the pad's background
				// image, it is emitted even when empty.
				string ev = ui.ExtendValue.Replace("\\", "\\\\");
				other_code += "\t" + ui.Name + ".设置图片为_( \"" + ev + "\" );\n";
			}
			if( type == "MachineArm" ){//机械手
				code += "\t" + ui.Name + ".X = " + (SX) + ";\n";
				code += "\t" + ui.Name + ".Y = " + (SY) + ";\n";
				code += "\t" + ui.Name + ".背景颜色 = " + ui.BackColor.ToArgb() + ";\n";
				code += "\t" + ui.Name + ".文字颜色 = " + ui.ForeColor.ToArgb() + ";\n";
			}
			if( type == "WaveBox" ){//示波器
				code += "\t" + ui.Name + ".X = " + (SX) + ";\n";
				code += "\t" + ui.Name + ".Y = " + (SY) + ";\n";
				code += "\t" + ui.Name + ".宽度 = " + ui.Width + ";\n";
				code += "\t" + ui.Name + ".高度 = " + ui.Height + ";\n";
				code += "\t" + ui.Name + ".背景颜色 = " + ui.BackColor.ToArgb() + ";\n";
				code += "\t" + ui.Name + ".文字颜色 = " + ui.ForeColor.ToArgb() + ";\n";

				other_code += "\t" + ui.Name + ".设置内容_( \"" + ui.Text + "\" );\n";

				other_code += "\t" + ui.Name + ".设置字体_( \"" + c_MyObjectSet.Common.GetStringFromFont( ui.TextFont ) + "\" );\n";
			}
			// Width/Height carry the on-screen size, while 宽度/高度 carry the dot grid: LineNumber
			// columns by AreaNumber*8 rows, so AreaNumber 4 gives 32.
			if( type == "BitmapBox" ){
				MyBitmapBox bbx = (MyBitmapBox)ui.myControl;

				code += "\t" + ui.Name + ".X = " + SX + ";\n";
				code += "\t" + ui.Name + ".Y = " + SY + ";\n";
				code += "\t" + ui.Name + ".Width = " + ui.Width + ";\n"; 
				code += "\t" + ui.Name + ".Height = " + ui.Height + ";\n"; 
				code += "\t" + ui.Name + ".宽度 = " + bbx.LineNumber + ";\n";
				code += "\t" + ui.Name + ".高度 = " + (bbx.AreaNumber*8) + ";\n";
				code += "\t" + ui.Name + ".LineNumber = " + bbx.LineNumber + ";\n";
				code += "\t" + ui.Name + ".AreaNumber = " + bbx.AreaNumber + ";\n";
				code += "\t" + ui.Name + ".背景颜色 = " + ui.BackColor.ToArgb() + ";\n";
				code += "\t" + ui.Name + ".点颜色 = " + ui.ForeColor.ToArgb() + ";\n";
			}
			// Nothing is emitted for a keyboard with an empty ExtendValue; it is only registered.
			if( type == "KeyBoard" ){//琴键
				if( ui.ExtendValue != "" ){
			    	other_code += "\t" + ui.Name + ".设置内容_( \"" + ui.ExtendValue + "\" );\n";
			    	other_code += "\t" + ui.Name + ".设置连按时间间隔();\n";
				}
			}
			// ExtendValue holds up to two '*'-separated voice specs for channels 1 and 2, and the
			// first space-separated token of each is used. "5 Piano*12 Bells" sets voice 5 on
			// channel 1 and voice 12 on channel 2. Any further parts are ignored.
			if( type == "MIDI" ){
				if( ui.ExtendValue != "" ){
					string[] ss = ui.ExtendValue.Split('*');
					if( ss.Length >= 1 && ss[0] != "" ){
			    		other_code += "\t" + ui.Name + ".设置通道为_( 1 );\n";
			    		other_code += "\t" + ui.Name + ".设置音色为_( " + ss[0].Split(' ')[0] + " );\n";
					}
					if( ss.Length >= 2 && ss[1] != "" ){
			    		other_code += "\t" + ui.Name + ".设置通道为_( 2 );\n";
			    		other_code += "\t" + ui.Name + ".设置音色为_( " + ss[1].Split(' ')[0] + " );\n";
					}
				}
			}
			// Each non-empty '*'-separated entry becomes one 添加文件_ call, so "a.wav**b.wav" adds
			// two files.
			if( type == "Sound" ){//媒体文件
				if( ui.ExtendValue != "" ){
					string[] ss = ui.ExtendValue.Split('*');
					for( int i = 0; i < ss.Length; i++ ){
						if( ss[i] == "" ) continue;
			    		other_code += "\t" + ui.Name + ".添加文件_( \"" + ss[i].Replace("\\", "\\\\") + "\" );\n";
					}
				}
			}
			if( type == "SerialPort" ){//串口
				code += "\t" + ui.Name + ".X = " + (SX) + ";\n";
				code += "\t" + ui.Name + ".Y = " + (SY) + ";\n";
				code += "\t" + ui.Name + ".宽度 = " + ui.Width + ";\n";
				code += "\t" + ui.Name + ".高度 = " + ui.Height + ";\n";
				code += "\t" + ui.Name + ".背景颜色 = " + ui.BackColor.ToArgb() + ";\n";
				code += "\t" + ui.Name + ".文字颜色 = " + ui.ForeColor.ToArgb() + ";\n";

				other_code += "\t" + ui.Name + ".设置字体_( \"" + c_MyObjectSet.Common.GetStringFromFont( ui.TextFont ) + "\" );\n";

			    // The baud rate is passed as the control's own 波特率 property, so its value is read
			    // when the generated program runs.
			    other_code += "\t" + ui.Name + ".设置波特率_( " + ui.Name + ".波特率 );\n";

				if( ui.ExtendValue != "" ){
			    	other_code += "\t" + ui.Name + ".设置扩展参数_( \"" + ui.ExtendValue + "\" );\n";
				}
			}
			if( type == "Clock" ){
				code += "\t" + ui.Name + ".X = " + (SX) + ";\n";
				code += "\t" + ui.Name + ".Y = " + (SY) + ";\n";
				code += "\t" + ui.Name + ".宽度 = " + ui.Width + ";\n";
				code += "\t" + ui.Name + ".高度 = " + ui.Height + ";\n";
				code += "\t" + ui.Name + ".背景颜色 = " + ui.BackColor.ToArgb() + ";\n";
				code += "\t" + ui.Name + ".文字颜色 = " + ui.ForeColor.ToArgb() + ";\n";

				other_code += "\t" + ui.Name + ".设置字体_( \"" + c_MyObjectSet.Common.GetStringFromFont( ui.TextFont ) + "\" );\n";
			}
			// KeyTrig is registered with its ID and event flag only; it gets no settings.
			if( type == "KeyTrig" ){				
			}
			// The sprite's position is its rotation point, not its corner. X and Y are offset by
			// RolX/RolY from the relative corner.
			if( type == "Sprite" ){//精灵
				MySprite ms = (MySprite)ui.myControl;

				// Loads the sprite's key/value settings, which the GetValue calls below read.
				ValueSet.SetValue( ms.ExtendValue );
				int RolX = ui.Width / 2;
				int RolY = ui.Height / 2;
				string RolX0 = ValueSet.GetValue( "RolX" );
				string RolY0 = ValueSet.GetValue( "RolY" );
				// Custom centres apply only when both keys are present and are taken as fractions
				// of the size. Width 80 with RolX 0.25 gives 20. A text that is not a number makes
				// double.Parse throw.
				if( RolX0 != null && RolY0 != null ){
					RolX = (int)(ui.Width * double.Parse( RolX0 ));
					RolY = (int)(ui.Height * double.Parse( RolY0 ));
				}

				int FowardAngle = 0;
				string fa = ValueSet.GetValue( "FowardAngle" );
				// A missing angle means 0; a non-integer value makes int.Parse throw.
				if( fa != null ) FowardAngle = int.Parse( fa );

				code += "\t" + ui.Name + ".OS_FowardAngle = " + FowardAngle + ";\n";
				code += "\t" + ui.Name + ".OS_RolX = " + (RolX) + ";\n";
				code += "\t" + ui.Name + ".OS_RolY = " + (RolY) + ";\n";

				// With Y_Default false the Y axis points the other way, so the offset is
				// subtracted: SY 250 and RolY 20 give 230.
				int rol_y = MyControl.Y_Default ? SY + RolY : SY - RolY;
				code += "\t" + ui.Name + ".X = " + (SX + RolX) + ";\n";
				code += "\t" + ui.Name + ".Y = " + rol_y + ";\n";
				code += "\t" + ui.Name + ".宽度 = " + ui.Width + ";\n";
				code += "\t" + ui.Name + ".高度 = " + ui.Height + ";\n";

				code += "\t" + ui.Name + ".尺寸比例 = " + "100;\n";
				code += "\t" + ui.Name + ".宽度比例 = " + "100;\n";
				code += "\t" + ui.Name + ".高度比例 = " + "100;\n";
				code += "\t" + ui.Name + ".透明度 = " + "100;\n";
				code += "\t" + ui.Name + ".角度 = " + FowardAngle + ";\n";

				// Without a Bounce setting the ratio is written as -1.
				string bounce = ValueSet.GetValue( "Bounce" );
				if( bounce != null ){
					code += "\t" + ui.Name + ".反弹速度比例 = " + bounce + ";\n";
				}
				else
					code += "\t" + ui.Name + ".反弹速度比例 = " + "-1" + ";\n";
				code += "\t" + ui.Name + ".图片序号 = " + "1;\n";

				code += "\t" + ui.Name + ".OS_EageHitType = " + ms.DL_EageHitType + ";\n";

				// The image path comes from the UI module's ExtendValue, escaped the same way as
				// the other paths.
				other_code += "\t" + ui.Name + ".添加图片_( \"" + ui.ExtendValue.Replace("\\", "\\\\") + "\" );\n";
			}
			if( type == "Ble20" ){//蓝牙
				code += "\t" + ui.Name + ".X = " + (SX) + ";\n";
				code += "\t" + ui.Name + ".Y = " + (SY) + ";\n";
				code += "\t" + ui.Name + ".宽度 = " + ui.Width + ";\n";
				code += "\t" + ui.Name + ".高度 = " + ui.Height + ";\n";
				code += "\t" + ui.Name + ".背景颜色 = " + ui.BackColor.ToArgb() + ";\n";
				code += "\t" + ui.Name + ".文字颜色 = " + ui.ForeColor.ToArgb() + ";\n";

				other_code += "\t" + ui.Name + ".设置字体_( \"" + c_MyObjectSet.Common.GetStringFromFont( ui.TextFont ) + "\" );\n";

				if( ui.ExtendValue != "" ){
			    	other_code += "\t" + ui.Name + ".设置扩展参数_( \"" + ui.ExtendValue + "\" );\n";
				}
			}
			if( type == "Ble40" ){//蓝牙
				code += "\t" + ui.Name + ".X = " + (SX) + ";\n";
				code += "\t" + ui.Name + ".Y = " + (SY) + ";\n";
				code += "\t" + ui.Name + ".宽度 = " + ui.Width + ";\n";
				code += "\t" + ui.Name + ".高度 = " + ui.Height + ";\n";
				code += "\t" + ui.Name + ".背景颜色 = " + ui.BackColor.ToArgb() + ";\n";
				code += "\t" + ui.Name + ".文字颜色 = " + ui.ForeColor.ToArgb() + ";\n";

				other_code += "\t" + ui.Name + ".设置字体_( \"" + c_MyObjectSet.Common.GetStringFromFont( ui.TextFont ) + "\" );\n";

				if( ui.ExtendValue != "" ){
			    	other_code += "\t" + ui.Name + ".设置扩展参数_( \"" + ui.ExtendValue + "\" );\n";
				}
			}
			if( type == "Telephone" ){//电话机
				code += "\t" + ui.Name + ".X = " + (SX) + ";\n";
				code += "\t" + ui.Name + ".Y = " + (SY) + ";\n";
				code += "\t" + ui.Name + ".宽度 = " + ui.Width + ";\n";
				code += "\t" + ui.Name + ".高度 = " + ui.Height + ";\n";
				code += "\t" + ui.Name + ".背景颜色 = " + ui.BackColor.ToArgb() + ";\n";
				code += "\t" + ui.Name + ".文字颜色 = " + ui.ForeColor.ToArgb() + ";\n";
			}
			if( type == "VHTest" ){//震动马达测试
				code += "\t" + ui.Name + ".X = " + (SX) + ";\n";
				code += "\t" + ui.Name + ".Y = " + (SY) + ";\n";
				code += "\t" + ui.Name + ".宽度 = " + ui.Width + ";\n";
				code += "\t" + ui.Name + ".高度 = " + ui.Height + ";\n";
				code += "\t" + ui.Name + ".背景颜色 = " + ui.BackColor.ToArgb() + ";\n";
				code += "\t" + ui.Name + ".文字颜色 = " + ui.ForeColor.ToArgb() + ";\n";

				other_code += "\t" + ui.Name + ".设置字体_( \"" + c_MyObjectSet.Common.GetStringFromFont( ui.TextFont ) + "\" );\n";
			    other_code += "\t" + ui.Name + ".设置波特率_( " + ui.Name + ".波特率 );\n";

				if( ui.ExtendValue != "" ){
			    	other_code += "\t" + ui.Name + ".设置扩展参数_( \"" + ui.ExtendValue + "\" );\n";
				}
			}
			if( type == "OpenCV" ){//图像处理
				code += "\t" + ui.Name + ".X = " + (SX) + ";\n";
				code += "\t" + ui.Name + ".Y = " + (SY) + ";\n";
				code += "\t" + ui.Name + ".宽度 = " + ui.Width + ";\n";
				code += "\t" + ui.Name + ".高度 = " + ui.Height + ";\n";
				code += "\t" + ui.Name + ".背景颜色 = " + ui.BackColor.ToArgb() + ";\n";
				code += "\t" + ui.Name + ".文字颜色 = " + ui.ForeColor.ToArgb() + ";\n";

				if( ui.ExtendValue != "" ){
			    	other_code += "\t" + ui.Name + ".设置扩展参数_( \"" + ui.ExtendValue + "\" );\n";
				}
			}
			// The camera always rotates about its centre, for example 40 and 30 for an 80 by 60
			// view, and its X/Y are offset to that point like the sprite's.
			if( type == "Camera" ){
				code += "\t" + ui.Name + ".OS_RolX = " + (ui.Width/2) + ";\n";
				code += "\t" + ui.Name + ".OS_RolY = " + (ui.Height/2) + ";\n";
				code += "\t" + ui.Name + ".X = " + (SX + ui.Width/2) + ";\n";
				code += "\t" + ui.Name + ".Y = " + (MyControl.Y_Default ? SY + ui.Height/2 : SY - ui.Height/2) + ";\n";
				code += "\t" + ui.Name + ".宽度 = " + ui.Width + ";\n";
				code += "\t" + ui.Name + ".高度 = " + ui.Height + ";\n";

				code += "\t" + ui.Name + ".远近微调值 = " + "0;\n";
			}

			// The channel's FlagList slot for this index is linked to the control's OS_EventFlag
			// only when Contain reports such a member. The slot number matches the control's OS_C
			// constant.
			if( Contain( ui, "var_", "OS_EventFlag" ) )	code += "\t" + ClientLinker.Name + ".FlagList[" + ntype_index + "] -> " + ui.Name + ".OS_EventFlag;\n";

			ntype_index++;
		}

		// Closes the registration phase; the deferred `other_code` calls follow it.
		code += "\t" + ClientLinker.Name + ".SetValue( 0, 0x02, 0 );\n";
		code += other_code;

		// Overwrites, rather than appends to, any earlier ClientCode with the ID constants and the
		// linker line.
		ClientCode  = others;
		ClientCode += "#.linker = " + ClientLinker.Name + ";\n";

		// The caller gets the setup statements here, while the declarations come back through
		// ClientCode.
		return code;
	}
}
}
