/*
 * Draws a padded rectangle around every canvas object whose group name matches, with a header bar
 * that can be dragged and a square toggle at its left corner that collapses or expands the
 * members. A rebuild pass calls Reset, then Refresh for each member, which grows SX/SY/EX/EY to
 * enclose the visible ones. Mouse handling relies on call order: MouseMove sets the hover flags
 * and moves the group while dragging, MouseDown latches the drag and toggle from those flags, and
 * MouseUp ends them. Draw derives Width/Height from the bounds and needs the static Init to have
 * created the selection pen.
 */
using System;
using System.Drawing;
using n_Debug;
using n_MyObject;
using n_GNote;
using n_GroupPanel;
using n_ImagePanel;
using n_GUIcoder;
using n_GUIset;

namespace n_GroupList {
	public class Group {
		/// <summary>
		/// MouseMove counts move events during a drag; a release after fewer than 4 counts as a
		/// click that shows the side panel, while 4 or more counts as a drag that hides it.
		/// </summary>
		const int MaxClickTimes=4;

		//距离范围
		const float pad=30;

		//头比例
		public const float HeadSize=40;

		//名字
		public string Name;

		//起始坐标
		public float SX;
		public float SY;

		//矩阵信息
		public float Width;
		public float Height;

		//终止坐标
		public float EX;
		public float EY;

		//是否已经被初始化
		public bool Inited;

		//按下的次数
		int ClickTime;

		//鼠标是否在可以移动的范围内
		bool OnMove;

		//鼠标是否被移动
		bool IsMove;

		//鼠标是否正在扩展操作的范围内
		bool OnExp;

		//鼠标是否正在扩展操作
		bool IsExp;

		//是否被扩展，如果是扩展的，则显示对象，否则隐藏对象
		public bool Expand;

		//选中标记
		bool AllSelect;

		//上一次的坐标
		float lastX;
		float lastY;

		//变化信息
		GroupPanel vPanel;

		//选中时的画笔
		static Pen Selectpen;

		//组控制编码信息
		public ModuleMessage MM;

		public static void Init() {
			//初始化
			Selectpen=new Pen(Color.Orange,3);
		}

		public Group(string n) {
			//名字
			Name=n;

			//是否未初始化
			Inited=false;

			//是否开启扩展
			Expand=true;

			//是否移动
			OnMove=false;
			IsMove=false;

			//是否扩展
			OnExp=false;
			IsExp=false;

			//按下的次数
			ClickTime=0;

			//生成一个新的变化模块
			vPanel=new GroupPanel(this);

			//设定模块不可见
			vPanel.Visible=false;
		}

		/// <summary>
		/// Every "$" in old becomes Head plus an underscore; for example Head "A" and old "$x" give
		/// "A_x". A null Head returns old unchanged.
		/// </summary>
		public static string GetFullName(string Head,string old) {
			if(Head==null) return old;
			return old.Replace("$",Head+"_");
		}

		public float GetMidX() {
			return SX+Width/2;
		}

		public float GetMidY() {
			// This is the middle of the header bar, not of the whole box; SY=10 gives 30.
			return SY+HeadSize/2;
		}

		/// <summary>
		/// 刷新扩展属性为
		/// </summary>
		public void RefreshExpandStatus(ImagePanel GPanel) {
			foreach(MyObject mo in GPanel.myModuleList) {
				if(mo.GroupMes==Name) {
					mo.GroupVisible=Expand;
				}
			}
		}

		/// <summary>
		/// 绘制
		/// </summary>
		/// <param name="g"></param>
		public void Draw(Graphics g) {
			//尺寸信息
			Width=EX-SX;
			Height=EY-SY;

			//如果没有展开
			if(!Expand) {
				// A collapsed group is drawn as a 200 by HeadSize bar, but EX/EY are kept, so
				// expanding restores the full box.
				Width=200;
				Height=HeadSize;
			}

			//绘制信息的坐标
			vPanel.X=SX+Width+10;
			vPanel.Y=SY;

			//如果展开
			if(Expand) {
				//背景
				g.FillRectangle(Brushes.WhiteSmoke,SX,SY,Width,Height);

				//边框
				g.DrawRectangle(Pens.Silver,SX,SY,Width,Height);
			}

			//如果选中
			if(AllSelect) {
				g.DrawRectangle(Selectpen,SX-4,SY-4,Width+8,Height+8);
			}

			//头部
			if(IsMove) {
				//头部1
				g.FillRectangle(Brushes.SlateBlue,SX,SY,Width,HeadSize);
			} else
			if(OnMove) {
				//头部1
				g.FillRectangle(Brushes.CornflowerBlue,SX,SY,Width,HeadSize);
			} else {
				//头部1
				g.FillRectangle(Brushes.Silver,SX,SY,Width,HeadSize);
			}

			//展开区域
			if(IsExp) {
				g.FillRectangle(Brushes.OrangeRed,SX,SY,HeadSize,HeadSize);
			} else if(OnExp) {
				g.FillRectangle(Brushes.Orange,SX,SY,HeadSize,HeadSize);
			} else {
				//展开区域
				if(!Expand) {
					g.FillRectangle(Brushes.ForestGreen,SX,SY,HeadSize,HeadSize);
				} else {
					g.FillRectangle(Brushes.Gray,SX,SY,HeadSize,HeadSize);
				}
			}

			//字符串
			g.DrawString(Name,GUIset.Font12,Brushes.Black,SX+HeadSize+5,SY+7);

			//绘制模块
			vPanel.Draw(g);

 		}

		/// <summary>
		/// 鼠标按下
		/// </summary>
		/// <param name="mx"></param>
		/// <param name="my"></param>
		/// <returns></returns>
		public bool MouseDown(float mx,float my) {
			//响应
			bool b=vPanel.MouseDown(mx,my);

			//清空
			ClickTime=0;

			//鼠标按键仅对头部响应
			if(OnMove) {
				// A drag starts only if the last MouseMove put the cursor on the header, and it is
				// anchored at the press point.
				IsMove=true;

				//获得鼠标位置
				lastX=mx;
				lastY=my;

			} else {IsMove=false;}

			//展开Group
			if(OnExp) {
				IsExp=true;
			} else {IsExp=false;}

			//没有响应，菜单隐藏
			if(!b && !OnMove) {
				// A press on the header keeps the panel, so MouseUp can decide whether to show it.
				vPanel.Visible=false;
			}

			//如果vPanel响应，或者移动
			//如果IsExp响应
			return b || IsMove || IsExp;
		}

		public void MouseUp(float mx,float my) {
			//响应
			vPanel.MouseUp(mx,my);

			//如果移动
			if(IsMove) {
				IsMove=false;

				//如果不是在展开选项上点击的鼠标
				if(!IsExp) {
					// The toggle square lies inside the header, so a press on it sets both flags;
					// the IsExp check above leaves the panel alone in that case.
					if(ClickTime<MaxClickTimes) {
						vPanel.RefreshEventList();
						vPanel.Visible=true;
					} else {
						vPanel.Visible=false;
					}
				}
			}

			//如果展开
			if(IsExp && OnExp) {
				//切换分组中的选项权限
				Expand=!Expand;

				//刷新组中的所有对象
				RefreshExpandStatus(G.CGPanel);
			}

			//是否正在移动
			if(IsExp) {
				IsExp=false;
			}


		}

		public void MouseMove(float mx,float my) {
			//响应
			bool r=vPanel.MouseMove(mx,my);

			//鼠标滑过时
			if(mx>=SX && mx<EX && my>=SY && my<SY+HeadSize) {
				//如果没有显示对象，同时鼠标在宽度之外按下时，过滤掉鼠标响应
				if(!Expand && mx>SX+Width) {
					// The hit test uses EX, so on a collapsed bar the area past the 200-pixel
					// width is excluded.
					OnMove=false;
				} else {
					OnMove=true;
				}
			} else {
				OnMove=false;
			}

			//判断是否在展开Group的按钮上
			if(mx>=SX && mx<SX+HeadSize && my>=SY && my<SY+HeadSize) {
				OnExp=true;
			} else {
				OnExp=false;
			}

			//鼠标移动时
			if(IsMove) {
				ClickTime++;

				//调整坐标
				SX+=mx-lastX;
				EX+=mx-lastX;
				SY+=my-lastY;
				EY+=my-lastY;

				//修正该组中的所有对象坐标
				foreach(MyObject t in G.CGPanel.myModuleList) {
					//修正该组中的对象的所有尺寸坐标
					if(t.GroupMes==Name) {
						//位置坐标
						t.SX+=(int)(mx-lastX);
						// Member coordinates are ints, so the float delta is truncated before it
						// is added.
						t.SY+=(int)(my-lastY);

						//重新设定属性控件的位置
						t.RefreshPanelLocation();
					}
				}

				// Moving the anchor makes the next move apply only the new offset.
				lastX=mx;
				lastY=my;
			}
		}

		/// <summary>
		/// Clearing Inited makes the next Refresh pass rebuild the bounds from scratch. AllSelect
		/// starts true and Refresh clears it if any member is unselected.
		/// </summary>
		public void Reset() {
			//重置标记
			Inited=false;

			//全部选择
			AllSelect=true;
		}

		/// <summary>
		/// 刷新一个元素
		/// </summary>
		/// <param name="o"></param>
		public void Refresh(MyObject o) {
			//如果组树尚未设置
			if(MM==null) {
				//得到Note的编码信息
				if(o is GNote) {
					//GNote
					string vv=((GNote)o).Value;

					//生成一个新的
					MM=new ModuleMessage();

					//编码
					GUIcoder.ParseExtendMes(vv,MM);
				}
			}

			//是否存在对象没有被选中，存在的话，则跳过
			if(!o.isSelect) AllSelect=false;

			//如果对象不显示
			if(!o.Visible) {

			} else
			//如果还没有被初始化
			if(!Inited) {
				//初始化
				SX=o.SX-pad;
				// The first visible member sets the bounds, padded by 30 on each side plus
				// HeadSize above. An object at (100,100) sized 50x20 gives SX=70, SY=30, EX=180,
				// EY=150.
				SY=o.SY-pad-HeadSize;
				EX=o.SX+o.Width+pad;
				EY=o.SY+o.Height+pad;

				//设为成功
				Inited=true;
			} else {
				//如果坐标超出
				if(SX>o.SX-pad) SX=o.SX-pad;

				//如果坐标超出，则进行相应的修正，修正的时候考虑到头部
				if(SY>o.SY-pad-HeadSize) SY=o.SY-pad-HeadSize;

				//修正
				if(EX<o.SX+o.Width+pad) EX=o.SX+o.Width+pad;

				//修正
				if(EY<o.SY+o.Height+pad) EY=o.SY+o.Height+pad;
			}
		}
	}
}
