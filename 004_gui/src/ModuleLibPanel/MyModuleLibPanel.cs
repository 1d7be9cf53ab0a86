/*
 * Shows the module tree and its detail list as a static, scrollable overlay. It turns the host's
 * mouse, wheel and paint calls into the offsets SX/SY and into module selection. Init must run
 * first: it sets the vertical limits, brushes and scale, then initializes ModuleDetail and
 * ModuleTree. UserMouseDown, UserMouseMove and Scroll share isMouseDown, LastX/LastY and Active; a
 * press inside the tree width activates the panel, and later drags shift SY between BottomY and
 * TopY. Moving right of the tree with no detail shown resets the offsets, and when Head.AutoHide
 * is set it also hides the panel and raises HideEvent.
 */
using System.Windows.Forms;
using System.Drawing;
using n_MyObject;
using n_MainSystemData;
using n_HardModule;
using n_OS;

using n_Head;
using n_GUIset;

namespace n_ModuleLibPanel
{
	public static class MyModuleLibPanel
	{
    public delegate void D_HideEvent();
    public static         D_HideEvent HideEvent;
    /// <summary>
    /// SX stays at or below 0 and SY stays within [BottomY, TopY]; both are subtracted from mouse
    /// coordinates before they reach ModuleTree and ModuleDetail.
    /// </summary>
    public static int SX;
    public static int SY;
    public delegate void myModuleSelectEventHandler(MyObject m, int x, int y);
    public static myModuleSelectEventHandler myModuleSelect;
    public static bool isMouseDown;
    /// <summary>
    /// Counts drag moves while the detail list is shown; after three of them the hovered detail
    /// object is dropped, so a long drag no longer counts as a pick.
    /// </summary>
    static int Times;
    public  static bool Visible;
    public static bool FloatButton = false;
    static int LastX;
    static int LastY;

    public static int TopY;    //约束最上面
    public static int BottomY; //约束最下面

    public static int time;

    static Brush BackBrush;
    static Pen ScrollPen;
    static bool isMouseOn;
    public static bool AutoShow;
    static bool Active;
    /// <summary>
    /// While true, UserMouseMove does its hit-testing even with no button held; UserMouseDown sets
    /// it only around its own call.
    /// </summary>
    static bool tempSwitch;
    static SolidBrush floatBrush;
    public static void Init()
    {
      Visible = false;
      tempSwitch = !SystemData.ModuleLibClick;
      isMouseOn = false;
      isMouseDown = false;
      Times = 0;
      AutoShow = false;

      //top bottom定下了纵坐标约束
      TopY = 114;
      BottomY = -200;

      BackBrush = new SolidBrush(GUIset.GetBlueColor(100));
      floatBrush = new SolidBrush(Color.FromArgb(200, Color.WhiteSmoke));

      //画滚动条笔
      ScrollPen = new Pen(Color.CornflowerBlue, 3);

      // The half scale for start modes other than 0 and 1 applies only while the tree and detail
      // initialize, and is set back to 1 right after.
      if (SystemData.StartMode == 0 || SystemData.StartMode == 1) HardModule.Scale = 1; else HardModule.Scale = 0.5f;
      
      ModuleDetail.Init();
      ModuleTree.Init();
      HardModule.Scale = 1;

      Active = false;


      SX = 0;
      // Starting at TopY shows the list from its first line.
      SY = TopY;

    }


    public static bool UserMouseDown(int mX, int mY)
    {

      if (!Visible) return false;

      if (mX < ModuleTree.Width)
      {
        Active = true;
        isMouseOn = true;
      }

      if (SystemData.ModuleLibClick)
      {
        //保证在DropDownModuleLibPanel的情况下，如果存在焦点信息，不应该存在细节部分
        if (ModuleDetail.isMouseOn) ModuleDetail.isMouseOn = false;
        tempSwitch = true;
        // With tempSwitch set, this call skips the plain-hover forward to ModuleDetail and
        // refreshes tree hover and isMouseOn at the press point.
        UserMouseMove(mX, mY);
        tempSwitch = false;
      }

      if (!isMouseOn) return false;

      isMouseDown = true;
      LastX = mX;
      LastY = mY;
      Times = 0;

      // A press over a hovered module in the detail list reports it with its base coordinates
      // through myModuleSelect, then clears all highlight state.
      if (ModuleDetail.ShowDetail && ModuleDetail.myModuleList.MouseOnObject != null)
      {
        myModuleSelect(ModuleDetail.myModuleList.MouseOnObject, ModuleDetail.myModuleList.MouseOnBaseX, ModuleDetail.myModuleList.MouseOnBaseY);
        CanelHilight();
      }

      return true;
    }

    public static void UserMouseUp(int mX, int mY)
    {
      isMouseDown = false;
      if (!Visible) return;
    }

    public static bool UserMouseMove(int mX, int mY)
    {
      if (!Visible)
      {
        return false;

      }

      if (!Active)
      {

        return false;
      }

      if (SystemData.ModuleLibClick && !tempSwitch)
      {
        ModuleDetail.UserMouseMove(mX - SX, mY - SY);
      }

      if (!tempSwitch && !isMouseDown) return false;

      if (isMouseDown)
      {
        // The vertical drag is clamped like Scroll. The horizontal drag applies only when detail
        // is shown and the cursor is right of its area; the tree width follows SX, so SX = -30
        // gives a width of 180.
        SY += mY - LastY;
        if (SY < BottomY) SY = BottomY;
        if (SY > TopY) SY = TopY;
        if (mX > SX + ModuleDetail.SX && ModuleDetail.ShowDetail)
        {
          SX += mX - LastX;
          if (SX > 0) SX = 0;
          //只拖动组件列表
          ModuleTree.Width = SX + 210;
        }
        LastX = mX;
        LastY = mY;
      }

      // Tree hover is updated only when not dragging and the detail list is not under the cursor.
      if (!isMouseDown && !ModuleDetail.isMouseOn)
        ModuleTree.UserMouseMove(mX, mX - SX, mY - SY);
      ModuleDetail.UserMouseMove(mX - SX, mY - SY);

      if (ModuleDetail.ShowDetail && isMouseDown)
      {
        if (Times < 3)
        {
          Times++;
        }
        else
        {
          ModuleDetail.myModuleList.MouseOnObject = null;
        }
      }

      // Leaving the tree width with no detail open resets SX and the tree width and deactivates
      // the panel; it hides only in auto-hide mode.
      if (mX > ModuleTree.Width && !ModuleDetail.ShowDetail)
      {
        if (Head.AutoHide) //如果不是自动隐藏状态下，将不进行自动隐藏处理
        {
          Visible = false;

          if (HideEvent != null) HideEvent();
        }

        SX = 0;
        ModuleTree.Width = 210;
        isMouseOn = false;
        Active = false;
      }
      else isMouseOn = true;

      // True only while the panel is still visible and the pointer counts as over it.
      return (Visible && isMouseOn);
    }

    /// <summary>
    /// 取消一切对象的非选中状态
    /// </summary>
    public static void CanelHilight()
    {
      // Clears hover and detail flags, and un-highlights the hovered object before the detail list
      // reference is dropped.
      ModuleDetail.isMouseOn = false;
      ModuleDetail.ShowDetail = false;
      ModuleTree.CurrentItemView.isMouseOn = false;
      ModuleTree.CurrentItemView = null;
      if (ModuleDetail.myModuleList.MouseOnObject != null)
      {
        ModuleDetail.myModuleList.MouseOnObject.isHighLight = false;
        ModuleDetail.myModuleList.MouseOnObject.isMouseOnBase = false;
        ModuleDetail.myModuleList.MouseOnObject = null;
      }
      ModuleDetail.myModuleList = null;
    }

    /// <summary>
    /// The wheel acts only when the header is shown, the panel is visible and the pointer is over
    /// the tree; the move replay refreshes hover at the new offset.
    /// </summary>
    public static bool Scroll(int mX, int mY, int Delta)
    {
      if (!Head.HeadShow) return false;
      if (!Visible) return false;
      if (mX > ModuleTree.Width) return false;

      SY += Delta;
      if (SY < BottomY) SY = BottomY;
      if (SY > TopY) SY = TopY; 
      UserMouseMove(mX, mY);

      return true;
    }

    public static void ResetScroll()
    {
      // The lower limit is minus (content height - Head.MaxHeight + 25): 20 lines of 30 with
      // MaxHeight 500 give BottomY = -125.
      BottomY = 0 - (ModuleTree.CurrentLine * ModuleTree.ItemView.PerHeight - Head.MaxHeight + 10 + 15);
    }

    public static void Draw(Graphics g)
    {
      if (!Visible) return;

      // Without detail the tree is shifted by Head.ShowX, and the scroll bar's x (sx) follows that
      // shift.
      if (ModuleDetail.ShowDetail)
      {
        ModuleTree.Draw(g, SX, SY);
      }
      else
      {
        ModuleTree.Draw(g, SX + Head.ShowX, SY);
      }
      ModuleDetail.Draw(g, SX, SY);

      //画出最左边
      int sx = 0;
      if (ModuleDetail.ShowDetail)
      {
        ModuleTree.Draw1(g, SX, SY);
      }
      else
      {
        ModuleTree.Draw1(g, SX + Head.ShowX, SY);
        sx = Head.ShowX;
      }

      //右侧滚动条
      int TempWidth = ModuleTree.CurrentLine * ModuleTree.ItemView.PerHeight;
      int TempHeight = (Head.MaxHeight - C_HeadLabel.MaxHeight - 15);

      if (TopY - BottomY != 0)
      {

        // Percent runs from 0 at TopY to 10000 at BottomY; with TopY 114, BottomY -125 and SY -5
        // it is 119*10000/239 = 4979. The thumb length is TempHeight²/TempWidth, and ShowDelta
        // moves it across the remaining track.
        int Percent = (TopY - SY) * 10000 / (TopY - BottomY);
        int ShowDelta = ((TempHeight - TempHeight * TempHeight / TempWidth) * (Percent)) / 10000;

        g.DrawLine(ScrollPen, sx + 5, TopY + 2 + ShowDelta, sx + 5, C_HeadLabel.MaxHeight + 2 + TempHeight * TempHeight / TempWidth - 4 + ShowDelta);
      }

      //浮动框
      if (FloatButton)
      {
        // The float overlay covers the tree area with a translucent fill.
        Rectangle r = new Rectangle(0, 0, ModuleTree.Width - 2, ModuleTree.Height);
        g.FillRectangle(floatBrush, r);
      }

    }
	}
}
