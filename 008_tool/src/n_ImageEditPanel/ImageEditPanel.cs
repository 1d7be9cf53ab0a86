/*
 * A pixel-editing panel that shows one bitmap zoomed by an integer factor and panned by an offset,
 * and lets the mouse paint, erase, flood-fill, pick colours and draw shapes on it. SetImage must
 * run first, because it creates the Graphics g, the mask bitmap and the point buffer that the
 * tools write through. The mouse handlers turn screen positions into bitmap cells with
 * GetBitmapLocation. Before each left or middle-button edit they push a copy of the bitmap into a
 * 30-slot undo ring, then dispatch on Flag. OnPaint redraws the scaled bitmap, the grid, the brush
 * preview and any pending shape; the right button pans and the wheel zooms around the cursor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Media;
using n_ImageEditForm;

namespace n_ImageEditPanel
{
	public class ImageEditPanel:System.Windows.Forms.Panel
	{
		private const int T_RolDisable = 1;
		private const int Per = 10;

		public enum E_ShapeType
		{
			Line,Rectangle,Circle,Arc
		}

		//取色委托
		public delegate void DD_GetColor(Color t);
		/// <summary>
		/// Called with the clicked pixel's colour when GetColor is armed.
		/// </summary>
		public DD_GetColor D_GetColor;

		//自定义事件参数
		public delegate void D_CommonEvent(int t);
		public D_CommonEvent CommonEvent;

		private Font f;
		//绘图工具Start
		public int PenW;
		/// <summary>
		/// When false, GetBitmapLocation snaps every position to the centre of a PenW-sized cell.
		/// </summary>
		public bool FreePoint;//当penw=1时为自由输入点，其他时为1/2 w
		public Color PenColor;
		
		public bool isRoundPen;

		private Pen DrawPen;
		private SolidBrush DrawBrush;
		//绘图跟踪鼠标的画笔
		private Brush PointBrush;
		//绘图工具End
		public bool HighQ;//true:高质量绘制，false:快速绘制
		#region 引擎工具
		//背景画刷
		public HatchBrush BackBrush;
		//边缘画笔
		private Pen EageLine;
		//网格点线画笔
		private Pen PenWLine1;
		//网格虚线画笔
		private Pen PenWLine2;
		//鼠标按下状态
		private bool LeftisPress;
		

		/// <summary>
		/// Ring of 30 snapshots; UndoIndex points at the next slot to overwrite and wraps to 0
		/// after the last one.
		/// </summary>
		private Bitmap[] UndoList;//撤销List
		private int UndoIndex;//撤销List指针

		public Bitmap BackBitmap;//画布对象
		/// <summary>
		/// Marks the pixels the flood fill has visited: a fresh bitmap has alpha 0 everywhere, and
		/// MaskPoint gives visited pixels a non-zero alpha.
		/// </summary>
		private Bitmap MaskBitmap;//maskBitmap为臵零图
		
		/// <summary>
		/// Queue for the flood fill, sized to the pixel count so that every pixel fits in it once.
		/// </summary>
		private Point[] PointSet;//处理点集合
		private int CIndex;//目前处理点
		private int Length;//处理点集合总数
		/// <summary>
		/// Seed colour the flood fill compares against, read before the seed pixel is repainted.
		/// </summary>
		private Color cc;
		private int Last_X,Last_Y;//上一次的坐标

		private int BWidth,BHeight;//图片宽度、高度

		#endregion
		#region 附加引擎工具
		/// <summary>
		/// Per-channel tolerance: with RC_H 10 and seed (100,100,100), the pixel (108,95,100)
		/// matches and (111,100,100) does not.
		/// </summary>
		public int RC_H;//颜色填充匹配范围

		public bool GetColor;//自动取色对象

		public int Flag;//0:不处理，1:油漆桶，2:画笔，3:图形工具
		
		public E_ShapeType ShapeType;
		
		public int ShapeFlag;//图形处理Flag,0:初始化状态，1:有数据状态
		private int ShapeX1,ShapeY1;//图形起始坐标点
		public Graphics g;//绘图器

		/// <summary>
		/// Screen position of the bitmap's top-left corner; panning and zooming change it.
		/// </summary>
		private int StartX,StartY;//缓冲图的坐标
		private int RightLastX,RightLastY;//右键上一次坐标
		private bool RightisPress;//缓冲图右键移动
		//新加
		private bool MidPress;

		/// <summary>
		/// Integer zoom: each bitmap pixel is drawn as FlScale by FlScale screen pixels, and the
		/// wheel keeps it a power of two no smaller than 1.
		/// </summary>
		private int FlScale;	
		private int MouseX,MouseY;//系统识别值
		
		//绘线工具
		public bool AutoLine;

		private ImageEditForm Fm;

		//旋转
		public bool isRol;
		public Bitmap RolTempBitmap;
		#endregion
		public ImageEditPanel(ImageEditForm fm,int Width,int Height)
		{
			Fm=fm;
			this.BorderStyle=BorderStyle.None;
			this.BackColor=Color.Black;
			
			this.SetStyle(
				ControlStyles.UserPaint
				|ControlStyles.ResizeRedraw
				|ControlStyles.SupportsTransparentBackColor
				|ControlStyles.AllPaintingInWmPaint
				|ControlStyles.OptimizedDoubleBuffer
				,
				true);

			this.Dock=DockStyle.Fill;
			this.ImeMode=ImeMode.NoControl;
			
			this.Width=Width;
			this.Height=Height;

			Cursor cur=new Cursor(System.AppDomain.CurrentDomain.BaseDirectory+"Resource/myPointEdit.cur");
			this.Cursor=cur;

			//引擎初始化
			this.MouseMove+=new MouseEventHandler(UserMouseMove);
			this.MouseUp+=new MouseEventHandler(UserMouseUp);
			this.MouseDown+=new MouseEventHandler(UserMouseDown);
			
			
			BackBrush=new HatchBrush
				(System.Drawing.Drawing2D.HatchStyle.Percent05,Color.WhiteSmoke,Color.DarkGray);
			EageLine=new Pen(Color.Gray);
			EageLine.DashStyle=System.Drawing.Drawing2D.DashStyle.Dot;
			PenWLine1=new Pen(Color.Blue);
			PenWLine1.DashStyle=System.Drawing.Drawing2D.DashStyle.Dot;
			PenWLine2=new Pen(Color.Blue);
			PenWLine2.DashStyle=System.Drawing.Drawing2D.DashStyle.Dash;


			PenColor=Color.Black;

			PenW=1;
			isRoundPen=true;
			// DrawPen and DrawBrush are cached, so RefreshPen must be called again after PenW,
			// PenColor or isRoundPen changes.
			RefreshPen();

			UndoList=new Bitmap[30];
			UndoIndex=0;

			GetColor=false;
			AutoLine=true;

			HighQ=true;//高质量
			Flag=0;	//不处理

			LeftisPress=false;
			RightisPress=false;
			RightLastX=0;
			RightLastY=0;

			MidPress=false;
			FreePoint=true;//不平均分数坐标点


			StartX=0;
			StartY=0;

			FlScale=1;

			//绘图跟踪鼠标的画笔
			PointBrush=new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(100,0,0,255));;
			
			f=new Font("宋体",13);
		}
		
		/// <summary>
		/// Replaces the canvas, centres it in the panel at zoom 1 and rebuilds the per-image
		/// buffers; the smoothing mode follows HighQ only at this point.
		/// </summary>
		public void SetImage(Bitmap b)
		{
			BackBitmap=b;
			BWidth=BackBitmap.Width;
			BHeight=BackBitmap.Height;

			MaskBitmap=new Bitmap(BWidth,BHeight);
			PointSet=new Point[BWidth*BHeight];

			StartX=(this.Width-BWidth)/2;
			StartY=(this.Height-BHeight)/2;
			FlScale=1;

			g=System.Drawing.Graphics.FromImage(BackBitmap);
			if(HighQ)
			{
				g.SmoothingMode=SmoothingMode.HighQuality;//锯齿处理
			}
			else
			{
				g.SmoothingMode=SmoothingMode.HighSpeed;//锯齿处理
			}
		}
		public void ClearImage(Color c)
		{
			g.Clear(c);
		}

		/// <summary>
		/// Like SetImage, but keeps the current pan and zoom, so restoring an undo snapshot does
		/// not move the view.
		/// </summary>
		public void FastSetImage(Bitmap b)
		{
			BackBitmap=b;
			BWidth=BackBitmap.Width;
			BHeight=BackBitmap.Height;

			MaskBitmap=new Bitmap(BWidth,BHeight);
			PointSet=new Point[BWidth*BHeight];

			g=System.Drawing.Graphics.FromImage(BackBitmap);
		}
		public void MyRefresh()
		{
			this.Invalidate();
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			// Nearest-neighbour scaling shows each zoomed pixel as a hard-edged block, and the
			// half-pixel offset lines those blocks up with the grid lines.
			e.Graphics.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			e.Graphics.PixelOffsetMode=System.Drawing.Drawing2D.PixelOffsetMode.Half;
			try
			{
				ShowImage(e.Graphics);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

		public void ShowImage(Graphics g)
		{
			int W,H;

			g.FillRectangle(BackBrush,0,0,this.Width,this.Height);
			if(BackBitmap!=null)
			{	
				W=BackBitmap.Width*FlScale;
				H=BackBitmap.Height*FlScale;				
				g.DrawImage(BackBitmap,StartX,StartY,W,H);

				// Column grid: j counts bitmap columns and i is their screen x. A column that
				// starts a PenW-wide cell gets a blue line once the cell is large enough, with
				// later checks overriding earlier ones. At zoom 8 or more, every other column gets
				// a dotted grey line.
				int G_W=FlScale;
				for(int i=StartX,j=0;
					i<StartX+W && i<this.Width;
					i+=G_W,j++)//i代表绘图x坐标,j代表图元x位0.256
				{
					if(PenW!=1 && j%PenW==0)
					{
						Pen tPen=null;
						
						if(FlScale>=4 && PenW>=4)
						{
							tPen=PenWLine1;
						}
						if(PenW>=8)
						{
							tPen=PenWLine1;
						}
						if(FlScale>=8)
						{
							tPen=PenWLine2;
						}

						if(tPen!=null)
						{g.DrawLine(tPen,i,StartY,i,StartY+H);}
					}
					else
					{
						if(FlScale>=8)
						{g.DrawLine(EageLine,i,StartY,i,StartY+H);}
					}
				}

				// Row grid, built the same way as the columns above.
				for(int i=StartY,j=0;
					i<StartY+H && i<this.Height;
					i+=G_W,j++)//i代表绘图y坐标,j代表图元y位
				{
					if(PenW!=1 && j%PenW==0)
					{
						Pen tPen=null;
						if(FlScale>=4 && PenW>=4)
						{
							tPen=PenWLine1;
						}
						if(PenW>=8)
						{
							tPen=PenWLine1;
						}
						if(FlScale>=8)
						{
							tPen=PenWLine2;
						}
						
						if(tPen!=null)
						{g.DrawLine(tPen,StartX,i,StartX+W,i);}
					}
					else
					{
						if(FlScale>=8)
						{g.DrawLine(EageLine,StartX,i,StartX+W,i);}
					}
				}
			
				g.DrawRectangle(System.Drawing.Pens.OrangeRed
				,StartX,StartY,BackBitmap.Width*FlScale,BackBitmap.Height*FlScale
				);
			}

			#region 画笔跟随鼠标
			// Brush preview. When snapping, the point moves to the centre of a FlScale*PenW screen
			// cell: with FlScale 2, PenW 3 and MouseX 5, tx is 10 and ti is 6, so tx becomes 9 and
			// the square spans offsets 6 to 12.
			int tx=MouseX*FlScale;
			int ty=MouseY*FlScale;
			int ti=FlScale*PenW;
			if(!FreePoint||FreePoint==true&&PenW==1)
			{
				tx=(tx/ti)*ti+ti/2;
				ty=(ty/ti)*ti+ti/2;
			}
			else
			{
				if(PenW%2!=0)//单数的画笔，则顺移动一个坐标点，
				{
					tx+=FlScale/2;
					ty+=FlScale/2;
				}
			}
			tx+=StartX;
			ty+=StartY;

			int px=PenW*FlScale;
			int py=PenW*FlScale;

			g.FillRectangle(PointBrush,tx-ti/2,ty-ti/2,px,py);
			#endregion

			if(Flag==3)//图形工具
			{
				// The shape preview works in screen coordinates, so the mouse cell is scaled and
				// offset here.
				DrawShape(false,g,MouseX*FlScale+StartX,MouseY*FlScale+StartY);
			}
		}

		/// <summary>
		/// The first call grows the canvas to a square 1.5 times the longer side, centres the image
		/// and keeps a copy in RolTempBitmap. Each call then redraws that copy rotated about the
		/// square's centre, so angle is measured from the unrotated image and does not add to
		/// earlier turns. For a 200 by 100 image, W is 300 and the image is drawn at (50,100).
		/// </summary>
		public void Rol(int angle)
		{
			Bitmap Bmp;
			int W=BackBitmap.Width,RW=BackBitmap.Width;
			int H=BackBitmap.Height;

			if(!isRol)
			{
				if(W<BackBitmap.Height)
				{
					W=BackBitmap.Height;
				}
				W=W*15/Per;//放大到旋转框大小，为原图的1.5倍
				Bmp=new Bitmap(BackBitmap);
				BackBitmap=new Bitmap(W,W);
				Graphics tg=Graphics.FromImage(BackBitmap);
				tg.DrawImage(Bmp,(W-RW)/2,(W-H)/2);

				RolTempBitmap=new Bitmap(BackBitmap);
				SetImage(BackBitmap);
			}
			
			//旋转
			Graphics g=Graphics.FromImage(BackBitmap);
			g.SmoothingMode=SmoothingMode.HighSpeed;

			g.TranslateTransform(W/2,W/2);
			g.RotateTransform(angle);
			g.TranslateTransform(0-W/2,0-W/2);

			g.Clear(Color.Transparent);
			g.DrawImage(RolTempBitmap,0,0);

			isRol=true;
		}
        /// <summary>
        /// Mirrors horizontally by drawing a copy with negative width from the right edge; clearing
        /// first keeps old pixels from showing through transparent areas of the copy.
        /// </summary>
        public void SwapX()
		{
			Bitmap Bmp=new Bitmap(BackBitmap);
			Graphics g=Graphics.FromImage(BackBitmap);
			g.SmoothingMode=SmoothingMode.HighSpeed;
			g.Clear(Color.Transparent);
			g.DrawImage(Bmp,Bmp.Width,0,0-Bmp.Width,Bmp.Height);
		}
		/// <summary>
		/// Vertical mirror, using a negative height drawn from the bottom edge.
		/// </summary>
		public void SwapY()
		{
			Bitmap Bmp=new Bitmap(BackBitmap);
			Graphics g=Graphics.FromImage(BackBitmap);
			g.SmoothingMode=SmoothingMode.HighSpeed;
			g.Clear(Color.Transparent);
			g.DrawImage(Bmp,0,Bmp.Height,Bmp.Width,0-Bmp.Height);
		}
		/// <summary>
		/// UndoIndex sits one past the newest snapshot, so stepping back restores the state saved
		/// before the latest edit. Below zero it wraps to the last slot, and it stays at 0 if that
		/// slot was never filled.
		/// </summary>
		public void Undo()
		{
			UndoIndex--;
			if(UndoIndex<0)//不可能优先选撤销
			{
				UndoIndex=UndoList.Length-1;
				if(UndoList[UndoIndex]==null)
				{
					UndoIndex=0;
					return;
				}
			}
			FastSetImage(UndoList[UndoIndex]);
		}
		public void Redo()
		{
		}
		/// <summary>
		/// Round pens get round caps so that connecting lines match the round dabs; square pens get
		/// square caps.
		/// </summary>
		public void RefreshPen()
		{
			DrawPen=new Pen(PenColor,PenW);
			if(isRoundPen)
			{
				DrawPen.StartCap=LineCap.Round;
				DrawPen.EndCap=LineCap.Round;
			}
			else
			{
				DrawPen.StartCap=LineCap.Square;
				DrawPen.EndCap=LineCap.Square;
			}

			DrawBrush=new SolidBrush(PenColor);
		}
		private void DrawCross(Graphics g)
		{
			int W=this.Width/Per;
			int H=this.Height/Per;

			for(int i=0;i<=W;i++)
			{
				int tx=i*Per;
				g.DrawLine(System.Drawing.Pens.Red,tx,0,tx,this.Height-1);
			}
			for(int i=0;i<=H;i++)
			{
				int ty=i*Per;
				g.DrawLine(System.Drawing.Pens.Red,0,ty,this.Width-1,ty);
			}

			for(int i=0;i<=W;i++)
			{
				int tx=i*Per;
				if(i%8==0)
				{
					g.DrawLine(System.Drawing.Pens.Red,tx,0,tx,this.Height-1);
				}
			}
			for(int i=0;i<=H;i++)
			{
				int ty=i*Per;
				if(i%8==0)
				{
					g.DrawLine(System.Drawing.Pens.Red,0,ty,this.Width-1,ty);
				}
			}

		}

		/// <summary>
		/// Zooming keeps the bitmap cell under the cursor in place: with StartX 100, FlScale 2 and
		/// px 300, tp.X is 100, and doubling to 4 sets StartX to 300 - 400 = -100. Halving stops at
		/// 1. While the right button is held, the wheel goes to the form's ChangeEraseSize instead.
		/// </summary>
		public void UserMouseWheel(int px,int py,int Delta)
		{
			if(!RightisPress)
			{
				Point tp;
				tp=GetBitmapLocation(px,py);

				if(Delta>0)
				{
					FlScale*=(2);		
				}
				else
				{
					if(FlScale>=2)
                    {FlScale/=(2);}		
				}
             
				StartX=px-tp.X*FlScale;
				StartY=py-tp.Y*FlScale;

			}
			else
			{
				this.Fm.ChangeEraseSize(Delta);
			}
			MyRefresh();
		}
		private void UserMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button ==System.Windows.Forms.MouseButtons.Left)
			{
				LeftisPress=true;
				int x,y;
				
				Point p=GetBitmapLocation(e.X,e.Y);
				x=p.X;
				y=p.Y;
				// The last point is set before the bounds check, so the first AutoLine segment of
				// a drag starts at the press position.
				Last_X=x;
				Last_Y=y;

				if(x<0||x>=this.BWidth || y<0||y>=this.BHeight)//超出边界
				{return;}

				// Colour picking works once: it disarms itself and ends the press, so no undo
				// snapshot or edit follows.
				if(this.GetColor)
				{
					GetColor=false;
					LeftisPress=false;
					if(D_GetColor!=null)
					{D_GetColor(this.BackBitmap.GetPixel(x,y));}
					return;
				}

				// The snapshot goes into the ring before the edit, so Undo returns to it.
				UndoList[UndoIndex]=new Bitmap(BackBitmap);
				UndoIndex++;
				UndoIndex%=UndoList.Length;

				if(Flag==1)
				{
					cc=BackBitmap.GetPixel(x,y);
					TrimBack(x,y);
				}
				else if(Flag==2)
				{
					Erase(x,y,false);
				}
				else if(Flag==3)
				{
					// The first click stores the anchor; the second draws the shape into the
					// bitmap through the field g.
					DrawShape(true,g,x,y);
				}
				else 
				{
				}
			}
			
			if(e.Button==System.Windows.Forms.MouseButtons.Middle)
			{
				MidPress=true;
				int x,y;
				Point p=GetBitmapLocation(e.X,e.Y);
				x=p.X;
				y=p.Y;
				this.Last_X=x;
				this.Last_Y=y;

				if(x>=this.BWidth || y>=this.BHeight)//超出边界
				{return;}

				UndoList[UndoIndex]=new Bitmap(BackBitmap);
				UndoIndex++;
				UndoIndex%=UndoList.Length;

				// With the brush tool, the middle button erases to transparency.
				if(Flag==2)
				{
					Erase(x,y,true);
				}
				else
				{
				}

			}

			if(e.Button ==System.Windows.Forms.MouseButtons.Right)
			{
				// Records the screen position that UserMouseMove pans from.
				RightLastX=e.X;
				RightLastY=e.Y;

				RightisPress=true;
			}
			MyRefresh();
		}
		private void UserMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button ==System.Windows.Forms.MouseButtons.Left)
			{
				LeftisPress=false;
			}
			if(e.Button==System.Windows.Forms.MouseButtons.Middle)
			{
				MidPress=false;
			}
			if(e.Button ==System.Windows.Forms.MouseButtons.Right)
			{
				RightisPress=false;
			}

			MyRefresh();
		}
		/// <summary>
		/// Turns panel coordinates into bitmap cells by removing the pan offset and dividing by the
		/// zoom. Without FreePoint the result snaps to the centre of a PenW cell, so PenW 4 and x 9
		/// give 10.
		/// </summary>
		Point GetBitmapLocation(int x,int y)
		{
			//鼠标显示位置
			x=(x-StartX);
			x=x/FlScale;
			y=(y-StartY);
			y=y/FlScale;
				
			int tPW=PenW;
			
			if(!FreePoint)
			{
				x=(x/tPW)*tPW+tPW/2;
				y=(y/tPW)*tPW+tPW/2;
			}
			return new Point(x,y);
		}
		private void UserMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// MouseX and MouseY feed the brush and shape previews in ShowImage even when no button
			// is held.
			Point p=GetBitmapLocation(e.X,e.Y);
			MouseX=p.X;
			MouseY=p.Y;

			if(this.LeftisPress)
			{
				Point tp=GetBitmapLocation(e.X,e.Y);//鼠标实际的逻辑位置
				int x=tp.X;
				int y=tp.Y;

				if(Flag==1)//油漆桶
				{
					
				}
				else if(Flag==2)
				{ 
					Erase(x,y,false);
					
					// Updating the last point after Erase makes each AutoLine segment join
					// consecutive mouse positions.
					Last_X=x;
					Last_Y=y;
				}
				else
				{
				}
			}
			
			if(this.MidPress)
			{
				Point tp=GetBitmapLocation(e.X,e.Y);//鼠标实际的逻辑位置
				int x=tp.X;
				int y=tp.Y;

				if(Flag==1)//油漆桶
				{
					
				}
				else if(Flag==2)
				{ 
					Erase(x,y,true);
					
					Last_X=x;
					Last_Y=y;
				}
				else
				{
				}
			}

			if(RightisPress)
			{
				// Moves the bitmap by the mouse movement since the last event.
				this.StartX+=(e.X-RightLastX);
				this.StartY+=(e.Y-RightLastY);

				RightLastX=e.X;
				RightLastY=e.Y;
			}
			MyRefresh();
		}
		/// <summary>
		/// Two-click state machine on ShapeFlag. With OK true (a click) it either stores the anchor
		/// in bitmap coordinates or draws the final shape and resets. With OK false (a paint) it
		/// only previews: the anchor is converted to screen coordinates here, while cx and cy
		/// arrive already converted. The parameter g hides the field of the same name.
		/// </summary>
		private void DrawShape(bool OK,Graphics g,int cx,int cy)//cx,cy为相对于图片的坐标点
		{
			int sx,sy;
			if(OK)
			{
				sx=ShapeX1;sy=ShapeY1;
			}
			else
			{
				sx=ShapeX1*FlScale+StartX;
				sy=ShapeY1*FlScale+StartY;
			}
			
			if(ShapeType==E_ShapeType.Line)
			{
				if(ShapeFlag==0)
				{
					if(OK)
					{
						ShapeFlag=1;
						ShapeX1=cx;
						ShapeY1=cy;
					}
				}
				else
				{
					if(OK)
					{
						ShapeFlag=0;
					}
					
					g.DrawLine(DrawPen,sx,sy,cx,cy);
				}
			}
			else if(ShapeType==E_ShapeType.Rectangle)
			{
				if(ShapeFlag==0)
				{
					if(OK)
					{
						ShapeFlag=1;
						ShapeX1=cx;
						ShapeY1=cy;
					}
				}
				else
				{
					if(OK)
					{
						ShapeFlag=0;
					}

					// Takes left and top from the smaller coordinates and keeps the sizes
					// non-negative, so dragging up or left still frames both points.
					int left,top,width,height;

					if(cx<sx)
					{
						width=sx-cx;
						left=cx;
					}
					else
					{
						width=cx-sx;
						left=sx;
					}

					if(cy<sy)
					{
						height=sy-cy;
						top=cy;
					}
					else
					{
						height=cy-sy;
						top=sy;
					}
					g.DrawRectangle(DrawPen,
						left,top,width,height);
				}
			}
			else if(ShapeType==E_ShapeType.Circle)
			{
				if(ShapeFlag==0)
				{
					if(OK)
					{
						ShapeFlag=1;
						ShapeX1=cx;
						ShapeY1=cy;
					}
				}
				else
				{
					if(OK)
					{
						ShapeFlag=0;
					}
					// The ellipse's bounding box runs from the anchor to the current point.
					g.DrawEllipse(DrawPen,
						sx,sy,
						cx-sx,cy-sy
						);
				}
			}
			else if(ShapeType==E_ShapeType.Arc)
			{
				if(ShapeFlag==0)
				{
					if(OK)
					{
						ShapeFlag=1;
						ShapeX1=cx;
						ShapeY1=cy;
					}
				}
				else
				{
					if(OK)
					{
						ShapeFlag=0;
					}
					// Draws a quarter arc from 0 to 90 degrees inside the box; any exception from
					// DrawArc is dropped.
					try
					{
						g.DrawArc(DrawPen,
							sx,sy,
							cx-sx,cy-sy,
							0,
							90
							);
					}
					catch
					{}
				}
			}
		}

		/// <summary>
		/// Breadth-first flood fill from the seed, using PointSet as the queue, CIndex as its head
		/// and Length as its tail. Each pixel is painted and marked before it is queued, so it
		/// enters the queue at most once, and the loop ends when the head reaches the tail.
		/// </summary>
		private void TrimBack(int cx,int cy)
		{
			CIndex=0;
			Length=0;

			MaskBitmap=new Bitmap(BWidth,BHeight);
			MaskPoint(cx,cy);

			PointSet[Length]=new Point(cx,cy);
			Length++;

			while(true)
			{
				int x,y;
				x=PointSet[CIndex].X;
				y=PointSet[CIndex].Y;
				CIndex++;
				
				if(x-1>=0)
				{AddPoint(x-1,y);}
				if(x+1<BWidth)
				{AddPoint(x+1,y);}
				if(y-1>=0)
				{AddPoint(x,y-1);}
				if(y+1<BHeight)
				{AddPoint(x,y+1);}

				if(CIndex==Length)
				{break;}//搜索结束
				else
				{continue;}//继续搜索
			}
		}

		private void AddPoint(int x,int y)
		{
			// Skips pixels already visited and pixels outside the tolerance of cc.
			if(isDeal(x,y) || !isSame(x,y))
			{return;}
			else
			{
				MaskPoint(x,y);
				PointSet[Length]=new Point(x,y);
				Length++;
			}
		}
		//点是否处理过
		private bool isDeal(int x,int y)
		{
			return MaskBitmap.GetPixel(x,y).A!=0;
		}
		//判断两种颜色是否匹配
		private bool isSame(int x,int y)
		{
			Color c2=BackBitmap.GetPixel(x,y);
			// A pixel with alpha 0 never matches one with non-zero alpha, whatever RC_H is;
			// otherwise each of R, G and B must lie within RC_H.
			if(c2.A!=0 && this.cc.A==0 || c2.A==0 && cc.A!=0)
			{
				return false;
			}
			else
			{			
				int Math_R,Math_G,Math_B;
				Math_R=Math.Abs(c2.R-this.cc.R);
				Math_G=Math.Abs(c2.G-this.cc.G);
				Math_B=Math.Abs(c2.B-this.cc.B);

				if(Math_R<=this.RC_H && Math_G<=this.RC_H && Math_B<=RC_H)
				{
					return true;
				}
				else
					return false;
			}
		}
		//标记一个点
		private void MaskPoint(int x,int y)
		{
			// Painting happens here, during the search, so the fill colour lands in BackBitmap as
			// each pixel is found.
			BackBitmap.SetPixel(x,y,PenColor);
			MaskBitmap.SetPixel(x,y,Color.Red);
		}
		/// <summary>
		/// Stamps one brush dab at the cell; Er true stamps transparency.
		/// </summary>
		private void Erase(int cx,int cy,bool Er)
		{
			Brush tBrush;Pen tPen;
			if(Er)
			{
				tBrush=Brushes.Transparent;
				tPen=Pens.Transparent;
			}
			else
			{
				tBrush=DrawBrush;
				tPen=DrawPen;
			}

			
			if(tPen.Color==Color.Transparent)//如果是橡皮擦
			{
				// SourceCopy writes the transparent colour as it is, whereas blending it would
				// leave the pixel unchanged.
				g.CompositingMode=System.Drawing.Drawing2D.CompositingMode.SourceCopy;
			}
			else
			{
				g.CompositingMode=System.Drawing.Drawing2D.CompositingMode.SourceOver;
			}

			//横涂
			if(isRoundPen)
			{
				// Round dab: with PenW 4 and cx 10, the ellipse box spans x 7 to 12.
				g.FillEllipse(tBrush,
					cx-PenW/2-1,
					cy-PenW/2-1,
					PenW+1,
					PenW+1
					);
			}
			else
			{
				// Square dab: with PenW 4 and cx 10, it spans x 8 to 12.
				g.FillRectangle(tBrush,
					cx-PenW/2,
					cy-PenW/2,
					PenW,
					PenW
					);
			}

			//连线
			if(AutoLine)
			{
				// Joins the dab to the previous point so that fast drags leave no gaps.
				g.DrawLine(tPen,cx,cy,Last_X,Last_Y);	
			}
		}
	}
}
