/*
 * Paints a tab strip by hand: a coloured top band, page captions, a close icon on the selected
 * tab, and a new-tab icon in place of the last page's caption. Mouse moves track whether the
 * pointer is over the selected tab's close area, so the icon can swap. A left click there closes
 * the file only when that tab was already selected before the click. Pages are cast to
 * FileTabPage, and closing goes through FileTabPage.TryClose before a neighbouring page is
 * reselected.
 */
using System;
using System.Windows.Forms;

namespace n_myTabControl
{
    using System.Drawing;
    using n_FileTabPage;
    using n_OS;
    using System.Windows.Forms;
public class myTabControl:TabControl
{

	Icon CloseIconN;
	Icon CloseIconOn;

	Icon NewTabIcon;

	Font FontDefault;
	SolidBrush bruFontOther;

	Font FontCurrent;
	SolidBrush bruFontCurrent;

	StringFormat sf;
	StringFormat sf1;

	/// <summary>
	/// The tab that was selected before the current click. The close area acts only when the
	/// clicked tab equals it, so the first click on a tab just selects it.
	/// </summary>
	public TabPage LastSelectedTab;


	Brush AddBrush;
	Brush myBrush;
	Brush labelBrush;


	Pen myPen;
        Pen SidePen;

	/// <summary>
	/// Index of the selected tab last found under the pointer; -1 until a move over it.
	/// </summary>
	int MouseIndex;
	bool MouseInCloseIcon;


	/**********************************************************************/


	public myTabControl()
	{

	// With UserPaint set, OnPaint paints the whole control.
	this.SetStyle(ControlStyles.UserPaint,true);
	DrawMode=TabDrawMode.OwnerDrawFixed;
	SelectedIndex=0;
	TabIndex=0;

	FontDefault=new Font("微软雅黑",11,FontStyle.Regular);
	FontCurrent=new Font("微软雅黑",11,FontStyle.Bold);

	BackColor=Color.Black;//背景色
	MouseIndex=-1;

	MouseInCloseIcon=false;


        sf = new StringFormat();
	sf.Alignment = StringAlignment.Center;
	sf.LineAlignment = StringAlignment.Center;

        sf1 = new StringFormat();
	sf1.Alignment = StringAlignment.Near;
	sf1.LineAlignment = StringAlignment.Center;




	this.MouseDown+= new MouseEventHandler(myMouseDown);
	this.MouseMove+=new MouseEventHandler(myMouseMove);

	MouseLeave += new EventHandler(myMouseLeave);

	LastSelectedTab=null;



	labelBrush=new SolidBrush(Color.FromArgb(23,161,165));

	CloseIconN=new Icon(OS.SystemRoot+"Resource"+OS.PATH_S+"CloseIcon.ico");
	CloseIconOn=new Icon(OS.SystemRoot+"Resource"+OS.PATH_S+"CloseIconOn.ico");
	NewTabIcon=new Icon(OS.SystemRoot+"Resource"+OS.PATH_S+"NewTabIcon.ico");

	bruFontOther=new SolidBrush(Color.Black );
	bruFontCurrent=new SolidBrush(Color.Black );

	AddBrush=Brushes.White;
	myBrush=Brushes.White;

	myPen=new Pen(Color.White,1);
	SidePen=new Pen(Color.Blue,1);
	
	}

	private void myMouseLeave(object sender,EventArgs e)
	{
	MouseInCloseIcon=false;
	this.Invalidate();
	}

	private void myMouseMove(object sender,MouseEventArgs e)
	{

	bool temp=MouseInCloseIcon;

	MouseInCloseIcon=false;
	// Only the strip above the bottom of the first tab is checked, and only the selected tab. Its
	// close area is the square of tab height at the right end: a tab at X=100 with width 120 and
	// height 24 is hit for X > 196.
	if (e.Y<GetTabRect(0).Bottom)
		{
		Point p=new Point(e.X,e.Y);
		Rectangle Rec=new Rectangle();
		for (int i=0;i<TabCount;i++)
			{
			if (SelectedIndex!=i)
				{
				continue;
				}
			Rec=GetTabRect(i);
			if (Rec.Contains(p)==true)
				{
				MouseIndex=i;
				if (p.X>Rec.X+Rec.Width-Rec.Height)
					{
					MouseInCloseIcon=true;
					}
				}
			}
		}
	// Repaints just that tab, and only when the hover state flips.
	if ((MouseInCloseIcon==true && temp==false )||(MouseInCloseIcon==false && temp==true))
		{
		Rectangle Rec=GetTabRect(MouseIndex);
		this.Invalidate(Rec);
		}
	}

	private void myMouseDown(object sender,MouseEventArgs e)
	{
	if (e.Y<GetTabRect(0).Bottom && e.Button==MouseButtons.Left)
		{
		Point p=new Point(e.X,e.Y);
		Rectangle Rec=new Rectangle();

		for (int i=0;i<TabCount;i++)
			{
			Rec=GetTabRect(i);
			if (Rec.Contains(p)==true)
			{
			FileTabPage t2=(FileTabPage)SelectedTab;
			t2.SetCurrent();
			// A page without ctext is only recorded as last selected.
			if (t2.ctext==null)
				{
				LastSelectedTab=SelectedTab;
				return;
				}

			if (p.X>Rec.X+Rec.Width-Rec.Height && LastSelectedTab==TabPages[i])
				{
				CloseFile();
				}
			else
				{
				LastSelectedTab=SelectedTab;
				}
			}
			}
		}
	}


    protected
    override
    void OnPaint (PaintEventArgs e)
	{
	base.OnPaint(e);
	ReDrawItem(e.Graphics);
	}




	private void ReDrawItem(Graphics g)
	{
	int leftpad=0;

	int WID=this.Width-1;
	// TopPad is the height of the coloured band at the top.
	int TopPad=22;
	int HEI=this.Height-1;


	int w2=WID-leftpad;
	int h2=HEI-TopPad;

	g.FillRectangle(myBrush,0,0,this.Width,this.Height);

	g.FillRectangle(labelBrush,0,0,this.Width,TopPad);

	for (int i=0;i<TabPages.Count;i++)
		{
		Rectangle ri=GetTabRect(i);

		Icon CloseIcon=null;
		SolidBrush brushFsont;
		Font FontUsed;


		if (SelectedIndex==i)
		{
		brushFsont=bruFontCurrent;
		FontUsed=FontCurrent;
		CloseIcon=CloseIconN;

		}
		else
		{
		brushFsont=bruFontOther;
		FontUsed=FontDefault;
		}

		if (MouseIndex==i&&MouseInCloseIcon==true)
		{
		CloseIcon=CloseIconOn;
		}

		if (SelectedIndex==i)
			{
			g.FillRectangle(myBrush,ri);
			}

		// The selected last page gets an inset white fill behind its icon.
		if (SelectedIndex==i && i==TabPages.Count-1)
			{
			Rectangle l=new Rectangle(ri.X+4,ri.Y+3,ri.Width-6,ri.Height);
			g.FillRectangle(AddBrush,l);
			}

		// The last page never shows a caption. Selected tabs are drawn left-aligned with the close
		// icon 18 px from the right, and the others centred.
		if (i!=TabPages.Count-1)
			{
			if (CloseIcon!=null)
				{
				g.DrawString(TabPages[i].Text,FontUsed,brushFsont,ri,sf1);
				g.DrawIcon(CloseIcon,ri.X+ri.Width-18,ri.Y+2);
				}
			else
				{
				g.DrawString(TabPages[i].Text,FontUsed,brushFsont,ri,sf);
				}
			}
		}


	Rectangle Rec=GetTabRect(TabPages.Count-1);
	// Centres the new-tab icon by subtracting 8 from the tab's midpoint.
	g.DrawIcon(NewTabIcon,Rec.X+1+(Rec.Width)/2-8,Rec.Y+3);

	}



	/**********************************************************************/

	public void CloseFile()
	{
	if (App.Program.ctext==null)
    {
	AppContext.FlashBox.Run("无法关闭文件, 现在没有打开的文件");
	return;
    }

 FileTabPage t=(FileTabPage)SelectedTab;
 int i=SelectedIndex;

	// TryClose disposes the page on success, so TabCount below already excludes it.
	if (t.TryClose()==false)
		{
		return;
		}


	if (t==null)
		{
		System.Windows.Forms.MessageBox.Show("ERROR");
		return;
		}

	// With pages A, B and the last new-tab page, closing B at index 1 leaves a TabCount of 2.
	// Index 1 is then the last, so A at 0 is selected instead.
	if (i==TabCount-1)  //如果选择的为最后一个 则自动向前 一个 如果
		{//不为最后一个则不发生变化
		i--;
		if (i<0)
			{
			i=0;
			}
		}

	SelectedIndex=i;
	LastSelectedTab=SelectedTab;
	((FileTabPage)SelectedTab).SetCurrent();
	}
	}
}
