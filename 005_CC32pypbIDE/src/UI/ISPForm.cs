/*
 * A window that shows a HEX file's contents through CodeBox, lets them be edited, and downloads
 * them with n_ISP.ISP. The download text is rebuilt from the view by ISPcommon.ViewToHex, so the
 * edits are what gets written. The result of each download is shown in the bottom label.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using n_CodeBox;
using n_ISPcommon;
using n_OS;

namespace n_USBASP
{
	//ISP下载窗口: 显示和修改HEX文件的内容, 通过USBasp下载线 (n_ISP.ISP) 写入芯片
	public class ISPForm : Form
	{
		RichTextBox CodeText;
		Label LineLabel;
		Label labelFile;
		Label labelLock;
		
		//为 true 时打开窗口后立即下载
		bool isDirect;
		
		public ISPForm(bool vDirect)
		{
			isDirect=vDirect;
			this.Text="ISP下载";
			this.ClientSize=new Size(640,420);
			this.StartPosition=FormStartPosition.CenterScreen;
			
			Panel top=new Panel();
			top.Dock=DockStyle.Top;
			top.Height=36;
			labelFile=new Label();
			labelFile.Location=new Point(200,10);
			labelFile.AutoSize=true;
			top.Controls.Add(labelFile);
			AddButton(top,"打开HEX",10).Click+=delegate { OpenHexFile(); };
			AddButton(top,"下载",100).Click+=delegate { DownLoad(); };
			
			labelLock=new Label();
			labelLock.Dock=DockStyle.Bottom;
			labelLock.ForeColor=Color.DarkRed;
			
			CodeText=new RichTextBox();
			CodeText.Dock=DockStyle.Fill;
			CodeText.Font=new Font("Courier New",10);
			CodeText.WordWrap=false;
			CodeText.BorderStyle=BorderStyle.None;
			
			LineLabel=new Label();
			LineLabel.Dock=DockStyle.Left;
			LineLabel.Width=60;
			LineLabel.BackColor=Color.White;
			
			// The Fill control is added first because WinForms docks later-added controls first;
			// this way the text box takes only the space left by the line label, the status label
			// and the top bar.
			this.Controls.Add(CodeText);
			this.Controls.Add(LineLabel);
			this.Controls.Add(labelLock);
			this.Controls.Add(top);
			
			// Binds CodeBox to this form's text box and line-number label.
			CodeBox.Init(CodeText,LineLabel);
			
			n_FormSet.FormSet.HideOnClose(this);
		}
		
		Button AddButton(Control c,string Text,int x)
		{
			Button b=new Button();
			b.Text=Text;
			b.Location=new Point(x,6);
			b.Width=80;
			c.Controls.Add(b);
			return b;
		}
		
		//把HEX文件的内容装入显示区
		public void LoadHexFile(string FileName)
		{
			CodeBox.Clear();
			CodeBox.SetCodeText(VIO.OpenTextFile(FileName));
			labelFile.Text=FileName;
			SetLockMessage("");
		}
		
		public void Run()
		{
			this.Show();
			this.Activate();
			if(isDirect)
				DownLoad();
		}
		
		//显示内容的状态, 例如 "changed": 内容已被修改, 下载的是修改后的内容
		public void SetLockMessage(string Mes)
		{
			// Any other message is shown as it is, and an empty string clears the label.
			labelLock.Text=Mes=="changed"? "内容已修改, 将下载修改后的内容": Mes;
		}
		
		//显示区中的内容 (Intel HEX 文本)
		public string GetHexText()
		{
			return ISPcommon.ViewToHex(CodeBox.GetText());
		}
		
		void OpenHexFile()
		{
			OpenFileDialog d=new OpenFileDialog();
			d.Filter="HEX文件|*.hex;*.HEX";
			if(d.ShowDialog()==DialogResult.OK)
				LoadHexFile(d.FileName);
		}
		
		void DownLoad()
		{
			if(CodeBox.BufferIsEmpty())
			{
				AppContext.FlashBox.Run("没有要下载的内容, 请先打开HEX文件");
				return;
			}
			n_ISP.ISP.DownLoad(GetHexText());
			// ISP.OK is read after DownLoad returns to choose the status text.
			SetLockMessage(n_ISP.ISP.OK? "下载成功": "下载失败");
		}
	}
}
