/*
 * Shows a floating detail panel for a module library entry: a rounded box holding a MyObjectList
 * of modules, joined to the hovered tree item by a filled four-sided connector, plus an info
 * column describing whichever module in that list is under the mouse. Init sets defaults and
 * brushes, and RefreshEage must run once myModuleList is assigned so that the bounds used by hit
 * testing and drawing match the list. UserMouseMove rebuilds the connector on each call, decides
 * whether the pointer is over the panel, and clears the selection otherwise. Draw then paints the
 * box, connector and list, and calls DrawExtendMesImage when the list reports a hovered object.
 * Coordinates are layered: list-local, offset by SX/SY into panel-local, then offset by
 * MyModuleLibPanel.SX/SY or Draw's start point.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using n_MyObjectList;
using n_GUIset;
using n_MainSystemData;
using n_GUIcoder;
using n_MesPanel;

namespace n_ModuleLibPanel
{
	public static class ModuleDetail
	{
		public static bool ShowDetail;
		public static float SX,SY;
		/// <summary>
		/// Bounds of myModuleList in list-local coordinates, padded by RefreshEage; they stay zero
		/// until it runs.
		/// </summary>
		static float MinX=0,MaxX=0,MinY=0,MaxY=0;
		public static float Width,Height;
		/// <summary>
		/// Top and bottom anchor points of the connector on the tree side, in panel-local
		/// coordinates; nothing in this class sets them.
		/// </summary>
		public static int HTopX,HTopY,HBottomX,HBottomY;
		public static bool isMouseOn;
		public static MyObjectList myModuleList;
		public static MyObjectList[] myModuleListSet;
		static Brush ModuleMesBackBrush;//扩展栏背景笔刷
		public static Brush BackPanelBrush;//显示面板背景画笔
		/// <summary>
		/// Connector polygon, already offset by MyModuleLibPanel.SX/SY. Draw fills it only when it
		/// is non-null.
		/// </summary>
		static GraphicsPath TrigPath;
		public static Pen AreaPen;//背景边框画笔
		/// <summary>
		/// Remembers which object ModuleImageList was loaded for, so images are read from disk only
		/// when the hovered object changes.
		/// </summary>
		static n_MyObject.MyObject LastMouseOnObject;
		static Image[] ModuleImageList;
		
		public static void Init()
		{
			ShowDetail = false;
			ModuleDetail.SX = 20;
			ModuleDetail.SY = 100;
			ModuleDetail.MinX = 0;
			ModuleDetail.MaxX = 0;
			ModuleDetail.MinY = 0;
			ModuleDetail.MaxY = 0;
			ModuleDetail.isMouseOn = false;
			ModuleDetail.myModuleListSet = new MyObjectList[100];
			ModuleDetail.myModuleList = null;
			ModuleDetail.TrigPath = null;
			ModuleDetail.ModuleMesBackBrush = new SolidBrush(Color.FromArgb(240,255,255,255));
			// Fully transparent 16 px pen, so the outline drawn around the box is invisible.
			ModuleDetail.AreaPen = new Pen(Color.FromArgb(0,0,0,0),16f);
			if(SystemData.isBlack)
			{
				ModuleDetail.BackPanelBrush = new SolidBrush(Color.FromArgb(50,65,80));
			}
			else
			{
				ModuleDetail.BackPanelBrush = new SolidBrush(Color.FromArgb(255,255,255));
			}
		}
		
		public static void RefreshEage()
		{
			// Example: a list spanning 0..200 by 0..100 gives MinX -20, MaxX 280, MinY -40 and
			// MaxY 140, so Width is 300 and Height is 180.
			n_Shape.Shape.GetArea(null,ModuleDetail.myModuleList,ref MinX,ref MinY,ref MaxX,ref MaxY);
			MinX-=20;
			MaxX+=80;
			MinY-=40;
			MaxY+=40;
			ModuleDetail.Width = MaxX-MinX;
			ModuleDetail.Height = MaxY-MinY;
		}
		
		public static void UserMouseMove(int mX,int mY)
		{
			//measure mouse range
			if(ModuleDetail.myModuleList==null)//if no module select ,return
			{
				return;
			}
			// The connector reaches 60 px above and below the anchors but is clamped to the box's
			// vertical extent. For example, with HTopY 50, SY 100 and MinY -40, the value 50-60 =
			// -10 is raised to 60.
			float MyminY=HTopY-60;
			if(MyminY<ModuleDetail.SY+MinY)
			{
				MyminY = ModuleDetail.SY+MinY;
			}
			float MymaxY=HBottomY+60;
			if(MymaxY>ModuleDetail.SY+MaxY)
			{
				MymaxY = ModuleDetail.SY+MaxY;
			}
			PointF P1 = new PointF(MyModuleLibPanel.SX + ModuleDetail.HTopX, MyModuleLibPanel.SY + ModuleDetail.HTopY);
			PointF P2 = new PointF(MyModuleLibPanel.SX + ModuleDetail.HBottomX,MyModuleLibPanel.SY + ModuleDetail.HBottomY);
			// P3 and P4 sit on the box's left edge. The order P1,P3,P4,P2 keeps the quadrilateral
			// from crossing itself.
			PointF P3 = new PointF(MyModuleLibPanel.SX + ModuleDetail.SX + MinX + 1, MyModuleLibPanel.SY + MyminY);
			PointF P4 = new PointF(MyModuleLibPanel.SX + ModuleDetail.SX + MinX + 1, MyModuleLibPanel.SY + MymaxY);//必须+1
			PointF[] DrawPoints = {P1,P3,P4,P2};
			ModuleDetail.TrigPath = new GraphicsPath();
			ModuleDetail.TrigPath.Reset();
			TrigPath.AddPolygon(DrawPoints);
			Region dr = new Region();
			dr.MakeEmpty();
			dr.Union(TrigPath);
			// The polygon was built with the MyModuleLibPanel offset, so the mouse point is
			// shifted the same way. The box test compares panel-local coordinates directly.
			if(dr.IsVisible(MyModuleLibPanel.SX + mX,MyModuleLibPanel.SY + mY)||(mX >= ModuleDetail.SX + MinX && mX <= ModuleDetail.SX + MaxX && mY >= ModuleDetail.SY + MinY && mY <= ModuleDetail.SY + MaxY))
			{
				ModuleDetail.isMouseOn = true;
				ModuleDetail.ShowDetail = true;
			}
			else
			{
				// While SystemData.ModuleLibClick is true, the panel and hover state stay as they
				// are even when the pointer leaves.
				if(SystemData.ModuleLibClick==false)
				{
					ModuleDetail.isMouseOn = false;
					if (ModuleTree.CurrentItemView != null) {
						ModuleTree.CurrentItemView.isMouseOn=false;
						ModuleTree.CurrentItemView=null;
					}
					ModuleDetail.myModuleList=null;
					ModuleDetail.ShowDetail = false;
				}
			}
			//user mouse move
			if(ModuleDetail.isMouseOn)//模块在鼠标下
			{
				// Converts to list-local coordinates by removing the panel offset SX/SY.
				myModuleList.UserMouseMove((int)(mX-ModuleDetail.SX), (int)(mY-ModuleDetail.SY));
			}
		}

		public static void Draw(Graphics g,float StartX,float StartY)
		{
			if(ModuleDetail.ShowDetail)
			{
				// The box uses the same padded bounds as the hit test. Drawing the outline before
				// the fill lets the fill cover the pen's inner half.
				GraphicsPath gp = n_Shape.Shape.CreateRoundedRectanglePath(new RectangleF(StartX+ModuleDetail.SX + MinX,StartY+ModuleDetail.SY + MinY,MaxX-MinX,MaxY-MinY));
				g.DrawPath(ModuleDetail.AreaPen,gp);
				g.FillPath(ModuleDetail.BackPanelBrush,gp);
				if(TrigPath!=null)
				{
					g.FillPath(ModuleDetail.BackPanelBrush,TrigPath);
				}
				// Translating lets the list draw in its own coordinates. Restoring keeps the
				// offset from leaking into later drawing.
				GraphicsState gs = g.Save();
				g.TranslateTransform(StartX+ModuleDetail.SX,StartY+ModuleDetail.SY);
				ModuleDetail.myModuleList.DrawImage(g);
				g.Restore(gs);
				if(ModuleDetail.myModuleList.MouseOnObject!=null)//鼠标上的
				{
					DrawExtendMesImage(g,StartX + ModuleDetail.SX,StartY + ModuleDetail.SY);
				}
			}
		}
		
		public static void DrawExtendMes(Graphics g,float StartX,float StartY)
		{
			// This variant places the description under the hovered module, spanning from the
			// tree's right edge across CGPanel. It assumes MouseOnObject is non-null.
			n_MyObject.MyObject mo = ModuleDetail.myModuleList.MouseOnObject;
			ModuleMessage mm = null;
			//draw hilight
			float hX = StartX + mo.SX - 4;
			float hY = StartY + mo.SY - 4;
			int hWidth = mo.Width - 1 + 8;
			int hHeight = mo.Height - 1 + 8;
			g.DrawRectangle(GUIset.组件高亮边框_Pen1,hX,hY,hWidth,hHeight);//高亮选择
			//get moduleMessage
			if(mo is n_HardModule.HardModule)
			{
				n_HardModule.HardModule mm1 = (n_HardModule.HardModule)mo;
				// GetLIndex selects which entry of mm describes the object. If the object is
				// neither type, mm stays null and only the highlight is drawn.
				int MesIndex = mm1.GetLIndex();
				mm = mm1.mm[MesIndex];
			}
			if(mo is n_UIModule.UIModule)
			{
				n_UIModule.UIModule um = (n_UIModule.UIModule)mo;
				int MesIndex = um.GetLIndex();
				mm = um.mm[MesIndex];
			}
			//下面绘制模块文档
			if(mm==null)
			{
				return;
			}
			float MesY = StartY + mo.SY + mo.Height;
			
			int MesWidth = G.CGPanel.Width-ModuleTree.Width-10;
			int MesX = ModuleTree.Width;//extend with last module/tree
			float MesYo = MesY + 20;//原始位置 
			
			//std
			int MesDis1 = 10;
			int MesHeadX1 = MesDis1 + 10;
			int MesHeadX2 = MesDis1 + 40;
			
			int MesDis2 = 10;
			int MesHeadY1 =  MesDis2 + 10;
			int MesHeadY2 = MesDis2 + 40;
			
			// The back panel height comes from SearchHeight, while the text below is measured
			// separately and may not match it.
			int Height1 = n_DescriptionForm.DescriptionForm.SearchHeight(mm,MesWidth);
			RectangleF rf = new RectangleF(MesX,MesYo,MesWidth,Height1);
			GraphicsPath gp = n_Shape.Shape.CreateRoundedRectanglePath(rf);
			
			g.FillPath(ModuleMesBackBrush,gp);//draw back panel
			MesYo += 5;
			
			g.DrawString(mm.UserName + ":",MesPanel.extendHeadFont,Brushes.DarkOrange,MesX+MesHeadX1,MesYo);
			MesYo += 20;
			
			// Measuring with a width limit gives the wrapped height, and the cursor moves down by
			// exactly that height.
			SizeF sf = GUIset.mg.MeasureString(mm.ModuleMes,MesPanel.extendFont,MesWidth-MesHeadX2);//计算高度
			RectangleF rf1 = new RectangleF(MesX+MesHeadX2,MesYo,sf.Width,sf.Height);//小缩进区域
			g.DrawString(mm.ModuleMes,MesPanel.extendFont,Brushes.DimGray,rf1);
			MesYo += (int)(sf.Height);//sf 覆盖
			
			for(int i=0;i<mm.MemberMesList.Length;i++)
			{
				// Entries whose name starts with "OS_" are skipped and take no space.
				if(mm.MemberMesList[i].UserName.StartsWith("OS_"))//首字母os认为是帮助信息
				{
					continue;
				}
				MesYo += 5;
				
				g.DrawString(mm.MemberMesList[i].UserName + ":",MesPanel.extendHeadFont,Brushes.SlateBlue,MesX+MesHeadY1,MesYo);
				MesYo += 20;
				
				SizeF sf2 = GUIset.mg.MeasureString(mm.MemberMesList[i].Mes,MesPanel.extendFont,MesWidth-MesHeadY2);//计算高度
				RectangleF rf2 = new RectangleF(MesX+MesHeadY2,MesYo,sf2.Width,sf2.Height);//小缩进区域
				g.DrawString(mm.MemberMesList[i].Mes,MesPanel.extendFont,Brushes.DimGray,rf2);//计算宽
				MesYo += (int)(sf2.Height);//sf2 覆盖
			}
		}
		
		/// <summary>
		/// This variant draws a fixed 340 px column against CGPanel's right edge at full panel
		/// height, with the module's images above its description.
		/// </summary>
		public static void DrawExtendMesImage(Graphics g,float StartX,float StartY)
		{
			n_MyObject.MyObject mo = ModuleDetail.myModuleList.MouseOnObject;
			ModuleMessage mm = null;
			//draw hilight
			float hX = StartX + mo.SX - 4;
			float hY = StartY + mo.SY - 4;
			int hWidth = mo.Width - 1 + 8;
			int hHeight = mo.Height - 1 + 8;
			g.DrawRectangle(GUIset.组件高亮边框_Pen1,hX,hY,hWidth,hHeight);//高亮选择
			//get moduleMessage
			if(mo is n_HardModule.HardModule)
			{
				n_HardModule.HardModule mm1 = (n_HardModule.HardModule)mo;
				int MesIndex = mm1.GetLIndex();
				mm = mm1.mm[MesIndex];
			}
			if(mo is n_UIModule.UIModule)
			{
				n_UIModule.UIModule um = (n_UIModule.UIModule)mo;
				int MesIndex = um.GetLIndex();
				mm = um.mm[MesIndex];
			}
			//下面绘制模块文档
			if(mm==null)
			{
				return;
			}
			float MesY = StartY + mo.SY + mo.Height;
			int MesWidth = 340;
			int MesX = G.CGPanel.Width-MesWidth;//关键
			int MesYo = 0;//原始位置  
			
			int MesDis1 = 2;
			int MesHeadX1 = MesDis1 + 10;
			int MesHeadX2 = MesDis1 + 40;
			
			int MesDis2 = 2;
			int MesHeadY1 =  MesDis2 + 10;
			int MesHeadY2 = MesDis2 + 40;
			
			int Height1 = n_DescriptionForm.DescriptionForm.SearchHeight(mm,MesWidth);
			// The computed height is replaced, so the column always fills the panel.
			Height1 = G.CGPanel.Height;//高度充满
			Rectangle rf = new Rectangle(MesX,MesYo,MesWidth,Height1);
			g.FillRectangle(ModuleMesBackBrush,rf);//draw back panel
			g.DrawLine(Pens.CornflowerBlue,MesX,MesYo,MesX,Height1);
			// Text and images start 100 px below the top of the column.
			MesYo += 100;//canvas panel
			
			if(!(LastMouseOnObject==mo))//改变显示图片
			{
				LastMouseOnObject = mo;
				// ModuleImageList holds comma-separated names appended to BasePath, and an empty
				// string loads no images. The cast throws if the hovered object is not a
				// MyFileObject.
				string IList = ((n_MyFileObject.MyFileObject)mo).ModuleImageList;
				ModuleImageList = null;
				if(IList!="")
				{
					string[] sl = IList.Split(',');
					ModuleImageList = new Image[sl.Length];
					for(int i=0;i<sl.Length;i++)
					{
						ModuleImageList[i] = Image.FromFile(((n_MyFileObject.MyFileObject)mo).BasePath + sl[i]);
					}
				}
			}//end if -------------------------------
			
			if(ModuleImageList!=null)
			{
				for(int i=0;i<ModuleImageList.Length;i++)
				{
					// 以下实现图片
					int w = ModuleImageList[i].Width;
					int h = ModuleImageList[i].Height;
					// Wide images are scaled to 4 px less than the column width while keeping
					// their aspect ratio. Example: 600x300 becomes w = 336 and h = 300*336/600 =
					// 168, using integer division.
					if(w>(MesWidth-4))
					{
						w = MesWidth-4;
						h = ModuleImageList[i].Height*w/ModuleImageList[i].Width;
					}
					// Each image is centred horizontally and stacked below the previous one.
					g.DrawImage(ModuleImageList[i],MesX + (MesWidth-w)/2,MesYo,w,h);
					MesYo += h;
				}
			}//end if
			
			g.DrawString(mm.UserName + ":",MesPanel.extendHeadFont,Brushes.DarkOrange,MesX+MesHeadX1,MesYo);
			MesYo += 20;
			
			SizeF sf = GUIset.mg.MeasureString(mm.ModuleMes,MesPanel.extendFont,MesWidth-MesHeadX2);//计算高度
			RectangleF rf1 = new RectangleF(MesX+MesHeadX2,MesYo,sf.Width,sf.Height);//小缩进区域
			g.DrawString(mm.ModuleMes,MesPanel.extendFont,Brushes.DimGray,rf1);
			MesYo += (int)(sf.Height);//sf 覆盖
			
			// Same layout as DrawExtendMes, but with a 2 px margin and integer advances.
			for(int i=0;i<mm.MemberMesList.Length;i++)
			{
				if(mm.MemberMesList[i].UserName.StartsWith("OS_"))//首字母os认为是帮助信息
				{
					continue;
				}
				MesYo += 5;
				
				g.DrawString(mm.MemberMesList[i].UserName + ":",MesPanel.extendHeadFont,Brushes.SlateBlue,MesX+MesHeadY1,MesYo);
				MesYo += 20;
				
				SizeF sf2 = GUIset.mg.MeasureString(mm.MemberMesList[i].Mes,MesPanel.extendFont,MesWidth-MesHeadY2);//计算高度
				RectangleF rf2 = new RectangleF(MesX+MesHeadY2,MesYo,sf2.Width,sf2.Height);//小缩进区域
				g.DrawString(mm.MemberMesList[i].Mes,MesPanel.extendFont,Brushes.DimGray,rf2);//计算宽
				MesYo += (int)(sf2.Height);//sf2 覆盖
			}
		}
	}
}
