/*
 * Simulates one on-screen hardware element that belongs to an owning module. SetValue parses a
 * comma-separated description into position, size, a SimType code and up to three parameters, and
 * ToText writes those fields back in the same order. The owner's DataList is the shared state.
 * ReceiveData and GetData move values between DataList and MIDI playback, a clock offset, the
 * static port delegates or shared boxes. Mouse and key handlers write button and slider values
 * into DataList, and Draw reads it on each paint to render whichever element SimType selects.
 * Reset must run before the string and RGB types are drawn, because it resolves the
 * UserModule.BASE addresses those branches read.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace n_SimulateObj
{
	public class SimulateObj
	{
		/// <summary>
		/// Type codes compared against SimType. The codes 1 to 8 and 16 have no constant and are
		/// matched as literal numbers in ReceiveData, GetData, Draw and Close.
		/// </summary>
		public const int LED = 0;
		public const int T_Uart = 9;
		public const int T_DataDisplay = 10;
		public const int T_SimLocate = 11;
		public const int T_Dot12864 = 12;
		public const int T_MultData = 13;
		public const int T_Arduino = 14;
		public const int T_16X32 = 15;
		public const int T_LD3320 = 17;
		public const int T_String = 18;
		public const int T_RGB_Array = 19;
		public const int T_RGB_Circle = 20;
		public const int T_ValueSensor = 100;
		public const int T_ButtonCircle = 101;
		public const int T_ButtonRec = 102;
		public const int T_LED22 = 500;
		/// <summary>
		/// Dot pitch and cell width for DrawASCChar and DrawHZChar: 8 dots × 2.35 = 18.8, so
		/// ST7920_SW is one half-width cell, and a GBK glyph spans two cells.
		/// </summary>
		const float ST7920_PerW = 2.35f;
		const float ST7920_SW = 18.8f;
		
		/// <summary>
		/// Top-left corner in element coordinates; Draw adds the SX,SY offset to it.
		/// </summary>
		public float X,Y;
		public float Width,Height;
		Pen LinePen;
		SolidBrush BackBrush,BackBrush1,BackBrush2;
		Font f;
		
//----------------仿真元素ID定义-----------------//
		public int SimType;
		/// <summary>
		/// The meaning depends on SimType. For buttons, Value1 is the target DataList index (100
		/// and above selects bit mode), Value2 is the press value and Value3 the release value. For
		/// the value sensor, Value1..Value2 is the range. For segments, Value1 is the base index
		/// and Value2 chooses the dot style. For the RGB circle it is a rotation, and for the data
		/// display it is a unit.
		/// </summary>
		public int Value1,Value2,Value3;
		
		/// <summary>
		/// Offset added to DateTime.Now to get the simulated clock time for SimType 7. It starts at
		/// zero, so the clock follows system time until it is written.
		/// </summary>
		TimeSpan settime;
		
		//------用到的绘图工具-------//
		Pen ServoPen;
		Pen SegPen;
		Brush[] BeepBrush;
		Brush SegBrush;
		/// <summary>
		/// Eight segments × four floats, built by SetValue relative to a digit's top-left. Entries
		/// 0–6 are line endpoints x1,y1,x2,y2; entry 7 is an ellipse x,y,w,h.
		/// </summary>
		float[] PointList;
		Brush DotCharBackBrush,DotCharForeBrush;
		Brush ButtonBrush0,ButtonBrush1,ButtonBrushOn,SensorBrush0,SensorBrush1;

//--------usrobj相关机制------------------//
		n_HardModule.HardModule owner;	//usrobj指针
		/// <summary>
		/// The tone currently sounding on each channel for SimType 3, with 0 meaning silent. It has
		/// five entries, matching BeepBrush, so Addr must be 0..4.
		/// </summary>
		int[] LastData;		//上一次送入data
		/// <summary>
		/// The angle shown on screen, which Draw steps toward DataList[0].
		/// </summary>
		int LastServoAngle;				//舵机上次角度
		int MotorAngle;					//马达当前角度
		/// <summary>
		/// Base index in UserModule.BASE of the string buffer, resolved by Reset.
		/// </summary>
		int StringAddr;					//字符串游标
		/// <summary>
		/// GBstart and LastChar carry a pending GBK lead byte from one loop iteration to the next
		/// in the string branch of Draw.
		/// </summary>
		bool GBstart;					//gb2312开始状态
		int LastChar;					//上个字符（GB2312的d1字符）
		int RGB_ArrayAddr;				//RGB数组游标
		SolidBrush RGBBrush,RGBBrush1;
		/// <summary>
		/// The setters place the element so its centre lands on the given value; they use the
		/// current Width/Height, so size must be set first.
		/// </summary>
		public float MidX			{set{X=value-Width/2;}get{return X+Width/2;}}
		public float MidY			{set{Y=value-Height/2;}get{return Y+Height/2;}}
		
//-----------鼠标相关机制----------------//
		bool MouseOn;			//指示鼠标是否放在物体上
		bool MousePress;
		Bitmap bitmap;
		Brush LED22Brush0,LED22Brush1,LED22Brush2;
		
		/// <summary>
		/// These static hooks are shared by every instance: port writes, port reads and opening the
		/// serial view. When a hook is null, the call is skipped.
		/// </summary>
		public delegate void D_PortValue(int d);
		public static D_PortValue delePortValue;
		public delegate int D_PortRead();
		public static D_PortRead delePortRead;
		public delegate void D_OpenUart();
		public static D_OpenUart deleOpenUart;
		
		/// <summary>
		/// A keyboard key that acts like clicking this element; it is set in UserMouseDown by
		/// clicking while a key is held.
		/// </summary>
		public Keys BindKey;
			
		/// <summary>
		/// Only prepares drawing resources and MIDI defaults. Geometry and SimType come later from
		/// SetValue, and the address-based state comes from Reset.
		/// </summary>
		public SimulateObj(n_HardModule.HardModule o)
		{
			owner=o;
			SimType=0;
			LastData=new int[5];
			MousePress=false;
			MouseOn=false;
			BindKey=Keys.None;

			//--------创建画刷----------//
			LinePen=new Pen(Color.FromArgb(150,200,200,50),1);
			BackBrush=new SolidBrush(Color.FromArgb(180,Color.LightCoral));
			BackBrush1=new SolidBrush(Color.FromArgb(180,Color.LightCoral));
			BackBrush2=new SolidBrush(Color.FromArgb(180,Color.LightCoral));
			
			f=new Font("宋体",20);
			
			//------BEEP声响画刷---------//
			BeepBrush=new Brush[5];
			BeepBrush[0]=new SolidBrush(Color.FromArgb(100,100,100,100));
			BeepBrush[1]=new SolidBrush(Color.FromArgb(100,100,100,100));
			BeepBrush[2]=new SolidBrush(Color.FromArgb(100,60,240,60));
			BeepBrush[3]=new SolidBrush(Color.FromArgb(100,240,60,60));
			BeepBrush[4]=new SolidBrush(Color.FromArgb(100,60,60,240));

			LED22Brush0=new SolidBrush(Color.FromArgb(255,Color.SlateBlue));
			LED22Brush1=new SolidBrush(Color.FromArgb(180,Color.SlateBlue));
			LED22Brush2=new SolidBrush(Color.FromArgb(100,Color.SlateBlue));
			
			//------SEG笔刷-------//
			SegBrush=new SolidBrush(Color.FromArgb(235,88,88));
			SegPen=new Pen(Color.FromArgb(235,88,88),7);
			SegPen.StartCap=System.Drawing.Drawing2D.LineCap.Triangle;
			SegPen.EndCap=System.Drawing.Drawing2D.LineCap.Triangle;
			PointList=new float[32];
			
			settime=new TimeSpan(0);
			
			//-------舵机转轴笔刷-------//
			if(n_MainSystemData.SystemData.isBlack==true)
			{		
				ServoPen=new Pen(Color.FromArgb(235,235,235),10);
			}
			else			
			{			
				ServoPen=new Pen(Color.SlateBlue,10);			
			}
			ServoPen.StartCap=System.Drawing.Drawing2D.LineCap.Round;
			ServoPen.EndCap=System.Drawing.Drawing2D.LineCap.Triangle;
			
			ButtonBrush0=new SolidBrush(Color.FromArgb(50,Color.Blue));
			ButtonBrush1=new SolidBrush(Color.FromArgb(150,Color.Red));
			ButtonBrushOn=new SolidBrush(Color.FromArgb(150,Color.Yellow));
			SensorBrush0=new SolidBrush(Color.DarkGray);
			SensorBrush1=new SolidBrush(Color.Orange);
			
			DotCharBackBrush=new SolidBrush(Color.FromArgb(110,125,80));
			DotCharForeBrush=new SolidBrush(Color.FromArgb(10,20,10));
			
			//-------------MIDI的默认音色设定-------------//
			c_MIDI.Music.SetTimbre(2, 23);
			c_MIDI.Music.SetTimbre(3, 0);
			c_MIDI.Music.SetTimbre(4, 0);
		}
		
		/// <summary>
		/// Handles a write from the simulated program according to SimType; types not tested here
		/// ignore it.
		/// </summary>
		public void ReceiveData(int Addr,int Data)
		{
			if(SimType==3)
			{
				// Data packs two parts: Data/256 is an index halved for PlaySound's third
				// argument, and Data%256 is the tone. Example: Data=6716 gives index 26 → 13 and
				// tone 60.
				int index=(Data/256);
				int tone=(Data%256);
				
				// A nonzero tone first stops any note on this channel, so each Addr sounds at most
				// one note.
				if(tone!=0)
				{
					if(LastData[Addr]!=0)
					{
						c_MIDI.Music.CloseSound(Addr,LastData[Addr]);
						LastData[Addr]=0;
					}
					
					// Tones 128–255 only silence the channel and start nothing new.
					if(tone<128) //去掉静音1
					{
						c_MIDI.Music.PlaySound(Addr,tone,index/2);
						LastData[Addr]=tone;
					}
				}
				else
				{
					if(LastData[Addr]!=0)
					{
						c_MIDI.Music.CloseSound(Addr,LastData[Addr]);
						LastData[Addr]=0;
					}
				}
			}

			//----------EEMU时钟----------//
			if(SimType==7)
			{
				// Rebuilds the current simulated time, replaces the one field chosen by Addr (0
				// second … 6 year), and stores the new offset from now, so the clock keeps running
				// from the value that was set.
				DateTime t=DateTime.Now+settime;
				
				int year=t.Year;
				int month=t.Month;
				int day=t.Day;
				int hour=t.Hour;
				int minute=t.Minute;
				int sencond=t.Second;
				int week=(int)t.DayOfWeek;
				
				if(Addr==0) sencond=Data;
				if(Addr==1) minute=Data;
				if(Addr==2) hour=Data;
				if(Addr==3) day=Data;
				if(Addr==4) month=Data;
				if(Addr==5) week=Data;
				if(Addr==6) year=Data;
				// Clamps the day when a month or year change shortens the month; for example, day
				// 31 with month set to 2 in a common year becomes 28. Without this, the DateTime
				// constructor throws ArgumentOutOfRangeException.
				if(day>DateTime.DaysInMonth(year,month)) day=DateTime.DaysInMonth(year,month);
				
				t=new DateTime(year,month,day,hour,minute,sencond);
				
				settime=t.Subtract(DateTime.Now);
			}
			
			//--------仿真PORT模块---------//
			if(SimType==T_Uart)
			{
				if(delePortValue!=null)
					delePortValue(Data);
			}
		}
		
		/// <summary>
		/// Answers a read from the simulated program by writing DataList[Addr]; the caller picks up
		/// the result from that array, not from a return value.
		/// </summary>
		public void GetData(int Addr)
		{
			if(SimType==7)
			{
				DateTime t=DateTime.Now+settime;
			
				// Uses the same Addr layout as ReceiveData. DayOfWeek yields 0 for Sunday through
				// 6 for Saturday.
				if(Addr==0) owner.DataList[Addr]=t.Second;
				if(Addr==1) owner.DataList[Addr]=t.Minute;
				if(Addr==2) owner.DataList[Addr]=t.Hour;
				if(Addr==3) owner.DataList[Addr]=t.Day;
				if(Addr==4) owner.DataList[Addr]=t.Month;
				if(Addr==5) owner.DataList[Addr]=(int)t.DayOfWeek;
				if(Addr==6) owner.DataList[Addr]=t.Year;			
			}
			
			if(SimType==T_Uart)
			{
				if(delePortRead!=null)
					owner.DataList[Addr]=delePortRead();
			}
			
			if(SimType==T_SimLocate)
			{
				if(Addr==0) owner.DataList[Addr]=G.SimLocateBox.E;
				if(Addr==1) owner.DataList[Addr]=G.SimLocateBox.W;
			}
			if(SimType==T_LD3320)
			{
				if(Addr==0)
				{
					// Hands over the current LD3320Box value and then stores -1 there, so a second
					// read returns -1 unless Data was set again in between.
					owner.DataList[Addr]=G.LD3320Box.Data;
					G.LD3320Box.Data=-1;
				}
			}
		}
		
		/// <summary>
		/// Resolves the BASE addresses that the string and RGB branches of Draw index into; it must
		/// run before those types are first drawn.
		/// </summary>
		public void Reset()
		{
			int index;
			string ss;
			if(SimType==T_String)
			{
				// GroupReplace is switched on only around the lookup of the owner-qualified name
				// and switched off straight after.
				n_MyObject.MyObject.GroupReplace=true;
				index=n_VarList.VarList.GetStaticIndex("#."+owner.Name+".driver.buffer");
				n_MyObject.MyObject.GroupReplace=false;
				ss=n_VarList.VarList.GetAddr(index);
				// GetAddr returns text; int.Parse throws if it is not a decimal integer.
				StringAddr=int.Parse(ss);
				// Drops any lead byte left pending from earlier drawing.
				GBstart=false;
			}
			if(SimType==T_RGB_Array || SimType==T_RGB_Circle)
			{
				n_MyObject.MyObject.GroupReplace=true;
				index=n_VarList.VarList.GetStaticIndex("#."+owner.Name+".driver.RGBList");
				n_MyObject.MyObject.GroupReplace=false;
				ss=n_VarList.VarList.GetAddr(index);
				RGB_ArrayAddr=int.Parse(ss);
				// These brushes are only containers; Draw overwrites their Color for each LED.
				RGBBrush=new SolidBrush(Color.WhiteSmoke);
				RGBBrush1=new SolidBrush(Color.WhiteSmoke);				
			}
		}
		
		/// <summary>
		/// Stops any notes still sounding on channels 2 and 3; entries 0, 1 and 4 of LastData are
		/// not touched.
		/// </summary>
		public void Close()
		{
			if(SimType==3)
			{
				for(int n=2;n<4;n++)  //LED2/3为电子琴
				{
					if(LastData[n]!=0)
					{
						c_MIDI.Music.CloseSound(n,LastData[n]);
						LastData[n]=0;
					}
				}
			}
		}
		
		/// <summary>
		/// A bound key presses and releases the element through the same core paths as the mouse,
		/// without any hit test.
		/// </summary>
		public void MyKeyDown(Keys k)
		{
			if(k==BindKey)
			UserMouseDownCore();
		}
		public void MyKeyUp(Keys k)
		{
			if(k==BindKey)
			UserMouseUpCore();		
		}
		
		/// <summary>
		/// Returns whether the click hit this element, so the caller knows which element took it.
		/// </summary>
		public bool UserMouseDown(int mX,int mY)
		{
			// In multi-select mode, an element still held from an earlier click is released by the
			// next click, wherever it lands, and the click counts as handled.
			if(G.CGPanel.MultSelect==true)
			{
				if(MousePress)
				{
					UserMouseUpCore();
					return true;
				}
			}
			
			MouseOn=isMouseOn(mX,mY);

			if(MouseOn==true)
			{
				// Clicking while a key other than Shift is held binds that key; Escape clears the
				// binding.
				if(G.CGPanel.CKeys!=Keys.None)
				if(G.CGPanel.CKeys!=Keys.ShiftKey)
				{
					if(G.CGPanel.CKeys==Keys.Escape)
					{
						BindKey=Keys.None;
					}
					else BindKey=G.CGPanel.CKeys;
				}
			
				MousePress=true;
				// The move handler runs first, so a slider takes its value from the click point
				// before the press logic runs.
				UserMouseMove(mX,mY);
				
				UserMouseDownCore();
			}
			
			return MouseOn;
		}
		
		/// <summary>
		/// Outside multi-select mode, releases only if the last hit test found the cursor over the
		/// element. In multi-select mode, release waits for the next click in UserMouseDown.
		/// </summary>
		public void UserMouseUp()
		{
			if(!G.CGPanel.MultSelect)
			{
				if(MouseOn==false)
				{
					return;
				}
				UserMouseUpCore();
			}
		}
		
		private void UserMouseDownCore()
		{
			MousePress=true;
			
			if(SimType==T_ButtonCircle || SimType==T_ButtonRec)
			{
				// When Value1 is 100 or more, bit mode acts on DataList[Value1-100]: if Value2/100
				// is 1, bit Value2%100 is cleared, otherwise it is set. For example, Value1=103
				// with Value2=105 clears bit 5 of DataList[3], while Value2=5 sets it.
				if(Value1>=100)
				{
					int t=owner.DataList[Value1-100];
					if(Value2/100==1)
					{
						t=t&(~(1<<(Value2%100)));
					}
					else t=t|(1<<(Value2%100));
					owner.DataList[Value1-100]=t;
				}
				else owner.DataList[Value1]=Value2;
			}
			
			if(SimType==T_Uart)
			{
				if(deleOpenUart!=null)
					deleOpenUart();
			}
			
			if(SimType==T_SimLocate)
			{
				G.SimLocateBox.Run();
			}
			if(SimType==T_LD3320)
			{
				G.LD3320Box.Run();
			}
		}
		
		private void UserMouseUpCore()
		{
			// The MousePress guard means a release without a matching press writes nothing. Value3
			// uses the same encoding as Value2 above.
			if(MousePress==false)return;
			if(SimType==T_ButtonCircle || SimType==T_ButtonRec)
			{
				if(Value1>=100)
				{
					int t=owner.DataList[Value1-100];
					if(Value3/100==1)
					{
						t=t&(~(1<<(Value3%100)));
					}
					else t=t|(1<<(Value3%100));
					owner.DataList[Value1-100]=t;
				}
				else owner.DataList[Value1]=Value3;
			}
			
			MousePress=false;
		}
		
		public void UserMouseMove(int mX,int mY)
		{
			MouseOn=isMouseOn(mX,mY);

			if(MousePress==true)
			{
				if(SimType==T_ValueSensor)
				{
					// Maps the cursor offset across Width onto Value1..Value2 inclusive, then
					// clamps for positions outside the bar. For example, with Value1=0, Value2=99,
					// Width=100 and the cursor 50 px in: 0 + 50·100/100 = 50.
					float i=mX-X;
					i=Value1+i*(Value2-Value1+1)/Width;
					if(i>Value2)i=Value2;
					if(i<Value1)i=Value1;
					
					owner.DataList[0]=(int)i;
				}
			}
		}
		
		private bool isMouseOn(int ox,int oy)
		{
			// The bounds are half-open: a point on the right or bottom edge counts as outside.
			if(ox>=X && oy>=Y && ox<X+Width && oy<Y+Height)
			{
				return true;
			}
			else return false;
		}
		
		/// <summary>
		/// Renders according to SimType at offset SX,SY. The servo and motor branches also advance
		/// their own state and invalidate again, so repeated Draw calls produce the movement.
		/// </summary>
		public void Draw(Graphics g,int SX,int SY)
		{
			int i;
			// With no owner, only a placeholder ellipse and its bounding frame are drawn.
			if(owner==null)
			{
				g.FillEllipse(BackBrush, SX+X, SY+Y, Width, Height);
				g.DrawEllipse(Pens.White, SX+X, SY+Y, Width, Height);		//绘制实物
				g.DrawRectangle(Pens.Yellow, SX+X, SY+Y, Width, Height);	//绘制范围框
			}
			else if(SimType==LED)
			{
				g.FillEllipse(BackBrush, SX+X, SY+Y, Width, Height);
				// Two translucent halos at 1.5× and 2× size surround the core; shifting by a
				// quarter and a half of the size keeps them centred.
				g.FillEllipse(BackBrush1, SX+X-Width/4, SY+Y-Height/4, Width+Width/2, Height+Height/2);
				g.FillEllipse(BackBrush1, SX+X-Width/2, SY+Y-Height/2, Width+Width, Height+Height);
				g.DrawEllipse(Pens.White, SX+X, SY+Y, Width, Height);
				g.DrawEllipse(Pens.Silver, SX+X-Width/4, SY+Y-Height/4, Width+Width/2, Height+Height/2);
			}
			else if(SimType==1)
			{
				DrawSeg(g,SX,SY);
			}
			else if(SimType==2)
			{
				DrawDot(g,SX,SY);
			}
			else if(SimType==3)
			{
				// Each sounding channel draws a circle centred on the element whose size changes
				// by 2 px per tone step from 50. For example, tone 60 on a 40 px element gives 60
				// px.
				for(i=0;i<LastData.Length;i++)
				{
					if(LastData[i]==0)continue;
		
					float w=Width+(LastData[i]-50)*2;
					float h=Height+(LastData[i]-50)*2;
					g.FillEllipse(BeepBrush[i],
						SX+X+Width/2-w/2,
						SY+Y+Height/2-h/2,
						w,h);
					g.DrawEllipse(Pens.White,SX+X+Width/2-w/2,
						SY+Y+Height/2-h/2,
						w,h);
				}
			}
			else if(SimType==4)
			{
				// The graphics state is saved before the SG call and restored after the line, so
				// later drawing is unaffected.
				GraphicsState gs=g.Save();
				
				n_SG.SG.Rotate(SX+X+Width/2,SY+Y+Height,LastServoAngle);
				g.DrawLine(ServoPen,SX+X+Width/2,SY+Y+Height,SX+X+Width/2,SY+Y);
				
				g.Restore(gs);
				
				// Moves the shown angle 5 per frame toward DataList[0] and snaps once within 3.
				// For example, going from 0 to 12 gives 5, then 10, which is within 3, so it
				// becomes 12. While the angles differ, it invalidates again.
				if(LastServoAngle!=owner.DataList[0])
				{
					if(LastServoAngle>owner.DataList[0])
					{
						LastServoAngle-=5;
						if(Math.Abs(LastServoAngle-owner.DataList[0])<=3)
						LastServoAngle=owner.DataList[0];
					}
					else
					{
						LastServoAngle+=5;
						if(Math.Abs(LastServoAngle-owner.DataList[0])<=3)
						LastServoAngle=owner.DataList[0];
					}
					G.CGPanel.Invalidate();
					G.MyRefresh();
				}
			}
			else if(SimType==5)
			{
				// Eighty cells in 4 rows of 20: i/20 is the row and i%20 the column. Values
				// outside 0..127 show as a space, and character 0 is skipped.
				for(i=0;i<80;i++)
				{
					int x=i/20;
					int y=i%20;
					char c=' ';
					
					if(owner.DataList[i]>=0 && owner.DataList[i]<128)
					c=(char)owner.DataList[i];
					
					if(c!=0)
					DrawChar(g,SX,SY,c,x,y);
				}
			}
			else if(SimType==16)
			{
				// Sixty-four cells in 4 rows of 16. Any value outside 0..127 is a GBK lead byte:
				// it is paired with the next entry, drawn two cells wide, and i++ skips that next
				// cell.
				for(i=0;i<64;i++)
				{
					int x=i/16;
					int y=i%16;
					char c=' ';
					
					if(owner.DataList[i]>=0 && owner.DataList[i]<128)
					{
						c=(char)owner.DataList[i];
						DrawASCChar(g,SX,SY,c,x,y);
					}
					else
					{
						Encoding gb=Encoding.GetEncoding("GBK");
						byte[] b=new byte[2];
						b[0]=(byte)owner.DataList[i];
						b[1]=(byte)owner.DataList[i+1];
						c=gb.GetChars(b)[0];
						DrawHZChar(g,SX,SY,c,x,y);
						i++;
					}
				}
			}
			else if(SimType==6)
			{
				//若owner.DataList[0]非0，则按owner.DataList[1]指定的速度旋转
				if(owner.DataList[0]!=0)
				{
					// A DataList[0] of 1 steps forward; any other nonzero value steps backward. A
					// zero value leaves the arm still and stops the repaint requests.
					if(owner.DataList[0]==1)
						MotorAngle++;
					else MotorAngle--;
					
					G.CGPanel.Invalidate();
					G.MyRefresh();
				}
				
				float midX=SX+X+Width/2;
				float midY=SY+Y+Height/2;
				// DataList[1] scales each step: angle = MotorAngle·π·DataList[1]/500, so a value
				// of 10 turns π/50 (3.6°) per frame.
				float a=(float)((double)MotorAngle*Math.PI*owner.DataList[1]/500);
				float w=(Width+Height)/3;
				// sa and sw form the arm's half-vector; the line runs through the centre between
				// the two opposite ends.
				int sa=(int)(Width/2*Math.Sin(a));
				int sw=(int)(Width/2*Math.Cos(a));			
				if(n_MainSystemData.SystemData.isBlack==true)
				{
					n_SG.SG.MLine.Draw(Color.Yellow,5,midX+sa,midY+sw,midX-sa,midY-sw);
					n_SG.SG.MCircle.Fill(Color.LightSkyBlue,midX,midY,Width/10);
				}
				else
				{
					n_SG.SG.MLine.Draw(Color.OrangeRed,5,midX+sa,midY+sw,midX-sa,midY-sw);	//绘制支架
					n_SG.SG.MCircle.Fill(Color.DarkOrange,midX,midY,Width/10);	//绘制轴承
				}
			}
			else if(SimType==7)
			{
				// The clock type has no visual.
				return;
			}
			else if(SimType==8)
			{
				float midX=SX+X+Width/2;
				float midY=SY+Y+Height/2;
				// DataList[0] is taken as degrees and converted to radians; the arm pivots on the
				// centre.
				float a=(float)((double)owner.DataList[0]*Math.PI/180);
				float w=(Width+Height)/3;
				int sa=(int)(Width/2*Math.Sin(a));
				int sw=(int)(Width/2*Math.Cos(a));			
				n_SG.SG.MLine.Draw(Color.OrangeRed,5,midX+sa,midY+sw,midX-sa,midY-sw);	//绘制支架
				n_SG.SG.MCircle.Fill(Color.Orange,midX,midY,Width/10);	//绘制轴承
			}
			else if(SimType==T_Uart)
			{
				float midX=SX+X;
				float midY=SY+Y;
				n_SG.SG.MRectangle.Fill(Color.Orange,midX,midY,Width,Height);
			}
			else if(SimType==T_DataDisplay)
			{
				float midX=SX+X;
				float midY=SY+Y;
				string u="";
				
				// Value1 of 1 appends "Hz" and 2 appends "%"; any other value shows the bare
				// number.
				if(Value1==1) u="Hz";
				if(Value1==2) u="%";
				
				if(n_MainSystemData.SystemData.isBlack==true)
				{
					g.DrawString(""+owner.DataList[0]+u,n_GUIset.GUIset.SimFont,Brushes.Yellow,SX+X,SY+Y-3);
				}
				else
				{
					g.DrawString(""+owner.DataList[0]+u,n_GUIset.GUIset.SimFont,Brushes.Black,SX+X,SY+Y-3);
				}
			}
			else if(SimType==T_SimLocate)
			{
				if(MouseOn)
				{
					g.FillRectangle(Brushes.Yellow,SX+X,SY+Y,Width,Height);
					g.DrawRectangle(Pens.Black, SX+X, SY+Y, Width, Height);
				}
				else
				{
					g.FillRectangle(Brushes.YellowGreen,SX+X,SY+Y,Width,Height);
					g.DrawRectangle(Pens.Black, SX+X, SY+Y, Width, Height);
				}
			}
			else if(SimType==T_LD3320)
			{
				if(MouseOn==true)
				{
					g.FillEllipse(Brushes.MediumOrchid,SX+X,SY+Y,Width,Height);
					g.DrawEllipse(Pens.Black, SX+X, SY+Y, Width, Height);
				}
				else
				{
					g.FillEllipse(Brushes.MediumPurple,SX+X,SY+Y,Width,Height);
					g.DrawEllipse(Pens.Black, SX+X, SY+Y, Width, Height);
				}
			}
			else if(SimType==T_String)
			{
				string s="";
				int n=0;
				int cc;
				
				// Walks the zero-terminated buffer at StringAddr in BASE. ASCII bytes are appended
				// directly, while a byte above 127 is held and joined with the next byte as one
				// GBK character. n ends as the byte count before the terminator and is shown as
				// the length.
				while(true)
				{
					byte aa=n_UserModule.UserModule.BASE[StringAddr+n];
					if(aa==0)
					{
						break;
					}

					cc=aa;
					//是后两个字符
					if(GBstart==true)
					{
						GBstart=false;
						Encoding gb=Encoding.GetEncoding("GBK");
						byte[] bb=new byte[2];
						bb[0]=(byte)LastChar;
						bb[1]=(byte)cc;
						char c=gb.GetChars(bb)[0];
						s+=c;
					}
					else
					{
						//是汉字的首字节
						if(cc>127)
						{
							GBstart=true;
							LastChar=cc;
							n++;
							continue;
						}
						s+=(char)cc;
					}
					n++;
				}

				g.DrawString("当前长度:"+n,n_GUIset.GUIset.ModuleNameFont,Brushes.DarkRed,SX+X+owner.Width+10,SY+Y-25);
				g.DrawString(s,n_GUIset.GUIset.ModuleNameFont,Brushes.SlateGray,SX+X,SY+Y);
			}
			else if(SimType==T_RGB_Array)
			{
				// DataList[0] is the LED count. LED i reads R,G,B from three consecutive BASE
				// bytes at RGB_ArrayAddr+i*3. It is drawn in a Height-wide cell, with a
				// translucent halo extending 6 px beyond the core on each side.
				int aa=owner.DataList[0];
				
				g.DrawRectangle(Pens.SlateGray,SX+X,SY+Y,aa*Height+4,Height);
				
				for(i=0;i<aa;i++)
				{
					byte r=n_UserModule.UserModule.BASE[RGB_ArrayAddr+i*3];
					byte gg=n_UserModule.UserModule.BASE[RGB_ArrayAddr+i*3+1];
					byte b=n_UserModule.UserModule.BASE[RGB_ArrayAddr+i*3+2];
					
					RGBBrush.Color=Color.FromArgb((int)r,(int)gg,(int)b);
					RGBBrush1.Color=Color.FromArgb(80,(int)r,(int)gg,(int)b);
					
					g.FillEllipse(RGBBrush,SX+X+i*Height+4,SY+Y+4,Height-8,Height-8);
					g.DrawEllipse(Pens.SlateGray,SX+X+i*Height+4,SY+Y+4,Height-8,Height-8);
					g.FillEllipse(RGBBrush1,SX+X+i*Height-2,SY+Y-2,Height+4,Height+4);
				}
			}
			else if(SimType==T_RGB_Circle)
			{
				int aa=owner.DataList[0];
				int ball=21;	//同ledball
				
				// Places aa LEDs evenly around a circle of radius rr. Angle 0 sits directly below
				// the centre, and the centre's y uses Width/2.
				float rr=Width/2-ball/2-5;
				float x,y,angle;
				
				for(i=0;i<aa;i++)
				{
					angle=(float)(i*2*Math.PI/aa);
					
					if(Value1!=0)
					{
						// Value1 adds Value1 half-degrees (Value1=90 adds 45°), and the negation
						// then reverses the direction of travel.
						angle+=(float)(Value1*Math.PI/360);
						angle=-angle;
					}
					x=(float)(rr*-Math.Sin(angle));
					y=(float)(rr*Math.Cos(angle));
					
					x=SX+MidX+x-0.5f;	//上移0.5防误判
					y=SY+Y+Width/2+y;
					
					byte r=n_UserModule.UserModule.BASE[RGB_ArrayAddr+i*3];
					byte gg=n_UserModule.UserModule.BASE[RGB_ArrayAddr+i*3+1];
					byte b=n_UserModule.UserModule.BASE[RGB_ArrayAddr+i*3+2];
					
					RGBBrush.Color=Color.FromArgb((int)r,(int)gg,(int)b);
					RGBBrush1.Color=Color.FromArgb(120,(int)r,(int)gg,(int)b);
					
					g.FillEllipse(RGBBrush,x-ball/2,y-ball/2,ball,ball);
					g.DrawEllipse(Pens.Gray,x-ball/2,y-ball/2,ball,ball);
					g.FillEllipse(RGBBrush1,x-ball/2-6,y-ball/2-6,ball+12,ball+12);
				}
			}
			else if(SimType==T_MultData)
			{
				// Draws up to ten bars 20 px apart and skips zero entries. Length is value/100 px,
				// capped at 7000 → 70 px to fit the 71 px background.
				for(i=0;i<10;i++)
				{
					int aa=owner.DataList[i];
					if(aa==0)continue;
					
					if(aa>7000)aa=7000;
					
					g.FillRectangle(Brushes.WhiteSmoke,SX+X-1,SY+Y+5+i*20,71,17);
					
					g.FillRectangle(SensorBrush1,SX+X,SY+Y+6+i*20,aa/100,15);
					
					if(n_MainSystemData.SystemData.isBlack==true)
					g.DrawString(owner.DataList[i].ToString(),n_GUIset.GUIset.SimFont,Brushes.WhiteSmoke,SX+X,SY+Y+i*20);
					else g.DrawString(owner.DataList[i].ToString(),n_GUIset.GUIset.SimFont,Brushes.DarkSlateGray,SX+X,SY+Y+i*20);
				}
			}
			else if(SimType==T_ValueSensor)
			{
				// Y is recomputed from the owner's height on every draw, replacing the value
				// SetValue gave.
				Y=(0-owner.Height)/2-50;
				// Fills the value's share of Value1..Value2; for example, 50 in 0..100 on a Width
				// of 200 fills 100 px.
				float w=(owner.DataList[0]-Value1)*Width/(Value2-Value1);
				if(MouseOn==true)
				{
					g.FillRectangle(Brushes.Gainsboro,SX+X-2,SY+Y-2,Width+4,Height+4);
					g.FillRectangle(SensorBrush1,SX+X,SY+Y,w,Height);
				}
				else
				{
					g.FillRectangle(SensorBrush0,SX+X-2,SY+Y-2,Width+4,Height+4);
					g.FillRectangle(Brushes.DarkGoldenrod,SX+X,SY+Y,w,Height);
				}
				
				// The percentage uses integer division by Value2 alone; for example, 50 with
				// Value2=100 shows 50%.
				g.DrawString(""+(int)(100*owner.DataList[0]/Value2)+"%",n_GUIset.GUIset.SimFont,Brushes.Black,SX+X,SY+Y-3);
				g.DrawString(owner.DataList[0].ToString(),n_GUIset.GUIset.SimFont,Brushes.Black,SX+X,SY+Y-30);
			}
			else if(SimType==T_ButtonCircle)
			{
				// Red while pressed, yellow while hovered, otherwise translucent blue; the white
				// outline is drawn only when not hovered.
				if(MousePress)
				{
					g.FillEllipse(ButtonBrush1,SX+X,SY+Y,Width,Height);
				}
				else
				{
					if(MouseOn)
					{
						g.FillEllipse(ButtonBrushOn,SX+X,SY+Y,Width,Height);
					}
					else
					{
						g.FillEllipse(ButtonBrush0,SX+X,SY+Y,Width,Height);
					}
				}
				
				if(MouseOn) {}
				else g.DrawEllipse(Pens.White,SX+X,SY+Y,Width,Height);
				
				//显示绑定按键
				if(BindKey!=Keys.None)
				{
					n_SG.SG.MString.DrawAtCenter(BindKey.ToString(),Color.Black,15,SX+X+Width/2,SY+Y+Height/2);
				}
			}
			else if(SimType==T_ButtonRec)
			{
				if(MousePress)
				{
					g.FillRectangle(ButtonBrush1,SX+X,SY+Y,Width,Height);
				}
				else
				{
					if(MouseOn)
					{
						g.FillRectangle(ButtonBrushOn,SX+X,SY+Y,Width,Height);
					}
					else
					{
						g.FillRectangle(ButtonBrush0,SX+X,SY+Y,Width,Height);
					}
				}
				
				if(MouseOn) {}
				else g.DrawRectangle(Pens.White,SX+X,SY+Y,Width,Height);
				
				//显示绑定按键
				if(BindKey!=Keys.None)
				{
					n_SG.SG.MString.DrawAtCenter(BindKey.ToString(),Color.Black,15,SX+X+Width/2,SY+Y+Height/2);
				}
			}
			else if(SimType==T_Dot12864)
			{
				// The 128×64 bitmap is rebuilt only when the owner sets DataListChanged; otherwise
				// the cached image is reused. It relies on SetValue having created the bitmap.
				if(owner.DataListChanged==true)
				{
					owner.DataListChanged=false;
					
					Graphics g2=Graphics.FromImage(bitmap);
					g2.Clear(Color.Transparent);
					
					for(i=0;i<8;i++)
					{
						for(int j=0;j<128;j++)
						{
							// Eight pages of 128 bytes: bit k of DataList[page*128+column] is
							// pixel (column, page*8+k). For example, DataList[130]=0x01 lights
							// pixel (2,8). The colours alternate like a checkerboard.
							byte value=(byte)owner.DataList[(i*128)+j];
							int x=j;
							int y=i*8;
							Brush one,two;
							
							if(j%2==0) {one=Brushes.LemonChiffon;two=Brushes.PaleTurquoise;}
							else {one=Brushes.PaleTurquoise;two=Brushes.LemonChiffon;}
							
							if((value&0x01)!=0) g2.FillRectangle(one,x,y,1,1);
							if((value&0x02)!=0) g2.FillRectangle(two,x,y+1,1,1);
							if((value&0x04)!=0) g2.FillRectangle(one,x,y+2,1,1);
							if((value&0x08)!=0) g2.FillRectangle(two,x,y+3,1,1);
							if((value&0x10)!=0) g2.FillRectangle(one,x,y+4,1,1);
							if((value&0x20)!=0) g2.FillRectangle(two,x,y+5,1,1);
							if((value&0x40)!=0) g2.FillRectangle(one,x,y+6,1,1);
							if((value&0x80)!=0) g2.FillRectangle(two,x,y+7,1,1);
						}
					}
				}
				
				GraphicsState gs=g.Save();
				// Nearest-neighbour interpolation keeps each pixel sharp when the image is drawn;
				// this panel is placed from SX,SY alone, not from X,Y.
				g.InterpolationMode=InterpolationMode.NearestNeighbor;
				g.DrawImage(bitmap,SX-64,SY-41);
				g.Restore(gs);
			}
			else if(SimType==T_Arduino)
			{
				// The spacing puts marker 13 at Width-6 from the left. Digital pins are drawn
				// right to left, with DataList[13] first. Entries 14..19 are drawn along the
				// bottom at positions 8..13. Red means nonzero and blue means zero.
				float w=((float)Width-6)/13;
				//D
				for(i=0;i<14;i++)
				{
					if(owner.DataList[13-i]==0)
					g.FillRectangle(Brushes.Blue, SX+X+(int)(i*w), SY+Y, 6, 6);
					else g.FillRectangle(Brushes.Red, SX+X+(int)(i*w), SY+Y, 6, 6);
				}
				
				//A
				for(i=0;i<6;i++)
				{
					if(owner.DataList[14+i]==0)
					g.FillEllipse(Brushes.Blue, SX+X+(int)((i+8)*w), SY+Y+Height-6, 6, 6);
					else g.FillEllipse(Brushes.Red, SX+X+(int)((i+8)*w), SY+Y+Height-6, 6, 6);
				}
			}
			else if(SimType==T_16X32)
			{
				if(owner.DataListChanged==true)
				{
					owner.DataListChanged=false;
					
					Graphics g2=Graphics.FromImage(bitmap);
					g2.Clear(Color.Transparent);
					
					// Same bit layout as the 128×64 panel, but with 4 pages of 16 columns,
					// stretched to Width×Height.
					for(i=0;i<4;i++)
					{
						for(int j=0;j<16;j++)
						{
							byte value=(byte)owner.DataList[(i*16)+j];
							int x=j;
							int y=i*8;
							Brush one,two;
							
							if(j%2==0) {one=Brushes.LemonChiffon;two=Brushes.PaleTurquoise;}
							else {one=Brushes.PaleTurquoise;two=Brushes.LemonChiffon;}
							
							if((value&0x01)!=0) g2.FillRectangle(one,x,y,1,1);
							if((value&0x02)!=0) g2.FillRectangle(two,x,y+1,1,1);
							if((value&0x04)!=0) g2.FillRectangle(one,x,y+2,1,1);
							if((value&0x08)!=0) g2.FillRectangle(two,x,y+3,1,1);
							if((value&0x10)!=0) g2.FillRectangle(one,x,y+4,1,1);
							if((value&0x20)!=0) g2.FillRectangle(two,x,y+5,1,1);
							if((value&0x40)!=0) g2.FillRectangle(one,x,y+6,1,1);
							if((value&0x80)!=0) g2.FillRectangle(two,x,y+7,1,1);
						}
					}
				}
				
				GraphicsState gs=g.Save();
				g.InterpolationMode=InterpolationMode.NearestNeighbor;
				g.DrawImage(bitmap,SX+X,SY+Y,Width,Height);
				g.Restore(gs);
			}
			else if(SimType==T_LED22)
			{
				// Twenty-two markers, Width/21 apart. The value divided by 10 gives the core
				// diameter, with halos at 1.5× and 1.95×; for example, 100 gives 10, 15 and 19.5
				// px.
				float w=(float)Width/21;
				for(i=0;i<22;i++)
				{
					if(owner.DataList[i]!=0)
					{
						float x=SX+X+(int)(i*w)+4.5f;
						float y=SY+Y+Height-4.5f;
						float r=owner.DataList[i]/10.0f;
						g.FillEllipse(LED22Brush0,x-r/2,y-r/2,r,r);
						r=r*1.5f;
						g.FillEllipse(LED22Brush1,x-r/2,y-r/2,r,r);
						r=r*1.3f;
						g.FillEllipse(LED22Brush2,x-r/2,y-r/2,r,r);
					}
				}
			}
			else
			{
				g.FillEllipse(Brushes.Red,SX+X,SY+Y,Width,Height);
			}
		}
		
		//画1602的一个字符
		private void DrawChar(Graphics g,int SX,int SY,char c,int Line,int Column)
		{
			// Cells are about 14.9 px apart horizontally and 24 px vertically. DotSet holds 5
			// bytes per glyph starting at space, each byte one column with its lowest bit at the
			// top. Codes below 32 use glyph 0.
			float vx=SX+X+Column*15/1.006f+0.6f;
			float vy=SY+Y+Line*24+2;
			
			if(c>=32)
			{
				c=(char)(c-32);
			}
			else c=(char)0;	//32是空格
			
			for(int i=0;i<5;i++)
			{
				byte byt=n_DotChar.DotChar.DotSet[5*c+i];
				for(int j=0;j<8;j++)
				{
					float x=0.5f+vx+i*2.8f;
					float y=vy+j*2.8f;
					if((byt&0x01)!=0)
					{
						g.FillRectangle(DotCharForeBrush,x,y,2,2);
					}
					byt=(byte)(byt>>1);
				}
			}
		}
		
		//仿真ST7920的一个字符
		private void DrawASCChar(Graphics g,int SX,int SY,char c,int Line,int Column)
		{
			// Sixteen rows of 8 dots with the most significant bit leftmost. Every dot is painted,
			// WhiteSmoke when lit and DarkBlue when unlit, so the cell background is drawn as
			// well.
			float vx=SX+X+Column*ST7920_SW+0.6f;
			float vy=SY+Y+Line*ST7920_SW*2+2;
			
			for(int i=0;i<16;i++)
			{
				byte byt=n_SimCommon.SimCommon.GetAscii(c,i);
				for(int j=0;j<8;j++)
				{
					float x=vx+j*ST7920_PerW;
					float y=vy+i*ST7920_PerW;
					if((byt&0x80)!=0)
					{
						g.FillRectangle(Brushes.WhiteSmoke,x,y,2,2);
					}
					else g.FillRectangle(Brushes.DarkBlue,x,y,2,2);

					// Moves the next bit into the 0x80 test position.
					byt=(byte)(byt&0x7F);
					byt=(byte)(byt<<1);
				}
			}
		}
		
		//仿真ST7920的一个字符
		private void DrawHZChar(Graphics g,int SX,int SY,char c,int Line,int Column)
		{
			// Each row takes two bytes: i*2 for the left 8 dots and i*2+1 for the right 8, shifted
			// by ST7920_SW, giving a 16×16 glyph two cells wide.
			float vx=SX+X+Column*ST7920_SW+0.6f;
			float vy=SY+Y+Line*ST7920_SW*2+2;
			
			for(int i=0;i<16;i++)
			{
				byte byt=n_SimCommon.SimCommon.GetHzk(c,i*2);

				//画左半
				for(int j=0;j<8;j++)
				{
					float x=vx+j*ST7920_PerW;
					float y=vy+i*ST7920_PerW;
					if((byt&0x80)!=0)
					{
						g.FillRectangle(Brushes.WhiteSmoke,x,y,2,2);
					}
					else g.FillRectangle(Brushes.DarkBlue,x,y,2,2);

					byt=(byte)(byt&0x7F);
					byt=(byte)(byt<<1);
				}
				
				//画右半
				byt=n_SimCommon.SimCommon.GetHzk(c,i*2+1);
				for(int j=0;j<8;j++)
				{
					float x=vx+j*ST7920_PerW+ST7920_SW;
					float y=vy+i*ST7920_PerW;
					if((byt&0x80)!=0)
					{
						g.FillRectangle(Brushes.WhiteSmoke,x,y,2,2);
					}
					else g.FillRectangle(Brushes.DarkBlue,x,y,2,2);

					byt=(byte)(byt&0x7F);
					byt=(byte)(byt<<1);
				}
			}
		}
		
		public void DrawDot(Graphics g,int SX,int SY)
		{
			// DataList[1024] is the number of 8-column groups to draw, with 0 treated as 1; for
			// example, 2 draws columns 0..15.
			int n=owner.DataList[1024];
			if(n==0)n=1;
			n*=8;
			for(int i=0;i<n;i++)
			{
				DrawDotOne(g,SX,SY,i);
			}
		}
		
		public void DrawDotOne(Graphics g,int SX,int SY,int n)
		{
			// Column n comes from DataList[n], and bit i lights row i. The pitch of Width/7 puts
			// columns 0 and 7 on the edges, and subtracting half the dot size centres each dot.
			float rw=Width/8.7F;
			float rh=Height/8.7F;
			int data=owner.DataList[n];

			for(int i=0;i<8;i++)
			{
				bool bb=!((data&0x01)==0);
				data=data>>1;

				if(bb==true)
				{
					float x=SX+X+n*Width/7-rw/2;
					float y=SY+Y+i*Height/7-rh/2;
					g.FillEllipse(Brushes.Gold,x,y,rw,rh);
				}
			}
		}

		public void DrawSeg(Graphics g,int SX,int SY)
		{
			// Four digits are read from DataList[Value1..Value1+3], each offset by Width/4.
			DrawSegOne(g,SX,SY,Value1,0);
			DrawSegOne(g,SX,SY,Value1,1);
			DrawSegOne(g,SX,SY,Value1,2);
			DrawSegOne(g,SX,SY,Value1,3);
		}
		
		public void DrawSegOne(Graphics g,int SX,int SY,int BaseAddr,int n)
		{
			// Bit i of the digit byte lights segment i. Bits 0–6 draw lines between PointList
			// pairs. Bit 7 draws one dot, or, when Value2 is nonzero, two dots raised by 7 and 28
			// px.
			UInt32 data=(UInt32)owner.DataList[BaseAddr+n];
			
			for(int i=0;i<8;i++)
			{
				bool bb=!((data&0x01)==0);
				data=data>>1;

				if(bb==true)
				{
					float x=SX+X+n*Width/4;
					float y=SY+Y;
					
					if(i==7)
					{
						if(Value2==0)
							g.FillEllipse(SegBrush,
								x+PointList[i*4]-1,
								y+PointList[i*4+1],
								PointList[i*4+2]/2.9f,
								PointList[i*4+3]/2.9f);
						else
						{
							g.FillEllipse(SegBrush,
								x+PointList[i*4]-1,
								y+PointList[i*4+1]-7,
								PointList[i*4+2]/2.9f,
								PointList[i*4+3]/2.9f);
							
							g.FillEllipse(SegBrush,
								x+PointList[i*4]+1,
								y+PointList[i*4+1]-28,
								PointList[i*4+2]/2.9f,
								PointList[i*4+3]/2.9f);
						}
					}
					else g.DrawLine(SegPen,
						x+PointList[i*4],
						y+PointList[i*4+1],
						x+PointList[i*4+2],
						y+PointList[i*4+3]);
				}
			}
		}
		
		public void SetColor(int c)
		{
			// c is a packed ARGB int. BackBrush uses it unchanged; BackBrush1 and BackBrush2 keep
			// its RGB with alpha 80 and 5.
			BackBrush.Color=Color.FromArgb(c);
			BackBrush1.Color=Color.FromArgb(80,Color.FromArgb(c));
			BackBrush2.Color=Color.FromArgb(5,Color.FromArgb(c));
		}
		
		public void SetValue(string ss)
		{
			// The format is "X,Y,W,H[,SimType[,V1[,V2[,V3]]]]", and null or empty leaves
			// everything unchanged. Fewer than four fields throws. For example, "10,20,0x40,32,12"
			// gives Width 64 and SimType T_Dot12864.
			if(ss==null || ss=="") return;	//new的指定

			string[] ary=ss.Split(',');
			for(int i=0;i<ary.Length;i++)
			{
				// Only a lowercase "0x" prefix is recognised; that field is rewritten as decimal
				// before the int.Parse calls below.
				if(ary[i].StartsWith("0x"))
				ary[i]=int.Parse(ary[i].Remove(0,2),System.Globalization.NumberStyles.HexNumber).ToString();
			}
			
			X=int.Parse(ary[0]);
			Y=int.Parse(ary[1]);
			Width=int.Parse(ary[2]);
			Height=int.Parse(ary[3]);
			if(ary.Length>=5)
			{
				SimType=int.Parse(ary[4]);
				if(ary.Length>=6)
				{
					Value1=int.Parse(ary[5]);
					if(ary.Length>=7)
					{
						Value2=int.Parse(ary[6]);
						if(ary.Length>=8)
						{
							Value3=int.Parse(ary[7]);
						}
					}
				}
				
				// These bitmaps match the panels' pixel grids, and Draw paints into them for those
				// two types.
				if(SimType==T_Dot12864)
				{
					bitmap=new Bitmap(128,64);
				}
				if(SimType==T_16X32)
				{
					bitmap=new Bitmap(16,32);
				}
			}
				
			// Segment geometry is rebuilt on every call, whatever the SimType. The digit width is
			// Width/4 scaled by 135/253, hh is mid-height and ww is full height. The small left
			// offsets height (H/34) and height2 (H/17) slant the vertical segments.
			float hh=Height/2.0f;
			float w=Width/4.0f;
			w=w*135/253;
			float ww=hh*2.0f;
			float height=Height/34.0f;
			float height2=Height/17.0f;
				
			PointList[0]=0;PointList[1]=0;
			PointList[2]=w;PointList[3]=0;
			PointList[4]=w;PointList[5]=0;
			PointList[6]=w-height;PointList[7]=hh;
			
			PointList[8]=w-height;PointList[9]=hh;
			PointList[10]=w-height2;PointList[11]=ww;
			PointList[12]=w-height2;PointList[13]=ww;
			PointList[14]=-height2;PointList[15]=ww;
			
			PointList[16]=-height;PointList[17]=hh;
			PointList[18]=-height2;PointList[19]=ww;
			PointList[20]=0;PointList[21]=0;
			PointList[22]=-height;PointList[23]=hh;
			
			PointList[24]=-height;PointList[25]=hh;
			PointList[26]=w-height;PointList[27]=hh;
			PointList[28]=w+4;PointList[29]=ww-2;
			PointList[30]=w;PointList[31]=w;

			// The pen scales with Width so the segment thickness follows the element size.
			SegPen.Width=(float)Width/36.2f;
		}
		
		public string ToText()
		{
			// Writes the same eight fields, in the order SetValue reads them, with a trailing
			// comma and a newline.
			return "//[Simulate] "+X+","+Y+","+Width+","+Height+","+SimType+","+Value1+","+Value2+","+Value3+",\n";
		}
	}
}
