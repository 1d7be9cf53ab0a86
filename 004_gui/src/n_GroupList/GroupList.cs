using System.Drawing;
using System.Collections;
using n_Debug;
using n_MyObject;
using n_ImagePanel;
using n_GroupPanel;
using n_GNote;
using n_GUIcoder;
using n_GUIset;

namespace n_GroupList {
	/// <summary>
	/// GroupList 的摘要说明。
	/// </summary>
	public class GroupList {
		//设定最大数值
		const int MaxNumber = 50;

		//组的列表
		Group[] mGroupList;

		//数组长度
		int Length;

		public static void Init() {
			//初始化组内信息
			Group.Init();
		}

		/// <summary>
		/// Capacity is fixed at 50. AddGroup takes the first empty slot, does nothing when all are
		/// full, and does not check for duplicate names; FindGroup returns the first match.
		/// </summary>
		public GroupList() {
			//组的列表
			mGroupList=new Group[MaxNumber];

			//数组长度
			Length=0;
		}

		/// <summary>
		/// 得到枚举器
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator() {
			// Slots nulled by DeleteNull stay as holes inside Length, because Length never
			// shrinks; they are skipped here.
			for(int i=0;i<Length;i++) {
				if(mGroupList[i]!=null) {
					yield return mGroupList[i];
				}
			}
		}

		/// <summary>
		/// 得到配置信息
		/// </summary>
		/// <returns></returns>
		public string GetConfig() {
			//返回值
			string outs=null;

			//循环
			foreach(Group t in this) {
				//如果没有扩展
				if(!t.Expand) {
					// Builds a comma-terminated list of collapsed groups, for example "A,B,". It
					// returns null when every group is expanded.
					outs=outs+t.Name+",";
				}

 			}

			//回答
			return outs;
		}

		/// <summary>
		/// 绘制
		/// </summary>
		/// <param name="g"></param>
		public void Draw(Graphics g) {
			//循环
			foreach(Group t in this) {
				//绘制当前的组
				t.Draw(g);
			}
		}

		/// <summary>
		/// 复位
		/// </summary>
		public void Reset() {
			//循环
			foreach(Group t in this) {
				// Clears Inited on every group, so a group that receives no visible member before
				// DeleteNull gets removed.
				t.Reset();
			}
		}

		//删除空
		public void DeleteNull() {
			//循环
			for(int i=0;i<Length;i++) {
				//如果该项在列表中为空
				if(mGroupList[i]==null) {

				} else
				//如果一项没有被初始化
				if(!mGroupList[i].Inited) {
					// The emptied slot can be reused by AddGroup.
					mGroupList[i]=null;
				}

			}
		}

		/// <summary>
		/// 刷新一个元素
		/// </summary>
		/// <param name="mo"></param>
		public void Refresh(MyObject mo) {
			//查找要进行的组配置
			Group t=FindGroup(mo.GroupMes);

			//如果组为NULL
			if(t==null) {
				// An object naming an unknown group is reported in the debug text inside angle
				// brackets.
				Debug.Message=Debug.Message+"<"+mo.GroupMes+">";
			} else t.Refresh(mo);

		}

		/// <summary>
		/// 查找组
		/// </summary>
		public Group FindGroup(string Name) {
			//循环
			foreach(Group g in this) {
				//如果名字一致
				if(g.Name==Name) {
					//回答
					return g;
				}
			}

			//回答
			return null;
		}

		/// <summary>
		/// 添加一个Group，指定Name
		/// </summary>
		/// <param name="Name"></param>
		public void AddGroup(string Name) {
			//循环
			for(int i=0;i<MaxNumber;i++) {
				//如果该地方为空
				if(mGroupList[i]==null) {
					//生成一个新的对象
					mGroupList[i]=new Group(Name);

					//设定长度
					if(Length<=i) Length=i+1;

					//退出
					return;
				}
			}
		}

		/// <summary>
		/// 鼠标移动
		/// </summary>
		/// <param name="mX"></param>
		/// <param name="mY"></param>
		public void MouseMove(int mX,int mY) {
			//循环
			foreach(Group t in this) {
				// Every group gets the event, with no early stop, so hover flags are updated on
				// all of them.
				t.MouseMove(mX,mY);
			}
		}

		/// <summary>
		/// 鼠标按下
		/// </summary>
		/// <param name="mX"></param>
		/// <param name="mY"></param>
		public bool MouseDown(int mX,int mY) {
			//返回值
			bool re=false;

			//循环
			foreach(Group t in this) {
				//判断是否该组处理该事件
				bool b=t.MouseDown(mX,mY);

				//如果返回值为真
				re|=b;
			}

			//返回
			return re;
		}

		/// <summary>
		/// 鼠标抬起
		/// </summary>
		/// <param name="mX"></param>
		/// <param name="mY"></param>
		public void MouseUp(int mX,int mY) {
			//循环
			foreach(Group t in this) {
				// All groups get the release, including ones that did not take the press; each one
				// checks its own IsMove and IsExp.
				t.MouseUp(mX,mY);
			}
		}
	}
}
