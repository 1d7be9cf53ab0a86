/*
 * Shows a vertical palette of template instruction blocks and turns a click on one into a new,
 * named copy in the main editing panel. The constructor builds every template once through the
 * New* factories and stores them in one flat list, with each two-part block's end marker as its
 * own entry. MouseMove sets the hover state and the hovered entry, which Draw and LeftMouseDown
 * then read. A press on an entry sends it to CloneNewIns, which adds the copy to
 * G.CGPanel.myModuleList and hides the panel. NeedShow then reopens the panel once the pointer has
 * left it, unless auto-hide is on.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using n_Head;
using n_LoopIns;
using n_CondiEndIns;
using n_WaitIns;
using n_IfElseIns;
using n_WhileIns;
using n_ExtIns;
using n_Language;
using n_GUIset;
using n_FuncIns;
using n_ForeverIns;
using n_ElseIns;
using n_MyIns;
using n_GUICommon;
using n_UserFunctionIns;
namespace n_InsPanel
{
    /// <summary>
    /// Panel state is kept in plain fields, and MouseMove must run for a point before LeftMouseDown
    /// or Draw can react to it there.
    /// </summary>
    public class InsPanel
    {
        /// <summary>
        /// Raised by the ShowLogicPanel setter on every assignment, even when the value does not
        /// change. Code that writes v_ShowLogicPanel directly skips it.
        /// </summary>
        public delegate void D_HideEvent();
        public D_HideEvent HideEvent;
        /// <summary>
        /// Vertical gap between a block head and its end marker in the layout.
        /// </summary>
        private const int InsPadding0 = 5;
        /// <summary>
        /// Gap left after a whole block before the next template starts.
        /// </summary>
        private const int InsPadding1 = 25;
        public Color BackColor;
        private SolidBrush EageBrush;
        private bool isMouseOn;
        private Brush BackBrush;
        /// <summary>
        /// Fixed array with room for 100 entries, of which the constructor fills 19. Every loop
        /// stops at C_MyInsListLength, so the slots after it are never read.
        /// </summary>
        private MyIns[] C_MyInsList;
        private int C_MyInsListLength;
        private Font f;
        private bool v_ShowLogicPanel;
        public bool ShowLogicPanel
        {
            get { return v_ShowLogicPanel; }
            set
            {
                v_ShowLogicPanel = value;
                if (HideEvent != null)
                {
                    HideEvent();
                }
            }
        }
        #region State
        /// <summary>
        /// SX and SY are the content offset used in hit tests, which subtract them from the mouse
        /// point. SY changes when the content is dragged or scrolled.
        /// </summary>
        public int SX;
        public int SY;
        public int Width;
        public int Height;
        #endregion

        #region Component
        SolidBrush alphab;
        SolidBrush onb;
        #endregion



        /// <summary>
        /// Entry under the pointer as found by the last MouseMove. Draw may move it back to the
        /// block head.
        /// </summary>
        MyIns MouseOnIns;
        /// <summary>
        /// These flags make the first clone of a function, if, iteration or while block post a
        /// one-time message. Forever posts its message every time, and loop, wait and user-function
        /// clones post none.
        /// </summary>
        bool FirstAddFuncIns = true;
        bool FirstAddIfcIns = true;
        bool FirstAddExtIns = true;
        bool FirstAddWhileIns = true;
        /// <summary>
        /// Templates are stacked from NowY = 125 downward at a fixed Indent of 40. A two-part block
        /// moves NowY by Inc + InsPadding0 = 25 and then by Inc + InsPadding1 = 45. For example,
        /// the user-function head sits at 125 and the forever block at 195. The factories place
        /// each end marker themselves, so NowY only decides where each head goes.
        /// </summary>
        public InsPanel(int x, int y)
        {
            f = new Font("宋体", 11);
            BackColor = GUIset.GUIbackColor;
            BackBrush = new SolidBrush(BackColor);
            alphab = new SolidBrush(Color.FromArgb(120, Color.LightGray));
            onb = new SolidBrush(Color.FromArgb(120, Color.LightGray));
            EageBrush = new SolidBrush(Head.InsButtonActiveColor);
            C_MyInsList = new MyIns[100];
            C_MyInsListLength = 0;

            // HideEvent has not been assigned yet, so the setter raises nothing here.
            ShowLogicPanel = false;
            isMouseDown = false;
            isMouseOn = false;
            int NowY = 20 + 100 + 5;
            int Inc = 20;
            int Indent = 40;

            NeedShow = false;

            // Templates get an empty Name; real names are only given to the copies made in
            // CloneNewIns.
            UserFunctionIns C1 = NewUserFunctionIns("", Indent, NowY);
            C1.UserName = "?void " + Language.UserDefine;
            C_MyInsList[C_MyInsListLength] = C1;
            C_MyInsListLength++;

            NowY += Inc + InsPadding0;

            // Listing the end marker as its own entry lets it be drawn and hit on its own.
            // CloneNewIns and Draw then step back from it to the head.
            C_MyInsList[C_MyInsListLength] = C1.InsEnd;
            C_MyInsListLength++;

            NowY += Inc + InsPadding1;

            ForeverIns C2 = NewForeverIns("", Indent, NowY);
            // Each template except the user function and the last FuncIns gets a pointer position
            // a quarter across and halfway down its own area.
            C2.UserMouseMove(true, Indent + C2.Width / 4, NowY + C2.Height / 2);
            C_MyInsList[C_MyInsListLength] = C2;
            C_MyInsListLength++;

            NowY += Inc + InsPadding0;

            C_MyInsList[C_MyInsListLength] = C2.InsEnd;
            C_MyInsListLength++;

            NowY += Inc + InsPadding1;

            LoopIns LP = NewLoopIns("", Indent, NowY);
            LP.UserMouseMove(true, Indent + LP.Width / 4, NowY + LP.Height / 2);
            C_MyInsList[C_MyInsListLength] = LP;
            C_MyInsListLength++;

            NowY += Inc + InsPadding0;

            C_MyInsList[C_MyInsListLength] = LP.InsEnd;
            C_MyInsListLength++;

            NowY += Inc + InsPadding1;

            WhileIns W = NewWhileIns("", Indent, NowY);
            W.UserMouseMove(true, Indent + W.Width / 4, NowY + W.Height / 2);
            C_MyInsList[C_MyInsListLength] = W;
            C_MyInsListLength++;

            NowY += Inc + InsPadding0;

            C_MyInsList[C_MyInsListLength] = W.InsEnd;
            C_MyInsListLength++;

            NowY += Inc + InsPadding1;

            IfElseIns E = NewIfElseIns("", Indent, NowY);
            E.UserMouseMove(true, Indent + E.Width / 4, NowY + E.Height / 2);
            C_MyInsList[C_MyInsListLength] = E;
            C_MyInsListLength++;

            NowY += Inc + InsPadding0;

            C_MyInsList[C_MyInsListLength] = E.InsEnd;
            C_MyInsListLength++;

            NowY += Inc + InsPadding1;

            ExtIns XX = NewExtIns("", Indent, NowY);
            XX.UserMouseMove(true, Indent + XX.Width / 4, NowY + XX.Height / 2);
            C_MyInsList[C_MyInsListLength] = XX;
            C_MyInsListLength++;

            NowY += Inc + InsPadding0;

            C_MyInsList[C_MyInsListLength] = XX.InsEnd;
            C_MyInsListLength++;

            NowY += Inc + InsPadding1;

            WaitIns WW = NewWaitIns("", Indent, NowY);
            WW.UserMouseMove(true, Indent + WW.Width / 4, NowY + WW.Height / 2);
            C_MyInsList[C_MyInsListLength] = WW;
            C_MyInsListLength++;

            // The wait block has no end marker, so it moves straight on by 45.
            NowY += Inc + InsPadding1;

            // Single FuncIns entries differ only in their Mes string and advance by their own
            // Height plus 25, since their heights may vary.
            FuncIns F = NewFuncIns("", "?void @FLOW " + Language.I_Return, Indent, NowY);
            F.UserMouseMove(true, Indent + F.Width / 4, NowY + F.Height / 2);
            C_MyInsList[C_MyInsListLength] = F;
            C_MyInsListLength++;

            NowY += F.Height + InsPadding1;

            FuncIns RG = NewFuncIns("", "?void @FLOW " + Language.I_Return + " ( ?int32 )", Indent, NowY);
            RG.UserMouseMove(true, Indent + RG.Width / 4, NowY + RG.Height / 2);
            C_MyInsList[C_MyInsListLength] = RG;
            C_MyInsListLength++;

            NowY += RG.Height + InsPadding1;


            FuncIns RG1 = NewFuncIns("", "?void @FLOW " + Language.I_Return + " ( ?bool )", Indent, NowY);
            RG1.UserMouseMove(true, Indent + RG1.Width / 4, NowY + RG1.Height / 2);
            C_MyInsList[C_MyInsListLength] = RG1;
            C_MyInsListLength++;

            NowY += RG1.Height + InsPadding1;

            FuncIns Brk = NewFuncIns("", "?void @FLOW " + Language.I_Break, Indent, NowY);
            Brk.UserMouseMove(true, Indent + Brk.Width / 4, NowY + Brk.Height / 2);
            C_MyInsList[C_MyInsListLength] = Brk;
            C_MyInsListLength++;

            NowY += Brk.Height + InsPadding1;

            FuncIns Tive = NewFuncIns("", "?void @FLOW " + Language.I_Continue, Indent, NowY);
            Tive.UserMouseMove(true, Indent + Tive.Width / 4, NowY + Tive.Height / 2);
            C_MyInsList[C_MyInsListLength] = Tive;
            C_MyInsListLength++;

            NowY += Tive.Height + InsPadding1;

            FuncIns Tive1 = NewFuncIns("", Language.ModuleFunc, Indent, NowY);
            C_MyInsList[C_MyInsListLength] = Tive1;
            C_MyInsListLength++;

            NowY += Tive1.Height + InsPadding1;







            SX = x;
            SY = y;
            Width = 210;
            // The panel height is wherever the layout stopped, so every template lies inside it.
            Height = NowY;
        }
    

        /// <summary>
        /// Does nothing while hidden. It fills the background at Head.ShowX, draws 1-pixel left,
        /// right and top edges starting at y = 105, then draws the entries shifted by (Head.ShowX,
        /// SY). The hovered block is drawn again last so it sits on top. Save and Restore stop the
        /// shift from affecting anything drawn afterwards.
        /// </summary>
        public void Draw(Graphics g)
        {
            if (!ShowLogicPanel)
            {
                return;
            }

            Brush B;
            if (isMouseOn)
            {
                B = BackBrush;
            }
            else
            {
                B = BackBrush;
            }
            Rectangle R = new Rectangle(Head.ShowX, 0, Width, Height);
            g.FillRectangle(B, R);
            g.FillRectangle(EageBrush, Head.ShowX, 100 + 5, 1, Height);
            g.FillRectangle(EageBrush, Head.ShowX + Width - 1, 100 + 5, 1, Height);
            g.FillRectangle(EageBrush, Head.ShowX, 100 + 5, Width - 1, 1);

            

            GraphicsState state = g.Save();
            g.TranslateTransform(Head.ShowX, SY);
            #region  画画区域
            for (int I = 0; I < C_MyInsListLength; I = I + 1)
            {
                C_MyInsList[I].Draw1(g);
            }
            if (isMouseOn)
            {
                if (MouseOnIns != null)
                {

                    // An end marker steps back to its PreIns, and the next check steps back again
                    // if that gives an ElseIns. This reaches the head for both the two-part and
                    // three-part chains, and the result is written into MouseOnIns itself.
                    if (MouseOnIns is CondiEndIns)
                    {
                        MouseOnIns = MouseOnIns.PreIns;
                    }
                    if (MouseOnIns is ElseIns)
                    {
                        MouseOnIns = MouseOnIns.PreIns;
                    }

                    // Redraws the head and at most two instructions linked after it, which covers
                    // head, else and end.
                    MouseOnIns.Draw1(g);

                    if (MouseOnIns.NextIns != null)
                    {
                        MouseOnIns.NextIns.Draw1(g);
                        if (MouseOnIns.NextIns.NextIns != null)
                        {
                            MouseOnIns.NextIns.NextIns.Draw1(g);
                        }
                    }

                }
            }
            #endregion
            //还原
            g.Restore(state);

            
        }
        /// <summary>
        /// Drag state: while isMouseDown is true, MouseMove scrolls the content by the vertical
        /// distance from lastY.
        /// </summary>
        bool isMouseDown;
        int LastX;
        int lastY;
        /// <summary>
        /// Returns false if the panel is hidden or the last MouseMove found the pointer outside it.
        /// Otherwise the click is consumed and true is returned even if no entry was hit. Hitting
        /// an entry makes a clone rather than starting a drag, so the drag flag is cleared again.
        /// </summary>
        public bool LeftMouseDown(int mX, int mY)
        {
            if (!ShowLogicPanel)
            {
                return false;
            }
            if (isMouseOn)
            {
                isMouseDown = true;
                LastX = mX;
                lastY = mY;
                MyIns DragIns = null;
                for (int I = 0; I < C_MyInsListLength; I = I + 1)
                {
                    if (C_MyInsList[I].MouseIsInside(mX - SX, mY - SY))
                    {
                        DragIns = C_MyInsList[I];
                        break;
                    }
                }

                if (DragIns != null)
                {
                    CloneNewIns(DragIns);
                    // Writing the field directly skips the setter, so HideEvent is not raised for
                    // this hide.
                    v_ShowLogicPanel = false; //不去影响FormLogicPanel.IsAlwaysShow
                    // NeedShow hands reopening over to MouseMove, which checks it even while the
                    // panel is hidden.
                    NeedShow = true;//避免遮挡了自己按下的指令,导致界面崩溃
                    isMouseDown = false;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Ends any content drag, whatever the pointer position or visibility.
        /// </summary>
        public void LeftMouseUp(int mX, int mY)
        {
            isMouseDown = false;
        }
        bool NeedShow;
        /// <summary>
        /// The NeedShow check comes before the visibility checks, because the panel is hidden at
        /// that point. Hover is judged by mX &lt; Width, measured from x = 0, not from SX. While
        /// dragging, moving from lastY 300 to 320 adds 20 to SY. Leaving the panel with auto-hide
        /// on hides it through the setter, which does raise HideEvent. Returns whether the pointer
        /// is over the panel.
        /// </summary>
        public bool MouseMove(int mX, int mY)
        {
            
            if (NeedShow == true)
            {
                if (mX > Width)//鼠标移开了
                {
                    if (!Head.AutoHide)//不需要自动隐藏
                    {
                        v_ShowLogicPanel = true;
                        NeedShow = false;
                    }
                }
                
            }


            if (!Head.HeadShow)
            {
                return false;
            }
            if (!ShowLogicPanel)
            {
                return false;
            }
            if (isMouseDown)
            {
                SY = SY + (mY - lastY);
                LastX = mX;
                lastY = mY;
            }
            isMouseOn = (mX < Width);
            
            if (isMouseOn)
            {
                // Cleared first so that a point on no entry leaves nothing highlighted; the first
                // entry that contains the point wins.
                MouseOnIns = null;
                for (int I = 0; I < C_MyInsListLength; I = I + 1)
                {
                    if (C_MyInsList[I].MouseIsInside(mX - SX, mY - SY))
                    {
                        MouseOnIns = C_MyInsList[I];
                        break;
                    }
                }
            }
            else
            {
                if (Head.AutoHide)
                {
                    ShowLogicPanel = false;
                }
            }
            return isMouseOn;
        }
        /// <summary>
        /// Consumes the wheel only when the panel is shown and the pointer is within Width. Delta
        /// is added to SY as is, so positive values move the content down, and this class puts no
        /// bounds on SY. MouseMove is called again because the entries have moved under the
        /// pointer.
        /// </summary>
        public bool Scroll(int mX, int mY, int Delta)
        {
            if (!Head.HeadShow)
            {
                return false;
            }
            if (!ShowLogicPanel)
            {
                return false;
            }
            if (mX > Width)
            {
                return false;
            }
            SY = SY + Delta;
            MouseMove(mX, mY);
            return true;
        }

        /// <summary>
        /// Half-open test: SX and SY count as inside, while SX + Width and SY + Height do not.
        /// </summary>
        private bool isMouseInSide(int mX, int mY)
        {
            if (mX >= SX && mX < SX + Width && mY >= SY && mY < SY + Height)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Makes a fresh copy at (0, 0) of the block the pressed template belongs to, so a hit on
        /// an end or else marker is first moved back to the head. Each new part gets its own
        /// SearchName result and isNewTick = 3, and the head is added to myModuleList before its
        /// end. Types are tested in order and the first match wins, so a subclass of an earlier
        /// type takes that earlier branch.
        /// </summary>
        private void CloneNewIns(MyIns mi)
        {
            if (mi is CondiEndIns)
            {
                mi = mi.PreIns;
            }
            if (mi is ElseIns)
            {
                mi = mi.PreIns;
            }




            if (mi is FuncIns)
            {

                // The copy keeps the template's Mes, so each function template produces its own
                // kind of instruction.
                FuncIns FI = NewFuncIns(GUICommon.SearchName(G.CGPanel), (mi as FuncIns).Mes, 0, 0);
                FI.isNewTick = 3;
                if (FirstAddFuncIns)
                {
                    FirstAddFuncIns = false;
                    string Mes = Language.ModuleFuncMes;
                    G.CGPanel.AddMesPanel(Mes, MesType.TranslateUserButton, FI);
                }
                G.CGPanel.myModuleList.Add(FI);
            }
            else if (mi is WaitIns)
            {
                WaitIns FI = NewWaitIns(GUICommon.SearchName(G.CGPanel), 0, 0);


                FI.isNewTick = 3;
                G.CGPanel.myModuleList.Add(FI);
            }
            else if (mi is IfElseIns)
            {
                IfElseIns FI = NewIfElseIns(GUICommon.SearchName(G.CGPanel), 0, 0);

                FI.isNewTick = 3;

                G.CGPanel.myModuleList.Add(FI);

                // The factory gave the end the same Name as the head. A second SearchName call,
                // made after the head was added to the list, replaces it.
                FI.InsEnd.Name = GUICommon.SearchName(G.CGPanel);

                FI.InsEnd.isNewTick = 3;

                if (FirstAddIfcIns)
                {
                    FirstAddIfcIns = false;
                    string Mes = Language.IfMes;
                    G.CGPanel.AddMesPanel(Mes, MesType.TranslateUserButton, FI);
                }
                G.CGPanel.myModuleList.Add(FI.InsEnd);
            }
            else if (mi is ExtIns)
            {
                ExtIns FI = NewExtIns(GUICommon.SearchName(G.CGPanel), 0, 0);

                FI.isNewTick = 3;

                G.CGPanel.myModuleList.Add(FI);

                FI.InsEnd.Name = GUICommon.SearchName(G.CGPanel);

                FI.InsEnd.isNewTick = 3;

                if (FirstAddExtIns)
                {
                    FirstAddExtIns = false;
                    string Mes = Language.I_IterMes;
                    G.CGPanel.AddMesPanel(Mes, MesType.TranslateUserButton, FI);
                }
                G.CGPanel.myModuleList.Add(FI.InsEnd);
            }
            else if (mi is ForeverIns)
            {
                ForeverIns FI = NewForeverIns(GUICommon.SearchName(G.CGPanel), 0, 0);

                FI.isNewTick = 3;

                G.CGPanel.myModuleList.Add(FI);

                FI.InsEnd.Name = GUICommon.SearchName(G.CGPanel);

                FI.InsEnd.isNewTick = 3;

                // No first-time flag here, so every forever clone posts its message.
                string Mes = Language.ForeverMes;
                G.CGPanel.AddMesPanel(Mes, MesType.WhileButton, FI);

                G.CGPanel.myModuleList.Add(FI.InsEnd);
            }
            else if (mi is LoopIns)
            {
                LoopIns FI = NewLoopIns(GUICommon.SearchName(G.CGPanel), 0, 0);

                FI.isNewTick = 3;

                G.CGPanel.myModuleList.Add(FI);

                FI.InsEnd.Name = GUICommon.SearchName(G.CGPanel);
                FI.InsEnd.isNewTick = 3;
                G.CGPanel.myModuleList.Add(FI.InsEnd);
            }
            else if (mi is WhileIns)
            {
                WhileIns FI = NewWhileIns(GUICommon.SearchName(G.CGPanel), 0, 0);

                FI.isNewTick = 3;

                G.CGPanel.myModuleList.Add(FI);

                FI.InsEnd.Name = GUICommon.SearchName(G.CGPanel);

                FI.InsEnd.isNewTick = 3;

                if (FirstAddWhileIns)
                {
                    FirstAddWhileIns = false;
                    string Mes = Language.I_WhileMes;
                    G.CGPanel.AddMesPanel(Mes, MesType.TranslateUserButton, FI);
                }
                G.CGPanel.myModuleList.Add(FI.InsEnd);
            }
            else if (mi is UserFunctionIns)
            {
                UserFunctionIns USF = NewUserFunctionIns(GUICommon.SearchName(G.CGPanel), 0, 0);
                USF.isNewTick = 3;

                G.CGPanel.myModuleList.Add(USF);

                USF.InsEnd.Name = GUICommon.SearchName(G.CGPanel);

                USF.InsEnd.isNewTick = 3;

                G.CGPanel.myModuleList.Add(USF.InsEnd);
            }
            else
            {
                // Any type not matched above is reported with its runtime type name, and nothing
                // is added.
                G.FlashBox.Run("未知的指令类型: " + mi.GetType());
            }
        }
        /// <summary>
        /// Public factory for a user-function head with a CondiEndIns end 5 pixels below it. Both
        /// are linked both ways through InsEnd/NextIns and PreIns/InsStart. Only this end is marked
        /// CanLinked = false.
        /// </summary>
        public UserFunctionIns NewUserFunctionIns(string Name, int x, int y)
        {
            UserFunctionIns tFI = new UserFunctionIns();
            tFI.SetUserValue(Name, null, n_Language.Language.FlashTimes, x, y, 0, true);
            CondiEndIns tFI1 = new CondiEndIns();
            tFI1.SetUserValue(Name, null, x, y + tFI.Height + 5, 0);
            
            
            tFI1.CanLinked = false;
            tFI1.InsStart = tFI;
                        
            tFI.InsEnd = tFI1;
            tFI.NextIns = tFI1;

            tFI1.PreIns = tFI;
            return tFI;
        }
        /// <summary>
        /// Single instruction with no end marker; its behaviour comes entirely from Mes.
        /// </summary>
        private FuncIns NewFuncIns(string Name, string Mes, int x, int y)
        {
            FuncIns FI = new FuncIns();
            FI.SetUserValue(Name, null, Mes, x, y, 0);
            return FI;
        }
        /// <summary>
        /// Takes a "?bool" type string and has no end part, which is why CloneNewIns adds only one
        /// entry for it.
        /// </summary>
        private WaitIns NewWaitIns(string Name, int x, int y)
        {
            WaitIns FI = new WaitIns();
            FI.SetUserValue(Name, null, "?bool", x, y, 0);
            return FI;
        }
        /// <summary>
        /// Same head/end linking as the other two-part factories, with a "?bool" type string.
        /// </summary>
        private WhileIns NewWhileIns(string Name, int x, int y)
        {
            WhileIns FI = new WhileIns();
            FI.SetUserValue(Name, null, "?bool", x, y, 0);
            CondiEndIns FI1 = new CondiEndIns();
            FI1.SetUserValue(Name, null, x, y + FI.Height + 5, 0);

            FI.InsEnd = FI1;
            FI.NextIns = FI1;
            FI1.PreIns = FI;
            FI1.InsStart = FI;
            return FI;
        }
        /// <summary>
        /// Three-part chain of head, ElseIns and end, placed at y, y + Height + 5 and y + 2·Height
        /// + 10. The else part points to both ends of the block, and NextIns runs head → else →
        /// end.
        /// </summary>
        private IfElseIns NewIfElseIns0(string Name, int x, int y)
        {
            IfElseIns FI = new IfElseIns();
            FI.SetUserValue(Name, null, "?bool", x, y, 0);
            ElseIns FI0 = new ElseIns();

            FI0.SetUserValue(Name, null, x, y + FI.Height + 5, 0);
            CondiEndIns FI1 = new CondiEndIns();

            FI1.SetUserValue(Name, null, x, y + 2 * FI.Height + 10, 0);


            FI.InsEnd = FI1;
            FI1.InsStart = FI;

            FI.ElseIns = FI0;
            FI0.InsStart = FI;
            FI0.InsEnd = FI1;

            FI.NextIns = FI0;
            
            FI0.PreIns = FI;
            FI0.NextIns = FI1;
            FI1.PreIns = FI0;
            return FI;
        }
        /// <summary>
        /// Two-part if block: ElseIns is set to null explicitly, and the head links straight to its
        /// end.
        /// </summary>
        private IfElseIns NewIfElseIns(string Name, int x, int y)
        {
            IfElseIns FI = new IfElseIns();
            FI.SetUserValue(Name, null, "?bool", x, y, 0);
            CondiEndIns FI1 = new CondiEndIns();
            FI1.SetUserValue(Name, null, x, y + FI.Height + 5, 0);
            

            FI.InsEnd = FI1;
            FI1.InsStart = FI;

            FI.ElseIns = null;
            FI.NextIns = FI1;

            FI1.PreIns = FI;
            return FI;
        }
        /// <summary>
        /// The forever head gets no type string, unlike the loop, while and iteration heads.
        /// </summary>
        private ForeverIns NewForeverIns(string Name, int x, int y)
        {
            ForeverIns FI = new ForeverIns();
            FI.SetUserValue(Name, null, x, y, 0);
            CondiEndIns FI1 = new CondiEndIns();
            FI1.SetUserValue(Name, null, x, y + FI.Height + 5, 0);

            FI.InsEnd = FI1;
            FI.NextIns = FI1;
            FI1.PreIns = FI;
            FI1.InsStart = FI;
            return FI;
        }
        /// <summary>
        /// Loop head with an "?int32" type string, linked to its end marker like the other blocks.
        /// </summary>
        private LoopIns NewLoopIns(string Name, int x, int y)
        {
            LoopIns FI = new LoopIns();
            FI.SetUserValue(Name, null, "?int32", x, y, 0);
            CondiEndIns FI1 = new CondiEndIns();
            FI1.SetUserValue(Name, null, x, y + FI.Height + 5, 0);

            FI.InsEnd = FI1;
            FI.NextIns = FI1;
            FI1.PreIns = FI;
            FI1.InsStart = FI;
            return FI;
        }
        /// <summary>
        /// Iteration head with a "?module" type string, linked to its end in the same way.
        /// </summary>
        private ExtIns NewExtIns(string Name, int x, int y)
        {
            ExtIns FI = new ExtIns();
            FI.SetUserValue(Name, null, "?module", x, y, 0);
            CondiEndIns FI1 = new CondiEndIns();
            FI1.SetUserValue(Name, null, x, y + FI.Height + 5, 0);

            FI.InsEnd = FI1;
            FI.NextIns = FI1;
            FI1.PreIns = FI;
            FI1.InsStart = FI;
            return FI;
        }
    }
}
