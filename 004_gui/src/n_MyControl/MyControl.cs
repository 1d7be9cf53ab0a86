/**************************************\
    图形界面控件类

	提供的控件：

	MyButton
	MyLabel
	MyTextBox	//文本编辑控件, 文本值通过 Text 属性维护

	结构体说明:
	    FocusObject: 记录当前具有 keyboard 专控权利的控件
\**************************************/
using System;
using System.Drawing;

using n_MyPanel;
using n_GUIset;
using n_Shape;

namespace n_MyControl
{
	/// <summary>
	/// MyControl
	/// </summary>
	public abstract class MyControl
	{
		/// <summary>
		/// Shared by every control: the one control now taking keyboard input, or null. MyTextBox
		/// sets it on a click and clears it when Enter is pressed.
		/// </summary>
		public static MyControl FocusObject;		//为了让 记录 texbox 控件的信息 方便 dialogbox 控制.
		
		public float X;
		public float Y;
		public float Width;
		public float Height;
		public Boolean AutoSize;
		/// <summary>
		/// One-shot flag: the next Text assignment clears it and skips TextChanged, so a single
		/// assignment can be made without a notification.
		/// </summary>
		public Boolean ignoreTextChanged;

		private String vvText;
		public Boolean Visible;
		public int iMes;
		public String sMes;
		public bool bMes;

		private System.Drawing.Color vvFrameColor;
		protected System.Drawing.Pen FramePen;
			
		private  System.Drawing.Color vvhFrameColor;
		protected System.Drawing.Pen hFramePen;

		private System.Drawing.Color vvBackColor;
		protected System.Drawing.SolidBrush BackBrush;
			
		private System.Drawing.Color vvhBackColor;
		protected System.Drawing.SolidBrush hBackBrush;
			
		private System.Drawing.Color vvForeColor;
		protected System.Drawing.SolidBrush ForeBrush;
			
		private System.Drawing.Color vvhForeColor;
		protected System.Drawing.SolidBrush hForeBrush;
			
		protected MyPanel owner;

		public String Text{
			get{return vvText;}
			set{
				vvText = value;
				if (AutoSize)
				{
					// With AutoSize on, the width follows the text measured in the bold hover
					// font, cut to whole pixels, so the bold rendering used on hover fits.
					Width = (int)GUIset.mg.MeasureString(vvText, hFont).Width;
				}

				if (ignoreTextChanged)
				{
					ignoreTextChanged = false;
				}
				else
				{
					TextChanged();
				}
			}
		}

		public System.Drawing.Color FrameColor{	
			set{
				// Frame colours keep only RGB; the three-argument FromArgb makes them fully
				// opaque. A new Pen is built on every set.
				vvFrameColor = System.Drawing.Color.FromArgb((int)(value.R), (int)(value.G), (int)(value.B));
				FramePen = new System.Drawing.Pen(vvFrameColor);
			}
		}

		public System.Drawing.Color hFrameColor{	
			set{
				vvhFrameColor = System.Drawing.Color.FromArgb((int)(value.R), (int)(value.G), (int)(value.B));
				hFramePen = new System.Drawing.Pen(vvhFrameColor);
			}
		}
			
		public System.Drawing.Color BackColor{	
			set{
				// Fill and text colours drop the incoming alpha and use Opacity instead, so
				// Opacity must be assigned before any of these setters run, as the constructor
				// does.
				vvBackColor = System.Drawing.Color.FromArgb(Opacity, (int)(value.R), (int)(value.G), (int)(value.B));
				BackBrush = new System.Drawing.SolidBrush(vvBackColor);
			}
		}

		public System.Drawing.Color hBackColor{	
			set{
				vvhBackColor = System.Drawing.Color.FromArgb(Opacity, (int)(value.R), (int)(value.G), (int)(value.B));
				hBackBrush = new System.Drawing.SolidBrush(vvhBackColor);
			}
		}

		public System.Drawing.Color ForeColor{	
			set{
				vvForeColor = System.Drawing.Color.FromArgb(Opacity, (int)(value.R), (int)(value.G), (int)(value.B));
				ForeBrush = new System.Drawing.SolidBrush(vvForeColor);
			}
		}
			
		public System.Drawing.Color hForeColor{	
			set{
				vvhForeColor = System.Drawing.Color.FromArgb(Opacity, (int)(value.R), (int)(value.G), (int)(value.B));
				hForeBrush = new System.Drawing.SolidBrush(vvhForeColor);
			}
		}
			
		private Boolean vvisMouseOn;
		protected System.Drawing.Font Font;
		protected System.Drawing.Font hFont;
		private int Opacity;
		public delegate void deleMouseEnter(Object sender);
		public delegate void deleMouseLeave(Object sender);
		public deleMouseEnter MyMouseEnter;
		public deleMouseLeave MyMouseLeave;

		public Boolean isMouseOn
		{
			set{
					// The enter and leave delegates fire only when the state changes; setting the
					// same value twice raises nothing.
					if (vvisMouseOn && !value)
					{
						//离开控件区域时, true->false, 触发一个事件
						if (MyMouseLeave!=null) MyMouseLeave(this);
					}

					if (!vvisMouseOn && value)
					{
						//进入控件区域时, false->true, 触发一个事件
						if (MyMouseEnter!=null) MyMouseEnter(this);

					}
					vvisMouseOn = value;
				}
			get{return vvisMouseOn;}
		}

		public MyControl(MyPanel vowner)
		{
			owner = vowner;
			// Set first because the BackColor, hBackColor, ForeColor and hForeColor setters below
			// read it.
			Opacity = 190;
			Visible = true;
			// Text is set before hFont exists, and the AutoSize branch is skipped only because
			// AutoSize is still false here. In subclasses this line already calls their
			// TextChanged override, before their own constructor body runs.
			Text = "";
			X = 0;
			Y = 0;
			Width = 50;		//自动设定一个长宽
			Height = 25;
			iMes = 0;
			sMes = null;
			bMes = false;

			AutoSize = false;
			ignoreTextChanged = false;

			isMouseOn = false;
			Font = new System.Drawing.Font("微软雅黑", 10, System.Drawing.FontStyle.Regular);
			hFont = new System.Drawing.Font("微软雅黑", 10, System.Drawing.FontStyle.Bold);
			FrameColor    = System.Drawing.Color.Gray;
			hFrameColor    = System.Drawing.Color.White;
			BackColor = System.Drawing.Color.Gray;
			hBackColor = System.Drawing.Color.DarkGray;
			ForeColor = System.Drawing.Color.Black;
			hForeColor = System.Drawing.Color.DarkBlue;
		}

		public abstract void TextChanged();
		public abstract void KeyPress(Char c);
		public abstract void Draw(System.Drawing.Graphics g);
		public abstract void MouseDown(float mX, float mY);
		public abstract void MouseUp(float mX, float mY);
		public abstract void MouseMove(float mX, float mY);

		public Boolean MouseIsInside(float mX, float mY)
		{
			// Inclusive on all four edges. It compares against X and Y alone, without the
			// owner.X/owner.Y offset that the Draw methods add.
			if (mX >= X && mX <= X+Width && mY >= Y && mY <= Y+Height)
				return true;
			else
				return false;
		}
	}
}
