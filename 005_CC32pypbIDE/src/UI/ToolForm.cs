/*
 * Edits compile and download options: target-file saving and optimization go to SystemData, and
 * board type and serial port go to AVRdude. Run reloads every control from those values, so
 * closing without OK discards the edits.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using n_MainSystemData;
using n_AVRdude;

namespace n_TToolForm
{
	//工具: 编译和下载的选项 (生成目标文件, 优化, 下载方式和串口)
	public class ToolForm : Form
	{
		CheckBox checkHEXFile;
		CheckBox checkOptimize;
		ComboBox comboBoard;
		ComboBox comboPort;
		
		public ToolForm()
		{
			this.Text="工具";
			this.FormBorderStyle=FormBorderStyle.FixedToolWindow;
			this.ClientSize=new Size(300,170);
			this.StartPosition=FormStartPosition.CenterScreen;
			this.ShowInTaskbar=false;
			
			checkHEXFile=new CheckBox();
			checkHEXFile.Text="编译后总是保存目标文件";
			checkHEXFile.Location=new Point(10,10);
			checkHEXFile.AutoSize=true;
			this.Controls.Add(checkHEXFile);
			
			checkOptimize=new CheckBox();
			checkOptimize.Text="优化代码";
			checkOptimize.Location=new Point(10,40);
			checkOptimize.AutoSize=true;
			this.Controls.Add(checkOptimize);
			
			comboBoard=AddCombo("下载方式:",70);
			comboBoard.Items.AddRange(new string[]{"Arduino","ISP"});
			comboPort=AddCombo("串口:",100);
			
			Button b=new Button();
			b.Text="确定";
			b.Location=new Point(210,135);
			b.Click+=delegate { Apply(); this.Hide(); };
			this.Controls.Add(b);
			
			n_FormSet.FormSet.HideOnClose(this);
		}
		
		ComboBox AddCombo(string Text,int y)
		{
			Label l=new Label();
			l.Text=Text;
			l.Location=new Point(10,y+3);
			l.AutoSize=true;
			this.Controls.Add(l);
			ComboBox c=new ComboBox();
			c.Location=new Point(90,y);
			c.Width=190;
			this.Controls.Add(c);
			return c;
		}
		
		public void Run()
		{
			checkHEXFile.Checked=SystemData.CreateHEXFile;
			// OptimizeFlag is stored as 0 or 1, and any non-zero value ticks the box.
			checkOptimize.Checked=SystemData.OptimizeFlag!=0;
			comboBoard.Text=AVRdude.BoardType=="ISP"? "ISP": "Arduino";
			comboPort.Items.Clear();
			// The port list is re-read on every Run. The saved port is set as text, so it still
			// shows when that port is absent.
			comboPort.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
			comboPort.Text=AVRdude.Port;
			this.Show();
			this.Activate();
		}
		
		void Apply()
		{
			SystemData.CreateHEXFile=checkHEXFile.Checked;
			SystemData.OptimizeFlag=checkOptimize.Checked? 1: 0;
			SystemData.isChanged=true;
			// Only the text "ISP" selects ISP. Anything else, including a typed value, stores
			// null, which Run shows as Arduino.
			AVRdude.BoardType=comboBoard.Text=="ISP"? "ISP": null;
			AVRdude.Port=comboPort.Text;
		}
	}
}
