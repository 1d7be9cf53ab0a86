/*
 * Turns a RichTextBox into a hex viewer and editor with an offset column drawn in a side Label.
 * Add builds a text dump in static buffers, and ShowBuffer moves that dump into the box. Mouse and
 * key handlers keep editing to single hex digits in the first 48 columns and rebuild the ASCII
 * column of the edited line. Init must run before any other member, because every member uses the
 * stored controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;


using n_ISPcommon;
using App;
using Button=System.Windows.Forms.Button;
namespace n_CodeBox
{
	public static class CodeBox
	{
		
		
		
		
		[DllImport("user32", EntryPoint = "SendMessage")]
		static extern int SendMessage(IntPtr hwnd, int wMsg, int wParam, IntPtr lParam);
		const int WM_SETREDRAW = 0xB;
		
		
		
		static RichTextBox CodeText;
		static Label LineLabel;
		
		static string TextBuffer;
		static string TextChar;
		
		public static void Init(RichTextBox r,Label l)
		{
			LineLabel=l;
			LineLabel.Paint+=LineLabel_Paint;
			
			
			CodeText=r;
			
			CodeText.MouseDown+=CodeText_MouseDown;
			CodeText.KeyPress+=CodeText_KeyPress;
			CodeText.VScroll+=CodeText_VScroll;
			CodeText.TextChanged+=CodeText_TextChanged;
		}
		public static bool BufferIsEmpty()
		{
			if(CodeText.Text=="")
			{
				return true;
			}
			return false;
		}
		public static void SetCodeText(string Code)
		{
			CodeText.Text="";CodeText.Refresh();
			CodeText.Text=ISPcommon.SwitchCode(Code);
		}
		
		
		
		
		public static string GetText()
		{
			return CodeText.Text;
		}
		public static void Clear()
		{
			CodeText.Text="";
			TextBuffer=null;
			TextChar=null;
			
			CodeText.Refresh();
		}
		
		/// <summary>
		/// Each byte becomes " XX", so 16 bytes fill 48 columns, followed by four spaces and the
		/// printable-ASCII column. For a 20-byte call, only the first 16 bytes get their ASCII
		/// column and newline, and the other 4 stay in TextBuffer and TextChar for later calls.
		/// </summary>
		public static void Add(byte [] Buffer)
		{
			string aPage="0123456789ABCDEF";
			
			for(int k=0;k<Buffer.Length;k++)
			{
				string c=(" "+aPage[Buffer[k]/16]+aPage[Buffer[k]%16]);
				TextBuffer+=c;
				
				
				if(Buffer[k]>=32 && Buffer[k]<=126)
				{
					TextChar+=(char)Buffer[k];
				}
				else
				{
					TextChar+='.';
				}
				
				if(((k+1)%16)==0)
				{
					TextBuffer+="    "+TextChar+"\n";
					TextChar=null;
				}
			}
		}
		public static void ShowBuffer()
		{
			CodeText.Text=TextBuffer;
		}
		
		
		
		
		
		
		
		
		static void CodeText_TextChanged(object sender, EventArgs e)
		{
			LineLabel.Invalidate();
		}
		static void CodeText_VScroll(object sender, EventArgs e)
		{
			int y;
			y= CodeText.GetPositionFromCharIndex(0).Y%(CodeText.Font.Height+1);
			
			LineLabel.Invalidate();
		}
		static void LineLabel_Paint(object sender,PaintEventArgs e)
		{
			Point Cr=new Point(0,0);
			int Index=CodeText.GetCharIndexFromPosition(Cr);
			int TopLine=CodeText.GetLineFromCharIndex(Index);
			
			Cr.X=CodeText.ClientRectangle.Width;
			Cr.Y=CodeText.ClientRectangle.Height;
			int BotIndex=CodeText.GetCharIndexFromPosition(Cr);
			int BotLine=CodeText.GetLineFromCharIndex(BotIndex);
			
			for(int line=TopLine;line<=BotLine;line++)
			{
				
				int yPos=CodeText.GetPositionFromCharIndex
					(CodeText.GetFirstCharIndexFromLine(line)).Y;
				
				
				Rectangle r=new Rectangle(0,yPos,CodeText.Width,CodeText.Font.Height);
				
				
				string s;
				s=(line*16).ToString("X").PadLeft(5,'0');
				
				e.Graphics.DrawString(s,CodeText.Font,Brushes.DarkSlateGray,r);
			}
		}
		
		
		/// <summary>
		/// Byte k has its digits at columns 3k+1 and 3k+2, and 3k is its space. A click at column 0
		/// or past 48 selects nothing. A click on a space column moves back by one, so column 3
		/// selects column 2, the second digit of byte 0.
		/// </summary>
		static void CodeText_MouseDown(object sender, MouseEventArgs e)
		{
			
			
			
			int IndexOfFirstOfLine=CodeText.GetFirstCharIndexOfCurrentLine();
			int Selection=CodeText.SelectionStart-IndexOfFirstOfLine;
			if(Selection==0 || Selection>48)
			{
				CodeText.SelectionLength=0;
				return;
			}
			
			CodeText.SelectionLength=1;
			if(Selection%3==0)
				CodeText.SelectionStart--;
			return;
		}
		
		
		
		static void CodeText_KeyPress(object sender, KeyPressEventArgs e)
		{
			if(CodeText.Text=="")
				return;
			
			// Redraw stays off while the selection is moved and the line is rewritten, and the
			// finally block turns it back on.
			SendMessage(CodeText.Handle, WM_SETREDRAW, 0, IntPtr.Zero);
			try
			{
			
			
			
			int IndexOfFirstOfLine=CodeText.GetFirstCharIndexOfCurrentLine();
			int Selection=CodeText.SelectionStart-IndexOfFirstOfLine;
			if(Selection<48 && CodeText.SelectionLength==1)
			{
				if((e.KeyChar>='0'&& e.KeyChar<='9')||
				   (e.KeyChar>='a'&& e.KeyChar<='f')||
				   (e.KeyChar>='A'&& e.KeyChar<='F'))
				{
					CodeText.SelectedText=e.KeyChar.ToString().ToUpper();
					// A caret at column 47, the last digit of a line, stays where it is. A second
					// digit at 3k+2 leaves the caret on the space at 3k+3, and the ++ moves it to
					// 3k+4, the first digit of the next byte.
					if(Selection==47)
					{}
					else
					{
						if(Selection%3==2)
							CodeText.SelectionStart++;
						CodeText.SelectionLength=1;
					}
					
					Program.ISPBox.SetLockMessage("changed");
				}
			}
			
			
			
			
			
			
			int IndexOfLine=CodeText.GetLineFromCharIndex(CodeText.SelectionStart);
			// The dump ends with "\n", so the last line is empty and has no ASCII column to
			// rebuild.
			if(IndexOfLine==CodeText.Lines.Length-1)
			{
				SendMessage(CodeText.Handle, WM_SETREDRAW, 1, IntPtr.Zero);
				CodeText.Invalidate();
				return;
			}
			
			
			
			string LineCode=CodeText.Lines[IndexOfLine];
			
			// The first 48 characters hold 16 hex tokens; each one is parsed back to a byte to
			// regenerate the ASCII column.
			string Code=LineCode.Remove(48);
			string [] ss=Code.Trim(' ').Split(' ');
			
			
			
			
			
			
			string c="";
			int k;
			for (k=0;k<ss.Length;k++)
			{
				int x=int.Parse(ss[k],System.Globalization.NumberStyles.HexNumber);
				
				if(x>=32 && x<=126)
					c=c+(char)x;
				else
					c=c+'.';
			}
			
			
			
			
			// The selection is saved because replacing the whole line moves it; it is restored
			// afterwards so editing carries on at the same digit.
			int selectbuffer=CodeText.SelectionStart;
			int selectLength=CodeText.SelectionLength;
			
			CodeText.SelectionStart=CodeText.GetFirstCharIndexOfCurrentLine();
			CodeText.SelectionLength =CodeText.Lines[IndexOfLine].Length;
			
			CodeText.SelectedText=Code+"    "+c;
			
			
			
			CodeText.SelectionStart=selectbuffer;
			CodeText.SelectionLength=selectLength;
			}
			finally
			{
				SendMessage(CodeText.Handle, WM_SETREDRAW, 1, IntPtr.Zero);
				CodeText.Invalidate();
			}
			
			
			
			
			return;
		}
		
		
		
		
		
	}
}
