/*
 * Image editor window that builds a toolbar of buttons, number boxes, check boxes and a rotation
 * slider, and forwards each choice to an ImageEditPanel that does the drawing. Tool buttons set
 * the panel's Flag and PenColor. Every number or check box change copies all option values to the
 * panel at once through RefreshTool. File handling creates, opens and saves the panel's bitmap and
 * tracks FilePath for the title and for saving. When SingleMode is false, a user close only hides
 * the window.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using n_ImageEditPanel;

namespace n_ImageEditForm
{
	//图片编辑器主窗口
	public class ImageEditForm:System.Windows.Forms.Form
	{
		public bool SingleMode;//true:独立运行，false:作为主程序的对话框
		public string FilePath;

		public ImageEditPanel EditPanel;
		public Button buttonPen,buttonEraser,buttonBucket,buttonLine,buttonRectangle,buttonCircle,buttonArc,buttonGetColor,buttonColor;
		public Button buttonUndo,buttonSwapX,buttonSwapY,buttonClear,buttonNew,buttonOpen,buttonSave;
		public NumericUpDown numericPenW,numericRC_H;
		public CheckBox checkRoundPen,checkFreePoint,checkAutoLine,checkHighQ;
		public TrackBar trackBarRol;
		/// <summary>
		/// Chosen drawing colour, kept even while the eraser puts Transparent on the panel.
		/// </summary>
		Color PenColor;

		public ImageEditForm(string file)
		{
			SingleMode=true;
			this.Text="图片编辑器";
			this.Width=900;
			this.Height=650;

			FlowLayoutPanel tools=new FlowLayoutPanel();
			tools.Dock=DockStyle.Top;
			tools.AutoSize=true;

			buttonNew=AddButton(tools,"新建",delegate { NewImage(); });
			buttonOpen=AddButton(tools,"打开",delegate { OpenDialog(); });
			buttonSave=AddButton(tools,"保存",delegate { SaveDialog(); });
			buttonPen=AddButton(tools,"画笔",delegate { SetTool(2,PenColor); });
			// The eraser is the pen tool drawing Transparent.
			buttonEraser=AddButton(tools,"橡皮",delegate { SetTool(2,Color.Transparent); });
			buttonBucket=AddButton(tools,"油漆桶",delegate { SetTool(1,PenColor); });
			buttonLine=AddButton(tools,"直线",delegate { SetShape(ImageEditPanel.E_ShapeType.Line); });
			buttonRectangle=AddButton(tools,"矩形",delegate { SetShape(ImageEditPanel.E_ShapeType.Rectangle); });
			buttonCircle=AddButton(tools,"圆",delegate { SetShape(ImageEditPanel.E_ShapeType.Circle); });
			buttonArc=AddButton(tools,"圆弧",delegate { SetShape(ImageEditPanel.E_ShapeType.Arc); });
			buttonGetColor=AddButton(tools,"取色",delegate { EditPanel.GetColor=true; });
			buttonColor=AddButton(tools,"颜色",delegate { ChooseColor(); });
			buttonUndo=AddButton(tools,"撤销",delegate { EditPanel.Undo(); EditPanel.MyRefresh(); });
			buttonSwapX=AddButton(tools,"左右翻转",delegate { EditPanel.SwapX(); EditPanel.MyRefresh(); });
			buttonSwapY=AddButton(tools,"上下翻转",delegate { EditPanel.SwapY(); EditPanel.MyRefresh(); });
			buttonClear=AddButton(tools,"清空",delegate { EditPanel.ClearImage(Color.Transparent); EditPanel.MyRefresh(); });

			numericPenW=AddNumber(tools,"笔宽",1,64,1);
			numericRC_H=AddNumber(tools,"容差",0,255,0);
			checkRoundPen=AddCheck(tools,"圆笔",true);
			checkFreePoint=AddCheck(tools,"自由点",true);
			checkAutoLine=AddCheck(tools,"连线",true);
			checkHighQ=AddCheck(tools,"高质量",true);

			tools.Controls.Add(new Label() { Text="旋转", AutoSize=true, Margin=new Padding(3,8,0,0) });
			trackBarRol=new TrackBar();
			trackBarRol.Minimum=-180;
			trackBarRol.Maximum=180;
			trackBarRol.TickFrequency=45;
			trackBarRol.Width=180;
			// Each non-zero slider position rotates by that value; the reset to 0 on mouse up also
			// fires ValueChanged and is skipped by this guard.
			trackBarRol.ValueChanged+=delegate { if(trackBarRol.Value!=0) { EditPanel.Rol(trackBarRol.Value); EditPanel.MyRefresh(); } };
			trackBarRol.MouseUp+=delegate { EditPanel.isRol=false; trackBarRol.Value=0; };
			tools.Controls.Add(trackBarRol);

			EditPanel=new ImageEditPanel(this,this.ClientSize.Width,this.ClientSize.Height);
			EditPanel.D_GetColor=new ImageEditPanel.DD_GetColor(GetColorFromImage);
			EditPanel.MouseWheel+=delegate(object sender,MouseEventArgs e) { EditPanel.UserMouseWheel(e.X,e.Y,e.Delta); };
			EditPanel.MouseEnter+=delegate { EditPanel.Focus(); };

			this.Controls.Add(EditPanel);
			this.Controls.Add(tools);
			this.FormClosing+=new FormClosingEventHandler(ImageEditForm_FormClosing);

			// Must be set before SetTool, since PenColor is still Color.Empty up to here.
			PenColor=Color.Black;
			SetTool(2,PenColor);
			if(file!=null)
			{
				OpenImage(file);
			}
			else
			{
				NewImage();
			}
		}

		Button AddButton(Control parent,string text,EventHandler click)
		{
			Button b=new Button();
			b.Text=text;
			b.AutoSize=true;
			b.Click+=click;
			parent.Controls.Add(b);
			return b;
		}
		NumericUpDown AddNumber(Control parent,string text,int min,int max,int value)
		{
			parent.Controls.Add(new Label() { Text=text, AutoSize=true, Margin=new Padding(3,8,0,0) });
			NumericUpDown n=new NumericUpDown();
			n.Minimum=min;
			n.Maximum=max;
			// Value is assigned before ValueChanged is hooked, so the initial value does not call
			// RefreshTool while EditPanel is still null; AddCheck relies on the same order.
			n.Value=value;
			n.Width=50;
			n.ValueChanged+=delegate { RefreshTool(); };
			parent.Controls.Add(n);
			return n;
		}
		CheckBox AddCheck(Control parent,string text,bool value)
		{
			CheckBox c=new CheckBox();
			c.Text=text;
			c.AutoSize=true;
			c.Checked=value;
			c.CheckedChanged+=delegate { RefreshTool(); };
			parent.Controls.Add(c);
			return c;
		}

		//Flag: 1油漆桶 2画笔 3图形工具
		void SetTool(int flag,Color c)
		{
			EditPanel.Flag=flag;
			EditPanel.PenColor=c;
			EditPanel.RefreshPen();
		}
		void SetShape(ImageEditPanel.E_ShapeType t)
		{
			// Shapes draw in the current colour, so picking a shape also leaves eraser mode.
			SetTool(3,PenColor);
			EditPanel.ShapeType=t;
			EditPanel.ShapeFlag=0;
		}
		void RefreshTool()
		{
			EditPanel.PenW=(int)numericPenW.Value;
			EditPanel.RC_H=(int)numericRC_H.Value;
			EditPanel.isRoundPen=checkRoundPen.Checked;
			EditPanel.FreePoint=checkFreePoint.Checked;
			EditPanel.AutoLine=checkAutoLine.Checked;
			EditPanel.HighQ=checkHighQ.Checked;
			EditPanel.g.SmoothingMode=EditPanel.HighQ?SmoothingMode.HighQuality:SmoothingMode.HighSpeed;
			EditPanel.RefreshPen();
			EditPanel.MyRefresh();
		}
		void ChooseColor()
		{
			ColorDialog d=new ColorDialog();
			d.Color=PenColor;
			if(d.ShowDialog()==DialogResult.OK)
			{
				GetColorFromImage(d.Color);
			}
		}
		void GetColorFromImage(Color c)
		{
			PenColor=c;
			// Alpha is forced to 255 so the button shows the colour solidly even when c is partly
			// or fully transparent.
			buttonColor.BackColor=Color.FromArgb(255,c);
			// While the eraser is active, the panel keeps Transparent and only the stored PenColor
			// changes, so a new colour applies at the next pen or shape pick.
			if(EditPanel.PenColor!=Color.Transparent)
			{
				EditPanel.PenColor=c;
				EditPanel.RefreshPen();
			}
		}

		//鼠标右键按下时滚动滚轮, 改变笔宽
		public void ChangeEraseSize(int Delta)
		{
			// One step per wheel notch, dropped when it would leave the 1..64 range; setting Value
			// fires ValueChanged, which runs RefreshTool. Width 64 with a positive delta stays 64.
			int w=(int)numericPenW.Value+(Delta>0?1:-1);
			if(w>=numericPenW.Minimum && w<=numericPenW.Maximum)
			{
				numericPenW.Value=w;
			}
		}

		public void NewImage()
		{
			FilePath=null;
			this.Text="图片编辑器";
			EditPanel.SetImage(new Bitmap(64,64));
			EditPanel.ClearImage(Color.White);
			EditPanel.MyRefresh();
		}
		public void OpenImage(string path)
		{
			// The file is read into a copy and the original is disposed at once, so the file is
			// not kept locked while editing.
			using(Bitmap b=new Bitmap(path))
			{
				EditPanel.SetImage(new Bitmap(b));
			}
			FilePath=path;
			this.Text="图片编辑器 - "+path;
			EditPanel.MyRefresh();
		}
		public void SaveImage(string path)
		{
			// The format follows the extension case-insensitively; anything other than bmp, jpg,
			// jpeg or gif, including no extension, is written as PNG.
			ImageFormat f=ImageFormat.Png;
			string ext=Path.GetExtension(path).ToLower();
			if(ext==".bmp")
			{
				f=ImageFormat.Bmp;
			}
			else if(ext==".jpg" || ext==".jpeg")
			{
				f=ImageFormat.Jpeg;
			}
			else if(ext==".gif")
			{
				f=ImageFormat.Gif;
			}
			EditPanel.BackBitmap.Save(path,f);
			FilePath=path;
			this.Text="图片编辑器 - "+path;
		}
		void OpenDialog()
		{
			OpenFileDialog d=new OpenFileDialog();
			d.Filter="图片|*.png;*.bmp;*.jpg;*.jpeg;*.gif|所有文件|*.*";
			if(d.ShowDialog()==DialogResult.OK)
			{
				OpenImage(d.FileName);
			}
		}
		void SaveDialog()
		{
			// Prompts only when no path is known; after New, FilePath is null, so the next save
			// asks again.
			if(FilePath==null)
			{
				SaveFileDialog d=new SaveFileDialog();
				d.Filter="PNG|*.png|BMP|*.bmp|JPG|*.jpg|GIF|*.gif";
				if(d.ShowDialog()!=DialogResult.OK)
				{
					return;
				}
				FilePath=d.FileName;
			}
			SaveImage(FilePath);
		}

		void ImageEditForm_FormClosing(object sender,FormClosingEventArgs e)
		{
			//作为主程序的对话框时只隐藏
			if(!SingleMode && e.CloseReason==CloseReason.UserClosing)
			{
				// The constructor sets SingleMode true, so only a caller that sets it false gets
				// this hide-instead-of-close behaviour, and closes for other reasons still go
				// through.
				e.Cancel=true;
				this.Hide();
			}
		}
	}
}
