/*
 * A side panel drawn by its host rather than being a Windows Forms control; the host forwards
 * paint and mouse calls to it. It holds buttons that each add a new item to CGPanel.myModuleList:
 * a note, or a GVar of int32, fix, bool, music, bitmap or font type. Each new item gets a name not
 * yet used in that list. After a button creates an item, the panel hides itself and sets NeedShow,
 * so MouseMove reopens it once the pointer moves right of the panel while Head.AutoHide is off.
 * Code inside the class writes v_ShowLogicPanel directly so that HideEvent is not raised.
 */
using System.Drawing;
using System.Windows.Forms;

using n_GUIset;
using n_Head;
using n_Head_MtButton;
using n_Language;
using n_OS;
using n_GNote;
using n_GVar;
using static G;

namespace n_VarListPanel
{
	public class VarListPanel
	{
	    private const int InsPadding0 = 5;
	    private const int InsPadding1 = 20;
        
	    public delegate void D_HideEvent();
	    /// <summary>
	    /// Invoked on every write through ShowLogicPanel, whether the new value is true or false.
	    /// </summary>
	    public D_HideEvent HideEvent;
	    public Color BackColor;
	    private SolidBrush EageBrush;
	    
	    private bool v_ShowLogicPanel;
	    public bool ShowLogicPanel
	    {
	        get { return v_ShowLogicPanel;}
	        set
	        { 
	        	v_ShowLogicPanel = value;
	        	if(HideEvent != null)
	        		HideEvent();// 隐藏变量面板
	       	}
	    }
	    
	    private bool isMouseOn;
	    
	    private Brush BackBrush;
	    
	    private Font f;
	    
	    /// <summary>
	    /// Draw places the panel at Head.ShowX and y 0. SY is changed only by vertical dragging in
	    /// MouseMove.
	    /// </summary>
	    public int SX,SY,Width,Height;
	    
	    private SolidBrush alphab;
	    private SolidBrush onb;
	       
	    private bool isMouseDown;
	    private int LastX,lastY;
	     
	    // 注释按钮
	    C_MyButton[] C_MyButtonList;    
	    
	    private int C_MyButtonListLength;
	    
	    /// <summary>
	    /// Set after a button adds an item, so MouseMove can reopen the panel later.
	    /// </summary>
	    private bool NeedShow;
	    
		public VarListPanel(int x,int y)
		{	
			f = new Font("宋体", 11f);
			
			BackColor = GUIset.GUIbackColor;
			BackBrush = new SolidBrush(BackColor);
			
            alphab = new SolidBrush(Color.FromArgb(120, Color.LightGray));
            onb = new SolidBrush(Color.FromArgb(120,Color.LightGray));
            
            EageBrush = new SolidBrush(Head.VarButtonActiveColor);
			
            // HideEvent is still null here, so going through the property only sets the field.
            ShowLogicPanel = false;
            NeedShow = false;
            
            isMouseDown = false;
            
            isMouseOn = false;
            
            SX = x;
            SY = y;
            
            Width = 210;
            Height = 200;
            
            // ky advances by each button's height plus a gap. The seven buttons start at y 120,
            // 181, 246, 311, 376, 506 and 599.
            int ktp = 25;

            // "N",
            C_MyButtonList = new C_MyButton[10];
            C_MyButtonListLength = 0;
            int ky = 120; 
            
            // Images come from a folder per UI language. The second path is passed as both the
            // second and the third image of the button.
            string p0 = OS.SystemRoot + @"Resource" + OS.PATH_S + "gui" + OS.PATH_S + "GFormControls" + OS.PATH_S + "var-" + Language.UILanguage + OS.PATH_S + "mes.png";
            string p1 = OS.SystemRoot + @"Resource" + OS.PATH_S + "gui" + OS.PATH_S + "GFormControls" + OS.PATH_S + "var-" + Language.UILanguage + OS.PATH_S + "mes1.png";
            C_MyButtonList[C_MyButtonListLength] = new C_MyButton(C_MyButton.E_ButtonType.SwitchImage, p0, p1, p1, 143, 41, null);
            C_MyButtonList[C_MyButtonListLength].MouseDownEvent += NoteButton_MouseDownEvent;
            C_MyButtonList[C_MyButtonListLength].SetLocation(new Point(ktp + 8, ky));
            C_MyButtonList[C_MyButtonListLength].TipBrush = Brushes.ForestGreen;
            C_MyButtonListLength ++;
            ky+=61;
            
            string p2 = OS.SystemRoot + @"Resource" + OS.PATH_S + "gui" + OS.PATH_S + "GFormControls" + OS.PATH_S + "var-" + Language.UILanguage + OS.PATH_S + "int.png";
            string p3 = OS.SystemRoot + @"Resource" + OS.PATH_S + "gui" + OS.PATH_S + "GFormControls" + OS.PATH_S + "var-" + Language.UILanguage + OS.PATH_S + "int1.png";
            C_MyButtonList[C_MyButtonListLength] = new C_MyButton(C_MyButton.E_ButtonType.SwitchImage, p2, p3, p3, 140, 45, null);
            C_MyButtonList[C_MyButtonListLength].MouseDownEvent += ValueButton_MouseDownEvent;
            // X is ktp + 10 = 35 for the int, fix and bool buttons. The note button uses 33, the
            // music button 50, and the image and font buttons 68.
            C_MyButtonList[C_MyButtonListLength].SetLocation(new Point(ktp + InsPadding0*2, ky));
            C_MyButtonList[C_MyButtonListLength].TipBrush = Brushes.ForestGreen;
            C_MyButtonListLength ++;
            ky+=65;
            
            // "F",
            string p4 = OS.SystemRoot + @"Resource" + OS.PATH_S + "gui" + OS.PATH_S + "GFormControls" + OS.PATH_S + "var-" + Language.UILanguage + OS.PATH_S + "Fix.png";
            string p5 = OS.SystemRoot + @"Resource" + OS.PATH_S + "gui" + OS.PATH_S + "GFormControls" + OS.PATH_S + "var-" + Language.UILanguage + OS.PATH_S + "Fix1.png";
            C_MyButtonList[C_MyButtonListLength] = new C_MyButton(C_MyButton.E_ButtonType.SwitchImage, p4, p5, p5, 140, 45, null);
            C_MyButtonList[C_MyButtonListLength].MouseDownEvent += FixValueButton_MouseDownEvent;
            C_MyButtonList[C_MyButtonListLength].SetLocation(new Point(ktp + InsPadding0*2, ky));;
            C_MyButtonList[C_MyButtonListLength].TipBrush = Brushes.ForestGreen;
            C_MyButtonListLength ++;
            ky+=65;
            
            // "B",
            string p6 = OS.SystemRoot + @"Resource" + OS.PATH_S + "gui" + OS.PATH_S + "GFormControls" + OS.PATH_S + "var-" + Language.UILanguage + OS.PATH_S + "bool.png";
            string p7 = OS.SystemRoot + @"Resource" + OS.PATH_S + "gui" + OS.PATH_S + "GFormControls" + OS.PATH_S + "var-" + Language.UILanguage + OS.PATH_S + "bool1.png";
            C_MyButtonList[C_MyButtonListLength] = new C_MyButton(C_MyButton.E_ButtonType.SwitchImage, p6, p7, p7, 140, 45, null);
            C_MyButtonList[C_MyButtonListLength].MouseDownEvent += BoolButton_MouseDownEvent;
            C_MyButtonList[C_MyButtonListLength].SetLocation(new Point(ktp + InsPadding0*2, ky));;
            C_MyButtonList[C_MyButtonListLength].TipBrush = Brushes.ForestGreen;
            C_MyButtonListLength ++;
            ky+=65;
            
            // "音乐",
            string p8 = OS.SystemRoot + @"Resource" + OS.PATH_S + "gui" + OS.PATH_S + "GFormControls" + OS.PATH_S + "var-" + Language.UILanguage + OS.PATH_S + "music.png";
            string p9 = OS.SystemRoot + @"Resource" + OS.PATH_S + "gui" + OS.PATH_S + "GFormControls" + OS.PATH_S + "var-" + Language.UILanguage + OS.PATH_S + "music1.png";
            C_MyButtonList[C_MyButtonListLength] = new C_MyButton(C_MyButton.E_ButtonType.SwitchImage, p8, p9, p9, 110, 110, null);
            C_MyButtonList[C_MyButtonListLength].MouseDownEvent += MusicButton_MouseDownEvent;
            C_MyButtonList[C_MyButtonListLength].SetLocation(new Point(ktp + 25, ky));;
            C_MyButtonList[C_MyButtonListLength].TipBrush = Brushes.ForestGreen;
            C_MyButtonListLength ++;
            ky+=130;
            
            // "图片",
            string p10 = OS.SystemRoot + @"Resource" + OS.PATH_S + "gui" + OS.PATH_S + "GFormControls" + OS.PATH_S + "var-" + Language.UILanguage + OS.PATH_S + "image.png";
            string p11 = OS.SystemRoot + @"Resource" + OS.PATH_S + "gui" + OS.PATH_S + "GFormControls" + OS.PATH_S + "var-" + Language.UILanguage + OS.PATH_S + "image1.png";
            C_MyButtonList[C_MyButtonListLength] = new C_MyButton(C_MyButton.E_ButtonType.SwitchImage, p10, p11, p11, 73, 73, null);
            C_MyButtonList[C_MyButtonListLength].MouseDownEvent += ImageButton_MouseDownEvent;
            C_MyButtonList[C_MyButtonListLength].SetLocation(new Point(ktp + 43, ky));;
            C_MyButtonList[C_MyButtonListLength].TipBrush = Brushes.ForestGreen;
            C_MyButtonListLength ++;
            ky+=93;
            
            // "字体",
            string p12 = OS.SystemRoot + @"Resource" + OS.PATH_S + "gui" + OS.PATH_S + "GFormControls" + OS.PATH_S + "var-" + Language.UILanguage + OS.PATH_S + "font.png";
            string p13 = OS.SystemRoot + @"Resource" + OS.PATH_S + "gui" + OS.PATH_S + "GFormControls" + OS.PATH_S + "var-" + Language.UILanguage + OS.PATH_S + "font1.png";
            C_MyButtonList[C_MyButtonListLength] = new C_MyButton(C_MyButton.E_ButtonType.SwitchImage, p12, p13, p13, 73, 73, null);
            C_MyButtonList[C_MyButtonListLength].MouseDownEvent += FontButton_MouseDownEvent;
            C_MyButtonList[C_MyButtonListLength].SetLocation(new Point(ktp + 43, ky));;
            C_MyButtonList[C_MyButtonListLength].TipBrush = Brushes.ForestGreen;
            C_MyButtonListLength ++;
            ky+=93;
		}

		public void Draw(Graphics g)
		{
			// Nothing is drawn while the panel is hidden.
			if(!ShowLogicPanel)
				return ;
            
			Brush b;
			if(isMouseOn)
			{
				b = BackBrush;
			}
			else
			{
				b = BackBrush;
			}
			
			Rectangle rec = new Rectangle(Head.ShowX, 0,Width, Height);
                        g.FillRectangle(b, rec);
                        // The edge lines start at y 105, not at the panel top. With Height 200 the
                        // side lines run down to y 305.
                        g.FillRectangle(EageBrush,Head.ShowX,105 , 1, Height);
                        g.FillRectangle(EageBrush,Head.ShowX + Width -1,105 , 1, Height);
                        g.FillRectangle(EageBrush,Head.ShowX,105 , Width - 1, 1);
			
			for(int i = 0; i < C_MyButtonListLength;i++)
			{
			    // Button X is kept relative to the panel. It is shifted by Head.ShowX only for the
			    // draw call and then restored.
			    int OldX = C_MyButtonList[i].X;
				C_MyButtonList[i].X += Head.ShowX;
				C_MyButtonList[i].Draw(g);
				C_MyButtonList[i].X = OldX;
			}
		}
		
		/// <summary>
		/// Relies on isMouseOn from the last MouseMove. Returning false leaves the click to the
		/// caller.
		/// </summary>
		public bool LeftMouseDown(int mX, int mY)
		{
			if(!ShowLogicPanel)
				return false;
			
			if(isMouseOn)
			{
			    for(int i = 0; i < C_MyButtonListLength;i++)
			    {
			    	// The first button that reports a hit wins. Its press state is cleared and the
			    	// panel hides without raising HideEvent.
			    	if(C_MyButtonList[i].MouseDown(mX,mY))// 无按钮处理，直接返回成功
			    	{
			    		C_MyButtonList[i].isPress = false;
			    		v_ShowLogicPanel = false;
			    		NeedShow = true;
			    		return true;
			    	}
			    }
				// A press on the panel away from any button starts a drag from this point.
				isMouseDown = true;
				LastX = mX;
				lastY = mY;
			    return true;
		    }
			return false;
		}
		
		/// <summary>
		/// Ends any drag and forwards the release to every button, even while the panel is hidden.
		/// </summary>
		public void LeftMouseUp(int mX, int mY)
		{
			isMouseDown = false;
			for(int i = 0; i < C_MyButtonListLength;i++)
			{
				C_MyButtonList[i].MouseUp(mX,mY);
			}
			
		}
		
		public bool MouseMove(int mX,int mY)
		{
			// This check comes before the visibility checks below, so it can reopen a hidden
			// panel.
			if(NeedShow)
			{
				// "Right of the panel" means mX > Width; with Width 210, x 211 and beyond
				// qualifies.
				if(mX > Width && !Head.AutoHide)
				{
					// 当移动到图元上时主动弹出面板
					v_ShowLogicPanel = true;
					NeedShow = false;
				}
			}
			
			if(!Head.HeadShow)
				return false;
			
			if(!ShowLogicPanel)
				return false;

			if(isMouseDown)
			{
				// Dragging moves only SY, by the vertical change since the last move.
				SY +=( mY - lastY);
				LastX = mX;
				lastY = mY;
			}
			
			// With Width 210, x 209 counts as over the panel and x 210 does not. An active drag
			// keeps this true anywhere.
			isMouseOn = (isMouseDown ||mX < Width);
			
			if(isMouseOn)
			{
			    for(int i = 0; i < C_MyButtonListLength;i++)
			    {
					C_MyButtonList[i].MouseMove(mX,mY);
			    }
			}
			else
			{
				if(Head.AutoHide)
				{
					// Goes through the property, so leaving the panel under AutoHide raises
					// HideEvent.
					ShowLogicPanel = false;
				}
			}
				
			return isMouseOn;
		}
		
		void NoteButton_MouseDownEvent()
		{
			GNote n = new GNote();
			// Every creation handler marks its new item with ignoreHit and isNewTick 3 before
			// adding it to the shared module list.
			n.SetUserValue("描述",null,"请在此输入您的注释信息" , 200, 200, 100);
			n.ignoreHit = true;
			n.isNewTick = 3;
			CGPanel.myModuleList.Add(n);
		}
		
		void ValueButton_MouseDownEvent()
		{
			GVar n = new GVar();
			// The sixth argument is false for the int32, fix and bool variables and true for the
			// music, bitmap and font ones.
			n.SetUserValue(GetNewName("N"),null,"int32", "", "",false,0,0);
			n.ignoreHit = true;
			n.isNewTick = 3;
			CGPanel.myModuleList.Add(n);
		}

		void FixValueButton_MouseDownEvent()
		{
			GVar n = new GVar();
			n.SetUserValue(GetNewName("F"),null,"fix", "", "",false,0,0);
			n.ignoreHit = true;
			n.isNewTick = 3;
			CGPanel.myModuleList.Add(n);
		}
		
		void BoolButton_MouseDownEvent()
		{
			GVar n = new GVar();
			n.SetUserValue(GetNewName("B"),null,"bool", "", "",false,0,0);
			n.ignoreHit = true;
			n.isNewTick = 3;
			CGPanel.myModuleList.Add(n);
		}
		
		void MusicButton_MouseDownEvent()
		{
			GVar n = new GVar();
			n.SetUserValue(GetNewName("音乐"),null,"music", "", "",true,0,0);
			n.ignoreHit = true;
			n.isNewTick = 3;
			CGPanel.myModuleList.Add(n);
		}
		
		void ImageButton_MouseDownEvent()
		{
			GVar n = new GVar();
			n.SetUserValue(GetNewName("图片"),null,"bitmap", "", "",true,0,0);
			n.ignoreHit = true;
			n.isNewTick = 3;
			CGPanel.myModuleList.Add(n);
		}
		
		void FontButton_MouseDownEvent()
		{
			GVar n = new GVar();
			n.SetUserValue(GetNewName("字体"),null,"font", "", "",true,0,0);
			n.ignoreHit = true;
			n.isNewTick = 3;
			CGPanel.myModuleList.Add(n);
		}
		
		/// <summary>
		/// Tries the bare name first, then appends 1, 2, 3 and so on. If "N" and "N1" are taken,
		/// the result is "N2".
		/// </summary>
		string GetNewName(string Name)
		{
			int i = 1;
			string nName = Name;
			while(true)
			{
				if(!CGPanel.myModuleList.NameisUsed(nName))
				{
					break;
				}
				nName = Name + i;
				i++;
			}
			return nName;
		}
	}
}
