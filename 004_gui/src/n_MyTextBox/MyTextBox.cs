/*
 * Single-line text entry control that takes keys while it is the shared MyControl.FocusObject. A
 * click inside sets focus, selects the whole text and starts a 300 ms timer. Each tick toggles a
 * highlight and repaints the global panel until focus moves away. KeyPress rebuilds Text from the
 * parts before and after the selection, and every Text assignment reaches MyTextChanged. Draw
 * picks colours from the focus and highlight state.
 */
using System;
using System.Drawing;

using n_MyPanel;
using n_MyControl;
using n_GUIset;
using n_Shape;
using n_CharType;

namespace n_MyTextBox
{
	/// <summary>
	/// MyTextBox
	/// </summary>
	public class MyTextBox : n_MyControl.MyControl
	{
		public delegate void deleTextChanged(Object sender);
		public deleTextChanged MyTextChanged;
		private System.Windows.Forms.Timer t;
		private int SelectStart;		//当前选中文本的起始位置
		private int SelectLength;
		private Boolean isFocusHighLight;
		private System.Drawing.Font MessageTextFont;

		public Boolean isName;
		public Boolean isNumber;

		public MyTextBox(MyPanel vowner, String vText):base(vowner)
		{
			MessageTextFont = new System.Drawing.Font("宋体", 15, System.Drawing.FontStyle.Bold);

			ForeColor    = System.Drawing.Color.Black;
			hForeColor    = System.Drawing.Color.Black;
			
			FrameColor    = System.Drawing.Color.Gray;
			hFrameColor    = System.Drawing.Color.Black;

			hBackColor    = System.Drawing.Color.White;
			BackColor     = System.Drawing.Color.LightGray;

			AutoSize = false;		//该控件可以修改
			// Suppresses the notification for this first assignment only; the Text setter clears
			// the flag.
			ignoreTextChanged = true;
			Text = vText;

			isName = false;
			isNumber = false;
			
			SelectStart = 0;		//文本字符串的起始位置
			SelectLength = 0;		//绘制时背景色的长度

			isFocusHighLight=false;

			t = new System.Windows.Forms.Timer();
			t.Interval = 300;
			t.Enabled = false;
			t.Tick += new System.EventHandler(this.TimerTick);

		}

		private void TimerTick(object sender, System.EventArgs e)
		{
			//输入框闪烁提高用户的关注度
			if ((MyControl.FocusObject==this))
			{
				isFocusHighLight = ! isFocusHighLight;
			}
			else
			{
				// Focus has moved, so the blinking stops itself and the highlight is reset.
				isFocusHighLight = false;
				t.Enabled = false;
			}

			G.CGPanel.Invalidate();		//就算没有变化, 也有必要求全局重绘画
		}

		public override void TextChanged()
		{
			//通过事件向上层传递
			if (MyTextChanged!=null)
			{
				MyTextChanged(this);
			}
		}

		public override void KeyPress(Char c)
		{
			String s0, s1;

			if (SelectStart == Text.Length)	//光标放在字符串结尾时
			{
				s0 = Text;
				s1 = "";
			}
			else
			{
				// Splits the text around the selection. After a click both parts are empty, so the
				// next key replaces everything. Example: Text "abc", click, press 'x': s0 "", s1
				// "", result "x", SelectStart 1.
				s0 = Text.Remove(SelectStart);
				s1 = Text.Remove(0,SelectStart+SelectLength);
			}

			if (c == 8)		//退格键

			{
				// Removes one character before the selection; if nothing is before it, only the
				// selected text is dropped.
				if (s0.Length != 0) s0 = s0.Remove(s0.Length-1, 1);
			}

			else if (c == '\r')		//回车键
			{
				// Enter ends editing and keeps the text. The reassignment below still runs, so
				// TextChanged is raised again.
				MyControl.FocusObject = null;
				s0 = Text;
				s1 = "";
			}

			else if (c>=32)
			{
				if (isName)		//控件记录了 组件 的名称, 要受到非法字符的处理
				{
					if (! CharType.isLetterOrNumber(c)) return;
				}

				if (isNumber)	//控件记录了 数字 的名称, 要受到非法字符的处理
				{
					if (! CharType.isLetterOrNumber(c) && c!='-' && c!='.') return;
				}

				s0 += c;
			}

			else
			{
				s0 = Text;
				s1 = "";
			}

			//最终字符串更新
			Text = s0 + s1;

			// The selection collapses to a caret at the end, so later keys append.
			SelectStart = Text.Length;
			SelectLength = 0;
		}

		public override void Draw(System.Drawing.Graphics g)
		{
			float x = owner.X;
			float y = owner.Y;

			System.Drawing.Brush BackB;
			System.Drawing.Brush ForeB;
			System.Drawing.Pen myPen;
			System.Drawing.Font myFont;

			if (isMouseOn)
			{
				BackB = hBackBrush;
				ForeB = hForeBrush;
				myPen = hFramePen;
				myFont = hFont;

			}
			else
			{
				BackB = BackBrush;
				ForeB = ForeBrush;
				myPen = FramePen;
				myFont = Font;
			}

			myFont = Font;

			if (MyControl.FocusObject==this)
			{
				BackB = System.Drawing.Brushes.Gray;
			}
			if (isFocusHighLight)
			{
				myPen = System.Drawing.Pens.OrangeRed;
				BackB = System.Drawing.Brushes.White;
			}

			//文本框
			System.Drawing.RectangleF MyRectangle = new System.Drawing.RectangleF(X, Y, Width, Height);

			g.FillRectangle(BackB, x+X, y+Y, Width, Height);
			g.DrawRectangle(myPen, x+X, y+Y, Width, Height);
			
			// While focused, SelectStart is 0 only between a click and the first key that leaves
			// the text non-empty.
			if (SelectStart == 0 && MyControl.FocusObject==this)
			{
				if (isFocusHighLight)
				{
					//全选文本时

					//文本的渲染
					g.DrawString(Text , myFont, System.Drawing.Brushes.OrangeRed, x+X, y+Y+5);

					//文字输入提示
					g.FillRectangle(System.Drawing.Brushes.White, x+X+Width+30, y+Y-Height, 150, Height*3);
					g.DrawRectangle(System.Drawing.Pens.OrangeRed, x+X+Width+30, y+Y-Height, 150, Height*3);
					g.DrawString("请通过键盘输入信息" , myFont, System.Drawing.Brushes.OrangeRed, x+X+Width+40, y+Y+5);
				}
				else
				{
					g.DrawString(Text, myFont, System.Drawing.Brushes.WhiteSmoke, x+X, y+Y+5);
				}
			}
			else
			{
				g.DrawString(Text , myFont, ForeB, x+X, y+Y+5);
			}
		}

		public override void MouseDown(float mX, float mY)
		{
			if (! MouseIsInside(mX, mY))return;

			//启动对键盘的专控
			MyControl.FocusObject = this;
			SelectStart = 0;		//文本字符串的起始位置
			SelectLength = Text.Length;		//绘制时背景色的长度

			t.Enabled = true;
		}

		public override void MouseUp(float mX, float mY)
		{
		}

		public override void MouseMove(float mX, float mY)
		{
			if (MouseIsInside(mX, mY))
			{
				isMouseOn = true;
			}
			else
			{
				isMouseOn = false;
			}
		}
	}
}
