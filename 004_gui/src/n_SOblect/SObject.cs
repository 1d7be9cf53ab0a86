/*
 * Base for objects placed on the simulation panel. It holds each object's centre position, size,
 * two rotations (Angle about the centre and imgAngle about the box centre) and depth Z, and keeps
 * a set of world-space corners (BX/BY) and their bounding box (rX, rY, rWidth, rHeight) in step
 * with them. Assigning myX, myY or Angle first stores the new value, then tests it against dark
 * opaque pixels of SimPanel.Back and against other sprites in the Z-ordered linked list between
 * SimPanel.O_Start and O_End. On a hit it restores the old value and ORs bits into Event. MidX,
 * MidY, SX and SY hold back writes made while SimPanel.Drawing is set, and NeedRefresh applies
 * them later and also switches collision testing on. The remaining helpers convert points between
 * camera, world and object frames for drawing and mouse handling.
 */
using System;
using System.Drawing;
using n_SimPanel;
using n_RA;

namespace n_SOblect
{
  /// <summary>
  /// Subclasses supply stepping, drawing and mouse handling through the abstract members, while
  /// everything here reads shared SimPanel state, so all instances see the same camera, background
  /// bitmap and object list.
  /// </summary>
  public abstract class SObject
	{
		#region 变量区
		public const int Addr_Systid=11;
		public const int Addr_Event=14;
		public const int Addr_EventIndex=15;
		protected const float RolWidth=20;
		public int Index;
		//通用变量
		public n_HardModule.HardModule Owner;//本实体所属的硬件模块
		//链表自变量
		public SObject O_Pre,O_Next;//链表指针
		//触发事件变量
		public float ForceX;//这个变量写入目标物体所受到的X方向的外力
		public float ForceY;//这个变量写入目标物体所受到的Y方向的外力
		public float v_Z;
		/// <summary>
		/// Bits ORed by the coordinate setters: 1 is a background hit, 2/4 and 8/16 a background
		/// hit while Y or X got smaller/not smaller, 32 a sprite hit (also set on the other
		/// object), and 64/128 and 256/512 the same split for Y and X sprite hits; the constructor
		/// and Reset clear it.
		/// </summary>
		public int Event;//这个变量用于标识本物体发生了什么事件（如碰撞事件）
		private float v_imgAngle;//图片本身的角度，相当于这个图片放在它自身的平面上再转动一个角度以后看到的结果
		public bool test;
		//碰撞检测变量
		protected int NotHitIndex;
		public bool IgnXY;
		private float v_RolX,v_RolY;
		/// <summary>
		/// Pending-write pair: a coordinate written while SimPanel.Drawing is set lands in
		/// ttmyX/ttmyY with this flag raised, and NeedRefresh replays it later.
		/// </summary>
		private bool ttXNeedRefresh;
		private float ttmyX;
		protected float AX1,AY1;//A为碰撞检测点，计算方法为：将点坐标系的坐标数据按正A角度转换成所在窗体所用的坐标系坐标数据
		protected float AX2,AY2;//TvT虽然看起来似乎写一个子类来做表面点会方便一些，不知道为什么，
		protected float AX3,AY3;//TvT当我做出这个决定的时候总有种不开森的感觉，总之还是算啦TvT
		protected float AX4,AY4;
		/// <summary>
		/// The B corners are set by RefreshLoc and shifted by RefreshX/RefreshY, and rX, rY,
		/// rWidth, rHeight are their axis-aligned bounds.
		/// </summary>
		protected float BX1,BY1;//B是碰撞矩阵，是通过A计算出来的。
		protected float BX2,BY2;
		protected float BX3,BY3;
		protected float BX4,BY4;
		public RectangleF rrr;
		public float rX,rY;
		public float rWidth,rHeight;
		/// <summary>
		/// Reset to 0 before each sprite pair test and set to 1 once the coarse bounding-box test
		/// passes.
		/// </summary>
		protected int HitType;
		protected float v_myX; //物体的中心X坐标
		protected bool XExistHit;
		protected bool YExistHit;
		private bool ttYNeedRefresh;
		private float ttmyY;
		protected float v_myY; //物体的中心Y坐标
		public bool EnableHit;
		private bool ttANeedRefresh;
#pragma warning disable 219
		private float ttv_angle=0;
#pragma warning restore 219
		private float v_angle; 
		private float v_Width;
		public float v_Height;
		public float Last_mX;
		public float Last_mY;
		protected bool isMouseOn;
		public bool isMousePress;
		protected bool isRolOn;
		protected bool isRolPress;
		protected bool isRolMoveOn;
		protected bool isRolMovePress;
		protected bool isImgRolOn;
		protected bool isImgRolPress;
		protected bool MouseNear;
		//处理变量
		public bool Selected;
		/// <summary>
		/// Shared by all instances and null until SOblectInit runs.
		/// </summary>
		protected static Pen SelectPen;
		public bool NotDraw;//处理说明：此变量影响是否构建图形数据，如果构建图形数据则输出物品图片
		public bool IgnoreHit;//处理说明：此变量影响正在处理的物品的碰撞检测功能
		public bool isXunJi;
		public bool isMotor;
		public bool SwapPin;
		public int StartPower;
		public int SpeedDown;
		public int inertia;
		public bool Visible;
		public bool isHit;
		public bool NeedRedraw;
		#endregion //变量区
		#region 属性区
		//处理属性
		public float Z
		{
			get{return v_Z;}
			// Changing Z re-sorts this node in the object list; an exception from that is appended
			// to SimPanel.DebugMes instead of being thrown, with v_Z already updated.
			set
			{
				v_Z=value;
				try
				{
					RefreshZ();
				}
				catch(Exception xe)
				{
					SimPanel.DebugMes+=xe.ToString();
				}
			}
		}
		public float imgAngle
		{
			get{return v_imgAngle;}
			set
			{
				v_imgAngle=value;
				// Rotating the image changes the corner set, so B and the bounds are rebuilt from
				// scratch.
				RefreshLoc();
			}
		}
		public float myX
		{
			get{return v_myX;}
			set
			{
				float old_v_myX=v_myX;
				// The new value is stored before testing because HitBack and HitSprite read the
				// current position; on a hit it is put back.
				v_myX=value;
				if(IgnoreHit || IgnXY)//如果关闭了碰撞检测或者关闭了坐标赋值碰撞检测
				{
					XExistHit=false;
					RefreshX(v_myX-old_v_myX);
				}
				else//启动了赋值碰撞检测
				{
					SObject tS=null;
					if(HitBack())//检测与背景的碰撞
					{//发生了碰撞
						Event|=1; //置发生碰撞标志位
						// Direction bit: 8 for a smaller X, 16 otherwise, including a write of the
						// same value.
						if(value<old_v_myX){Event|=8;}
						else{Event|=16;}

						// On a hit RefreshX is skipped, so B and the bounds stay at the old
						// position.
						v_myX=old_v_myX;
						ForceX=0;
						XExistHit=true;
					}
					else if((tS=HitSprite())!=null)//检测与物体的碰撞
					{//发生了碰撞
						Event|=32;
						// The other object gets bit 32 too, but no direction bit.
						tS.Event|=32;//将对方的EventIndex赋成自己的Index
						tS.test=true;
						test=true;
						if(value<old_v_myX){Event|=256;}
						else{Event|=512;}
						v_myX=old_v_myX;
						ForceX=0;
						XExistHit=true;
					}
					else
					{
						XExistHit=false;
						RefreshX(v_myX-old_v_myX);
					}
				}
			}
		}
		public float MidX//中心X坐标的赋值方法,与myX实现一样的功能
		{
			get{return myX;}
			set
			{
				// Outside drawing the write goes through myX under the lock on SimPanel.isDrawing;
				// during drawing only the last value written is kept, for NeedRefresh to apply.
				if(!SimPanel.Drawing)
				{
					lock(SimPanel.isDrawing)//锁住以后就可以:放心修改的XY
					{//完全保证数据完整性的赋值
						this.myX=value;
					}
					ttXNeedRefresh=false;
				}
				else
				{
					this.ttmyX=value;
					ttXNeedRefresh=true;
				}
			}
		}
		public float SX
		{
			// SX is the left edge shifted by RolX: myX 50, Width 100, RolX 0 gives 0, and the
			// setter inverts this as myX = value + Width/2 - RolX.
			get{return myX-Width/2+RolX;}
			set
			{
				if(!SimPanel.Drawing)
				{
					lock(SimPanel.isDrawing)//锁住以后就可以:放心修改的XY
					{//完全保证数据完整性的赋值
						this.myX=value+Width/2-RolX;
					}
					ttXNeedRefresh=false;
				}
				else
				{
					this.ttmyX=value+Width/2-RolX;
					ttXNeedRefresh=true;
				}
			}
		}
		public float RolX
		{
			get{return v_RolX;}
			// Only B and the bounds are recomputed; myX is unchanged, so SX and the box centre
			// move by the same amount.
			set{v_RolX=value;RefreshLoc();}
		}
		public float RolY
		{
			get{return v_RolY;}
			set{v_RolY=value;RefreshLoc();}
		}
		public float myY
		{
			get{return v_myY;}
			set
			{
				float old_v_myY=v_myY;
				v_myY=value;
				if(IgnoreHit || IgnXY)
				{//关碰撞检测
					YExistHit=false;
					RefreshY(v_myY-old_v_myY);
				}
				else
				{//开碰撞检测
					SObject tS=null;
					if(HitBack())
					{//发生了碰撞
						Event|=1;
						// Direction bit: 2 for a smaller Y, 4 for an equal or larger one.
						if(value<old_v_myY){Event|=2;}
						else{Event|=4;}
						v_myY=old_v_myY;
						ForceY=0;
						YExistHit=true;
					}
					else if((tS=HitSprite())!=null)
					{//发生了碰撞
						Event|=32;
						tS.Event|=32;//将对方的EventIndex赋成自己的Index
						tS.test=true;//用于调试的变量
						test=true;//用于调试的变量
						if(value<old_v_myY){Event|=64;}
						else{Event|=128;}
						v_myY=old_v_myY;
						ForceY=0;
						YExistHit=true;
					}
					else
					{
						YExistHit=false;
						RefreshY(v_myY-old_v_myY);
					}
				}
			}
		}
		public float MidY//中身Y坐标也是myY
		{
			get{return myY;}
			set
			{
				if(!SimPanel.Drawing)
				{
					lock(SimPanel.isDrawing)//锁住以后就可以:放心修改的XY
					{//完全保证数据完整性的赋值
						this.myY=value;
					}
					ttYNeedRefresh=false;
				}
				else
				{
					this.ttmyY=value;
					ttYNeedRefresh=true;
				}
			}
		}
		public float SY
		{
		get{return myY-Height/2+RolY;}
		set
		{
			if(!SimPanel.Drawing)
			{
				lock(SimPanel.isDrawing)//锁住以后就可以:放心修改的XY
				{//完全保证数据完整性的赋值
					this.myY=value+Height/2-RolY;
				}
				ttYNeedRefresh=false;
				}
				else
				{
					this.ttmyY=value+Height/2-RolY;
					ttYNeedRefresh=true;
				}
			}
		}
		public float Angle//赋值属性需要把body(实际物体附加着的物体)附加系数计算进去，如果碰撞到就要折返
		{
			get{return v_angle;}
			set
			{
				// Unlike myX and myY, this test ignores IgnoreHit and IgnXY and sets no direction
				// bit; a hit restores the old angle without touching B or the bounds.
				float tAngle=v_angle;
				v_angle=value;
				SObject tS=null;
				if(HitBack())
				{//发生了碰撞
					Event|=1;
					v_angle=tAngle;
				}
				else if((tS=HitSprite())!=null)
				{//发生了碰撞
					Event|=32;
					tS.Event|=32;//将对方的EventIndex赋成自己的Index
					tS.test=true;
					test=true;
					v_angle=tAngle;
				}
				else
				{
					RefreshLoc();
				}
			}
		}
		public float Width
		{
			get{return v_Width;}
			set{v_Width=value;RefreshLoc();}
		}
		public float Height
		{
			get{return v_Height;}
			set{v_Height=value;RefreshLoc();}
		}
		#endregion
		#region 初始化
		/// <summary>
		/// Creates the shared 3-wide orange-red selection pen.
		/// </summary>
		public static void SOblectInit()
		{
			SelectPen=new Pen(Color.OrangeRed,3);
		}
		/// <summary>
		/// Registers itself as the owner's TargetSObject. EnableHit is false throughout, so the
		/// coordinate and angle setters used here never run a collision test and only update B and
		/// the bounds.
		/// </summary>
		public SObject(n_HardModule.HardModule o, int idx)
		{
			Owner=o;
			if(Owner!=null) {Owner.TargetSObject=this;}
			Index=idx;
			O_Pre=null;O_Next=null;
			ForceX=0;ForceY=0;
			RolX=0;RolY=0;
			HitType=0;
			IgnXY=false;
			IgnoreHit=false;
			// Width and Height are still 0 when SX and SY are assigned, so the centre is placed at
			// the origin before the size is applied.
			SX=0;SY=0;Width=100;Height=100;
			EnableHit=false;
			Event=0;
			Visible=true;
			Angle=0;
			imgAngle=0;
			isHit=false;
			test=false;
			ttXNeedRefresh=false;
			ttYNeedRefresh=false;
			ttANeedRefresh=false;
			isMousePress=false;
			isMouseOn=false;
			isRolOn=false;MouseNear=false;
			isImgRolPress=false;isImgRolOn=false;
			//处理部分
			Selected=false;
			SwapPin=false;
			StartPower=5;
			SpeedDown=50;
			inertia=50;
		}
		#endregion
		#region 抽象方法
		public abstract void ResetSimVar();
		public abstract void RunStep(Bitmap Back,float DotNumber,float ix,float iy);
		public abstract void Draw(Graphics g);
		public abstract bool LeftMouseDown(float eX,float eY);
		public abstract void LeftMouseUp(float eX,float eY);
		public abstract bool LeftMouseMove(float eX,float eY,bool MoveAll);
		#endregion
		#region 公用的方法
		/// <summary>
		/// Clears events and sets IgnXY, which turns off collision testing in the myX and myY
		/// setters (not in Angle) until IgnXY is cleared again.
		/// </summary>
		public void Reset()
		{
			Event=0;
			IgnXY=true;
		}
		#endregion
		#region 碰撞检测方法部分
		//-----------------------------------------------------------------------
		//精灵间碰撞检测方法
		//-----------------------------------------------------------------------
		public SObject HitSprite()
		{
			#region 碰撞检测初始化部分
			// In this class only NeedRefresh sets EnableHit, so no sprite test runs before its
			// first call.
			if(!EnableHit){return null;}//初始化尚未成功
			if(SimPanel.O_Start==null){return null;}//物品链表为空
			// O_Start and O_End act as sentinels, and only nodes between them are tested; a null
			// Owner on this object ends the scan at once with null.
			SObject tS=SimPanel.O_Start.O_Next;
			#endregion //碰撞检测初始化部分
			#region 循环碰撞检测部分
			while(tS!=SimPanel.O_End && tS!=null && Owner!=null)
			{
				if(tS.Owner==Owner || tS.IgnoreHit)
				{
					tS=tS.O_Next;continue;
				}
				//此次碰撞检测是为了克服环绕在物体表面的物体与其他物体的不正常的共存关系
				//虽然程序上使用了两个预算：两种指向关系，但是还是感觉到凭喜恶在做这个设置有一点莽撞
				if((tS is n_Sprite.Sprite) && tS!=this)//这里要求必须是精灵物体，背景物体不能碰撞，并且检验这个物体不能是自己
				{
					if((tS.NotHitIndex==Owner.Index) || (NotHitIndex==tS.Owner.Index))//对于已经为碰撞检测专设了绕过变量的物体而言
					{
						//但本检测已经解除了对于Z坐标的限制
						tS=tS.O_Next;
						continue;
					}
					// Objects more than 1 apart in Z pass each other: Z 3 and 4.5 are skipped, Z 3
					// and 4 are tested.
					if(Math.Abs(tS.Z-Z)>1) {tS=tS.O_Next;continue;}//这种障碍物可以超越本物体碰撞
					HitType=0;
					// Each call only checks corners of the first object against the second, so
					// both orders are needed to catch a box lying wholly inside the other.
					if(HitSprite1(this,tS))
					{
						return tS;
					}
					if(HitSprite1(tS,this))
					{
						return tS;
					}
				}
				tS=tS.O_Next;
			}
			#endregion //循环碰撞检测部分
			return null;
		}
		/// <summary>
		/// Coarse test: any corner of o's world bounds inside t's bounds. Fine test: o's four box
		/// corners carried by RolTrans into t's unrotated frame and checked against t's box.
		/// </summary>
		private bool HitSprite1(SObject o,SObject t)//老版本搬运过来的2D碰撞检测代码
		{
			RectangleF tR=new RectangleF(t.rX,t.rY,t.rWidth,t.rHeight);
			if(!(tR.Contains(o.rX,o.rY)||tR.Contains(o.rX+o.rWidth,o.rY) || tR.Contains(o.rX,o.rY+o.rHeight) || tR.Contains(o.rX+o.rWidth,o.rY+o.rHeight)))
			{
				return false;
			}
			HitType=1;
			float TmpX,TmpY;
			RectangleF tR2=new RectangleF(t.SX,t.SY,t.Width,t.Height);
			RolTrans(o,t,o.SX,o.SY,out TmpX,out TmpY);
			if(tR2.Contains(TmpX,TmpY)) {return true;}
			RolTrans(o,t,o.SX+o.Width,o.SY,out TmpX,out TmpY);
			if(tR2.Contains(TmpX,TmpY)) {return true;}
			RolTrans(o,t,o.SX,o.SY+o.Height,out TmpX,out TmpY);
			if(tR2.Contains(TmpX,TmpY)) {return true;}
			RolTrans(o,t,o.SX+o.Width,o.SY+o.Height,out TmpX,out TmpY);
			if(tR2.Contains(TmpX,TmpY)) {return true;}
			return false;
		}
#pragma warning disable 219
		/// <summary>
		/// Same two stages as HitSprite1, but it starts from o's stored world corners BX/BY, so
		/// only the inverse transform into t's frame is needed.
		/// </summary>
		private bool HitSprite0(SObject o,SObject t)//在此方法中因必须能处理方形物体与矩形物体的碰撞
		{
			RectangleF tR=new RectangleF(t.rX,t.rY,t.rWidth,t.rHeight);
			//需要严格比较是否被碰撞，如果碰撞,这里就减少了大量的运算量，进度较快
			if(!(tR.Contains(o.rX,o.rY)||tR.Contains(o.rX+o.rWidth,o.rY) || tR.Contains(o.rX,o.rY+o.rHeight) || tR.Contains(o.rX+o.rWidth,o.rY+o.rHeight)))
			{
				return false;
			}
			HitType=1;
			float TmpX,TmpY;
			RectangleF tR2=new RectangleF(t.SX,t.SY,t.Width,t.Height);
			RolTrans1(t,o.BX1,o.BY1,out TmpX,out TmpY);//计算at的坐标变换的特殊方法
			if(tR2.Contains(TmpX,TmpY)) {return true;}
			RolTrans1(t,o.BX2,o.BY2,out TmpX,out TmpY);
			if(tR2.Contains(TmpX,TmpY)) {return true;}
			RolTrans1(t,o.BX3,o.BY3,out TmpX,out TmpY);
			if(tR2.Contains(TmpX,TmpY)) {return true;}
			RolTrans1(t,o.BX4,o.BY4,out TmpX,out TmpY);
			if(tR2.Contains(TmpX,TmpY)) {return true;}
			return false;
		}
#pragma warning restore 219
		/// <summary>
		/// Probes edge midpoints first, then corners, and stops at the first point over a blocking
		/// pixel.
		/// </summary>
		public bool HitBack()//退出碰撞检测并且认为本物体碰上了背景
		{
			if(!EnableHit) {return false;}
			if(HitBackBit(SX+Width/2,SY)){return true;}//正上方的表面
			if(HitBackBit(SX+Width/2,SY+Height)){return true;}//正下方的表面
			if(HitBackBit(SX,SY+Height/2)){return true;}//左方中间的点
			if(HitBackBit(SX+Width,SY+Height/2)){return true;}//右边中间的点
			if(HitBackBit(SX,SY)){return true;}//左上顶点
			if(HitBackBit(SX,SY+Height)){return true;}//左下顶点
			if(HitBackBit(SX+Width,SY)){return true;}//右上顶点
			if(HitBackBit(SX+Width,SY+Height)){return true;}//右下顶点
			return false;
		}
		/// <summary>
		/// Maps a box point through imgAngle and then Angle into world space, then to a
		/// SimPanel.Back pixel.
		/// </summary>
		private bool HitBackBit(float nx,float ny)//找出这个矩阵点（在函数结果的A矩阵中测定）是否落在了背景上
		{
			//原来的坐标点是以物体的SX与SY为原点的坐标系中的点，但我们已经统一物体的中心坐标系了
			float nnx=0,nny=0;
			//第一步，将坐标原点变换到物体的中心点
			RA.GetRolXY(out nnx,out nny,nx-(SX+Width/2),ny-(SY+Height/2),imgAngle);
			//第二步，坐标系变回原来的框子坐标系
			nnx+=SX+Width/2;
			nny+=SY+Height/2;
			//第三步，将变换后的这个点进行绕物体中心点的旋转变换
			RA.GetRolXY(out nnx,out nny,nnx-MidX,nny-MidY,Angle);
			//第四步，将坐标系变换回原来的世界坐标系
			nnx+=MidX;
			nny+=MidY;
			// Rounds to the nearest cell: with DotNumber 10 and ImgX 0, nnx 24 gives (24+5)/10 =
			// 2.9, truncated to 2, while nnx 25 gives 3.
			int px=(int)((nnx-SimPanel.ImgX+SimPanel.DotNumber/2)/SimPanel.DotNumber);
			int py=(int)((nny-SimPanel.ImgY+SimPanel.DotNumber/2)/SimPanel.DotNumber);
			lock(SimPanel.Back)
			{
				// Index 0 and out-of-range cells count as no hit.
				if(px>0 && px<SimPanel.Back.Width && py>0 && py<SimPanel.Back.Height)
				{
					Color v=SimPanel.Back.GetPixel(px,py);
					// A pixel blocks when it is not fully transparent and its integer RGB average
					// is below 200: (150,150,150) blocks, (220,220,220) does not.
					if(v.A!=0 && ((v.R+v.G+v.B)/3)<200)//碰撞信道设成200以下算碰撞
					{
						isHit=true;
						return true;
					}
					v=SimPanel.Back.GetPixel(px,py);
				}
				// isHit reflects only the most recent point tested.
				isHit=false;
				return false;
			}
		}
		#endregion
		#region 刷新方法
		/// <summary>
		/// Unlinks this node and re-inserts it so that Z rises from O_Start to O_End.
		/// </summary>
		public void RefreshZ()//将本物品按Z插入一个链表,大的居后
		{
			// Sentinels, unlinked nodes and a list without both sentinels are left untouched.
			if(this==SimPanel.O_Start || this==SimPanel.O_End) {return;}
			if(O_Pre==null || O_Next==null) {return;}
			if(SimPanel.O_Start==null || SimPanel.O_End==null){return;}
			SObject pS,nS,ppS,nnS;
			pS=O_Pre;nS=O_Next;
			pS.O_Next=nS;nS.O_Pre=pS;
			// A larger Z on the predecessor means a backward walk to the first node whose Z is not
			// above ours: Start, A(1), this(0), B(3), End puts this right after Start.
			if(pS!=SimPanel.O_Start && pS.Z>Z)//本物品的Z坐标偏向"小"的方向而本物品没有插在O_Start后面是不正常的
			{//首先对此种情况做重新链接该物品Z坐标处理如下:
				SObject tS=pS;
				while(tS!=SimPanel.O_Start && tS.Z>Z)
				{
					tS=tS.O_Pre;
				}
				//本物品的实现插在了tS实体之后
				ppS=tS.O_Next;tS.O_Next=this;O_Pre=tS;
				ppS.O_Pre=this;O_Next=ppS;
			}
			else//本物品的Z坐标偏向"大"的方向而本物品没有插在O_End后面是不正常的
			{//对此种情况作如下代码处理
				int i=0;
				SObject tS=nS;
				// The forward walk stops at the first node with Z not below ours, so this node
				// goes in front of equal Z values; the backward walk leaves it behind them.
				while(tS!=SimPanel.O_End && tS.Z<Z)
				{
					tS=tS.O_Next;
					i++;
				}
				nnS=tS.O_Pre;tS.O_Pre=this;O_Next=tS;
				nnS.O_Next=this;O_Pre=nnS;
			}
		}
		/// <summary>
		/// Replays writes held back during drawing through the setters, so positions are collision
		/// tested, then enables hit testing and reports whether anything was pending.
		/// </summary>
		public bool NeedRefresh()
		{
			if(ttXNeedRefresh)
			{
				myX=ttmyX;
			}
			if(ttYNeedRefresh)
			{
				myY=ttmyY;
			}
			if(ttANeedRefresh)
			{
				// The angle goes straight to the field, skipping the collision test and
				// RefreshLoc.
				v_angle=ttv_angle;
			}
			if(!EnableHit) {EnableHit=true;}
			if(ttXNeedRefresh||ttYNeedRefresh||ttANeedRefresh)
			{
				ttXNeedRefresh=false;
				ttYNeedRefresh=false;
				ttANeedRefresh=false;
				return true;
			}
			else
			{
				return false;
			}
		}
		#endregion
		#region 鼠标事件处理函数
		/// <summary>
		/// Sets isRolOn for a strip RolWidth wide at the right edge and 20 high around the centre:
		/// MidX 0 and Width 100 give X 30 to 50.
		/// </summary>
		protected void MouseIsInside(float mX,float mY)//直接影响的量isRolOn
		{
			isRolOn=false;
			if(mX>=MidX+Width/2-RolWidth && mX<=MidX+Width/2 && mY>=MidY-10 && mY<=MidY+10)
			{
				isRolOn=true;
			}
		}
		/// <summary>
		/// Hit-tests the box, a margin of r around it, a centre square of half side
		/// min(Width,Height)/8, and a top-centre tab half that wide; Width 100 and Height 80 give
		/// fTemp 10, a 20 by 20 square and a 10 by 10 tab.
		/// </summary>
		protected void MouseIsInsideRol(float mX,float mY)//影响的量是isRolMoveOn、isImgRolOn、isMouseOn、MouseNear
		//逻辑是直接将世界坐标转换成本物品的世界坐标系坐标
		{
			isMouseOn=false;
			if(mX>=SX && mX<=SX+Width && mY>=SY && mY<=SY+Height)
			{
				isMouseOn=true;
			}
			int r=20;
			MouseNear=false;
			if(mX>=SX-r && mX<=SX+Width+r&&mY>=SY-Height-r && mY<=SY+Height+r)
			{
				MouseNear=true;
			}
			float fTemp=Width;
			if(fTemp>Height) {fTemp=Height;}
			fTemp/=8;
			isRolMoveOn=false;
			if(mX>=SX+Width/2-fTemp && mX<=SX+Width/2+fTemp &&
			   mY>=SY+Height/2-fTemp && mY<=SY+Height/2+fTemp)
			{
				isRolMoveOn=true;
			}
			float f=fTemp/2;
			isImgRolOn=false;
			if(mX>=SX+Width/2-f && mX<=SX+Width/2+f && mY>=SY && mY<=SY+f*2)
			{
				isImgRolOn=true;
			}
		}
		//世界坐标变换方法
		protected void GetWorldTrans(float mX,float mY,out float outx,out float outy)
		{
			double tx1,ty1,tx2,ty2,kx,ky;
			float tx,ty;
			// Scales the offset from the camera centre by (Z-CamZ)/1000, then rotates by +Angle
			// about MidX/MidY, undoing GetScreenTrans while |Z-CamZ| is at least 1.
			tx=mX-SimPanel.CamMidX;
			ty=mY-SimPanel.CamMidY;
			mX=SimPanel.CamMidX+tx*GetZTrans();
			mY=SimPanel.CamMidY+ty*GetZTrans();
			tx1=mX-MidX;
			ty1=mY-MidY;
			kx=Math.Cos((double)Angle*Math.PI/180);
			ky=Math.Sin((double)Angle*Math.PI/180);
			tx2=(tx1*kx-ty1*ky);
			ty2=(tx1*ky+ty1*kx);
			mX=(float)(MidX+tx2);
			mY=(float)(MidY+ty2);
			//world transe
			outx=mX;outy=mY;
		}
		/// <summary>
		/// Only the depth scaling of GetWorldTrans, with no rotation.
		/// </summary>
		protected void GetWorldTransEage(float mX,float mY,out float outx,out float outy)//已经计算去掉了生成图片的背景中的Z                           (已经做了界面优化,)
		{
			float tx,ty;
			tx=mX-SimPanel.CamMidX;
			ty=mY-SimPanel.CamMidY;
			mX=SimPanel.CamMidX+tx*GetZTrans();
			mY=SimPanel.CamMidY+ty*GetZTrans();
			outx=mX;outy=mY;
		}
		/// <summary>
		/// Rotates about the box centre by imgAngle when f is true, or by -imgAngle otherwise.
		/// </summary>
		protected void ImgTrans(float mX,float mY,out float outx,out float outy,bool f)//已经做了界面优化
		{
			double tx1,ty1,tx2,ty2,kx,ky;
			tx1=mX-(SX+Width/2);
			ty1=mY-(SY+Height/2);
			if(f)
			{
				kx=Math.Cos((double)imgAngle*Math.PI/180);
				ky=Math.Sin((double)imgAngle*Math.PI/180);
			}
			else
			{
				kx=Math.Cos((double)-imgAngle*Math.PI/180);
				ky=Math.Sin((double)-imgAngle*Math.PI/180);
			}
			tx2=(tx1*kx-ty1*ky);
			ty2=(tx1*ky+ty1*kx);
			mX=(float)(SX+Width/2+tx2);
			mY=(float)(SY+Height/2+ty2);
			outx=mX;outy=mY;
		}
		#endregion
		#region 刷新显示区域处理方法
		/// <summary>
		/// Translation keeps the shape, so corners and bounds just shift by the delta instead of
		/// being recomputed.
		/// </summary>
		private void RefreshX(float of)//刷新显示的反映区域
		{
			NeedRedraw=true;
			rX+=of;
			BX1+=of;BX2+=of;BX3+=of;BX4+=of;
		}
		private void RefreshY(float of)//刷新显示的反映区域
		{
			NeedRedraw=true;
			rY+=of;
			BY1+=of;BY2+=of;BY3+=of;BY4+=of;
		}
		/// <summary>
		/// Takes the min and max of the four rotated corners: a 100 by 100 box at Angle 45 gives
		/// bounds about 141 wide.
		/// </summary>
		private void RefreshLoc()
		{
			LocTrans(SX     ,SY      ,out BX1,out BY1);
			LocTrans(SX+Width,SY      ,out BX2,out BY2);
			LocTrans(SX     ,SY+Height,out BX3,out BY3);
			LocTrans(SX+Width,SY+Height,out BX4,out BY4);
			float Max=BX1;rX=BX1;
			if(rX>BX2){rX=BX2;}
			if(Max<BX2){Max=BX2;}
			if(rX>BX3){rX=BX3;}
			if(Max<BX3){Max=BX3;}
			if(rX>BX4){rX=BX4;}
			if(Max<BX4){Max=BX4;}
			float May=BY1;rY=BY1;
			if(rY>BY2){rY=BY2;}
			if(May<BY2){May=BY2;}
			if(rY>BY3){rY=BY3;}
			if(May<BY3){May=BY3;}
			if(rY>BY4){rY=BY4;}
			if(May<BY4){May=BY4;}
			rWidth=Max-rX;
			rHeight=May-rY;
		}
		private void LocTrans(float mX,float mY,out float outx,out float outy)
		{
			IRolTrans(this,mX,mY,out outx,out outy,false);
			ARolTrans(this,outx,outy,out outx,out outy,false);
		}
		/// <summary>
		/// Carries a point from o's box frame into world space, then into t's unrotated box frame
		/// by undoing t's two rotations in reverse order.
		/// </summary>
		private void RolTrans(SObject o,SObject t,float mX,float mY,out float outx,out float outy)
		{
			IRolTrans(o,mX,mY,out outx,out outy,false);
			ARolTrans(o,outx,outy,out outx,out outy,false);
			ARolTrans(t,outx,outy,out outx,out outy,true);
			IRolTrans(t,outx,outy,out outx,out outy,true);
		}
		private void RolTrans1(SObject t,float mX,float mY,out float outx,out float outy)
		{
			ARolTrans(t,mX,mY,out outx,out outy,true);
			IRolTrans(t,outx,outy,out outx,out outy,true);
		}
		/// <summary>
		/// Rotation about MidX/MidY: f false applies -Angle and f true +Angle, so the two undo each
		/// other.
		/// </summary>
		private void ARolTrans(SObject o,float mX,float mY,out float outx,out float outy,bool f)
		{
			double tx1,ty1,tx2,ty2,kx,ky;
			tx1=mX-o.MidX;
			ty1=mY-o.MidY;
			if(f)
			{
				kx=Math.Cos((double)o.Angle*Math.PI/180);
				ky=Math.Sin((double)o.Angle*Math.PI/180);
			}
			else
			{
				kx=Math.Cos((double)-o.Angle*Math.PI/180);
				ky=Math.Sin((double)-o.Angle*Math.PI/180);
			}
			tx2=(tx1*kx-ty1*ky);
			ty2=(tx1*ky+ty1*kx);
			mX=(float)(o.MidX+tx2);
			mY=(float)(o.MidY+ty2);
			outx=mX;outy=mY;
		}
		/// <summary>
		/// Same rotation for imgAngle, about the box centre SX+Width/2, which differs from MidX by
		/// RolX.
		/// </summary>
		private void IRolTrans(SObject o,float mX,float mY,out float outx,out float outy,bool f)
		{
			double tx1,ty1,tx2,ty2,kx,ky;
			tx1=mX-(o.SX+o.Width/2);
			ty1=mY-(o.SY+o.Height/2);
			if(f)
			{
				kx=Math.Cos((double)o.imgAngle*Math.PI/180);
				ky=Math.Sin((double)o.imgAngle*Math.PI/180);
			}
			else
			{
				kx=Math.Cos((double)-o.imgAngle*Math.PI/180);
				ky=Math.Sin((double)-o.imgAngle*Math.PI/180);
			}
			tx2=(tx1*kx-ty1*ky);
			ty2=(tx1*ky+ty1*kx);
			mX=(float)(o.SX+o.Width/2+tx2);
			mY=(float)(o.SY+o.Height/2+ty2);
			outx=mX;outy=mY;
		}
		/// <summary>
		/// Screen rectangle of the bounds, also kept in rrr; when Z is below CamZ the scale is
		/// negative, so the width and height come out negative.
		/// </summary>
		public RectangleF GetRefreshRect()
		{
			float x1,y1,x2,y2;
			GetScreenTransAAA(rX,rY,out x1,out y1);
			GetScreenTransAAA(rX+rWidth,rY+rHeight,out x2,out y2);
			//取出方形表面
			rrr=new RectangleF(x1,y1,x2-x1,y2-y1);
			return rrr;
		}
		private void GetScreenTransAAA(float wX,float wY,out float outx,out float outy)
		{
			float tx,ty;
			tx=wX-SimPanel.CamMidX;
			ty=wY-SimPanel.CamMidY;
			outx=SimPanel.CamWidth/2+tx*GetFZTrans();
			outy=SimPanel.CamHeight/2+ty*GetFZTrans();
		}
		protected void GetScreenTrans(float wX,float wY,out float outx,out float outy)
		{
			float tx1,ty1;
			double tx2,ty2,kx,ky;
			tx1=wX-MidX;
			ty1=wY-MidY;
			kx=Math.Cos((double)-Angle*Math.PI/180);
			ky=Math.Sin((double)-Angle*Math.PI/180);
			tx2=(tx1*kx-ty1*ky);
			ty2=(tx1*ky+ty1*kx);
			outx=MidX+(float)tx2;
			outy=MidY+(float)ty2;
			tx1=outx-SimPanel.CamMidX;
			ty1=outy-SimPanel.CamMidY;
			outx=SimPanel.CamMidX+tx1*GetFZTrans();
			outy=SimPanel.CamMidY+ty1*GetFZTrans();
		}
		/// <summary>
		/// With Z equal to CamZ the divisor is 0, and float division yields infinity or NaN instead
		/// of throwing.
		/// </summary>
		protected float GetXT(float x)//这两个方法与用于赋值碰撞检测的HitX与HitY相对应
		{
			return (x-SimPanel.CamMidX)/GetZTrans()+SimPanel.CamMidX;
		}
		protected float GetYT(float y)
		{
			return (y-SimPanel.CamMidY)/GetZTrans()+SimPanel.CamMidY;
		}
		protected float GetZTrans()
		{
			return (Z-SimPanel.CamZ)/1000;
		}
		/// <summary>
		/// Offsets smaller than 1 in size are clamped to 1: a depth of 500 gives scale 2, while 0.3
		/// and -0.5 both give 1000.
		/// </summary>
		protected float GetFZTrans()//与map球面显示的距离倒数有关
		{
			float ZT=Z-SimPanel.CamZ;
			if(Math.Abs(ZT)<1){ZT=1;}
			return 1000/ZT;
		}
		#endregion
	}
}
