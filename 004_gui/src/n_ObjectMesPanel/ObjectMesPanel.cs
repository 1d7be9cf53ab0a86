using System;
using System.Drawing;
using n_GUIset;
using n_MyObject;
using n_Language;
using n_MainSystemData;
using System.Drawing.Drawing2D;


namespace n_ObjectMesPanel {
	/// <summary>
	/// MesPanel 的摘要说明。
	/// </summary>
	public class ObjectMesPanel {
		const int MaxWidth=300;

		/// <summary>
		/// 中心坐标
		/// </summary>
		int MidX;
		int MidY;

		/// <summary>
		/// 目标对象
		/// </summary>
		public MyObject TargetIns;

		/// <summary>
		/// 可见
		/// </summary>
		public bool Visible;

		/// <summary>
		/// 任意点击可以隐藏
		/// </summary>
		public bool AnyClickHide;

		/// <summary>
		/// 宽度高度
		/// </summary>
		int Width;
		int Height;

		/// <summary>
		/// 讯息
		/// </summary>
		public string Mes;

		/// <summary>
		/// 警告级别
		/// </summary>
		public int WarningLeavel;

		/// <summary>
		/// //笔触
		/// </summary>
		Brush b1;
		Brush b2;
		Brush b3;

		/// <summary>
		/// //画笔
		/// </summary>
		Pen p1;
		Pen p2;
		Pen p3;

		/// <summary>
		/// 节点列表中的一个节点
		/// </summary>
		int Index;

		/// <summary>
		/// Width/Height start at 250x100, but Draw overwrites them with the measured text size.
		/// </summary>
		public ObjectMesPanel(int i) {
			//索引
			Index=i;

			//设定为不可见
			Visible=false;

			//目标为空
			TargetIns=null;

			//任意点击可以隐藏
			AnyClickHide=false;

			//宽度
			Width=250;
			Height=100;

			//讯息
			Mes="";

			//警告等级
			WarningLeavel=0;

			//笔触
			if(SystemData.isBlack) {
				b1=new SolidBrush(Color.WhiteSmoke);
				b2=new SolidBrush(Color.WhiteSmoke);
				b3=new SolidBrush(Color.WhiteSmoke);

				//画笔
				p1=new Pen(Color.Green,1);
				p2=new Pen(Color.DarkGoldenrod,1);
				p3=new Pen(Color.OrangeRed,1);
			} else {
				b1=new SolidBrush(Color.FromArgb(192,226,192));
				b2=new SolidBrush(Color.FromArgb(221,221,155));
				b3=new SolidBrush(Color.FromArgb(236,192,189));

				//画笔
				p1=new Pen(Color.Black,1);
				p2=new Pen(Color.Black,1);
				p3=new Pen(Color.Black,1);
			}
		}

		/// <summary>
		/// 鼠标按下事件
		/// </summary>
		/// <param name="mX"></param>
		/// <param name="mY"></param>
		public bool MouseDown(int mX,int mY) {
			//判断可视
			Visible=false;
			if(!Visible) return false;

			//如果当前坐标不在按钮上的话，则什么都不做
			if(mX>=MidX-Width/2 && mX<=MidX+Width/2 && mY>=MidY-Height/2 && mY<=MidY+Height/2) {
				//设定为不可见
				Visible=false;

				//表明处理了信息
				return true;
			}

			//表明未处理信息
			return false;
		}

		/// <summary>
		/// 绘制
		/// </summary>
		/// <param name="g"></param>
		public void Draw(Graphics g) {
			//判断可视
			if(!Visible) {
				return;
			}

			//显示的信息
			string s=Language.MesLevel1+WarningLeavel+Language.MesLevel2+Mes;

			//得到字符串的尺寸
			n_SG.SG.MString.MeasureSize(s,GUIset.ExpFont.Size,MaxWidth,ref Width,ref Height);

			//得到边框的尺寸
			int WidthB=Width+10;
			// This adds 5 px padding on each side, matching the text origin at LX+5, TY+5.
			int HeightB=Height+10;

			//尺寸
			MidX=TargetIns.SX+TargetIns.Width+20+WidthB/2;
			MidY=TargetIns.MidY;

			//计算坐标
			int aMidX=MidX;
			int aMidY=MidY;

			//得到左顶点
			int LX=MidX-WidthB/2;
			int TY=MidY-HeightB/2;

			//计算多边形
			Point[] Ps=new Point[7];
			// Ps[0] is an arrow tip 20 px left of the box, pointing at the target. Ps[1] and Ps[6]
			// form its base on the left edge, 20 px above and below the middle.
			Ps[0]=new Point(LX-20,TY+HeightB/2);
			Ps[1]=new Point(LX,TY+HeightB/2+20);
			Ps[2]=new Point(LX,TY+HeightB);
			Ps[3]=new Point(LX+WidthB,TY+HeightB);
			Ps[4]=new Point(LX+WidthB,TY);
			Ps[5]=new Point(LX,TY);
			Ps[6]=new Point(LX,TY+HeightB/2-20);

			//默认其他
			Pen pp=null;
			Brush bb=null;
			if(WarningLeavel==1) {
				bb=b1;
				pp=p1;
			}
			if(WarningLeavel==2) {
				bb=b2;
				pp=p2;
			}
			if(WarningLeavel==3) {
				bb=b3;
				pp=p3;
			}

			//绘制边框
			g.FillClosedCurve(bb,Ps,FillMode.Winding,0);
			g.DrawClosedCurve(pp,Ps,0,FillMode.Winding);

			//绘制字符串
			if(SystemData.isBlack) {
				// In the dark theme the text is drawn in the level's pen colour.
				n_SG.SG.MString.DrawAtRectangle(s,pp.Color,GUIset.ExpFont.Size,LX+5,TY+5,Width,Height);
			} else {
				n_SG.SG.MString.DrawAtRectangle(s,Color.Black,GUIset.ExpFont.Size,LX+5-1,TY+5+3,Width,Height);
			}

		}
	}
}
