/*
 * Parses a space-separated expression text into a flat node tree, lays the nodes out, renders them
 * into a cached bitmap, handles hover and click editing, and generates program code from the tree.
 * Set is the entry point: Paser turns each parenthesised group into a child node referenced as #k,
 * Scan assigns level, X and width, and ScaleAndRefresh builds a zoomed bitmap that ShowOne paints
 * recursively. Mouse handlers hit-test nodes from the highest index down. An accepted edit
 * replaces one node's words, rebuilds the text with JionEXP and calls Set again. The static Init
 * must run before any drawing, and Set must run before Draw, MouseMove or GetExpCode.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace n_EXP
{
    /// <summary>
    /// Draw adds X and Y to the owner's MidX and MidY, so the expression is positioned relative to
    /// its owner. Node coordinates inside ExpTree are relative to the expression's own bitmap, in
    /// unzoomed pixels.
    /// </summary>
    public class EXP
    {
        //------------类-------------
        //被指令引用类
        private n_MyObject.MyObject owner;

        //--------显示相关-----------
        public deleExpChanged ExpChanged;

        //显示位置
        public int X;
        public int Y;

        //整个显示区域大小
        public int Width;
        /// <summary>
        /// Width and Height are the unzoomed size computed by Paser. Width is the widest node plus
        /// 2, and Height is ExpHeight + 4 + MaxLevel * PerLevelHeight + 2.
        /// </summary>
        public int Height;

        //显示层次
        public static Brush WordBrush;        //文字
        /// <summary>
        /// These styles are static and shared by every instance, and only Init assigns them.
        /// Drawing before Init runs would find them null.
        /// </summary>
        private static Brush CModuleBrush;        //C模块
        private static Pen CModuleEagePen;      //轮廓
        private static Brush VoidOperBrush;//新指令操作
        private static Brush VoidOperBrush1;
        private static Pen VoidOperPen;
        private static Pen VoidOperPen1;
        private static Brush ValueOperBrush;//表达式指令操作
        private static Pen ValueOperPen;
        private static Pen MouseOnPen;//过渡层
        private static Brush FillBrush0;//填充区域
        private static Pen FillPen0;
        private static Brush FillBrush1;//填充区域
        private static Pen FillPen1;

        //具体指令Bitmap图像
        private Bitmap EXPImage;
        //表达式字符串
        private string strEXP;
        //表达式建立时用的Graphics
        private Graphics g;

        //--------------表达式解析树--------------
        //表达式解析树
        public ENote[] ExpTree;
        //表达式个数
        private int Length;
        //最大表达式个数
        private const int MaxEXPNumber = 80;
        //表达式解析树里的表达式的最大层数
        private int MaxLevel;
        //单个表达式的高
        private static int ExpHeight;

        const int ExpModuleWPadding = 0;//每个表达式左右填充距离
        const int ExpModuleHPadding = 1;//每个表达式上下填充距离
        /// <summary>
        /// ExpAllHPadding is the vertical offset of every text line from the top of its node box in
        /// ShowOne.
        /// </summary>
        const int ExpAllHPadding = 2;  //整个表达式的上下填充距离
        const int WordPadding = 0;                    //每个词语的填充距离
        /// <summary>
        /// PerLevelHeight is the vertical step between nesting levels, since ENote.Y = Level * 4.
        /// It is also the extra height given to each node box and, per level, to the total Height.
        /// </summary>
        const int PerLevelHeight = 4;                 //层级高度

        //--------编辑器相关--------
        private bool isHighted;
        /// <summary>
        /// LastScale and LastFlash hold the panel zoom and blink state seen by the previous Draw,
        /// so the bitmap is rebuilt only when one of them changes.
        /// </summary>
        private int LastScale;
        private bool LastFlash;
        /// <summary>
        /// ExistNullIns is set while rendering when a placeholder node or the ModuleFunc text is
        /// drawn. Draw uses it to decide on blinking, and GetExpCode uses it to report an error.
        /// </summary>
        bool ExistNullIns;

        //--------翻译相关-------
        public bool TranslateOK = false;
        /// <summary>
        /// Translate is a global switch. TranslateOK is per instance, so each expression is
        /// translated only once, on its first MouseMove after the switch is set.
        /// </summary>
        public static bool Translate = false;


        /// <summary>
        /// 为每个对象取出需要的显示资源
        /// </summary>
        public static void Init()
        {
            // Must be called before any EXP is drawn. The theme is read from SystemData.isBlack at
            // call time, so a theme change only affects these shared styles after Init is called
            // again.
            MouseOnPen = new Pen(Color.OrangeRed, 2);

            if (n_MainSystemData.SystemData.isBlack)
            {
                CModuleBrush = new SolidBrush(Color.FromArgb(160, 175, 228));	   //实填充矩形
                CModuleEagePen = Pens.SlateBlue;	                              //矩形轮廓笔

                FillBrush0 = new SolidBrush(Color.FromArgb(255, 255, 255));                 //实填充矩形
                FillPen0 = new Pen(Color.FromArgb(255, 255, 255));                          //矩形轮廓笔
                FillBrush1 = new SolidBrush(Color.FromArgb(180, 180, 180));                 //实填充矩形
                FillPen1 = new Pen(Color.FromArgb(100, 100, 100));                          //矩形轮廓笔

                VoidOperBrush = new SolidBrush(Color.FromArgb(235, 179, 147));			   //实填充矩形
                VoidOperBrush1 = new SolidBrush(Color.FromArgb(235, 179, 147));			   //实填充矩形
                VoidOperPen = new Pen(Color.FromArgb(180, 100, 60));				   //矩形轮廓笔
                VoidOperPen1 = new Pen(Color.FromArgb(180, 100, 60));				   //矩形轮廓笔

                WordBrush = new SolidBrush(Color.FromArgb(194, 193, 235));		
            }
            else
            {
                CModuleBrush = Brushes.CornflowerBlue;	                            //实填充矩形
                CModuleEagePen = new Pen(Color.White);	                            //矩形轮廓笔

                FillBrush0 = new SolidBrush(Color.White);                 			//实填充矩形
                FillPen0 = new Pen(Color.FromArgb(0, 0, 255));						//矩形轮廓笔
                FillBrush1 = new SolidBrush(Color.White);                 			//实填充矩形
                FillPen1 = new Pen(Color.FromArgb(0, 0, 255));						//矩形轮廓笔

                VoidOperBrush = new SolidBrush(Color.FromArgb(190, 160, 230));			//实填充矩形
                VoidOperBrush1 = new SolidBrush(Color.FromArgb(170, 140, 210));			//实填充矩形
                VoidOperPen = new Pen(Color.FromArgb(150, 80, 140));				//矩形轮廓笔
                VoidOperPen1 = new Pen(Color.FromArgb(120, 65, 120));				//矩形轮廓笔

                ValueOperBrush = new SolidBrush(Color.FromArgb(210, 120, 210));		//实填充矩形
                ValueOperPen = new Pen(Color.FromArgb(150, 80, 40));				//矩形轮廓笔

                WordBrush = new SolidBrush(Color.FromArgb(60, 170, 120));		    
            }
        }

        /// <summary>
        /// 表达式类初始化
        /// </summary>
        public EXP(n_MyObject.MyObject o, int x, int y)
        {
            // The constructor creates no bitmap, so Set must be called before Draw. ExpTree is
            // allocated at the fixed capacity MaxEXPNumber. Parsing more than 80 nodes makes the
            // store in PaserOneNote throw IndexOutOfRangeException.
            owner = o;

            ExpTree = new ENote[MaxEXPNumber];
            Length = 0;

            isHighted = false;
            X = x;
            Y = y;
            Width = 0;
            Height = 0;
            ExistNullIns = false;
            // ExpHeight is static, so every instance and every ENote created afterwards uses the
            // height of the current ExpFont.
            ExpHeight = n_GUIset.GUIset.ExpFont.Height;
            // 1024 is the divisor used with AScale in ScaleAndRefresh, so this initial value
            // stands for a 1:1 zoom.
            LastScale = 1024;
            LastFlash = false;
        }

        /// <summary>
        /// 绘图函数
        /// </summary>
        public void Draw(Graphics g, int StartX, int StartY)
        {
            // Blink and zoom tracking apply only when the owner sits in an object list. Otherwise
            // the cached bitmap is drawn as it is.
            if (owner.myObjectList != null)
            {
                // A toggle of the panel's Flash flag re-renders only if a placeholder is on show.
                // ShowOne then switches it between the yellow/red and blue styles. isHighted is
                // passed so that the hover styling survives the redraw.
                if (G.CGPanel != null && LastFlash != n_ImagePanel.ImagePanel.Flash && ExistNullIns == true)
                {
                    RefreshBitmap(isHighted);
                }
                // A zoom change needs a new bitmap size, not just a repaint, so the Graphics
                // object is recreated.
                if (LastScale != n_ImagePanel.ImagePanel.AScale)
                {
                    ScaleAndRefresh();
                }
                LastScale = n_ImagePanel.ImagePanel.AScale;
                LastFlash = n_ImagePanel.ImagePanel.Flash;
            }
            // EXPImage is sized for the current zoom but drawn into the unzoomed Width x Height
            // rectangle. It exists only after Set has run.
            g.DrawImage(EXPImage, StartX + owner.MidX + X, StartY + owner.MidY + Y, Width, Height);
        }

        /// <summary>
        /// 点击处理函数
        /// </summary>
        public bool MouseClick(int mX, int mY)
        {
            //将mX，mY先减去X，Y的偏移值变成相对于此指令的坐标
            //然后再用Height减，好让Y坐标转正直观(左下角为原点)
            //而不是像Windows那样原点在左上角
            mX = mX - X;
            // Example: with Y = 10 and Height = 30, a click at mY = 35 becomes 10 + 30 - 35 = 5.
            // That is 5 pixels above the bottom edge, in the same direction in which ENote.Y grows
            // with level.
            mY = Y + Height - mY;

            string OldStr = strEXP;
            bool ret = false;
            bool IfDouble = false;
            try
            {
                // Children are appended after their parent in Paser and are drawn over it in
                // ShowOne. Scanning from the highest index down therefore finds the innermost node
                // under the mouse first.
                for (int i = Length - 1; i >= 0; i--)
                {
                    if (isMouseIn(mX, mY, ExpTree[i]) == true)
                    {
                        // The return value only says that some node was hit, whether or not it was
                        // then edited.
                        IfDouble = true;
                        if ((ExpTree[i].GetExpType() == "@FLOW" || ExpTree[i].GetExpType() == "@OPER" || ExpTree[i].GetExpType() == "@OPERS") && ExpTree[i].GetOperType() == "?void")
                        {
                        }

                        // In touch mode a hit is only reported: no editor opens and the expression
                        // stays unchanged.
                        if (n_MainSystemData.SystemData.isTouchMode)
                        {
                            return IfDouble;
                        }

                        //表达式编辑器的参数
                        string para = null;
                        // The words after the oper type and the expression type become the
                        // editor's current value. For example, [?int32, @WORD, 5] gives "5". Child
                        // references stay in the value as #k tokens.
                        if (ExpTree[i].WordList.Length >= 3)
                        {
                            for (int j = 2; j < ExpTree[i].WordList.Length; j++)
                            {
                                para = para + ExpTree[i].WordList[j] + " ";
                            }
                            para = para.Remove(para.Length - 1);
                        }

                        //当表达式所属指令的返回类型为void时，需要判断当前编辑区域的类型
                        string ReturnType = null;
                        // The loop walks back to the first instruction in the chain, and its kind
                        // sets the return type passed to the editor. A user function gives its
                        // RType, an event gives ?void, and anything else leaves null. If the owner
                        // is not a MyIns, the cast throws and the catch below restores the old
                        // text.
                        n_MyIns.MyIns now = (n_MyIns.MyIns)(object)owner;
                        while (now.PreIns != null) now = now.PreIns;

                        if (now is n_UserFunctionIns.UserFunctionIns)
                        {
                            //自定义函数指令
                            ReturnType = ((n_UserFunctionIns.UserFunctionIns)(object)now).RType;
                        }
                        if (now is n_EventIns.EventIns)
                        {
                            //框图界面中的当前下拉框
                            ReturnType = "?void";
                        }

                        //编辑器
                        int backsindex = 0;
                        // backsindex receives the chosen item's index into
                        // commonEXPBox.InnerNameList. Editors other than the common box leave it
                        // 0.
                        string innername = ShowEXPEditor(ReturnType, out backsindex, ExpTree[i].GetOperType(), para, ExpTree[i].GetExpType());

                        // This runs only after a choice made in the common box, when cM is set.
                        // Some functions of the Text_v1 and Text_v2 libraries set GUIcoder flags
                        // for number display or clearing. show_number from the plain Text library
                        // queues an explanatory message at level 3 on the panel for this owner.
                        if (innername != null && G.commonEXPBox.cM != null)
                        {
                            string prompt = null;
                            string strinnername = G.commonEXPBox.InnerNameList[backsindex];
                            if (G.commonEXPBox.cM.MacroFilePath == n_OS.OS.ModuleLibPath + "engine\\Text_v1\\Text.B" || G.commonEXPBox.cM.MacroFilePath == n_OS.OS.ModuleLibPath + "engine\\Text_v2\\Text.B")
                            {
                                if (strinnername == "show_number" || strinnername == "show_number_f")
                                {
                                    n_GUIcoder.GUIcoder.ExistShowNumberIns = true;
                                }
                                if (strinnername == "clear" || strinnername == "clear_line" || strinnername == "set_format")
                                {
                                    n_GUIcoder.GUIcoder.ExistClearNumberIns = true;
                                }
                            }
                            if (G.commonEXPBox.cM.MacroFilePath == n_OS.OS.ModuleLibPath + "engine\\Text\\Text.B" && strinnername == "show_number")
                            {
                                prompt = "您用到了信息显示器的显示数字功能, " + 
                                        "这个功能不会清除屏幕上对应位置的旧数字, " + 
                                        "会导致显示的数字和屏幕原来的字符混到一起, 例如: " + 
                                        "之前屏幕从第一行第一列开始显示数字12345, 这次通过这个指令从第一行第一列开始显示67, " + 
                                        "那么屏幕上最终结果是 67345. " + 
                                        "为了避免这种情况, "+
                                        "您需要清掉之前的数字, 可在显示数字之前通过清空屏幕指令实现. " + 
                                        "或者也可以通过在指定位置显示若干个空格字符间接达到清屏的效果. " + 
                                        "推荐的最佳方案是: " + 
                                        "在指定位置显示数字之前, 先通过显示(几个空格)信息指令, 覆盖之前的字符";
                            }

                            if (prompt != null)
                            {
                                G.CGPanel.AddMesPanel(prompt, 3, owner);
                            }
                        }
                        // A null result means the editor was cancelled, and nothing changes. An
                        // empty result turns the node back into its bare type, a placeholder. Any
                        // other result is prefixed with the type, so "?int32" and "@WORD 5" give
                        // "?int32 @WORD 5".
                        if (innername != null)
                        {
                            if (innername == "")
                            {
                                innername = ExpTree[i].GetOperType();
                            }
                            else
                            {
                                innername = ExpTree[i].GetOperType() + " " + innername;
                            }
                            // The node now holds a single word that contains spaces. isNull is
                            // therefore false, JionEXP emits the word verbatim, and Set re-parses
                            // it into proper nodes.
                            ExpTree[i].WordList = new string[] { innername };
                            ret = true;
                        }
                        // Only the topmost hit node is handled, even if lower nodes also contain
                        // the point.
                        break;
                    }
                }
                if (ret == true)
                {
                    // Rebuilding from ExpTree[0] folds the edited node back into the full text
                    // before everything is re-parsed.
                    strEXP = JionEXP(ExpTree[0]);
                    Set(strEXP);
                }
            }
            catch (Exception esq)
            {
                // Any exception during casting, editing or re-parsing restores the text from
                // before the click and rebuilds the tree, layout and bitmap from it.
                ret = false;
                strEXP = OldStr;
                Set(strEXP);
                MessageBox.Show("表达式错误: " + esq.ToString());
            }
            return IfDouble;
        }

        /// <summary>
        /// 鼠标移动处理，判断鼠标所在的指令
        /// </summary>
        public void MouseMove(bool visMouseOn, int mX, int mY)
        {
            // Translation is deferred to the first mouse move after the global switch is set, and
            // it re-parses the expression through Set.
            if (Translate == true && TranslateOK == false)
            {
                TranslateOK = true;
                TranslateToEnglish();
            }

            //当鼠标离开了控件，并且标记没被清零过时
            if (visMouseOn == false && isHighted == false)
            {
                //什么也不做
                return;
            }

            //将mX，mY先减去X，Y的偏移值变成相对于此指令的坐标
            //然后再用Height减，好让Y坐标转正直观(左下角为原点)
            //而不是像Windows那样原点在左上角
            mX = mX - X;
            mY = Y + Height - mY;

            //除去高亮标记
            for (int i = 0; i < Length; i++)
            {
                // Every node's hover flag is cleared first, so at most one node is set again by
                // the loop below.
                ExpTree[i].isMouseOn = false;
            }

            //将isHighted标记去掉，之后里面如果出现了选中则会置1变高亮，
            //用这种逻辑判断的目的是如果鼠标移动很快，而连续的刷新消息
            //之间没有及时响应，导致了第一个指令的消失后仍然高亮，而检测
            //不到第二个指令的高亮开始，所以要加上这个判断
            isHighted = false;
            //从后向前判断，当前显示的区域可能叠加，后面的在最前
            for (int i = Length - 1; i >= 0; i--)
            {
                if (isMouseIn(mX, mY, ExpTree[i]) == true)
                {
                    isHighted = true;
                    ExpTree[i].isMouseOn = true;
                    break;
                }
            }

            // While the mouse is over the control, isHighted stays set. The next move with
            // visMouseOn false therefore passes the early return once, clears the node highlight,
            // and renders without hover styling.
            isHighted = isHighted || visMouseOn;

            //刷新显示
            RefreshBitmap(visMouseOn);
        }

        /// <summary>
        /// 设置显示的内容
        /// </summary>
        public void Set(string Exp)
        {
            // The order matters. Paser needs the new text and may rewrite strEXP. ScaleAndRefresh
            // needs the Width and Height that Paser computed. Listeners are notified last, so they
            // see the finished state.
            isHighted = false;
            strEXP = Exp;
            Paser(Exp);
            ScaleAndRefresh();

            if (ExpChanged != null)
            {
                ExpChanged();
            }
        }

        public void TranslateToEnglish()
        {
            // The whole text is rebuilt from the tree, with module calls rewritten through each
            // module's element table, and then re-parsed.
            strEXP = TranslateOneNote(ExpTree[0]);
            Set(strEXP);
        }

        /// <summary>
        /// 取得汉语操作符对应的英语字符串
        /// </summary>
        public string TranslateOneNote(ENote e)
        {
            // Placeholder nodes translate to their bare type.
            if (e.isNull())
            {
                return e.GetOperType();
            }
            string ans = "";
            int n = e.WordList.Length;
            if (e.GetExpType() == ENote.t_MFUNC || e.GetExpType() == ENote.t_MVAR)
            {
                // Module calls and module variables look up the module named by the third word. A
                // missing module shows a message and returns only the oper type, so this node's
                // contents are left out of the result.
                n_MyFileObject.MyFileObject module = (n_MyFileObject.MyFileObject)(object)G.CGPanel.myModuleList.GetModuleFromName(e.WordList[2]);
                if (module == null)
                {
                    MessageBox.Show("NULL:" + e.WordList[2]);
                    return e.GetOperType();
                }
                //参数用下划线代替, 得到接口的描述
                string key = "";
                // The lookup key is built by joining the words after the module name without
                // spaces, with each argument replaced by "_". Example: [?void, @MFUNC, m, set, #1,
                // to, #2] gives "set_to_".
                for (int i = 3; i < n; i++)
                {
                    string str = e.WordList[i];
                    if (str.StartsWith("#"))
                    {
                        key += "_";
                    }
                    else
                    {
                        key += str;
                    }
                }
                string innername = module.GetInnerName(key);
                if (innername != null)
                {
                    // The loop finds the element row whose third column equals the inner name. Its
                    // fourth column is the template: '+' acts as a separator, and each "#" stands
                    // for the next argument in order.
                    for (int k = 0; k < module.ElementList.Length; k++)
                    {
                        if (module.ElementList[k][2] == innername)
                        {
                            //收集参数标号
                            string paralist = null;
                            // Argument references are collected from the whole word list in their
                            // original order. The template's # markers then use them from left to
                            // right.
                            for (int i = 0; i < n; i++)
                            {
                                string str = e.WordList[i];
                                if (str.StartsWith("#"))
                                {
                                    paralist = paralist + str + " ";
                                }
                            }
                            string[] paras = null;
                            if (paralist != null)
                            {
                                paras = paralist.TrimEnd(new char[] { ' ' }).Split(new char[] { ' ' });
                            }
                            // The oper type, expression type and module name are kept. Each
                            // argument is translated recursively and wrapped as "( ... )", the
                            // same form Paser splits on.
                            ans = e.WordList[0] + " " + e.WordList[1] + " " + e.WordList[2] + " ";
                            string[] words = module.ElementList[k][3].Replace('+', ' ').Split(new char[] { ' ' });
                            int pindex = 0;
                            for (int i = 0; i < words.Length; i++)
                            {
                                string str = words[i];
                                if (str == "#")
                                {
                                    int tmp = int.Parse(paras[pindex].Remove(0, 1));
                                    string tmpstr = TranslateOneNote(ExpTree[tmp]);
                                    ans = ans + "( " + tmpstr + " ) ";
                                    pindex++;
                                }
                                else
                                {
                                    ans = ans + str + " ";
                                }
                            }
                            break;
                        }
                    }
                }
                else
                {
                    MessageBox.Show("ERROR:" + key);
                }
                // If no element matched, ans is still empty, and the node is rebuilt unchanged by
                // JionEXP.
                if (ans == "")
                {
                    return JionEXP(e);
                }
            }
            else
            {
                // Other node types are rebuilt the same way as in JionEXP, but their children are
                // translated recursively.
                for (int i = 0; i < n; i++)
                {
                    string str = e.WordList[i];
                    if (str.StartsWith("#"))
                    {
                        //是参数
                        int tmp = int.Parse(str.Remove(0, 1));
                        string tmpstr = TranslateOneNote(ExpTree[tmp]);
                        ans = ans + "( " + tmpstr + " ) ";
                    }
                    else
                    {
                        ans = ans + str + " ";
                    }
                }
            }
            return ans.TrimEnd(new char[] { ' ' });
        }


        /// <summary>
        /// 得到显示的内容
        /// </summary>
        public string Get()
        {
            // Returns the stored text. Paser may have rewritten it with a ?void root type.
            return strEXP;
        }

        /// <summary>
        /// 返回当前表达式转换成程序代码的形式
        /// </summary>
        public string GetExpCode()
        {
            // Every render, including the one done by Set, updates ExistNullIns, so the flag
            // matches the current tree. The error is recorded in GUIcoder's shared state, but code
            // is still generated.
            if (ExistNullIns)
            {
                n_GUIcoder.GUIcoder.ExistError = true;
                n_GUIcoder.GUIcoder.ErrorObject = owner;
                n_GUIcoder.GUIcoder.ErrorMessage = "指令或者表达式不能为空";
            }
            return GetExpCodeForENote(ExpTree[0]);
        }

        /// <summary>
        /// 迭代函数-为某个树节点返回指令代码
        /// </summary>
        private string GetExpCodeForENote(ENote e)
        {
            // ret starts as null. In C#, concatenating null with a string yields the string, so
            // the first += needs no special case.
            string ret = null;
            //每个N_NoteNode由一个string[]组成，存在的是这个指令的组成描述，举例如下：
            //a   表示一个变量名称或常量，这样的指令就由个一个string单独描述其自身的意义
            //
            //( + # # )表示运算该指令由一个加号和两个递归的表达式组成，#号
            //表示这个标记将用一段递归表达式string[]来代替
            int ParaNumber = e.WordList.Length;
            // User operators build a name from the fixed words, with "_" for each argument,
            // followed by the argument list. Example: [?int32, @USER, sum, #1, and, #2] with
            // children a and b gives "sum_and_((a),(b))".
            if (e.GetExpType() == ENote.t_USER)
            {
                //自定义函数算子

                string para = "";
                for (int i = 2; i < ParaNumber; i++)
                {
                    string strWordList = e.WordList[i];
                    if (strWordList.StartsWith("#"))
                    {
                        int tmpindex = int.Parse(strWordList.Remove(0, 1));
                        string tmp = GetExpCodeForENote(ExpTree[tmpindex]);
                        string pstr = "(" + tmp + ")";
                        para += pstr + ",";
                        ret += "_";
                    }
                    else
                    {
                        ret += strWordList;
                    }
                    
                }
                ret = ret + "(" + (para.TrimEnd(new char[] { ',' })) + ")";
            }
            else if (e.GetExpType() == ENote.t_FLOW)
            {
                //流程控制
                if (e.WordList[2] == "返回" || e.WordList[2] == "return")
                {
                    //三句流程控制
                    ret += "return";
                }
                else if (e.WordList[2] == "退出循环" || e.WordList[2] == "break")
                {
                    //三句流程控制
                    ret += "break";
                }
                else if (e.WordList[2] == "继续循环" || e.WordList[2] == "continue")
                {
                    //三句流程控制
                    ret += "continue";
                }
                else
                {
                    // Flow words other than return, break and continue are emitted as "<word>".
                    ret += "<" + e.WordList[2] + ">";
                }


                // An optional fourth word that references a child appends the child's code after a
                // space. Example: [?void, @FLOW, return, #1] with child "?int32 @WORD 5" gives
                // "return 5s".
                if (ParaNumber > 3)
                {
                    string strWordList = e.WordList[3];
                    if (strWordList.StartsWith("#"))
                    {
                        int tmpindex = int.Parse(strWordList.Remove(0, 1));
                        string tmp = GetExpCodeForENote(ExpTree[tmpindex]);
                        ret += " " + tmp;
                    }
                }
            }
            else if (e.GetExpType() == ENote.t_MFUNC)
            {
                //调用其他模块函数
                string para = "";
                // Module calls start with "module." and are followed by the name words and a
                // parenthesised argument list. Example: [?void, @MFUNC, led, set, #1] with child
                // "?int32 @WORD 3" gives "led.set_((3s))" for a module whose Language is not "c".
                ret += e.WordList[2] + ".";
                for (int i = 3; i < ParaNumber; i++)
                {
                    string strWordList = e.WordList[i];
                    if (strWordList.StartsWith("#"))      //参数
                    {
                        int tmpindex = int.Parse(strWordList.Remove(0, 1));
                        string tmp = GetExpCodeForENote(ExpTree[tmpindex]);
                        string pstr = "(" + tmp + ")";
                        para += pstr + ",";
                        //处理纯C和汇编获取单值,纯C和汇编表达式结果的时候确实需要下划线
                        if (G.CGPanel != null)
                        {
                            // A module name starting with "$" is resolved to its full name through
                            // the owner's group before the lookup.
                            string str = e.WordList[2];
                            if(str.StartsWith("$"))
                            {
                                str = n_GroupList.Group.GetFullName( owner.GroupMes,str );
                            }

                            n_MyObject.MyObject module = G.CGPanel.myModuleList.GetModuleFromName(str);
                            if (module != null)
                            {
                                n_MyFileObject.MyFileObject moduleFile = (n_MyFileObject.MyFileObject)(object)module;
                                // Each argument adds "_" to the function name unless the module's
                                // Language is "c". A module that is not found adds nothing.
                                // Without a CGPanel, the underscore is always added.
                                if (moduleFile.Language != "c")
                                {
                                    ret += "_";
                                }
                            }
                        }
                        else
                        {
                            ret += "_";
                        }
                    }
                    else
                    {
                        ret += strWordList;
                    }
                }
                //合并成total大视图里的类似[gostraight_ccw(1024,360)]的格式
                ret = ret + "(" + (para.TrimEnd(new char[] { ',' })) + ")";   //把最后多的一个“，”删除掉，然后则参数后面加一个)
            }
            else if (e.GetExpType() == ENote.t_OPER)
            {
                //基本算术操作
                for (int i = 2; i < ParaNumber; i++)
                {
                    // Children are parenthesised and symbols are mapped, then everything is
                    // concatenated without spaces. Example: [?bool, @OPER, #1, =, #2] with
                    // children a and b gives "(a)==(b)".
                    string strWordList = e.WordList[i];
                    if (strWordList.StartsWith("#"))
                    {
                        int tmpindex = int.Parse(strWordList.Remove(0, 1));
                        string tmp = GetExpCodeForENote(ExpTree[tmpindex]);
                        strWordList = "(" + tmp + ")";
                    }
                    else
                    {
                        strWordList = strWordList.Replace("绝对值", "+");
                        strWordList = strWordList.Replace("取负数", "-");
                        // "=" becomes "==" only when this node's own oper type is ?bool. In an
                        // ?int32 node it stays "=".
                        if (e.GetOperType() == ENote.v_bool && strWordList == "=")
                        {
                            //"条件"值类型的等于号运算的时候才变相等号
                            strWordList = "==";
                        }
                        if (strWordList == "≠")
                        {
                            strWordList = "!=";
                        }
                        if (strWordList == "≤")
                        {
                            strWordList = "<=";
                        }
                        if (strWordList == "≥")
                        {
                            strWordList = ">=";
                        }
                        // Logical words map to Python keywords or to C-style operators, depending
                        // on GUIcoder.CodePython.
                        if (n_GUIcoder.GUIcoder.CodePython)
                        {
                            strWordList = strWordList.Replace("不成立", "not");
                            strWordList = strWordList.Replace("并且", "and");
                            strWordList = strWordList.Replace("或者", "or");
                        }
                        else
                        {
                            strWordList = strWordList.Replace("不成立", "!");
                            strWordList = strWordList.Replace("并且", "&&");
                            strWordList = strWordList.Replace("或者", "||");
                        }
                    }
                    ret += strWordList;
                }
            }
            else if (e.GetExpType() == ENote.t_OPERS)
            {
                //字符串相关算术操作
                string strWordList = e.WordList[2];
                // This branch assumes the fixed shape [type, @OPERS, #left, op, #right]. A word at
                // position 2 or 4 that is not a reference makes int.Parse throw.
                int tmpindex = int.Parse(strWordList.Remove(0, 1));
                string tmp1 = GetExpCodeForENote(ExpTree[tmpindex]);

                strWordList = e.WordList[4];
                tmpindex = int.Parse(strWordList.Remove(0, 1));
                string tmp2 = GetExpCodeForENote(ExpTree[tmpindex]);

                strWordList = e.WordList[3];
                if (strWordList == "==")
                {
                    // Example: "==" with children a and b gives "sys_string_lib.equal((a),(b))",
                    // and "!=" wraps the same call in "(! ... )". The string library flag below is
                    // set even when the operator is unknown.
                    ret = ret + "sys_string_lib.equal((" + tmp1 + "),(" + tmp2 + "))";
                }
                else if (strWordList == "!=")
                {
                    ret = ret + "(!sys_string_lib.equal((" + tmp1 + "),(" + tmp2 + ")))";
                }
                else
                {
                    MessageBox.Show("<GetExpCodeForENote> 异常:" + strWordList);
                }
                //需要字符串库
                n_GUIcoder.GUIcoder.LoadStringLib = true;
            }
            else if (e.GetExpType() == ENote.t_MVAR)
            {
                //处理模块变量
                ret = ret + e.WordList[2] + ".";
                // The module name and the following words are joined with dots. For example,
                // [?int32, @MVAR, m, value] gives "m.value". Child references are not expanded
                // here.
                for (int i = 3; i < ParaNumber; i++)
                {
                    string strWordList = e.WordList[i];
                    ret = ret + strWordList + ".";
                }
                ret = (ret.TrimEnd(new char[] { '.' }));
            }
            else if (e.GetExpType() == ENote.t_VAR)
            {
                //获得内部变量的真实名
                string strWordList = e.WordList[2];
                // Only the third word is used; any later words are ignored.
                ret = strWordList;
            }
            else if (e.GetExpType() == ENote.t_SYS)
            {
                string strWordList = e.WordList[2];
                // Paser creates these nodes from ?void word nodes. The first word gives
                // "<name>_enable = true" and the second gives "<name>_enable = false". The third
                // gives "OS0.DeleteTask( #addr <name> )". <name> is the fourth word.
                if (strWordList == "启用" || strWordList == "禁用" || strWordList == "结束")
                {
                    if (strWordList == "启用")
                    {
                        ret = e.WordList[3] + "_enable = true";
                    }
                    else if (strWordList == "禁用")
                    {
                        ret = e.WordList[3] + "_enable = false";
                    }
                    else
                    {
                        ret = "OS0.DeleteTask( #addr " + e.WordList[3] + " )";
                    }
                }
                else
                {
                    MessageBox.Show("<GetExpCodeForENote> 异常类型");
                }
            }

            else if (e.GetExpType() == ENote.t_WORD)
            {
                //若是基本量，自动加上类型说明，是条件量则加true/false是整数则加s
                string strWordList = e.WordList[2];
                // A bracketed literal becomes a numbered constant. The expression uses
                // v_ProtocolN, and the definition line is appended to GUIcoder.DefineCode. The
                // shared counter is then advanced, so each literal gets its own name within one
                // generation.
                if (strWordList.StartsWith("["))
                {
                    ret += "v_Protocol" + n_GUIcoder.GUIcoder.ProtocalNumber + " ";
                    n_GUIcoder.GUIcoder.DefineCode += "[#.code uint32*?] v_Protocol" + n_GUIcoder.GUIcoder.ProtocalNumber + " = " + strWordList + ";\n";
                    n_GUIcoder.GUIcoder.ProtocalNumber++;
                }
                else
                {
                    //旧的编译器没有这个符号，需要转化为相对应的true和false
                    if (n_GUIcoder.GUIcoder.CodePython)
                    {
                        if (strWordList == "是" || strWordList == "真")
                        {
                            strWordList = "True";
                        }
                        if (strWordList == "否" || strWordList == "假")
                        {
                            strWordList = "False";
                        }
                    }
                    else
                    {
                        if (strWordList == "是" || strWordList == "真")
                        {
                            strWordList = "true";
                        }
                        if (strWordList == "否" || strWordList == "假")
                        {
                            strWordList = "false";
                        }
                    }
                    // Integer literals get an "s" suffix: "12" gives "12s" and "-3" gives "-3s".
                    // "1.5" and names stay as they are. An empty word skips this test because of
                    // the length check.
                    if (strWordList.Length > 0 && (strWordList[0] == '-' || (strWordList[0] >= '0' && strWordList[0] <= '9')) && strWordList.IndexOf(".") == -1)
                    {
                        ret = ret + strWordList + "s ";
                    }
                    else
                    {
                        ret = ret + strWordList + " ";
                    }
                }
                // Any further words follow, separated by spaces. The final trim removes the
                // trailing space.
                for (int i = 3; i < ParaNumber; i++)
                {
                    string str = e.WordList[i];
                    ret = ret + str + " ";
                }
                ret = (ret.TrimEnd(new char[] { ' ' }));
            }
            else
            {
                //这种形式的，直接返回这个string
                G.FlashBox.Run("表达式格式不正确, 未知的表达式类型: " + e.GetExpType());
                // An unknown node type raises a FlashBox warning and emits the type word itself,
                // so generation continues.
                ret = ret + e.GetExpType() + " ";
            }
            return ret;
        }

        /// <summary>
        /// 刷新重命名
        /// </summary>
        public void RefreshRename()
        {
            // The text is regenerated from the current node words and re-parsed, so layout, bitmap
            // and listeners catch up after a node's words change.
            strEXP = JionEXP(ExpTree[0]);
            Set(strEXP);
        }

        //------------------------------
        private bool isMouseIn(int mX, int mY, ENote e)
        {
            //由于鼠标移动时易出现1个单位左右的偏差，所以缩小判断区间
            mX = mX - 1; mY = mY - 1;
            // The bounds are half-open in opposite directions: X in [e.X, e.X + Width) and flipped
            // Y in (e.Y, e.Y + Height]. Example: a level-1 node with ExpHeight 16 has Y 4 and
            // Height 20, so shifted mY values from 5 to 24 hit. The one-pixel shift also lines up
            // with the drawing origin (1, Height - 1).
            if (mX >= e.X &&
               mX < e.X + e.Width &&
               mY <= e.Y + e.Height &&
               mY > e.Y)
                return true;
            else
                return false;
        }

        //------------------------------
        private void ScaleAndRefresh()
        {
            // Integer division truncates. Example: Width 100 at AScale 1536 gives a 150-pixel
            // bitmap. The 1.5 scale transform below lets ShowOne keep drawing in unzoomed
            // coordinates.
            int movex = Width * n_ImagePanel.ImagePanel.AScale / 1024;
            int movey = Height * n_ImagePanel.ImagePanel.AScale / 1024;
            // 创建一个bmp
            EXPImage = new Bitmap(movex, movey);	//建立画布
            // The Graphics object is kept in field g and reused by every later RefreshBitmap until
            // the next zoom change or Set replaces it.
            g = Graphics.FromImage(EXPImage);		//由Image创建Graphics
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.ScaleTransform((float)n_ImagePanel.ImagePanel.AScale / 1024, (float)n_ImagePanel.ImagePanel.AScale / 1024);//变换尺寸
            //画
            RefreshBitmap(false);
        }

        /// <summary>
        /// 绘制指令
        /// </summary>
        private void RefreshBitmap(bool visMouseOn)
        {
   			//清除画面
            g.Clear(Color.Transparent);
            // The flag is cleared before each render, so only placeholders drawn this time set it.
            // The root is drawn from origin (1, Height - 1), from which ShowOne subtracts each
            // node's Y and Height, so deeper levels sit 4 pixels higher.
            ExistNullIns = false;

            //刷新显示
            ShowOne(visMouseOn, ExpTree[0], 1, Height - 1);
        }

        /// <summary>
        /// 绘制指令
        /// </summary>
        private void ShowOne(bool visMouseOn, ENote e, int x, int y)
        {
            //获得指令的矩形包围盒
            Rectangle Rect = new Rectangle(x + e.X, y - e.Y - e.Height, e.Width, e.Height);
            //创建指令图形
            GraphicsPath gp = n_Shape.Shape.CreateRoundedRectanglePath(Rect);

            // There are style slots for the box fill and outline (boxBrush, hook) and the text
            // (textbrush). A module-name tag has its own fill, outline and text (textbrush1,
            // newmPen, textbrush2). Later branches override earlier ones, so the last matching
            // rule wins.
            Pen newmPen = CModuleEagePen;
            Brush textbrush;
            Brush textbrush2;
            Brush textbrush1 = CModuleBrush;
            Pen hook;
            Brush boxBrush;

            if (n_MainSystemData.SystemData.isBlack)
            {
                textbrush = Brushes.Black;
                textbrush2 = Brushes.Black;
            }
            else
            {
                textbrush = Brushes.Black;
                textbrush2 = Brushes.Black;
            }


            // The default box colours alternate with nesting level parity, which sets a child
            // apart from its parent.
            if (e.Level % 2 == 0)
            {
                boxBrush = FillBrush0;
                hook = FillPen0;
            }
            else
            {
                boxBrush = FillBrush1;
                hook = FillPen1;
            }

            // In the light theme, operator nodes use the purple set, with level 0 and odd levels
            // sharing one shade.
            if (!n_MainSystemData.SystemData.isBlack)
            {
                if (e.GetExpType() == ENote.t_OPER || e.GetExpType() == ENote.t_OPERS)
                {
                    if (e.Level == 0 || e.Level % 2 != 0)
                    {
                        hook = VoidOperPen;
                        boxBrush = VoidOperBrush;
                    }
                    else
                    {
                        hook = VoidOperPen1;
                        boxBrush = VoidOperBrush1;
                    }
                }
            }
            if (e.GetExpType() == ENote.t_WORD || e.GetExpType() == ENote.t_VAR)
            {
                hook = Pens.DarkGreen;
                boxBrush = WordBrush;
            }
            else if (e.GetExpType() == ENote.t_SYS)
            {
                boxBrush = Brushes.BurlyWood;
                hook = Pens.Peru;
            }
            else if (e.GetExpType() == ENote.t_USER)
            {
                //自定义函数算子样式
                hook = Pens.Teal;
                if (n_MainSystemData.SystemData.isBlack)
                {
                    boxBrush = Brushes.DarkSeaGreen;
                }
                else
                {
                    boxBrush = Brushes.MediumPurple;
                    hook = Pens.Purple;
                    textbrush = Brushes.WhiteSmoke;
                }
            }
            else if ((e.isNull() || strEXP == n_Language.Language.ModuleFunc) && e.isMouseOn == false)
            {
                //空表达式
                if (owner.myObjectList != null)
                {
                    // Placeholders in an editable owner blink: Draw re-renders whenever the
                    // panel's Flash flag toggles, and this picks the style for each state.
                    if (n_ImagePanel.ImagePanel.Flash)
                    {
                        textbrush = Brushes.Black;
                        hook = Pens.Red;
                        boxBrush = Brushes.Yellow;
                        textbrush1 = Brushes.Yellow;
                        newmPen = Pens.Red;
                        textbrush2 = Brushes.Black;
                    }
                    else
                    {
                        textbrush = Brushes.White;
                        if (n_MainSystemData.SystemData.isBlack)
                        {
                            hook = Pens.White;
                        }
                        else
                        {
                            hook = Pens.Black;
                        }
                        boxBrush = Brushes.Blue;
                        textbrush1 = Brushes.Blue;
                        newmPen = Pens.White;
                        textbrush2 = Brushes.White;
                    }
                }
                else
                {
                    textbrush = Brushes.Black;
                    hook = Pens.Gray;
                    boxBrush = Brushes.WhiteSmoke;
                }
            }

            // Flow nodes ignore the control-wide hover and react only to their own isMouseOn flag.
            if (e.GetExpType() == ENote.t_FLOW)
            {
                if (owner.myObjectList != null && e.isMouseOn)
                {
                    boxBrush = Brushes.LimeGreen;
                    hook = Pens.PaleGreen;
                    textbrush = Brushes.White;
                }
                else
                {
                    boxBrush = Brushes.DarkKhaki;
                    hook = Pens.Olive;
                    textbrush = Brushes.Black;
                }
            }
            else
            {
                // Whole-control hover turns every non-flow box white. The hovered node itself is
                // then painted green over that choice.
                if (owner.myObjectList != null && visMouseOn)
                {
                    textbrush = Brushes.Black;
                    if (!n_MainSystemData.SystemData.isBlack)
                    {
                        textbrush2 = Brushes.Black;
                    }
                    boxBrush = Brushes.White;
                    hook = Pens.Gray;
                    textbrush1 = Brushes.White;
                    newmPen = Pens.Silver;
                }
                if (owner.myObjectList != null && e.isMouseOn)
                {
                    textbrush = Brushes.White;
                    textbrush2 = Brushes.White;
                    textbrush1 = Brushes.MediumSeaGreen;
                    newmPen = Pens.MediumSeaGreen;
                    boxBrush = Brushes.LimeGreen;
                    hook = Pens.PaleGreen;
                }
            }

            // An owner outside any object list that has the name "(无效)" is greyed out, whatever
            // was chosen above.
            if (owner.myObjectList == null && owner.Name == "(无效)")
            {
                boxBrush = Brushes.Silver;
                hook = Pens.Gray;
                textbrush = Brushes.DimGray;
                textbrush1 = Brushes.Silver;
                newmPen = Pens.Gainsboro;
                textbrush2 = Brushes.DimGray;
            }
            int movey = 0;        //左右运算符表达式的号或者左右括号的水平对齐

            // The box is filled before its children are drawn, so nested boxes painted later
            // appear on top. This matches the highest-index-first order of the hit test.
            g.FillPath(boxBrush, gp);
            g.DrawPath(hook, gp);
            // Text equal to Language.ModuleFunc counts as unfilled for blinking and for code
            // errors, even though it is not a placeholder node.
            if (strEXP == n_Language.Language.ModuleFunc)
            {
                ExistNullIns = true;
            }

            //显示名称
            if (e.isNull())
            {
                // The placeholder label is chosen by type; unlisted types show the raw type word.
                // Scan measures a fixed label per type to size the box.
                string tmp = e.WordList[0];
                if (tmp == "?void")
                {
                    tmp = n_Language.Language.NewIns;
                }
                else if (tmp == "?base")
                {
                    tmp = n_Language.Language.BaseType;
                }
                else if (tmp == "?bool" || tmp == "*bool")
                {
                    tmp = n_Language.Language.BoolType;
                }
                else if (tmp == "?int32" || tmp == "*int32")
                {
                    tmp = n_Language.Language.IntType;
                }
                else if (tmp == "?fix" || tmp == "*fix")
                {
                    tmp = n_Language.Language.FixType;
                }
                else if (tmp == "?float")
                {
                    tmp = n_Language.Language.FloatType;
                }
                else if (tmp == "?module")
                {
                    tmp = n_Language.Language.RoleType;
                }
                g.DrawString(tmp, n_GUIset.GUIset.ExpFont, textbrush, x + e.X, y - e.Y - e.Height + (ExpAllHPadding + movey));
                ExistNullIns = true;
            }
            else
            {
                int n = e.WordList.Length;
                int width = 0;
                // Words are drawn left to right from the third word on, advancing by the same
                // measurements Scan used, so each child is drawn at the X that Scan stored for it.
                for (int j = 2; j < n; j++)
                {
                    string strWordList = e.WordList[j];
                    if (strWordList.StartsWith("#"))
                    {
                        //指令
                        int tmpindex = int.Parse(strWordList.Remove(0, 1));
                        ShowOne(visMouseOn, ExpTree[tmpindex], x, y);
                        width = width + ExpTree[tmpindex].Width;
                    }
                    else
                    {
                        //文字
                        int tempnewW = 0;
                        // A module name sits on its own rounded tag. Its advance is one pixel
                        // wider than the measured text, mirroring the +1 that Scan adds.
                        if (j == 2 && (e.GetExpType() == ENote.t_MFUNC || e.GetExpType() == ENote.t_MVAR))
                        {
                            int masterS = (int)(n_GUIset.GUIset.mg.MeasureString(strWordList, n_GUIset.GUIset.ExpFont).Width);
                            tempnewW = 1 + masterS;
                            Rectangle newmasterRect = new Rectangle(x + e.X + 2 - 1, y - e.Y - e.Height + (ExpAllHPadding + movey) - 1, masterS, ExpHeight + 2);
                            GraphicsPath newmastergp = n_Shape.Shape.CreateRoundedRectanglePath(newmasterRect);
                            g.FillPath(textbrush1, newmastergp);
                            g.DrawPath(newmPen, newmastergp);
                            g.DrawString(strWordList, n_GUIset.GUIset.ExpFont, textbrush2, x + e.X + width + 1,
                                                           y - e.Y - e.Height + (ExpAllHPadding + movey));
                        }
                        else
                        {
                            tempnewW = (int)(n_GUIset.GUIset.mg.MeasureString(strWordList, n_GUIset.GUIset.ExpFont).Width);

                            g.DrawString(strWordList, n_GUIset.GUIset.ExpFont, textbrush, x + e.X + width,
                                                               y - e.Y - e.Height + (ExpAllHPadding + movey));
                        }
                        width = width + tempnewW;
                    }
                }
            }
        }

        /// <summary>
        /// 表达式解析
        /// </summary>
        private void Paser(string exp)
        {
            
            Width = 0;
            MaxLevel = 0;

            // The root starts with the whole text as a single word. The loop bound grows as
            // PaserOneNote appends children, so every node, nested ones included, is split in
            // index order. Example: "?int32 @OPER ( ?int32 @WORD 1 ) + ( ?int32 @WORD 2 )" gives
            // the root [?int32, @OPER, #1, +, #2] and two @WORD children.
            Length = 1;
            ExpTree[0] = new ENote(exp);

            for (int i = 0; i < Length; i++)
            {
                PaserOneNote(ExpTree[i]);
            }

            //开始扫描合适的X，Y值
            Scan(0, 0, 0);
            //得到高度
            Height = ExpHeight + 4 + MaxLevel * PerLevelHeight;
            //
            Width += 2;
            // Example: with ExpHeight 16 and MaxLevel 2, Height = 16 + 4 + 8 + 2 = 30.
            Height += 2;

            // A root type other than ?void, ?bool, ?int32 or ?module is forced to ?void in both
            // the node and the stored text, and a warning is flashed. For example, "?fix @WORD 1"
            // becomes "?void @WORD 1".
            if (ExpTree[0].GetOperType() != ENote.v_void &&
                ExpTree[0].GetOperType() != ENote.v_bool &&
                ExpTree[0].GetOperType() != ENote.v_int32 &&
                ExpTree[0].GetOperType() != ENote.v_Module)
            {
                ExpTree[0].WordList[0] = ENote.v_void;
                G.FlashBox.Run("EXP.cs - Paser: " + strEXP);
                strEXP = ENote.v_void + " " + strEXP.Remove(0, 1 + strEXP.IndexOf(' '));
            }
        }

        /// <summary>
        /// 处理每个操作符以及它所需的参数
        /// </summary>
        private void PaserOneNote(ENote exp)
        {  
            //处理模块接口(调用其他模块)大表达式
            string newstrNOW = exp.WordList[0];
            //从中删除，词组和词组之间的空格，保存在String组里
            char[] newdelespace = { ' ' };
            // Words are split on single spaces, so the text must keep "(" and ")" as separate
            // tokens for groups to be found.
            string[] newWN = newstrNOW.Split(newdelespace);
            string newnewstrNOW = "";
            //用递归算出调用这个模块接口所需的参数，同事也会把整个的大递归树建立出来
            for (int newi = 0; newi < newWN.Length; newi++)
            {
                // Each "(" starts a child. A later "(" raises the depth counter and ")" lowers it,
                // and the ")" that takes the counter below zero closes the group. Reaching the
                // last token also counts as a close. The collected words become a new ENote at
                // ExpTree[Length].
                if (newWN[newi] == "(")         //代表是块设备或者操作符的函数名称
                {
                    string newnewstr = "";
                    int newnewsum = 0;
                    for (int newj = newi + 1; newj < newWN.Length; newj++)      //直接找下一个"）"
                    {
                        if (newWN[newj] == "(")
                        {
                            newnewsum++;
                        }
                        if (newWN[newj] == ")" || newj == (newWN.Length - 1))
                        {
                            newnewsum--;
                            if (newnewsum < 0)
                            {
                                newnewstr = newnewstr.TrimEnd(new char[] { ' ' });
                                ExpTree[Length] = new ENote(newnewstr);   //保存参数对应的递归表达式
                                //---------------启动递归，保存出这个大表达式里面所有的小表达式，小表达式里还带着小表达式------
                                Length++;           //这个表达式在EXP结构里有啦1个新子层
                                // Scanning resumes after the closing token. Nested groups stay
                                // inside the child's text and are split when the outer loop in
                                // Paser reaches that child.
                                newi = newj;
                                break;
                            }
                        }
                        newnewstr += newWN[newj] + " ";		//保存大表达式里的一个成分
                    }
                    //用#号作为参数的通配符，来标记1个函数的参数记录，如:   R -> No -> 2,他自动记录啦参数个数和,下一级表达式的相应标号，按顺序
                    newnewstrNOW = newnewstrNOW + "#" + (Length - 1) + " ";		//函数名称空不进去
                    continue;       //继续循环
                }
                newnewstrNOW = newnewstrNOW + newWN[newi] + " ";
            }
            //存储表达式树映射结果
            char[] delespace = { ' ' };
            // After this, the node's words are [oper type, expression type, words and #k
            // references]. A lone word with no space remains a placeholder.
            exp.WordList = newnewstrNOW.TrimEnd(delespace).Split(delespace);


            // A ?void word node whose first word is one of the three system words is retyped as
            // @SYS, so code generation and styling treat it as a system command.
            if (exp.GetOperType() == "?void" && exp.GetExpType() == ENote.t_WORD && (exp.WordList[2] == "启用" || exp.WordList[2] == "禁用" || exp.WordList[2] == "结束"))
            {
                exp.WordList[1] = ENote.t_SYS;
            }
        }
        
        /// <summary>
        /// 扫描表达式树，为每个操作符扫描出一个合适的X，Y
        /// NewLevel: 当前扫描级别
        /// LastStartX: 当前行上的左边开始位置，最终确定这层的下一个位置
        /// </summary>
        private void Scan(int index, int NewLevel, int LastStartX)
        {
            // Setting Level also sets Y to Level * PerLevelHeight.
            ExpTree[index].Level = NewLevel;		//设置级别
            ExpTree[index].X = LastStartX;			//设置开始位置

            //测量出每级的宽度，的到每级相对于父级的偏移，不需要测量高度
            int NewWidth = 0;

            int n = ExpTree[index].WordList.Length;
            if (ExpTree[index].isNull() == false)
            {
                for (int j = 2; j < n; j++)
                {
                    string strWordList = ExpTree[index].WordList[j];	//取单个单词
                    if (strWordList.StartsWith("#"))	//是参数
                    {
                        int tmpindex = int.Parse(strWordList.Remove(0, 1));
                        // Each child starts where this node's content so far ends, one level
                        // deeper, and its width is added to this node's. A parent is therefore as
                        // wide as its words plus all its children.
                        Scan(tmpindex, NewLevel + 1, LastStartX + NewWidth);
                        NewWidth += ExpTree[tmpindex].Width;

                    }
                    else//单词
                    {
                        int masterS = 0;
                        // The module name of a call or variable node gets 1 extra pixel, matching
                        // the tag advance in ShowOne.
                        if (j == 2 && (ExpTree[index].GetExpType() == ENote.t_MFUNC || ExpTree[index].GetExpType() == ENote.t_MVAR))
                        {
                            masterS = 1;
                            masterS = masterS + (int)(n_GUIset.GUIset.mg.MeasureString(strWordList, n_GUIset.GUIset.ExpFont).Width);
                        }
                        else
                        {
                            masterS = (int)(n_GUIset.GUIset.mg.MeasureString(strWordList, n_GUIset.GUIset.ExpFont).Width);
                        }

                        NewWidth += masterS;
                    }
                }
            }
            else
            {
                //是空表达式，给出表达式类型名称
                string strWordList = ExpTree[index].WordList[0];
                // Placeholders are measured by a fixed label per type. Types not listed here are
                // measured as their raw type word.
                if (strWordList == "?void")
                {
                    strWordList = "新指令";
                }
                else if (strWordList == "?base")
                {
                    strWordList = "基本量";
                }
                else if (strWordList == "?bool")
                {
                    strWordList = "条件量";
                }
                else if (strWordList == "?int32")
                {
                    strWordList = "整数值";
                }
                else if (strWordList == "?float")
                {
                    strWordList = "浮点数";
                }
                else if (strWordList == "?fix")
                {
                    strWordList = "小数值";
                }
                else if (strWordList == "?module")
                {
                    strWordList = "角色";
                }
                NewWidth = (int)(n_GUIset.GUIset.mg.MeasureString(strWordList, n_GUIset.GUIset.ExpFont).Width);
            }

            //在这里忽略了判断子层中的子层的宽度和父层的关系，因为毕竟最多3级，出现这种情况的概率十分低

            //给出指令包围盒(Bounding Box)的宽度
            ExpTree[index].Width = NewWidth;
            //记录啦父表达式的宽度
            if (MaxLevel < NewLevel)
            {
                MaxLevel = NewLevel;
            }
            // Width ends as the largest node width, which is the root's, since the root contains
            // every child.
            if (Width < NewWidth)
            {
                Width = NewWidth;
            }
        }


        /// <summary>
        /// 返回设置指令返回结果的表达式的字符串表示
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private string JionEXP(ENote e)
        {
            // JionEXP reverses the parser: each #k becomes "( child )" and words are separated by
            // single spaces, so setting the result re-parses to the same structure. Placeholders
            // return their bare type.
            if (e.isNull())
            {
                //处理新指令和 空定义 情况
                return e.GetOperType();
            }
            string ans = "";
            int n = e.WordList.Length;
            for (int i = 0; i < n; i++)
            {
                string str = e.WordList[i];
                if (str.StartsWith("#"))
                {
                    //是参数
                    int tmp = int.Parse(str.Remove(0, 1));
                    string tmpstr = JionEXP(ExpTree[tmp]);
                    ans = ans + "( " + tmpstr + " ) ";
                }
                else
                {
                    ans = ans + str + " ";
                }
            }
            return ans.TrimEnd(new char[] { ' ' });
        }

        /// <summary>
        /// 显示相应的编辑器
        /// </summary>
        /// <returns></returns>
        private string ShowEXPEditor(string ReturnType, out int sindex, string NeedType, string Value, string ExpType)
        {
            // sindex is filled only by the common box; the other editors leave it 0.
            sindex = 0;

            // Void, bool, integer and string types go to the common box with its final flag false.
            if (NeedType == ENote.v_void ||
                NeedType == ENote.v_bool ||
                NeedType == ENote.v_mbool ||
                NeedType == ENote.v_int32 ||
                NeedType == ENote.v_mint32 ||
                NeedType == ENote.v_Achar || NeedType == ENote.v_Astring || NeedType == ENote.v_Cstring)
            {
                return G.commonEXPBox.Run(ReturnType, out sindex, NeedType, ExpType, owner, Value, owner.GroupMes, false);
            }
            else if (NeedType == ENote.v_fix || NeedType == ENote.v_mfix || NeedType == ENote.v_float)
            {
                // ?fix, *fix and ?float all open the common box as ?fix, with the final flag true.
                return G.commonEXPBox.Run(ReturnType, out sindex, ENote.v_fix,ExpType, owner, Value, owner.GroupMes, true);
            }
            else if (NeedType == ENote.v_music || NeedType == ENote.v_bitmap || NeedType == ENote.v_font || NeedType == ENote.v_Time || NeedType == ENote.v_Module)
            {
                // Media, ?Time and ?module types use the extended editor, which receives only the
                // type.
                return G.extendEXPBox.Run(NeedType);
            }
            else if (NeedType == ENote.v_time)
            {
                return G.timeEXPBox.Run(true);
            }
            else if (NeedType == ENote.v_protocol )
            {
                // Protocol editing starts from the node's current value.
                return G.protocolEXPBox.Run(Value);
            }
            // An unknown type shows a message and returns null, which MouseClick treats as no
            // edit.
            MessageBox.Show("<ShowEXPEditor> 未知的类型: " + NeedType);
            return null;
        }

        //----------------表达式构建树-----------------------------
        //一个表达式即属于一个指令里的一个变量的取值，这个取值用wordlist的string[]
        //来描述整个过程，包括操作符，比较符，量之类等；用Level来记录树结构的层次级别

        /// <summary>
        /// 指令操作树节点构建
        /// </summary>
        public class ENote
        {
            //--------------------解析树表达式类型说明------------
            //表达式指令
            public const string t_NULL = "@NULL";

            //用户自定义操作算子
            public const string t_USER = "@USER";

            //流程控制指令
            public const string t_FLOW = "@FLOW";

            //调用其他模块接口指令
            public const string t_MFUNC = "@MFUNC";

            //处理其他模块的变量
            public const string t_MVAR = "@MVAR";

            //算术操作表达式
            public const string t_OPER = "@OPER";

            //操作的字符串
            public const string t_OPERS = "@OPERS";

            //条件量等词汇类型的表达式
            public const string t_WORD = "@WORD";

            //内部变量表达式
            public const string t_VAR = "@VAR";

            //系统类指令
            public const string t_SYS = "@SYS";

            //分割符号
            public const string t_SPLIT = "-";

            //--------------------支持的数据类型-----------------------------
            public const string v_void = "?void";	    //新指令
            public const string v_bool = "?bool";		//真假值
            public const string v_int32 = "?int32";		//整数
            public const string v_fix = "?fix";		    //小数
            /// <summary>
            /// ShowEXPEditor handles the * types with the same editors as their ? counterparts. As
            /// a root type they are still forced to ?void by Paser.
            /// </summary>
            public const string v_mbool = "*bool";		//条件分叉真假值
            public const string v_mint32 = "*int32";	//条件分叉整数
            public const string v_mfix = "*fix";	//条件分叉小数
            public const string v_float = "?float";		//浮点数

            public const string v_Achar = "?Achar";     //ASCII 字符
            public const string v_Astring = "?Astring"; //ASCII 字符串
            public const string v_Cstring = "?Cstring"; //中文字符串

            public const string v_music = "?music";	    //音乐
            public const string v_bitmap = "?bitmap";	//位图
            public const string v_font = "?font";	    //字库
            public const string v_time = "?time";		//时序
            public const string v_Time = "?Time";		//时间
            public const string v_Module = "?module";	//模块
            public const string v_protocol = "?protocol";   //协议

            //----------------
            int vvLevel;
            /// <summary>
            /// The setter keeps Y in step with Level, so level 2 gives Y = 8.
            /// </summary>
            public int Level
            {
                get { return vvLevel; }
                set { vvLevel = value; Y = vvLevel * PerLevelHeight; }
            }
            public int X;
            public int Y;
            public int Width;
            public int Height;

            public bool isWord;
            public string[] WordList;

            public bool isMouseOn;

            /// <summary>
            /// 解析树节点构造函数
            /// </summary>
            public ENote(string exp)
            {
                Level = 0;
                X = 0;
                Width = 0;
                // Every node has the same height, ExpHeight + PerLevelHeight, taken from the
                // static ExpHeight that the last EXP constructor set.
                Height = ExpHeight + PerLevelHeight;
                isWord = false;
                isMouseOn = false;

                // A null text leaves WordList null, and isNull, GetExpType and GetOperType then
                // throw NullReferenceException.
                if (exp != null)
                {
                    WordList = new string[1];
                    WordList[0] = exp;
                }
                else
                {
                    WordList = null;
                }
            }

            /// <summary>
            /// 判断自己是不是一个空节点
            /// </summary>
            public bool isNull()
            {
                //只有是空节点的时候才会只有一个单词
                //因为是单个单词的话肯定没有空格字符
                //而"( 表达式 )"之类的至少有4个字节
                if (WordList.Length == 1 && WordList[0].IndexOf(' ') == -1)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }

            /// <summary>
            /// 取Node的类型
            /// </summary>
            public string GetExpType()
            {
                if (isNull())
                {
                    return t_NULL;
                }
                // Valid only after PaserOneNote has run. An unparsed node that holds the whole
                // text as one word with spaces would throw IndexOutOfRangeException here.
                return WordList[1];
            }

            /// <summary>
            /// 取Oper的类型
            /// </summary>
            public string GetOperType()
            {
                return WordList[0];
            }

            /// <summary>
            /// 打印
            /// </summary>
            public string Show()
            {
                // Example: X 10, Width 40, Level 1 and words [?int32, @WORD, 5] give "S10, W40, L1
                // - ?int32 @WORD 5,".
                string str = "S" + X + ", W" + Width + ", L" + Level + " - ";
                for (int i = 0; i < WordList.Length; i++)
                {
                    str += (WordList[i] + " ");
                }
                //去除末尾空格
                return str.TrimEnd(new char[] { ' ' }) + ",";
            }
        }

        //委托
        public delegate void deleExpChanged();
    }
}
