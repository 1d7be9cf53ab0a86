/*
 * The abstract base for the chainable instruction blocks, linked both ways through PreIns and
 * NextIns. A press followed by MaxClickTimes pointer moves detaches the block together with its
 * nested body, or together with the run of selected blocks after it, and drags them. On release
 * the dragged blocks are either deleted over the recycler or spliced after TipIns, the block found
 * under the drag handle. FormatLocation lays out a chain either directly or by setting targets
 * that Refresh0 approaches on each Draw2. The small add button to the left of a block inserts a
 * new FuncIns after it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using n_GUICommon;
using n_GUIset;
using n_MyObject;
using n_MainSystemData;
using n_OS;
using n_Language;
using n_IfElseIns;
using n_CondiEndIns;
using n_WhileIns;
using n_ElseIns;
using n_ForeverIns;
using n_EventIns;
using n_WaitIns;
using n_FuncIns;
using n_ExtIns;
using n_EXP;
using n_Shape;
using n_Recycler;
using n_Debug;
using n_ImagePanel;
using n_FloatPanel;
using c_MIDI;
using n_UserFunctionIns;
using n_LoopIns;

namespace n_MyIns
{
	public abstract class MyIns : MyObject
	{
		protected const int CompInsYOffset=0;
		protected const int CompInsYStart=0;
		protected const int EXPStartX_1=17;
		protected const int EXPStartX_2=17+18;
		protected const int EXPStartX_4=60;

		protected const int LineOffset=5;
		protected const int HeadRectYOffset=0;
		protected const int HeadStringYOffset=2;

		protected Brush FlowBackColor,FlowForeColor;
		protected Brush EventBackColor,EventNameBackColor,EventForeColor;
		protected Brush UserBackColor;
		/// <summary>
		/// When false, the block shows no add button and is never chosen as a drop target.
		/// </summary>
		public bool ShowFollow;

		public abstract void UserMouseClick(int mX,int mY);
		public abstract void UserMouseMove(bool isMouseOn,int mX,int mY);
		private bool NeedMove=false;

		/// <summary>
		/// The drag handle point is at (SX+10, SY-20). FindX is also the vertical gap
		/// FormatLocation leaves between blocks.
		/// </summary>
		private const int FindX=10;
		private const int FindY=-20;

		/// <summary>
		/// This is the number of move events with the button held before a press counts as a drag
		/// instead of a click.
		/// </summary>
		private const int MaxClickTimes=4;
		private SolidBrush SelectBrush;
		private SolidBrush BackBlockBrush;
		private int ClickTime;
		public bool ShowTip;
		public bool isMoving;

		public MyIns PreIns;
		public MyIns NextIns;
		public bool isMouseOn;
		/// <summary>
		/// This is the side of the add-button square, and it is also the default block height.
		/// </summary>
		private const int AddWidth=20;
		private Pen MoveLine,TipLine;
		public bool AddNear,AddOn;
		private static Image BackImage0,BackImage1;

		/// <summary>
		/// This must run before any Draw2 shows the add button, because it loads BackImage0 and
		/// BackImage1.
		/// </summary>
		public static void Init()
		{
			String r=OS.SystemRoot+"Resource"+OS.PATH_S+"gui"+OS.PATH_S+"GFormControls"+OS.PATH_S;
			BackImage0=new Bitmap(r+"Add0.png");
			BackImage1=new Bitmap(r+"Add1.png");
		}

		public MyIns()
		{
			ignoreHit=true;
			ShowFollow=true;
			WidthPadding=0;
			ExYLPadding=0;
			AddNear=false;
			AddOn=false;

			Width=150;
			Height=AddWidth;

			ClickTime=0;

			ShowTip=false;

			PreIns=null;
			NextIns=null;
			isMouseOn=false;

			BackBlockBrush=new SolidBrush(Color.FromArgb(46,67,75));
			SelectBrush=new SolidBrush(Color.FromArgb(200,Color.OrangeRed));

			if(SystemData.isBlack)
			{
				EventBackColor=new SolidBrush(Color.FromArgb(155,210,156));
				EventNameBackColor=new SolidBrush(Color.FromArgb(120,180,130));
				EventForeColor=Brushes.Black;

				UserBackColor=EventBackColor;

				MoveLine=new Pen(Color.WhiteSmoke,1.0f);

				TipLine=new Pen(Color.Yellow,4.0f);

			}
			else
			{
				EventBackColor=new SolidBrush(Color.FromArgb(200,135,50));
				EventNameBackColor=new SolidBrush(Color.FromArgb(130,190,140));
				EventForeColor=Brushes.Black;

				UserBackColor=Brushes.MediumPurple;

				MoveLine=new Pen(Color.SlateGray,1.0f);

				TipLine=new Pen(Color.Blue,4.0f);

			}

			if(SystemData.isBlack)
			{
				FlowBackColor=new SolidBrush(Color.FromArgb(226,219,152));
			}
			else
			{
				FlowBackColor=new SolidBrush(Color.FromArgb(210,170,30));
			}

			FlowForeColor=Brushes.Black;
		}

		public override bool MouseIsInEX(int mX,int mY)
		{
			return false;
		}

		/// <summary>
		/// Each call moves myX and myY one fifth of the way toward the target, by at least 1 pixel.
		/// For example, a gap of 23 closes by 4, then 3, 3, 2, 2 and so on until the position
		/// matches and AutoMove is cleared. The invalidate asks for another paint, which keeps the
		/// animation going.
		/// </summary>
		private void Refresh0()
		{
			int dX=myX-targetSX;
			int dY=myY-targetSY;
			int n=5;

			if(AutoMove)
			{
				int m;

				if(dX<0)
				{
					m=(0-dX)/n;
					if(m==0)
					{
						m=1;
					}
					myX=myX+m;
				}

				if(dX>0)
				{
					m=dX/n;
					if(m==0)
					{
						m=1;
					}
					myX=myX-m;
				}

				if(dY<0)
				{
					m=(0-dY)/n;
					if(m==0)
					{
						m=1;
					}
					myY=myY+m;
				}

				if(dY>0)
				{
					m=dY/n;
					if(m==0)
					{
						m=1;
					}
					myY=myY-m;
				}

				if(myX==targetSX && myY==targetSY)
				{
					AutoMove=false;

				}

				G.CGPanel.Invalidate();

			}//if(AutoMove){

		}


		public override void Draw2(Graphics g)
		//当模块发生移动时的画法
		{
			if(isNewTick!=0)
			{
				return;
			}

			Refresh0();

			if(isSelect)
			{
				g.FillRectangle(SelectBrush,SX-FindX,SY-3,5,Height+6);
			}

			// A CondiEndIns shows the add button only when CanLinked is true. AddOn takes priority
			// over AddNear.
			if(ShowFollow && (!(this is CondiEndIns) || ((CondiEndIns)this).CanLinked==true ))
			//显示模块左侧的添加按钮
			{
				if(AddOn==true)
				{
					g.DrawImage(BackImage1,SX-AddWidth,SY+Height-AddWidth-2,AddWidth,AddWidth);

				}
				else if(AddNear==true)
				{
					g.DrawImage(BackImage0,SX-AddWidth,SY+Height-AddWidth-2,AddWidth,AddWidth);

				}
				else
				{
				}

			}

			// These block types never draw the drag handle.
			if(this is ElseIns || this is CondiEndIns || this is EventIns || this is UserFunctionIns)
			{
				return;
			}

			//显示模块左侧的表示模块移动目标位置的圆圈
			if(isMousePress)
			{
				if(SystemData.isBlack)
				{
				g.FillEllipse(Brushes.WhiteSmoke,SX+FindX-5,SY+FindY-5,FindX,FindX);
				g.DrawLine(MoveLine,SX+FindX,SY+FindY,SX+FindX,SY);
				g.FillEllipse(Brushes.LightGreen,SX+FindX-4,SY+FindY-4,8,8);
				}
				else
				{
					g.FillEllipse(Brushes.Green,SX+FindX-5,SY+FindY-5,FindX,FindX);
					g.DrawLine(MoveLine,SX+FindX,SY+FindY,SX+FindX,SY);
					g.FillEllipse(Brushes.LightGreen,SX+FindX-4,SY+FindY-4,8,8);
				}
			}

		}

		public override void Draw3(Graphics g)
		{
			if(isNewTick!=0)
			{
				return;
			}
		}

		public override void DrawHighLight(Graphics g)
		//当鼠标移动到模块上时的强调画法
		{
			if(isNewTick!=0)
			{
				return;
			}

			if(ShowTip==true)
			{
				g.DrawRectangle(TipLine,SX-4,SY-4,Width+8,Height+8);
			}

		}

		/// <summary>
		/// Only the first slot that holds this block is cleared. For a UserFunctionIns, the link to
		/// its Target and that target's link back are both cleared first.
		/// </summary>
		public override void Remove()
		{
			for(int j=0;j<myObjectList.MLength;j++)
			{
				if(myObjectList.ModuleList[j]==null)
				{
					continue;
				}

				if(myObjectList.ModuleList[j]==this)
				{
					if(myObjectList.ModuleList[j] is UserFunctionIns)
					{
						UserFunctionIns aui=(UserFunctionIns)myObjectList.ModuleList[j];
						if(aui.Target!=null)
						{
							if(aui.Target.Target!=null)
							{
								aui.Target.Target=null;
							}
							aui.Target=null;
						}
					}

					myObjectList.ModuleList[j]=null;
					break;
				}
			}
		}

		public override bool MouseDown1(int mX,int mY)
		//如果鼠标左键在模块上按下，则返回真值，代表编程在移动模块操作
		//这里只处理了鼠标在模块上按下或左侧AddOn位置按下的情况
		{
			// The new FuncIns copies the expression text when this block is a FuncIns, and uses
			// the default text otherwise. It is linked between this block and its old successor,
			// and the followers are then animated into place.
			if(ShowFollow==true && AddOn==true && (!(this is CondiEndIns) || ((CondiEndIns)this).CanLinked==true ))
			//在模块左侧按下，插入新模块
			{
				FuncIns aFIns=new FuncIns();
				if(this is FuncIns)
				{
					aFIns.SetUserValue(GUICommon.SearchName(G.CGPanel),GroupMes,((FuncIns)this).MyEXP.Get(),SX-aFIns.Width,SY+Height,0);
				}
				else
				{
					aFIns.SetUserValue(GUICommon.SearchName(G.CGPanel),GroupMes,Language.ModuleFunc,SX-aFIns.Width,SY+Height,0);
				}

				G.CGPanel.myModuleList.Add(aFIns);

				MyIns aIns=this.NextIns;
				this.NextIns=aFIns;

				aFIns.PreIns=this;
				aFIns.NextIns=aIns;

				if(aIns!=null)
				{
					aIns.PreIns=aFIns;
				}

				NeedMove=true;
				FormatLocation(this);
				NeedMove=false;

				G.CGPanel.SelPanel.CancelSelect();

				Music.PlaySound(5,93,100);
				return true;
			}

			if(MouseIsInside(mX,mY)==false)
			//如果鼠标不是在模块上，则返回假值
			{
				return false;
			}
			// A press that arrives while the block is still marked pressed sets ClickTime straight
			// to MaxClickTimes, so the release is handled as a drag.
			ClickTime=0;
			if(isMousePress==true)
			{
				ClickTime=MaxClickTimes;
			}
			isMousePress=true;
			Last_mX=mX;
			Last_mY=mY;
			return true;
		}

		public override void MouseUp1(int mX,int mY)
		//在模块上鼠标左键释放时的处理过程
		{
			if(isMousePress==true)
			{
				if(ClickTime<MaxClickTimes)
				//如果鼠标左键没有移动而直接按下放开
				//则执行模块的设置功能
				{
					UserMouseClick(mX,mY);
				}
				else
				//如果鼠标左键移动一定距离再释放，则模块需要移动
				{
					// The pointer is converted to the recycler's coordinates by adding the panel
					// scroll and scaling by AScale/1024, so an AScale of 2048 doubles the values.
					float aX=(mX+G.CGPanel.StartX)*ImagePanel.AScale/1024;
					float aY=(mY+G.CGPanel.StartY)*ImagePanel.AScale/1024;

					if(G.CGPanel.myRecycler.isInside(aX,aY))
					//如果模块移动到垃圾箱处，则删除模块
					{
						if(G.SimulateMode)
						{
							Warning.WarningMessage="仿真模式下无法删除模块, 请先结束仿真";
							if(isNewTick==0)
							{
								isMousePress=false;
							}
							return;
						}

						MyIns aIns=this;
						if(aIns is EventIns)
						{
							((EventIns)aIns).isDeleted=true;
						}

						// This block and every block after it in the chain are removed.
						while(aIns!=null)
						{
							aIns.Remove();
							aIns=aIns.NextIns;
						}

						if(myObjectList.TipIns!=null)
						{
							myObjectList.TipIns=null;
						}

						Music.PlaySound(6,60,100);
					}
					else if(myObjectList.TipIns!=null)
					//如果模块移动到另一个模块上面的检测框，则插入
					//到目标模块后面（将其余模块下移）
					{
						// The dragged run, from this block to its tail, is inserted after TipIns,
						// and TipIns's old successor is reattached after that tail.
						MyIns tNextIns=myObjectList.TipIns.NextIns;
						myObjectList.TipIns.NextIns=this;
						PreIns=myObjectList.TipIns;

						if(tNextIns!=null)
						{
							MyIns aIns=this;
							while(aIns.NextIns!=null)
							{
								aIns=aIns.NextIns;
							}
							aIns.NextIns=tNextIns;
							tNextIns.PreIns=aIns;
						}

						NeedMove=true;
						FormatLocation(myObjectList.TipIns);
						NeedMove=false;
						myObjectList.TipIns.ShowTip=false;
						myObjectList.TipIns=null;
						G.CGPanel.SelPanel.CancelSelect();
						Music.PlaySound(5,93,100);
					}
					else
					{
					}

				}//ClickTime>=MaxClickTimes

			}//if(isMousePress==true){

			if(isNewTick==0)
			{
				isMousePress=false;
			}

		}

		/// <summary>
		/// This clears the first 10 DataList entries. The accessors below read entry 0 as the total
		/// time and entry 1 as the time, and treat a nonzero entry 2 as active.
		/// </summary>
		public void ResetSim()
		{
			for(int i=0;i<10;i++)
			{
				DataList[i]=0;
			}
		}

		public bool isActive()
		{
			return ! (DataList[2]==0);
		}

		public int GetTime()
		{
			return DataList[1];
		}

		public int GetTotalTime()
		{
			return DataList[0];
		}

		/// <summary>
		/// Visibility changes for every following block but not for this one.
		/// </summary>
		public void SetFollowVisible(bool b)
		{
			MyIns aIns=this;
			while(aIns.NextIns!=null)
			{
				aIns=aIns.NextIns;
				aIns.Visible=b;
			}
		}
		public static bool MidMoveAll=false;

		/// <summary>
		/// This walks from StartIns to the end of the chain, placing each block relative to its
		/// predecessor and copying the first block's GroupMes to it. A block after a container head
		/// is indented by 25, and a CondiEndIns or ElseIns is moved back by 25. Vertically, the
		/// block goes at the predecessor's bottom plus 10, minus the next block's height above one
		/// text line, but never above the predecessor's bottom. For example, a predecessor at SY
		/// 100 with Height 20 places a one-line block at 130. When NeedMove is set, only the
		/// targets change and AutoMove animates the move.
		/// </summary>
		protected void FormatLocation(MyIns StartIns)
		//重新整理模块位置的方法
		{
			MyIns FirstIns=StartIns;
			MyIns aIns;

			while(StartIns.NextIns!=null)
			{
				int wXOffset=0;
				int YOffset=15+10;

				aIns=StartIns.NextIns;
				aIns.GroupMes=FirstIns.GroupMes;

				if(StartIns is FuncIns)
				{
					wXOffset=0;
				}

				if(	StartIns is WhileIns   ||
					StartIns is IfElseIns  ||
					StartIns is ElseIns    ||
					StartIns is ForeverIns ||  
					StartIns is LoopIns    ||  
					StartIns is ExtIns     ||
					StartIns is EventIns   ||
					StartIns is UserFunctionIns
				  )
				{
					wXOffset=YOffset;
				}

				if(aIns is CondiEndIns)
				{
					wXOffset=wXOffset-YOffset;
				}

				if(aIns is ElseIns)
				{
					wXOffset=wXOffset-YOffset;
				}

				if(NeedMove)
				{
					aIns.targetSX=StartIns.targetSX+wXOffset;
					int ti=StartIns.targetSY+StartIns.Height+FindX-(aIns.Height-n_GUIset.GUIset.ExpFont.Height);
					aIns.targetSY=ti;
					if(ti<StartIns.targetSY+StartIns.Height)
					{
						aIns.targetSY=StartIns.targetSY+StartIns.Height;
					}
					
					aIns.AutoMove=true;
				}
				else	
				{
					aIns.SX=StartIns.SX+wXOffset;
					int ti=StartIns.SY+StartIns.Height+FindX-(aIns.Height-n_GUIset.GUIset.ExpFont.Height);
					aIns.SY=ti;
					if(ti<StartIns.SY+StartIns.Height)
					{
						aIns.SY=StartIns.SY+StartIns.Height;
					}
				}

				StartIns=aIns;

			}//while
		}

		public override int MouseMove1(int mX,int mY)
		//- 0表示鼠标没有在模块上按下，也没有按下
		//- 1表示鼠标没有按下，但在模块上方
		//- 2表示鼠标按下，处于移动模块的状态
		{
			// When isNewTick is 3, the first move decrements it and centres the block under the
			// pointer in a pressed state. For a container, its followers are laid out with it.
			if(isNewTick==3)
			{
				isNewTick--;

				if(this is ElseIns || this is CondiEndIns)
				{
					return 2;
				}
				isMousePress=true;

				SX=mX-Width/2;
				SY=mY-Height/2;
				Last_mX=mX;
				Last_mY=mY;

				if(	this is IfElseIns   || 
					this is WhileIns    || 
					this is ForeverIns  || 
					this is LoopIns     || 
					this is ExtIns      || 
					this is EventIns    || 
					this is UserFunctionIns
				)
				{
					FormatLocation(this);
				}

				return 2;
			}


			if(isNewTick>0)
			{
				isNewTick--;
			}
			isMouseOn=MouseIsInside(mX,mY);
			MouseAddNear(mX,mY);
			MouseAddOn(mX,mY);

			if(this is CondiEndIns || this is ElseIns)
			{
				return 0;
			}

			UserMouseMove(isMouseOn,mX,mY);

			if(isMouseOn==false && isMousePress==false)
			//如果鼠标没有按下，也没有在模块上面
			{
				return 0;
			}

			if(isMousePress==false)
			//如果鼠标在模块上面
			{
				return 1;
			}

			//如果鼠标在模块上面并且按下
			ClickTime=ClickTime+1;
			if(ClickTime>=MaxClickTimes)
			{
				MyIns aIns=this;

				int n=0;
				int tn=0;
				bool isThisSel=aIns.isSelect;

				// This counts the nesting depth n, where a container head adds 1 and a CondiEndIns
				// subtracts 1. An ElseIns cancels a pending IfElseIns count in tn before it lowers
				// n. An unselected block stops where n returns to 0. For example, WhileIns,
				// FuncIns, CondiEndIns gives 1, 1, 0 and stops at the end block, while a plain
				// block stops at itself. A selected block continues through the following selected
				// blocks and steps back one when selection ends or n goes below 0.
				while(true)
				{
					if(aIns is EventIns)
					{
						n=n+1;
					}
					if(aIns is UserFunctionIns)
					{
						n=n+1;
					}
					if(aIns is LoopIns)
					{
						n=n+1;
					}
					if(aIns is ExtIns)
					{
						n=n+1;
					}
					if(aIns is ForeverIns)
					{
						n=n+1;
					}
					if(aIns is WhileIns)
					{
						n=n+1;
					}
					if(aIns is IfElseIns)
					{
						tn=tn+1;
						n=n+1;
					}
					if(aIns is CondiEndIns)
					{
						n=n-1;
					}
					if(aIns is ElseIns)
					{
						if(tn==0)
						{
							n=n-1;
						}
						else
						{
							tn=tn-1;
						}
					}

					if(isThisSel==false)
					//如果当前模块没有被选中，则只判断前面一个嵌合部分
					{
						if(n==0)
						{
							break;
						}
					}
					else
					//如果当前模块被选中，则判断被嵌合部分的范围
					{
						if(n<0)
						{
							aIns=aIns.PreIns;
							break;
						}

						if(aIns.isSelect==false)
						{
							aIns=aIns.PreIns;
							break;
						}
					}

					if(aIns.NextIns==null)
					{
						break;
					}
					aIns=aIns.NextIns;
				}

				// The segment from this block to aIns is unlinked, and its predecessor is joined
				// to whatever followed aIns.
				if(aIns.NextIns==null)
				{
					if(PreIns!=null)
					{
						PreIns.NextIns=null;
					}
				}
				else
				{
					if(PreIns!=null)
					{
						PreIns.NextIns=aIns.NextIns;
					}
					aIns.NextIns.PreIns=PreIns;
				}

				if(PreIns!=null)
				{
					NeedMove=true;
					FormatLocation(PreIns);
					NeedMove=false;
				}
	
				PreIns=null;
				aIns.NextIns=null;

				// Last_mX and Last_mY are shifted along with the blocks, so the next delta is
				// measured from the current pointer.
				AllMove(mX-Last_mX,mY-Last_mY);
			}

			// Event and user-function heads are never dropped after another block.
			if(this is EventIns || this is UserFunctionIns)
			{
				return 2;
			}

			// The handle point is tested against each visible block that can take followers. Every
			// hit has ShowTip set, and the last hit in list order becomes TipIns.
			if(ClickTime>=MaxClickTimes)
			{
				myObjectList.TipIns=null;

				int x=SX+FindX;
				int y=SY+FindY;

				foreach (MyObject aMyObject in myObjectList)
				{
					if(aMyObject is MyIns)
					{
						if(aMyObject.isVisible()==false)
						{
							continue;
						}

						MyIns aMyIns=(MyIns)aMyObject;
						if(aMyIns.ShowFollow==false)
						{
							continue;
						}

						if(aMyIns is CondiEndIns && ((CondiEndIns)aMyIns).CanLinked==false)
						{
							continue;
						}

						if(x>=aMyIns.SX && x<aMyIns.SX+aMyIns.Width && y>=aMyIns.SY && y<aMyIns.SY+aMyIns.Height)
						{
							aMyIns.ShowTip=true;

							if(myObjectList.TipIns!=aMyIns)
							{
								myObjectList.TipIns=aMyIns;
							}
						}
						else
						{
							aMyIns.ShowTip=false;
						}
					}
				}
			}

			return 2;
		}

		/// <summary>
		/// This recursively shifts this block and all its successors by the same offset.
		/// </summary>
		public void AllMove(int offmX,int offmY)
		{
			isMoving=true;
			SX=SX+offmX;
			SY=SY+offmY;
			Last_mX=Last_mX+offmX;
			Last_mY=Last_mY+offmY;

			if(NextIns!=null)
			{
				NextIns.AllMove(offmX,offmY);
			}
		}
		
		/// <summary>
		/// The test covers from AddWidth left of the block to its right edge, within a vertically
		/// centred band AddWidth tall. For a 20-high block, that band is the whole height.
		/// </summary>
		private void MouseAddNear(int mX,int mY)
		{
			AddNear=false;
			if(
				mX>=SX-AddWidth && mX<=SX+Width && 
				mY>=SY+(Height-AddWidth)/2 && mY<=SY+Height-(Height-AddWidth)/2
			)
			{
				AddNear=true;
			}

		}

		/// <summary>
		/// Only the square left of the block counts, running from 2 pixels above its bottom-aligned
		/// button area down to the band's bottom. For a 20-high block, that is SY-2 to SY+20.
		/// </summary>
		private void MouseAddOn(int mX,int mY)
		{
			AddOn=false;
			if(
				mX>=SX-AddWidth && mX<=SX && 
 				mY>=SY+Height-AddWidth-2 && mY<=SY+Height-(Height-AddWidth)/2
			)
			{
				AddOn=true;
			}
		}
	}
}
