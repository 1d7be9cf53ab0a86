using System.Drawing;

namespace n_MidPortList {
	/// <summary>
	/// MidPortList 的摘要说明。
	/// </summary>
	public class MidPortList {
		const int MaxNumber=20;

		//半径
		const int R=6;

		//半径2
		const int R2=12;

		//靠近半径
		const int RN=30;

		//端口列表
		MidPort[][] PortList;

		//长度列表
		int[] LengthList;

		//表的长度
		int Length;

		//上一次的鼠标坐标
		int LastX;
		int LastY;

		//全局
		bool ExistMouseNear;

		public MidPortList() {

			//端口列表
			PortList=new MidPort[200][];

			//长度列表
			LengthList=new int[200];

			//长度
			Length=0;

			//没有鼠标靠近
			ExistMouseNear=false;
		}

		/// <summary>
		/// 绘制
		/// </summary>
		/// <param name="g"></param>
		public void Draw(Graphics g) {
			for(int i=0;i<Length;i++) {
				//是否为NULL
				if(PortList[i]==null) {

				} else {
					for(int j=0;j<LengthList[i];j++) {
						//背景颜色
						if(n_MainSystemData.SystemData.isBlack) {
							// While any port is near or pressed, every port gets an outline ring.
							if(ExistMouseNear) {
								//离开周围一圈
								float x=PortList[i][j].X;
								float y=PortList[i][j].Y;
								// The box starts R left of and above the centre and is R2 (2R)
								// wide, so the ring is centred on the port.
								g.DrawEllipse(Pens.LightGray,x-R,y-R,R2,R2);

							}

							//如果点在上面的圈子里
							if(PortList[i][j].MouseOn) {
								//鼠标在上面
								float x=PortList[i][j].X;
								float y=PortList[i][j].Y;
								g.FillEllipse(Brushes.Orange,x-R,y-R,R2,R2);
								g.DrawEllipse(Pens.Yellow,x-R,y-R,R2,R2);

							} else

							//如果鼠标非常靠近
							if(PortList[i][j].MouseNear) {
								//鼠标靠近
								float x=PortList[i][j].X;
								float y=PortList[i][j].Y;
								g.FillEllipse(Brushes.LightGray,x-R,y-R,R2,R2);
								g.DrawEllipse(Pens.WhiteSmoke,x-R,y-R,R2,R2);
							} else {
								//鼠标不靠近
							}
						} else {
							if(ExistMouseNear) {
								//离开周围一圈
								float x=PortList[i][j].X;
								float y=PortList[i][j].Y;
								g.DrawEllipse(Pens.DarkSlateGray,x-R,y-R,R2,R2);

							}

							//如果点在上面的圈子里
							if(PortList[i][j].MouseOn) {
								//鼠标在上面
								float x=PortList[i][j].X;
								float y=PortList[i][j].Y;
								g.FillEllipse(Brushes.Orange,x-R,y-R,R2,R2);
								g.DrawEllipse(Pens.Red,x-R,y-R,R2,R2);

							} else

							//如果鼠标非常靠近
							if(PortList[i][j].MouseNear) {
								//鼠标靠近
								float x=PortList[i][j].X;
								float y=PortList[i][j].Y;
								g.FillEllipse(Brushes.LightSlateGray,x-R,y-R,R2,R2);
								g.DrawEllipse(Pens.DarkSlateGray,x-R,y-R,R2,R2);
							} else {
								//鼠标不靠近
							}
						}
					}
				}
			}

		}

		/// <summary>
		/// 鼠标移动
		/// </summary>
		/// <param name="mX"></param>
		/// <param name="mY"></param>
		public void MouseMove(int mX,int mY) {
			//全部初始化
			ExistMouseNear=false;

			for(int i=0;i<Length;i++) {
				//是否为NULL
				if(PortList[i]==null) {

				} else {
					for(int j=0;j<LengthList[i];j++) {
						//如果按键被按下
						if(PortList[i][j].MousePress) {
							//确定有鼠标靠近
							ExistMouseNear=true;

							//移动
							PortList[i][j].X+=mX-LastX;
							PortList[i][j].Y+=mY-LastY;
						} else {
							//坐标
							float x=PortList[i][j].X;
							float y=PortList[i][j].Y;

							//如果点在上面的圈子里
							if(mX>=x-R && mX<x+R && mY>=y-R && mY<y+R) {
								//鼠标面重叠
								PortList[i][j].MouseOn=true;

								//确定有鼠标靠近
								ExistMouseNear=true;
							} else {
								PortList[i][j].MouseOn=false;
							}

							//如果点在圈子的附近
							if(mX>=x-R-RN && mX<x+R+RN && mY>=y-R-RN && mY<y+R+RN) {
								//鼠标靠近了
								PortList[i][j].MouseNear=true;

								//确定有鼠标靠近
								ExistMouseNear=true;
							} else {
								PortList[i][j].MouseNear=false;
							}
						}
					}
				}
			}

			// This must stay after the loop, because the drag delta above needs the previous
			// position.
			LastX=mX;
			LastY=mY;
		}

		/// <summary>
		/// 鼠标左键按下
		/// </summary>
		public bool LeftMouseDown(int mX,int mY) {
			//没有MouseOn
			LastX=mX;
			// Resetting the last position here makes the first drag step count from the press
			// point, not from an older move.
			LastY=mY;

			//很奇怪，ps也是这样，先画出来的Port处于图层的上面，这个算法保证第一个画出来的Port优越
			for(int i=Length-1;i>=0;i--) {
				//是否为NULL
				if(PortList[i]==null) {

				} else {
					for(int j=LengthList[i]-1;j>=0;j--) {
						//如果该点按下
						if(PortList[i][j].MouseOn) {
							PortList[i][j].MousePress=true;
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// 鼠标左键抬起
		/// </summary>
		public void LeftMouseUp(int mX,int mY) {
			//所有按下都设为假
			for(int i=0;i<Length;i++) {
				//是否为NULL
				if(PortList[i]==null) {

				} else {
					for(int j=0;j<LengthList[i];j++) {
						PortList[i][j].MousePress=false;
					}
				}
			}
		}

		/// <summary>
		/// 设定
		/// </summary>
		/// <param name="index"></param>
		public void SetList(int index) {
			//根节点
			PortList[index]=new MidPort[MaxNumber];
			LengthList[index]=0;

			//设定数组
			if(Length<=index) Length=index+1;
		}

		/// <summary>
		/// 添加一个节点
		/// </summary>
		public int AddList() {
			//循环
			for(int i=0;i<Length;i++) {
				//如果为空
				if(PortList[i]==null) {
					PortList[i]=new MidPort[MaxNumber];
					LengthList[i]=0;

					//求出的数
					return i;
				}
			}

			//全为满的
			PortList[Length]=new MidPort[MaxNumber];
			LengthList[Length]=0;

			//所有值满、
			Length++;

			//回答
			return Length-1;
		}

		/// <summary>
		/// 删除一个节点
		/// </summary>
		/// <param name="index"></param> 
		public void Delete(int index) {
			// Length is not reduced. The null slot is reused by AddList.
			PortList[index]=null;
			LengthList[index]=0;
		}

		/// <summary>
		/// 交换端口信息
		/// </summary>
		/// <param name="index"></param>
		public void Swap(int index) {
			//端口的数目
			int n=LengthList[index];

			// This reverses the first n ports in place. For n=5 it swaps 0↔4 and 1↔3, and 2 stays
			// put.
			for(int i=0;i<n/2;i++) {
				MidPort p=PortList[index][n-i-1];
				PortList[index][n-i-1]=PortList[index][i];
				PortList[index][i]=p;
			}
		}

		/// <summary>
		/// 得到点
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		public MidPort GetPoint(int index,int i) {
			return PortList[index][i];
		}

		/// <summary>
		/// 得到长度
		/// </summary>
		/// <returns></returns>
		public int GetLength(int index) {
			return LengthList[index];
		}

		/// <summary>
		/// 添加端口
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public void AddPort(int index,float x,float y) {
			try {
				// Once MaxNumber ports are stored, further ports are dropped without notice.
				if(LengthList[index]<PortList[index].Length) {
					PortList[index][LengthList[index]]=new MidPort(x,y);
					LengthList[index]++;
				}
			} catch { 
				// A null slot or an out-of-range index ends here and only shows the index.
				System.Windows.Forms.MessageBox.Show(index.ToString());
			}
		}

	}

	/// <summary>
	/// 端口
	/// </summary>
	public class MidPort {
		public float X;
		public float Y;

		/// <summary>
		/// 是否有鼠标靠近
		/// </summary>
		public bool MouseNear;

		/// <summary>
		/// 是否有鼠标置于上方
		/// </summary>
		public bool MouseOn;

		/// <summary>
		/// 鼠标是否为按下状态
		/// </summary>
		public bool MousePress;

		public MidPort(float x,float y) {

			//没有鼠标靠近
			MouseNear=false;

			//鼠标不在上面
			MouseOn=false;

			//鼠标没有按下
			MousePress=false;

			//位置信息
			X=x;
			Y=y;
		}

	}
}
