/*
 * Hosts one open source file as an editor tab. It loads the file through a CCode object, shows it
 * in a CTextBox inside a panel, and paints line numbers in a label docked on the left. Text-box
 * events drive the rest: gutter refreshes on scroll and edits, a completion list that opens when
 * '.' is typed, dashed guides over leading tabs, and a lookup of the clicked word that fills a
 * shared info window on the main form. SetCurrent publishes this page's ccode and ctext as
 * globals, so it has to run whenever the page becomes the active one.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
namespace n_FileTabPage
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using n_CCode;
    using n_CharType;
    using n_Config;
    using n_ControlCenter;
    using n_ctext;
    using n_FunctionList;
    using n_MainSystemData;
    using n_OS;
    using n_StructList;
    using n_UnitList;
    using n_VarList;

    using n_VdataList;
    public class FileTabPage : TabPage
    {
        /// <summary>
        /// Created once from ctext in the constructor. DrawLine paints straight onto the text box
        /// through it, outside the box's own painting, so the guides disappear on the next Refresh.
        /// </summary>
        Graphics g;
        /// <summary>
        /// p1 (blue) and p2 (red) are the dashed pens DrawLine alternates between, by tab column.
        /// </summary>
        Pen p1;
	Pen p2;
	Panel TextPanel;
	public CCode ccode;
	public CTextBox ctext;
	string FileName;
	TabControl tab;
	ListBox ShortList;
	Label LineLabel;
	/// <summary>
	/// Cell for one line number, as wide as the gutter and as tall as one text line. Label_Paint
	/// moves only its Y.
	/// </summary>
	Rectangle rec;
	/// <summary>
	/// firstLine and endLine are the zero-based, inclusive range of visible lines, and currentLine
	/// is the caret's line. All three are set by StartDrawLineNumber.
	/// </summary>
	int firstLine;
	int currentLine;
	int endLine;
	Font LineNumberFont;
	/// <summary>
	/// Used as a one-shot timer: Text_VScroll enables it, and Timer_Tick disables it before
	/// redrawing the guides once more.
	/// </summary>
	Timer timer;
	/// <summary>
	/// isShowLine means the last click was inside leading tabs, so guides are wanted. LineIsExist
	/// means guides were drawn and a Refresh is needed to erase them.
	/// </summary>
	bool isShowLine;
	bool LineIsExist;
	/// <summary>
	/// Appended to the caption so the tab rectangle has room for the close icon myTabControl draws
	/// 18 px from its right edge.
	/// </summary>
	string RightPad="      ";

	public FileTabPage(string FilePath,TabControl Tab,string SystemName)
	{
		tab=Tab;
		// Keeps only the file name. For a path "a/b/main.c" with separator '/', i is 3 and
		// Remove(0,4) gives "main.c". With no separator, i is -1 and nothing is removed.
		int i=FilePath.LastIndexOf(OS.PATH_S);
		FileName=FilePath.Remove(0,i+1);

		this.BackColor=Color.White;
		this.BorderStyle=BorderStyle.None;
		this.Text=FileName+RightPad;
		// The page is added and selected before any of its content exists.
		Tab.Controls.Add(this);
		Tab.SelectTab(this);
		Tab.Refresh();

		// Hidden until AddList fills it. Text_Press moves it next to the caret.
		ShortList=new ListBox();
		ShortList.Visible=false;
		ShortList.Width=250;
		ShortList.Height=300;
		ShortList.Font=SystemData.SourceTextFont;
		ShortList.BackColor=Color.White;
		ShortList.ScrollAlwaysVisible=true;
		ShortList.KeyDown += new KeyEventHandler(List_KeyDown);
		ShortList.LostFocus+=new EventHandler(List_LostFocus);
		ShortList.GotFocus+=new EventHandler(List_GotFocus);

		this.Controls.Add(ShortList);


		TextPanel=new Panel();
		TextPanel.Dock=DockStyle.Fill;
		// Stays hidden while the text is built and rendered, and is shown only after DrawAllArea.
		TextPanel.Visible=false;
		this.Controls.Add(TextPanel);

		ccode=new CCode(FilePath);
		ccode.isSystemFile=false;
		ccode.isNew=false;
		// The Saved event from ccode resets the caption through Text_Saved.
		ccode.Saved+=new EventHandler(Text_Saved);
		
		ctext=new n_ctext.CTextBox(ccode.GetCode());

		ctext.ContextMenuStrip=App.Program.VisualBox.contextM;
		// Runs before ctext is placed in the panel, so the globals already point at this page
		// during the rest of setup.
		SetCurrent();

		TextPanel.Controls.Add(ctext);

		// Only whether SystemName is null matters; its value is not used.
		if (SystemName!=null)
		  {
		  ctext.isSystemFile=true;
		  }
		else
		  {
		  ctext.isSystemFile=false;
		  }

		ctext.isNew=false;
		ctext.Dock=DockStyle.Fill;

		ctext.SelectionStart=0;
		ctext.SelectionLength=0;
		ctext.Focus();

		// Same point size as the editor font, so each number lines up with its text row.
		LineNumberFont=new Font("Courier New",ctext.Font.Size);

		ctext.TextChanged+=new EventHandler(Text_Changed);
		ctext.MouseDown+=new MouseEventHandler(Text_MouseDown);

		ctext.KeyPress+=new KeyPressEventHandler(Text_Press);
		ctext.KeyDown+=new KeyEventHandler(Text_KeyDown);

		ctext.VScroll+=new EventHandler(Text_VScroll);

             

		// A second MouseDown handler. Both run on every click, Text_MouseDown first (list, gutter,
		// guides) and then TextMouseDown (info window).
		ctext.MouseDown+=new MouseEventHandler(TextMouseDown);


		LineLabel=new Label();
		LineLabel.Visible=SystemData.isShowLeftBox;
		LineLabel.Dock=DockStyle.Left;
		LineLabel.Width=35;
		LineLabel.BackColor=Color.White;
		LineLabel.BorderStyle=BorderStyle.None;
		LineLabel.Paint+=new PaintEventHandler(Label_Paint);
		TextPanel.Controls.Add(LineLabel);

		// Wide enough for the four digits Label_Paint pads to, plus 5 px.
		LineLabel.Width=((int)(this.CreateGraphics().MeasureString("0000",LineNumberFont).Width))+5;
		rec=new Rectangle(0,0,LineLabel.Width,ctext.Font.Height);

		StartDrawLineNumber();
		

		timer=new Timer();
		timer.Enabled=false;
		// A 1 ms interval, so the tick follows almost immediately after a scroll enables the
		// timer.
		timer.Interval=1;
		timer.Tick+=new EventHandler(Timer_Tick);

		isShowLine=false;
		LineIsExist=false;

		g=ctext.CreateGraphics();
		p1=new Pen(Color.Blue,1);
		p1.DashStyle=System.Drawing.Drawing2D.DashStyle.Dash;		
		p2=new Pen(Color.Red,1);
		p2.DashStyle=System.Drawing.Drawing2D.DashStyle.Dash;



			{
			// Draws a please-wait message directly on the page while the text panel is still
			// hidden, ahead of the full render below.
			Graphics sg=this.CreateGraphics();
			Point pg=new Point(this.Width/4,this.Height/3);
			Point p1g=new Point(this.Width*2/3,this.Height/3);

			sg.DrawString("正在渲染文字，请您稍等...",new Font("宋体",20,FontStyle.Bold),new SolidBrush(Color.Black),pg.X+30,pg.Y-30);
			}


		ctext.DrawAllArea();

		TextPanel.Visible=true;
		// Recomputes the visible range now that the panel is shown with the rendered text.
		StartDrawLineNumber();
		

		
		}

	/// <summary>
	///  初始化一个FileTabPage,使用Tab容器,但是不要使用这个构造函数添加一个空白页面,使用另外一个构造函数代替
	/// </summary>
	/// <param name="Tab"></param>
	public FileTabPage(TabControl Tab)
	{
		// Leaves ccode, ctext and the child controls unset. SetCurrent then publishes nulls, and
		// myTabControl.myMouseDown treats a page whose ctext is null specially.
		tab=Tab;
		this.BackColor=SystemData.TextBackColor;
		this.BorderStyle=BorderStyle.None;
		this.Text="";
		Tab.Controls.Add(this);
		Tab.SelectTab(this);
		Tab.Refresh();
	}

	/// <summary>
	/// Returns false only when the user cancels the save prompt. Yes copies the box text into ccode
	/// before saving, and No discards the edits. On true the page disposes itself, which also takes
	/// it off the tab control.
	/// </summary>
	public bool TryClose()
	{
		if (ctext.isChanged==true)
		{
		DialogResult result =MessageBox.Show("文件已经被修改,需要保存吗?","关闭前文件保存",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);

		if (result==DialogResult.Yes)
		{
		ccode.SetCode(ctext.Text);
		ccode.Save();
		}
		if (result==DialogResult.Cancel)
		{
		return false;
		}
		}
		ctext=null;
		Dispose();
		return true;
	}

	public void SetCurrent()
	{
		// Other code works through these globals; myTabControl.CloseFile, for example, refuses to
		// close when App.Program.ctext is null.
		G.ccode=this.ccode;
		App.Program.ctext=this.ctext;
		// Blank pages have no ctext to focus.
		if (ctext!=null)
		{
		ctext.Focus();
		}
	}
	/**********************************************************************/
	//Text的滚动事件,用于刷新行号
	private void Text_VScroll(object sender,EventArgs e)
	{
	// With guides on, all visible lines are redrawn at once, and the timer redraws the edge lines
	// one more time.
	StartDrawLineNumber();
	if (isShowLine==true)
		{
		DrawLine(true);
		timer.Enabled=true;
	}

	}


	private void StartDrawLineNumber()
	{
	// Maps the top-left and bottom-right client corners to characters and then to lines, giving
	// the visible range. Invalidating the label then triggers Label_Paint.
	Point Pt1=new Point(0,0);
	int i1=ctext.GetCharIndexFromPosition(Pt1);
	firstLine=ctext.GetLineFromCharIndex(i1);

	Pt1.X=ctext.ClientRectangle.Width;
	Pt1.Y=ctext.ClientRectangle.Height;
	int i2=ctext.GetCharIndexFromPosition(Pt1);
	endLine=ctext.GetLineFromCharIndex(i2);

	currentLine=ctext.GetLineFromCharIndex(ctext.SelectionStart);

	LineLabel.Invalidate();
	}

	private void Label_Paint(object sender,PaintEventArgs e)
	{
	// Nothing is drawn unless both the left box and line numbers are enabled.
	if (SystemData.isShowLeftBox==false || SystemData.isShowLineNumber==false)
		{
		return;
		}
	for (int i=firstLine;i<=endLine;i++)
		{
		// Takes the Y position of each line's first character, so the numbers follow the scroll
		// offset.
		rec.Y=ctext.GetPositionFromCharIndex(ctext.GetFirstCharIndexFromLine(i)).Y;


		if (i==currentLine && SystemData.isShowCurrentIcon==true)
			{

			// The triangular blend at 0.5 puts the gray peak in the middle of the caret row,
			// fading to the background at top and bottom.
			LinearGradientBrush l=new LinearGradientBrush(rec,LineLabel.BackColor,Color.FromArgb(164,168,164),90);

			l.SetBlendTriangularShape(0.5F);

			e.Graphics.FillRectangle(l,rec);
			}

		// Numbers are 1-based and right-aligned to four characters: line index 9 is drawn as "
		// 10".
		e.Graphics.DrawString((i+1).ToString().PadLeft(4, ' '),LineNumberFont,Brushes.SlateGray,rec);
		}
	}

	/// <summary>
	/// Called from KeyPress for '.', before the dot is inserted, so the scan starts at the
	/// character just before the caret.
	/// </summary>
	private void AddList()
	{
	if (ControlCenter.isBusy()==true)
		{
		return;
		}
	///////////////////////////////////////////////

	string cc="";
	int st=ctext.SelectionStart-1;
	char c;

	// Collects the run of letters, digits and '#' ending at the caret. "x=uart" gives "uart",
	// which becomes the prefix "#.uart". A lone "#" gives "#".
	while (st>=0)
		{
		c=ctext.Text[st];
		if (CharType.isLetterOrNumber(c)==true || c=='#')
			{
			cc=c+cc;
			}
		else
			{
			break;
			}
		st--;
		}
	if (cc=="")
		{
		return;
		}


	//////////////////////


	string prename="";


	if (cc=="#")
	  {
	  prename="#";
	  }
	else
	  {
	  prename="#."+cc;
	  }
	

	int ii=UnitList.GetIndex(prename);

	string result=null;

	// Concatenating null strings gives "", so result is "" when every list returns nothing.
	result+=FunctionList.GetFunctionNames(prename);
	result+=VarList.GetVarNames(prename);
	result+=StructList.GetStructNames(prename);
	
	result+=VdataList.GetVdataNames(prename);

	result+=UnitList.GetUnitNames(prename);


	///////////////////
	if (result==null || result=="")
		{
		return;
		}

	// The combined text is split on ';'. The trailing ';' is trimmed first so Split yields no
	// empty last entry.
	string[] s=result.TrimEnd(';').Split(';');

	ShortList.Items.Clear();
	for (int i=0;i<s.Length;i++)
		{
		ShortList.Items.Add(s[i]);
		}

	ShortList.Visible=true;
}

	private void List_LostFocus(object sender,EventArgs e)
	{
	ShortList.Visible=false;
	}


	private void List_GotFocus(object sender,EventArgs e)
	{
	}
	/// <summary>
	/// On Enter, inserts the part of the chosen entry before its first tab, trimmed of spaces, at
	/// the caret. "init\tvoid" inserts "init".
	/// </summary>
	private void List_KeyDown(object sender,KeyEventArgs e)
	{
	if (e.KeyCode==Keys.Return && ShortList.Visible==true)
		{
		e.Handled=true;
		ShortList.Visible=false;
		string str=ShortList.SelectedItem.ToString();

		string content;
		string result=str.Split('\t')[0];

		content=result.Trim(' ');

		ctext.SelectedText=content;
		}
	}

	private void Text_KeyDown(object sender,KeyEventArgs e)
	{
	if (ControlCenter.isBusy()==true)
		{
		return;
		}

	// Up or Down while the list is shown moves focus into it with the first item selected, so the
	// arrows move through the list instead of the text.
	if ((e.KeyCode==Keys.Up || e.KeyCode==Keys.Down) && ShortList.Visible==true)
		{
		e.Handled=true;
		ShortList.SelectedIndex=0;
		ShortList.Focus();
		}
	}
	private void Text_Press(object sender,KeyPressEventArgs e)
	{
	// The list is repositioned 20 px right of and below the caret on every keypress.
	Point p=ctext.GetPositionFromCharIndex(ctext.SelectionStart);
	int px=p.X+20;
	int py=p.Y+20;


	ShortList.Location=new Point(px,py);


	if (e.KeyChar=='.')
		{
		AddList();
		}
	else if (CharType.isLetterOrNumber(e.KeyChar)==true)
		{
		return;
		}
	else
		{
		ShortList.Visible=false;
		}


	}

	private void Text_Changed(object sender,EventArgs e)
	{
	if (ctext.isChanged==true)
		{
		this.Text=FileName+"*"+RightPad;
		}

	// Edits can change the number of lines and the scroll position, so the gutter range is
	// recomputed.
	StartDrawLineNumber();
	}

    private void Text_Saved(object sender, EventArgs e)
	{
	this.Text=FileName+RightPad;
	ctext.isChanged=false;
	}

	

	private void Text_MouseDown(object sender,MouseEventArgs e)
	{
	ShortList.Visible=false;


	StartDrawLineNumber();

	bool isOk=true;
	// Guides are turned on only when the caret sits on a tab and every character from the line
	// start to the caret is also a tab. For "\t\tx" with the caret at index 1, both checks pass.
	if (ctext.SelectionStart<ctext.Text.Length && ctext.Text[ctext.SelectionStart]=='\t' )
		{
		for (int i=ctext.GetFirstCharIndexOfCurrentLine();i<ctext.SelectionStart;i++)
			{
			if (ctext.Text[i]!='\t')
				{
				isOk=false;
				}
			}
		}
	else
		{
		isOk=false;
		}

	if (isOk==true)
		{
		isShowLine=true;
		DrawLine(true);
		}
	else
		{
		isShowLine=false;
		// Refresh repaints the box, which wipes guides drawn through g.
		if (LineIsExist==true)
			{
			ctext.Refresh();
			LineIsExist=false;
			}
		}
	}

	private void Text_Select(object sender,EventArgs e)
	{
	if (tab.SelectedTab!=this)
		{
		tab.SelectTab(this);
		}

	}
	

	/// <summary>
	/// Hides the info window, then inspects the caret's line. Any exception inside the try is
	/// caught and ignored.
	/// </summary>
	private void TextMouseDown(object sender,MouseEventArgs e)
	{
	try
		{
		App.Program.MainForm.扩展信息窗口.Visible=false;
		//扩展信息模块的ICON显示
		App.Program.MainForm.模块信息按键.Visible=false;


		int i1=ctext.SelectionStart;

		int ii=ctext.GetLineFromCharIndex(i1);


		string sss=ctext.Lines[ii].Replace('\t',' ');

		string str=sss.Trim(' '); //a.b.c

		if (str.StartsWith("#include "))//加载模块
			{
			// Drops the first Config.LOAD.Length+1 characters, then resolves the remaining name. A
			// quoted name is resolved against the current file's FilePath and an angle-bracketed
			// one against OS.ModuleLibPath. Any other form shows nothing.
			string s2=str.Remove(0,Config.LOAD.Length+1);
			string s3=s2.Trim(' ');

			string fileName=null;
			if (s3.StartsWith("\"") && s3.EndsWith("\""))
				{
				s3=s3.Remove(0,1);
				s3=s3.Remove(s3.Length-1);

				fileName=G.ccode.FilePath+s3;
				}
			else if (s3.StartsWith("<") && s3.EndsWith(">"))
				{
				s3=s3.Remove(0,1);
				s3=s3.Remove(s3.Length-1);
				fileName=OS.ModuleLibPath+s3;
				}
			else
				{
				return ;
				}
			AddExtendMes(0,0,fileName,null,new Point(e.Location.X,e.Location.Y));
			return ;
			}

		string current=null;

		int max=0;

		// Builds the word under the caret by scanning forward and then backward over letters and
		// digits.
		for (int i=i1;i<ctext.Text.Length;i++)
			{
			char c=ctext.Text[i];

			if (CharType.isLetterOrNumber(c)==true)
				{
				current+=c;
				}
			else
				{
				break;
				}
			}

		int min=0;
		for (int i=i1-1;i>=0;i--)
			{
			char c=ctext.Text[i];
			if (CharType.isLetterOrNumber(c)==true)
				{
				current=c+current;
				}
			else
				{
				// max is the separator just before the word and prename is the word before that
				// separator. For "uart.init" clicked inside "init", current is "init" and prename
				// is "uart". If the backward scan reaches the text start, max stays 0 and prename
				// stays null.
				max=i;
				min=i+1;
				break;
				}
			}


		string prename=null;

		int preMin=0;
		for (int i=max-1;i>=0;i--)
			{

			char c=ctext.Text[i];

			if (CharType.isLetterOrNumber(c)==true)
				{
				prename=c+prename;
				}
			else
				{
				preMin=i+1;
				break;
				}
			}



		AutoDetect(prename,current,new Point(e.Location.X ,e.Location.Y));
		}
	catch
		{

		}
	}


	/// <summary>
	/// Returns without effect when no word was found. Without a prefix, only the unit list is
	/// searched.
	/// </summary>
	private void AutoDetect(string PreName,string CName,Point p)
  {
  if (CName==null)
	{
		return;
	}

  int ii;
  if (PreName==null)
	{
		ii=UnitList.GetIndex("#."+CName);

		if (ii!=-1)
	{
		AddExtendMes(1,ii,CName,null,p);
		}
	}
  else
	{
		//函数
		ii=FunctionList.GetIndex("#."+PreName+"."+CName);

		

		if (ii!=-1)
	{
		AddExtendMes(2,ii,PreName,CName,p);
		}
		else
	{
		ii=VarList.GetStaticIndex("#."+PreName+"."+CName);

		


		//静态变量
		if (ii!=-1)
	{
		AddExtendMes(3,ii,PreName,CName,p);

		}
		else
	{
		ii=StructList.GetIndex("#."+PreName+"."+CName);

		if (ii!=-1)
			{
			AddExtendMes(4,ii,PreName,CName,p);
			}
		else
			{
			ii=UnitList.GetIndex("#."+CName);

			if (ii!=-1)
				{
				AddExtendMes(1,ii,CName,null,p);
				}
			}
		}
		}
	}
	return;

	}

	/// <summary>
	/// Resets the shared info window (nine replace buttons and the open-file label hidden, header
	/// set to the two names) before filling it by list type. The panel is shown either way.
	/// </summary>
	private void AddExtendMes(int ListType,int Index,string ModuleName,string MemberName,Point p)
	{


	App.Program.MainForm.模块信息按键.Visible=true;

	App.Program.MainForm.label打开文件.Visible=false;

	App.Program.MainForm.buttonExtendReplace1.Visible=false;
	App.Program.MainForm.buttonExtendReplace2.Visible=false;
	App.Program.MainForm.buttonExtendReplace3.Visible=false;
	App.Program.MainForm.buttonExtendReplace4.Visible=false;
	App.Program.MainForm.buttonExtendReplace5.Visible=false;
	App.Program.MainForm.buttonExtendReplace6.Visible=false;
	App.Program.MainForm.buttonExtendReplace7.Visible=false;
	App.Program.MainForm.buttonExtendReplace8.Visible=false;
	App.Program.MainForm.buttonExtendReplace9.Visible=false;

	App.Program.MainForm.labelExtendLabel.Text=ModuleName+" "+MemberName;
	App.Program.MainForm.richTextBoxExtend.Text="";

	int i1;
	if (ListType==1) //UnitList
	{
		// For types 1 to 4, the found entry's WordIndex is stored as text in the extend button's
		// Name, beside a fixed missing-description message.
		i1=UnitList.Get(Index).WordIndex;
		App.Program.MainForm.buttonExtendButton.Name=i1.ToString();

		App.Program.MainForm.richTextBoxExtend.Text="Sorry, The description of this Module is missing.";

	}
	else if (ListType==2) //FunctionList
	{
		i1=FunctionList.Get(Index).WordIndex;
		App.Program.MainForm.buttonExtendButton.Name=i1.ToString();
		App.Program.MainForm.richTextBoxExtend.Text="Sorry, The description of this function is missing.";
	}
	else if (ListType==3)
	{
		i1=VarList.Get(Index).WordIndex;
		App.Program.MainForm.buttonExtendButton.Name=i1.ToString();
		App.Program.MainForm.richTextBoxExtend.Text="Sorry, I can't find the description of this function";
	}
	else if (ListType==4)//StructList
	{
		i1=StructList.Get(Index).WordIndex;
		App.Program.MainForm.buttonExtendButton.Name=i1.ToString();
		App.Program.MainForm.richTextBoxExtend.Text="Sorry, I can't find the description of this struct type";
	}
	else if (ListType==0)//FileMes
	{

		// Type 0 is an include path. The path is stored in the Name of each replace button and of
		// the open-file label.
		App.Program.MainForm.模块信息按键.Visible=false;

		App.Program.MainForm.buttonExtendReplace1.Name=ModuleName;
		App.Program.MainForm.buttonExtendReplace2.Name=ModuleName;
		App.Program.MainForm.buttonExtendReplace3.Name=ModuleName;
		App.Program.MainForm.buttonExtendReplace4.Name=ModuleName;
		App.Program.MainForm.buttonExtendReplace5.Name=ModuleName;
		App.Program.MainForm.buttonExtendReplace6.Name=ModuleName;
		App.Program.MainForm.buttonExtendReplace7.Name=ModuleName;
		App.Program.MainForm.buttonExtendReplace8.Name=ModuleName;
		App.Program.MainForm.buttonExtendReplace9.Name=ModuleName;
		App.Program.MainForm.label打开文件.Name=ModuleName;



		// A path containing one of the marker substrings shows a preset row of replacement
		// choices. Any other path shows the open-file label instead.
		if (ModuleName.IndexOf("$chip$")!=-1)
			{
			App.Program.MainForm.buttonExtendReplace1.Visible=true;
			App.Program.MainForm.buttonExtendReplace1.Text="MEGA328";
			App.Program.MainForm.buttonExtendReplace2.Visible=true;
			App.Program.MainForm.buttonExtendReplace2.Text="MEGA644";
			App.Program.MainForm.buttonExtendReplace3.Visible=true;
			App.Program.MainForm.buttonExtendReplace3.Text="MEGA2560";
			App.Program.MainForm.buttonExtendReplace4.Visible=true;
			App.Program.MainForm.buttonExtendReplace4.Text="MEGA8";
			App.Program.MainForm.buttonExtendReplace5.Visible=true;
			App.Program.MainForm.buttonExtendReplace5.Text="MEGA32";
			App.Program.MainForm.buttonExtendReplace6.Visible=true;
			App.Program.MainForm.buttonExtendReplace6.Text="MEGA64";
			App.Program.MainForm.buttonExtendReplace7.Visible=true;
			App.Program.MainForm.buttonExtendReplace7.Text="MEGA128";
			App.Program.MainForm.buttonExtendReplace8.Visible=true;
			App.Program.MainForm.buttonExtendReplace8.Text="MCS_STC89C51";
			App.Program.MainForm.buttonExtendReplace9.Visible=true;
			App.Program.MainForm.buttonExtendReplace9.Text="VM";

			}
		else if (ModuleName.IndexOf("$language$")!=-1)
			{
			App.Program.MainForm.buttonExtendReplace1.Visible=true;
			App.Program.MainForm.buttonExtendReplace1.Text="c";

			App.Program.MainForm.buttonExtendReplace2.Visible=true;
			App.Program.MainForm.buttonExtendReplace2.Text="chinese";

			}
		else if (ModuleName.IndexOf("$run$")!=-1)
			{
			App.Program.MainForm.buttonExtendReplace1.Visible=true;
			App.Program.MainForm.buttonExtendReplace1.Text="run";

			App.Program.MainForm.buttonExtendReplace2.Visible=true;
			App.Program.MainForm.buttonExtendReplace2.Text="sim";
			}
		else
			{
			App.Program.MainForm.label打开文件.Visible=true;
			}
		App.Program.MainForm.richTextBoxExtend.Text="文件路径:\n"+ModuleName;
		}

	// Places the window at the click point shifted by the main splitter distance plus 60 in X and
	// by 90 in Y.
	App.Program.MainForm.扩展信息窗口.Location=new Point(p.X+60+App.Program.MainForm.splitContainerMain.SplitterDistance,p.Y+90);
	App.Program.MainForm.扩展信息窗口.Visible=true;
}

	private void DrawLine(bool isAllDraw)
	{
	LineIsExist=true;

	Point Pt1=new Point(0,0);
	int i1=ctext.GetCharIndexFromPosition(Pt1);
	int Min=ctext.GetLineFromCharIndex(i1);

	Pt1.X=ctext.ClientRectangle.Width;
	Pt1.Y=ctext.ClientRectangle.Height;
	int i2=ctext.GetCharIndexFromPosition(Pt1);

	int Max=ctext.GetLineFromCharIndex(i2);

	// With isAllDraw false, only the first four and last five visible lines are drawn. A line is
	// skipped when L >= Min+4 and L <= Max-5.
	for (int L=Min;L<=Max;L++)
	{
	if (isAllDraw==false && L-4>=Min && L+5<=Max)
		{
		continue;
		}
	int SChar=ctext.GetFirstCharIndexFromLine(L);
	int EChar=SChar+ctext.Lines[L].Length;
	int LineHeight=ctext.Font.Height;

	// Walks only the leading tabs. No guide is drawn at the first tab, because that would sit at
	// the line start.
	for (int C=SChar;C<EChar;C++)
		{
		if(ctext.Text[C]!='\t')
			{
			break;
			}
		
		if (C==SChar)
			{
			continue;
			}
		Point ps,pe;
		ps=ctext.GetPositionFromCharIndex(C);
		// Each guide is one text line plus 1 px tall, drawn at the left edge of its tab.
		pe=new Point(ps.X,ps.Y+LineHeight+1);

		// Colour follows tab column parity. In "\t\t\tx", column 1 is red and column 2 is blue.
		if ( (C-SChar)%2 ==0 )
			{
			g.DrawLine(p1,ps,pe);
			}
		else
			{
			g.DrawLine(p2,ps,pe);
			}

		}
		}
	}
	private void Timer_Tick(object sender,EventArgs e)
	{
	// Disabled first, so each scroll produces only one delayed redraw.
	timer.Enabled=false;
	DrawLine(false);
	}

    }
}
