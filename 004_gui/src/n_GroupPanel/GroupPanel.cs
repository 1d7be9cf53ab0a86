/*
 * A floating panel for one group that lists the group's functions, events and variables as lines
 * of text. RefreshEventList rebuilds the list from the shared panel G.CGPanel by matching each
 * object's GroupMes to the group name, and Draw paints the list at X, Y. The mouse methods only
 * report whether a point lies inside the panel while it is visible.
 */
using System.Collections.Generic;
using System.Drawing;

using n_GroupList;
using n_MyObject;
using n_GVar;
using n_UserFunctionIns;
using n_EventIns;
using n_GUIset;

namespace n_GroupPanel
{
	//分组的信息面板: 列出组内的函数, 事件和变量
	public class GroupPanel
	{
		Group owner;
		public bool Visible;
		public float X;
		public float Y;
		List<string> ItemList;
		const int LineHeight = 20;
		const int Width = 220;
		/// <summary>
		/// Alpha 220 makes the background slightly see-through.
		/// </summary>
		static Brush BackBrush = new SolidBrush(Color.FromArgb(220, 235, 235, 250));

		public GroupPanel(Group g)
		{
			owner = g;
			Visible = false;
			ItemList = new List<string>();
		}

		float Height {
			// One line for the header, one per item and 10 pixels of padding: 3 items give 20 * 4
			// + 10 = 90.
			get { return LineHeight * (ItemList.Count + 1) + 10; }
		}

		//重新收集组内的成员
		public void RefreshEventList()
		{
			ItemList.Clear();
			foreach(MyObject m in G.CGPanel.myModuleList) {
				if(m.GroupMes != owner.Name) {
					continue;
				}
				// Objects of other kinds in the group are not listed.
				if(m is UserFunctionIns) {
					ItemList.Add("函数: " + ((UserFunctionIns)m).GetFuncName());
				}
				else if(m is EventIns) {
					ItemList.Add("事件: " + ((EventIns)m).EventEntry);
				}
				else if(m is GVar) {
					ItemList.Add("变量: " + m.Name);
				}
			}
		}

		bool MouseIsInside(float mX, float mY)
		{
			return Visible && mX >= X && mX <= X + Width && mY >= Y && mY <= Y + Height;
		}

		public void Draw(Graphics g)
		{
			if(!Visible) {
				return;
			}
			g.FillRectangle(BackBrush, X, Y, Width, Height);
			g.DrawRectangle(Pens.SlateBlue, X, Y, Width, Height);
			g.DrawString("分组: " + owner.Name, GUIset.Font12, Brushes.Black, X + 5, Y + 5);
			for(int i = 0; i < ItemList.Count; i++) {
				// Item i sits one line below the header, at Y + 5 + 20 * (i + 1).
				g.DrawString(ItemList[i], GUIset.Font11, Brushes.DimGray, X + 10, Y + 5 + LineHeight * (i + 1));
			}
		}

		public bool MouseDown(float mX, float mY)
		{
			return MouseIsInside(mX, mY);
		}

		public void MouseUp(float mX, float mY)
		{
		}

		public bool MouseMove(float mX, float mY)
		{
			return MouseIsInside(mX, mY);
		}
	}
}
