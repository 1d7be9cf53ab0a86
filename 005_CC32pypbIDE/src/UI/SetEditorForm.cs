/*
 * An editor-settings window. Colour entries are edited in place through reflection on SystemData's
 * static fields, and font and sidebar options are written to SystemData. Each change sets
 * SystemData.isChanged, so AppContext.Close saves the settings on exit. Apply then refreshes
 * colours and repaints the current editor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using n_MainSystemData;
using n_Drawer;

namespace n_SetEditorForm
{
	//编辑器设置: 字体, 着色颜色, 左侧行号栏; 修改后重新着色当前文件
	public class SetEditorForm : Form
	{
		//可以修改的颜色 (SystemData 的字段名) 和它们的说明
		static readonly string[] ColorNames={
			"TextBackColor","NoteColor","OperColor","IdentColor","NumberColor","SplitColor","CharColor","StringColor",
			"SysInsColor","MemberValueColor","FunctionTypeColor","InsetConstColor","MemberTypeColor","VarTypeColor","FlowColor","OtherColor"};
		/// <summary>
		/// Parallel to ColorNames: index i labels list item i and field ColorNames[i], so both
		/// arrays must keep the same order and length.
		/// </summary>
		static readonly string[] ColorTexts={
			"背景","注释","运算符","标识符","数字","分隔符","字符","字符串",
			"系统指令","成员","函数类型","内置常量","成员类型","变量类型","流程","其他"};
		
		ListBox ColorList;
		CheckBox checkLeftBox,checkLineNumber,checkCurrentIcon;
		Label labelFont;
		
		public SetEditorForm()
		{
			this.Text="编辑器设置";
			this.FormBorderStyle=FormBorderStyle.FixedToolWindow;
			this.ClientSize=new Size(380,330);
			this.StartPosition=FormStartPosition.CenterScreen;
			this.ShowInTaskbar=false;
			
			ColorList=new ListBox();
			ColorList.Location=new Point(10,10);
			ColorList.Size=new Size(170,310);
			// Owner drawing lets ColorList_DrawItem paint a colour swatch before each label.
			ColorList.DrawMode=DrawMode.OwnerDrawFixed;
			ColorList.DrawItem+=ColorList_DrawItem;
			// A colour is stored as soon as its dialog closes with OK; the OK button is not needed
			// for it.
			ColorList.DoubleClick+=delegate { ChangeColor(ColorList.SelectedIndex); };
			ColorList.Items.AddRange(ColorTexts);
			this.Controls.Add(ColorList);
			
			labelFont=new Label();
			labelFont.Location=new Point(190,10);
			labelFont.Size=new Size(180,40);
			this.Controls.Add(labelFont);
			Button b=new Button();
			b.Text="字体...";
			b.Location=new Point(190,50);
			b.Click+=delegate { ChangeFont(); };
			this.Controls.Add(b);
			
			checkLeftBox=AddCheck("显示左侧栏",100);
			checkLineNumber=AddCheck("显示行号",130);
			checkCurrentIcon=AddCheck("标出当前行",160);
			
			b=new Button();
			b.Text="确定";
			b.Location=new Point(290,290);
			b.Click+=delegate { Apply(); this.Hide(); };
			this.Controls.Add(b);
			
			n_FormSet.FormSet.HideOnClose(this);
		}
		
		CheckBox AddCheck(string Text,int y)
		{
			CheckBox c=new CheckBox();
			c.Text=Text;
			c.Location=new Point(190,y);
			c.AutoSize=true;
			this.Controls.Add(c);
			return c;
		}
		
		/// <summary>
		/// Reloads the checkboxes and font label from SystemData on each show, so ticks that were
		/// never applied on an earlier visit are dropped.
		/// </summary>
		public void Run()
		{
			checkLeftBox.Checked=SystemData.isShowLeftBox;
			checkLineNumber.Checked=SystemData.isShowLineNumber;
			checkCurrentIcon.Checked=SystemData.isShowCurrentIcon;
			labelFont.Text=SystemData.SourceFontName+", "+SystemData.SourceFontSize;
			this.Show();
			this.Activate();
		}
		
		static FieldInfo ColorField(int i)
		{
			// Returns null when SystemData has no public static field of that name. GetColor's
			// cast also needs the field to be a Color.
			return typeof(SystemData).GetField(ColorNames[i],BindingFlags.Public | BindingFlags.Static);
		}
		public static Color GetColor(int i)
		{
			return (Color)ColorField(i).GetValue(null);
		}
		public static void SetColor(int i,Color c)
		{
			ColorField(i).SetValue(null,c);
			SystemData.isChanged=true;
		}
		
		void ColorList_DrawItem(object sender,DrawItemEventArgs e)
		{
			if(e.Index<0)
				return;
			e.DrawBackground();
			// Draws a 20-pixel swatch inset 2 pixels from the item's top, bottom and left edges;
			// the label starts at 26.
			e.Graphics.FillRectangle(new SolidBrush(GetColor(e.Index)),e.Bounds.X+2,e.Bounds.Y+2,20,e.Bounds.Height-4);
			e.Graphics.DrawString(ColorTexts[e.Index],e.Font,Brushes.Black,e.Bounds.X+26,e.Bounds.Y);
		}
		
		void ChangeColor(int i)
		{
			if(i<0)
				return;
			ColorDialog d=new ColorDialog();
			d.Color=GetColor(i);
			if(d.ShowDialog()!=DialogResult.OK)
				return;
			SetColor(i,d.Color);
			// Repaints the swatches so the new colour shows.
			ColorList.Invalidate();
		}
		
		void ChangeFont()
		{
			FontDialog d=new FontDialog();
			d.Font=SystemData.SourceTextFont;
			if(d.ShowDialog()!=DialogResult.OK)
				return;
			SystemData.SourceTextFont=d.Font;
			SystemData.isChanged=true;
			labelFont.Text=SystemData.SourceFontName+", "+SystemData.SourceFontSize;
		}
		
		//保存设置并重新着色当前文件
		public void Apply()
		{
			SystemData.isShowLeftBox=checkLeftBox.Checked;
			SystemData.isShowLineNumber=checkLineNumber.Checked;
			SystemData.isShowCurrentIcon=checkCurrentIcon.Checked;
			SystemData.isChanged=true;
			
			Drawer.RefreshColor();
			// Font and background are set only on the current editor, App.Program.ctext; when no
			// file is open, this step is skipped.
			n_ctext.CTextBox t=App.Program.ctext;
			if(t!=null)
			{
				t.Font=SystemData.SourceTextFont;
				t.BackColor=SystemData.TextBackColor;
				t.DrawAllArea();
				t.Parent.Refresh();
			}
		}
	}
}
