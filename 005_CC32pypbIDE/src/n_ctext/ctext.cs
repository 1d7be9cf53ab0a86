/*
 * Implements the source editor as a RichTextBox with its own mouse, keyboard and history handling.
 * WndProc turns double-click and mouse-move messages into private events, so word selection and
 * drag selection are done here rather than by the base control. Every text change goes through
 * Text_Changed, which diffs the text against LastText, recolors the changed lines with Drawer and
 * records the edit in EditRecorder, unless the change came from Undone or Redone. While isNew is
 * true, as the constructor leaves it, changes are neither colored nor recorded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using n_CharType;
using n_Drawer;
using n_Compiler;
using n_ControlCenter;
using n_MainSystemData;



namespace n_ctext
{
    public class CTextBox : RichTextBox
    {
        /// <summary>
        /// Sending WM_SETREDRAW with 0 stops the control repainting and with 1 restarts it. Methods
        /// here wrap several selection changes in that pair and then call Refresh.
        /// </summary>
        private const int WM_SETREDRAW = 0x000B;
        [System.Runtime.InteropServices.DllImport("user32")]
        private static extern int SendMessage(IntPtr hwnd, int wMsg, int wParam, IntPtr lParam);

        private delegate void MydoubleclickEventHandler(object sender, MouseEventArgs e);
        private MydoubleclickEventHandler myDoubleclick;

        private delegate void MyMouseMoveEventHandler(object sender, MouseEventArgs e);
        private MyMouseMoveEventHandler myMouseMove;

        /// <summary>
        /// Extends a drag selection from the press point saved by Text_MouseDown. The first
        /// FirstClickNumber moves after a press are dropped, plus one more after focus returns, so
        /// a plain click does not select anything. In whole-line mode the selection runs from the
        /// start of the press line to the end of the line under the cursor, or the other way round
        /// when the cursor is above.
        /// </summary>
        private void Text_MouseMove(object sender, MouseEventArgs e)
        {
            if (isNew) return;
            if (e.Button != MouseButtons.Left || this.Text.Length == 0) return;
            if (FirstClick > 0) FirstClick--; else if (FocusFirstClick) FocusFirstClick = false;
            else
            {
                int len = 0;
                int index = 0;

                if (isAllLine)
                {
                    if (AllLineTick > 0)
                    {
                        AllLineTick--;
                        return;
                    }
                    int sindex = this.GetCharIndexFromPosition(e.Location);
                    int nline = this.GetLineFromCharIndex(sindex);
                    int sfirstline = this.GetFirstCharIndexFromLine(nline);
                    if (sfirstline >= StartIndex)
                    {
                        // Example: the press line starts at 10 and the cursor line starts at 30
                        // and is 8 long, so index is 10 and len is 30 - 10 + 8 = 28.
                        len = sfirstline - StartIndex + this.Lines[nline].Length;
                        index = StartIndex;
                    }
                    else
                    {
                        int firstline = this.GetLineFromCharIndex(StartIndex);
                        len = StartIndex - sfirstline + this.Lines[firstline].Length;
                        index = sfirstline;
                    }
                    // Leading tabs of the first line are left out of the selection.
                    while (len != 0 && Text[index] == '\t')
                    {
                        index++;
                        len--;
                    }
                }
                else
                {
                    int sindex = this.GetCharIndexFromPosition(e.Location);
                    if (sindex >= FIndex)
                    {
                        index = FIndex;
                        len = sindex - FIndex;
                    }
                    else
                    {
                        index = sindex;
                        len = FIndex - sindex;
                    }

                }
                // Only the length is compared; when the length is unchanged, the reselect and
                // repaint are skipped.
                if (this.SelectionLength == len) return;


                SendMessage(this.Handle, WM_SETREDRAW, 0, IntPtr.Zero);

                this.SelectionStart = index;
                this.SelectionLength = len;

                SendMessage(this.Handle, WM_SETREDRAW, 1, IntPtr.Zero);
                this.Refresh();

            }

        }

        /// <summary>
        /// Removes any highlighted line, then records where a drag starts. FIndex is the pressed
        /// character and StartIndex is the start of its line. Pressing past the end of the text or
        /// on a line break chooses whole-line mode, which also waits AllLineTick extra moves.
        /// </summary>
        private void Text_MouseDown(object sender, MouseEventArgs e)
        {
            App.Program.HideMes();

            //去除红线
            if (BackColorExist)
            {
                SelectLine(BackColorLine);
                this.SelectionBackColor = SystemData.TextBackColor;
                this.SelectionLength = 0;
                this.SelectionStart += this.Lines[BackColorLine].Length;
                BackColorExist = false;
            }

            // Saved before the button check, so the next recorded edit gets the caret position at
            // the click.
            LastSelectionStart = this.SelectionStart;
            
            if (e.Button != MouseButtons.Left || this.Text.Length == 0) return;
            FIndex = this.GetCharIndexFromPosition(e.Location);
            int line = this.GetLineFromCharIndex(FIndex);
            StartIndex = this.GetFirstCharIndexFromLine(line);
            if (FIndex >= Text.Length || Text[FIndex] == '\n')
            {
                isAllLine = true ;
                AllLineTick = FirstClickNumber;
            }
            else
            {
                isAllLine = false ;
            }
            FirstClick = FirstClickNumber;
        }

        /// <summary>
        /// Selects the run of letters and digits around the caret, as CharType.isLetterOrNumber
        /// judges them; a caret just after a word also selects that word. Example: in "ab1 c" with
        /// the caret at 3, the start walks back to 0 and the end stops at the space, selecting
        /// "ab1".
        /// </summary>
        private void Text_DoubleClick(object sender, EventArgs e)
        {
            if (this.Text.Length == 0) return;
            int lastindex = GetFirstCharIndexOfCurrentLine();
            SendMessage(this.Handle, WM_SETREDRAW, 0, IntPtr.Zero);
            // A caret at the very end is moved back one, so Text[SelectionStart] is in range.
            if (this.SelectionStart == this.Text.Length) this.SelectionStart--;
            if (CharType.isLetterOrNumber(Text[this.SelectionStart]) || (this.SelectionStart > 0 && CharType.isLetterOrNumber(Text[this.SelectionStart - 1])))
            {
                while (this.SelectionStart > 0)
                {
                    this.SelectionStart--;
                    if (!CharType.isLetterOrNumber(Text[this.SelectionStart]))
                    {
                        this.SelectionStart++;
                        break;
                    }
                }

                int index = this.SelectionStart + 1;


                for (; index < this.Text.Length; index++)
                {
                    if (!CharType.isLetterOrNumber(Text[index])) break;
                }

                this.SelectionLength = index - this.SelectionStart;
            }
            SendMessage(this.Handle, WM_SETREDRAW, 1, IntPtr.Zero);
            this.Refresh();

            // Resetting FirstClick keeps the mouse moves right after the double-click from
            // replacing the word selection.
            FirstClick = FirstClickNumber;

        }

        /// <summary>
        /// Sets up the editor with StartCode as its text. The later SystemData font replaces the
        /// Consolas one, and SelectAll followed by SelectionFont applies it to the existing text.
        /// The text is set before Text_Changed is attached, so the initial text is neither colored
        /// nor recorded.
        /// </summary>
        public CTextBox(string StartCode)
        {
            this.Text = StartCode;
            Recorder = new EditRecorder(this);
            this.Font = new Font("Consolas", 12F);
            this.Multiline = true;
            this.ScrollBars = RichTextBoxScrollBars.Both;
            this.WordWrap = false;
            this.AcceptsTab = true;
            this.DetectUrls = false;

            this.Visible = true;
            
            this.Font = SystemData.SourceTextFont;
            this.BackColor = SystemData.TextBackColor;

            this.ForeColor = Color.FromArgb(0, 0, 0);
            this.BorderStyle = BorderStyle.None;

            this.SelectAll();
            this.SelectionFont = this.Font;

            isChanged = false;
            isAllLine = true;
            isUndoOrRedo = false;
            FirstClick = FirstClickNumber;
            FocusFirstClick = true;
            
            NotRefresh = false;
            isNew = true;
            // LastText is the baseline that Text_Changed diffs against for the first edit.
            LastText = this.Text;

            isSystemFile = false;

            LastSelectionStart = 0;

            BackColorExist = false;

            
            this.TextChanged += new System.EventHandler(Text_Changed);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(Text_KeyDown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(Text_MouseDown);
            // These two private events are raised only from WndProc.
            this.Mydoubleclick += new MydoubleclickEventHandler(Text_DoubleClick);
            this.GotFocus += new System.EventHandler(this.Text_GotFocus);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(Text_KeyPress);
            this.MyMouseMove += new MyMouseMoveEventHandler(Text_MouseMove);
        }


        /// <summary>
        /// Toggles // comments on every line touched by the selection, and the first line decides
        /// which way. If it starts with //, each selected line starting with // loses those two
        /// characters. Otherwise // is put in front of each line that is not only spaces and tabs.
        /// NotRefresh keeps SetAreaColor, which runs on each edit's TextChanged, from turning
        /// redraw back on midway.
        /// </summary>
        public void TurnNoteAndCode()
        {
            if (this.Text == "") return;
            NotRefresh = true;

            SendMessage(this.Handle, WM_SETREDRAW, 0, IntPtr.Zero);



            int startline, endline;
            int oldlen = this.SelectionLength;
            AreaOfSelectedLine(out  startline, out endline);
            bool isNote = this.Lines[startline].StartsWith("//");
            for (int line = startline; line <= endline; line++)
            {
                // The line start is looked up on each pass, since every edit moves the start of
                // the lines after it.
                this.SelectionStart = this.GetFirstCharIndexFromLine(line);
                if (isNote)
                {
                    if (this.Lines[line].StartsWith("//"))
                    {
                        this.SelectionLength = 2;
                        this.SelectedText = "";
                    }
                }
                else
                {
                    char[] chars = new char[] { ' ', '\t' };
                    this.SelectionLength = 0;
                    if (this.Lines[line].Trim(chars).Length != 0)
                        this.SelectedText = "//";

                }
            }

            SendMessage(this.Handle, WM_SETREDRAW, 1, IntPtr.Zero);
            this.Refresh();

            this.SelectionLength = 0;
            NotRefresh = false;
            
        }

        public void FormatCode()
        {
            if (this.Text == "") return;
            NotRefresh = true;
            SendMessage(this.Handle, WM_SETREDRAW, 0, IntPtr.Zero);

            int oldlen = this.SelectionLength;

            int startline, endline;
            AreaOfSelectedLine(out  startline, out  endline);
            char[] chars = new char[] { ' ', '\t' };
            int i = 0;
            int depth = 0;
            for (int line = startline - 1; line >= 0; line--)
            {
                string s = this.Lines[line].Trim(chars);
                if (s.EndsWith("{") || s.StartsWith("{"))
                {
                    // Lines between the brace line and the selection are re-indented too.
                    i = line + 1;
                    for (int zero = 0; this.Lines[line][zero] == '\t'; zero++)
                    {
                        depth++;
                    }
                    depth++;
                    break;
                }
            }


            // Example: "\tif (a) {" holds one tab, so the next line gets two tabs and a later "}"
            // line goes back to one.
            for (; i <= endline; i++)
            {
                //获得第i行，并且去除所有行首所有的空格和制表符
                string s = this.Lines[i].Trim(chars);

                //如果是以'}'结尾或者以'}'开头，而且不包含'{'的话就深度减一
                if ((s.EndsWith("}") || s.StartsWith("}")) && s.IndexOf("{") == -1)
                {
                    depth--;
                }

                // Extra closing braces clamp at depth 0 instead of going negative.
                if (depth < 0) depth = 0;

                string space = new string('\t', depth);

                SelectLine(i);
                // Unchanged lines are not rewritten, so they raise no text change and add no undo
                // step.
                if (this.SelectedText != space + s)
                    this.SelectedText = space + s;
                if (s.EndsWith("{") || s.StartsWith("{"))
                {
                    depth++;
                }
            }

            SendMessage(this.Handle, WM_SETREDRAW, 1, IntPtr.Zero);
            this.Refresh();

            this.SelectionLength = 0;
            NotRefresh = false;
            

        }

        /// <summary>
        /// Setting isUndoOrRedo first makes Text_Changed skip recording the edit that the undo
        /// itself makes.
        /// </summary>
        public void Undone()
        {
            isUndoOrRedo = true;
            Recorder.Undo();
        }

        public void Redone()
        {
            isUndoOrRedo = true;
            Recorder.Redo();
        }

        public void SCopy()//要单独控制
        {
            if (this.SelectionLength == 0) AppContext.FlashBox.Run("在复制操作之前请先选中一段文字");
            else this.Copy();
        }

        /// <summary>
        /// Cut and paste do nothing in a system file unless SystemData.isSuperUser is set.
        /// </summary>
        public void CutSelection()//要单独控制
        {
            if (isSystemFile && !SystemData.isSuperUser)
            {
                return;

            }
            if (this.SelectionLength == 0) AppContext.FlashBox.Run("在剪切操作之前请先选中一段文字");
            else this.Cut();
        }

        public void SPaste()
        {
            if (isSystemFile && !SystemData.isSuperUser)
            {
                return;

            }
            IDataObject iData = Clipboard.GetDataObject();

            // Only text clipboard content is pasted, and it replaces the selection.
            if (iData.GetDataPresent(typeof(string)))
            {
                string s = (string)iData.GetData(typeof(string));
                this.SelectedText = s;
            }
        }

        public void SSelectAll()
        {
            this.SelectionStart = 0;
            this.SelectionLength = this.Text.Length;
        }



        /// <summary>
        /// Adds and removes handlers without a lock. The combined delegate is stored with
        /// CompareExchange only if the field still holds the value that was read, and the loop
        /// retries when another thread changed it in between.
        /// </summary>
        private event MydoubleclickEventHandler Mydoubleclick
        {
            add
            {
                MydoubleclickEventHandler myHandler;
                MydoubleclickEventHandler prevHandler = myDoubleclick;
                do
                {
                    myHandler = prevHandler;
                    MydoubleclickEventHandler value2 = (MydoubleclickEventHandler)Delegate.Combine(myHandler, value);
                    prevHandler = System.Threading.Interlocked.CompareExchange
                         <MydoubleclickEventHandler>(ref myDoubleclick, value2, myHandler);
                }
                while (prevHandler != myHandler);
            }
            remove
            {
                MydoubleclickEventHandler myHandler;
                MydoubleclickEventHandler prevHandler = myDoubleclick;
                do
                {
                    myHandler = prevHandler;
                    MydoubleclickEventHandler value2 = (MydoubleclickEventHandler)Delegate.Remove(myHandler, value);
                    prevHandler = System.Threading.Interlocked.CompareExchange
                         <MydoubleclickEventHandler>(ref myDoubleclick, value2, myHandler);
                }
                while (prevHandler != myHandler);
            }
        }

        /// <summary>
        /// Same lock-free add and remove as Mydoubleclick, for the mouse-move handler.
        /// </summary>
        private event MyMouseMoveEventHandler MyMouseMove
        {
            add
            {
                MyMouseMoveEventHandler myHandler;
                MyMouseMoveEventHandler prevHandler = myMouseMove;
                do
                {
                    myHandler = prevHandler;
                    MyMouseMoveEventHandler value2 = (MyMouseMoveEventHandler)Delegate.Combine(myHandler, value);
                    prevHandler = System.Threading.Interlocked.CompareExchange
                         <MyMouseMoveEventHandler>(ref myMouseMove, value2, myHandler);
                }
                while (prevHandler != myHandler);
            }
            remove
            {
                MyMouseMoveEventHandler myHandler;
                MyMouseMoveEventHandler prevHandler = myMouseMove;
                do
                {
                    myHandler = prevHandler;
                    MyMouseMoveEventHandler value2 = (MyMouseMoveEventHandler)Delegate.Remove(myHandler, value);
                    prevHandler = System.Threading.Interlocked.CompareExchange
                         <MyMouseMoveEventHandler>(ref myMouseMove, value2, myHandler);
                }
                while (prevHandler != myHandler);
            }
        }

        /// <summary>
        /// Wheel, double-click and mouse-move messages are handled here and not passed to
        /// base.WndProc, so the RichTextBox's own handling of them does not run.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case 0x20A:
                    //控制鼠标滚轮
                    if ((short)((long)m.WParam >> 16) > 0)
                    {
                        SendMessage(this.Handle, 182, 0, (System.IntPtr)(-4));
                    }
                    else
                    {
                        SendMessage(this.Handle, 182, 0, (System.IntPtr)4);
                    }
                    break;

                case 0x203://双击
                    {
                        MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 2, MousePosition.X, MousePosition.Y, 0);
                        if (myDoubleclick != null) myDoubleclick(this, e);
                        break;
                    }
                case 0x200://鼠标移动
                    {
                        Point p = new Point(0, 0);
                        // The cursor position is turned into client coordinates by subtracting the
                        // control's screen origin. The button is reported as Left only while it is
                        // held.
                        MouseButtons mb = MouseButtons & MouseButtons.Left;
                        MouseEventArgs e = new MouseEventArgs(mb, 1, MousePosition.X - PointToScreen(p).X, MousePosition.Y - PointToScreen(p).Y, 0);
                        if (myMouseMove != null) myMouseMove(this, e);
                        break;
                    }
                default:
                    base.WndProc(ref m);
                    break;

            }
        }


        /// <summary>
        /// Skipped while ControlCenter reports busy and while isNew is set. LastText is not updated
        /// in those cases, so the next handled change is diffed against the older text.
        /// </summary>
        private void Text_Changed(object sender, EventArgs e)
        {
            if (ControlCenter.isBusy()) return;
            if (isNew) return;

            int startindex, endindex;
            string currenttext = this.Text;
            string lasttext = LastText;
            // FindChangedText cuts lasttext and currenttext down to the differing middle parts,
            // which become the undo note's old and new strings.
            FindChangedText(out startindex, out endindex, ref lasttext, ref currenttext);
            if (this.Text != LastText)
            {
                isChanged = true;
                SetAreaColor(startindex, endindex);
            }
            if (!isUndoOrRedo && this.Text != LastText)
            {
                Recorder.AddOper(LastSelectionStart, startindex, lasttext, currenttext);
            }
            // The flag is cleared after every handled change, so only the one change from an undo
            // or redo goes unrecorded.
            isUndoOrRedo = false;
            LastText = this.Text;
            LastSelectionStart = this.SelectionStart;
        }

        /// <summary>
        /// Runs before the typed character is inserted. For + - * / = typed after //, it adds a
        /// separator line. With a selection, it deletes the selected text first, so the removal is
        /// a text change of its own ahead of the insertion. Text_KeyDown also calls it with null to
        /// delete a selection on Backspace or Delete.
        /// </summary>
        private void Text_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (ControlCenter.isBusy()) return;
     
            if (isSystemFile && !SystemData.isSuperUser)
            {
                return;
            }

            if (e != null && (e.KeyChar == '+' || e.KeyChar == '-' || e.KeyChar == '*' || e.KeyChar == '/' || e.KeyChar == '='))
            {
                AddNote(e.KeyChar);
            }
            if (this.SelectionLength != 0)
            {
                int len = this.SelectionLength;
                SendMessage(this.Handle, WM_SETREDRAW, 0, IntPtr.Zero);
                this.SelectionLength = len;
                this.SelectedText = "";
                SendMessage(this.Handle, WM_SETREDRAW, 1, IntPtr.Zero);
                this.Refresh();
            }
        }

        /// <summary>
        /// Enter is replaced by SwitchReturnButton, or blocked outright in a system file for
        /// non-super users. Home and End jump via GotoHome and GotoEnd, and arrows get the default
        /// handling. Other keys are marked handled without SuppressKeyPress, so their KeyPress
        /// still arrives.
        /// </summary>
        private void Text_KeyDown(object sender, KeyEventArgs e)
        {
            if (ControlCenter.isBusy()) return;

            if (isSystemFile && !SystemData.isSuperUser && e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                return;
            }

            if (e.KeyCode == Keys.Enter)
            {
                SwitchReturnButton();
                e.Handled = true;
                e.SuppressKeyPress = true;

            }
            else
            {
                if (e.KeyCode == Keys.Home)
                {
                    GotoHome();
                    e.Handled = true;
                }
                if (e.KeyCode == Keys.End)
                {
                    GotoEnd();
                    e.Handled = true;
                }
                if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Home || e.KeyCode == Keys.End) return;
                if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete)
                {
                    if (this.SelectionLength != 0)
                    {
                        this.Text_KeyPress(null, null);
                        e.Handled = true;
                    }

                }
                else e.Handled = true;
            }

        }

        private void Text_GotFocus(object sender, EventArgs e)
        {
            FocusFirstClick = true;
        }

        /// <summary>
        /// When the caret follows //, typing - inserts 50 dashes and + * / = insert 80 copies of
        /// that character. The typed key is still inserted after them.
        /// </summary>
        private void AddNote(char c)//行首加注
        {


            int si = this.SelectionStart;

            if (si >= 2 && this.Text[si - 1] == '/' && this.Text[si - 2] == '/')
            {
                if (c == '-')
                {
                    this.SelectedText = "".PadLeft(50, c);
                }
                else
                {
                    this.SelectedText = "".PadLeft(80, c);
                }
            }
        }

        /// <summary>
        /// Moves the caret to the first character on its line that is not a space or tab. A line of
        /// only whitespace leaves the caret where it was.
        /// </summary>
        private void GotoHome()
        {
            if (this.Text == "") return;
            int currentline = this.GetLineFromCharIndex(this.SelectionStart);
            int currentindex = this.GetFirstCharIndexFromLine(currentline);
            for (int i = currentindex; i < currentindex + this.Lines[currentline].Length; i++)
            {
                if (this.Text[i] != ' ' && this.Text[i] != '\t')
                {
                    this.SelectionStart = i;
                    return;
                }
            }

        }

        /// <summary>
        /// Moves the caret just after the last non-space, non-tab character of its line, so
        /// trailing whitespace is skipped.
        /// </summary>
        private void GotoEnd()
        {
            if (this.Text == "") return;
            int currentline = this.GetLineFromCharIndex(this.SelectionStart);
            int currentindex = this.GetFirstCharIndexFromLine(currentline);
            for (int i = currentindex + this.Lines[currentline].Length - 1; i >= currentindex; i--)
            {
                if (this.Text[i] != ' ' && this.Text[i] != '\t')
                {
                    this.SelectionStart = i + 1;
                    return;
                }
            }
        }

        /// <summary>
        /// Widens the changed range to whole lines and recolors it with Drawer.DrawArea. StartIndex
        /// goes back to just after the previous line break, and EndIndex goes forward to just
        /// before the next one or to the last character. The caret is put back afterwards. Redraw
        /// is switched on again only when NotRefresh is false; otherwise TurnNoteAndCode or
        /// FormatCode does it.
        /// </summary>
        private void SetAreaColor(int StartIndex, int EndIndex)
        {
            if (this.Text == "") return;
            int oldindex = this.SelectionStart;

            char c;
            while (StartIndex > 0)
            {
                StartIndex--;
                c = this.Text[StartIndex];
                if (c == '\n')
                {
                    StartIndex++;
                    break;
                }

            }
            int len = this.Text.Length;
            while (EndIndex < len - 1)
            {
                c = this.Text[EndIndex];
                if (c == '\n')
                {
                    EndIndex--;
                    break;
                }
                EndIndex++;
            }


            SendMessage(this.Handle, WM_SETREDRAW, 0, IntPtr.Zero);

            Drawer.DrawArea(this, StartIndex, EndIndex);

            this.SelectionStart = oldindex;

            if (!NotRefresh)
            {
                SendMessage(this.Handle, WM_SETREDRAW, 1, IntPtr.Zero);
                this.Refresh();
            }
        }

        public void DrawAllArea()
        {
            // EndIndex is inclusive, hence Length - 1.
            Drawer.DrawArea(this, 0, this.Text.Length - 1);
        }

        /// <summary>
        /// Inserts a line break followed by the current line's leading tabs. After a line ending in
        /// {, with the caret at its end, the new line gets one tab more. A matching } line is also
        /// added when the brace line is last, or when the next line neither has the deeper indent
        /// nor is that closing brace. Example: after "\tif (a) {" it inserts "\n\t\t", plus "\n\t}"
        /// when needed, and puts the caret 3 characters on.
        /// </summary>
        private void SwitchReturnButton()
        {
            if (this.Text.Length == 0)
            {
                this.Text = "\n";
                this.SelectionStart++;
                return;
            }

            int currentindex = this.SelectionStart;
            int currentline = this.GetLineFromCharIndex(currentindex);
            int startline = this.GetFirstCharIndexFromLine(currentline);
            string currentString = this.Lines[currentline];
            int depth = 0;
            for (; depth < currentString.Length; depth++)
            {
                if (currentString[depth] != '\t') break;
            }
            if (currentString.TrimEnd(" \t".ToCharArray()).EndsWith("{") && currentindex >= startline + currentString.Length)//强大的括号功能
            {
                depth++;
                string NewString = "\n" + new string('\t', depth);
                if (currentline + 1 == this.Lines.Length) NewString += "\n" + new string('\t', depth - 1) + "}";
                if (currentline + 1 < this.Lines.Length)
                {
                    currentString = this.Lines[currentline + 1];
                    if (!currentString.StartsWith(new string('\t', depth)) && !currentString.StartsWith(new string('\t', depth - 1) + "}"))
                        NewString += "\n" + new string('\t', depth - 1) + "}";
                }
                int oldindex = this.SelectionStart;
                this.SelectedText = NewString;
                this.SelectionStart = oldindex + depth + 1;
            }
            else
            {
                this.SelectedText = "\n" + new string('\t', depth);
            }
        }

        /// <summary>
        /// Finds the common prefix and suffix of the two texts and cuts both down to what lies
        /// between them. StartIndex is the first differing index, and EndIndex is the last changed
        /// index in the new text. The suffix scan stops at ssame, so each part keeps its character
        /// at ssame when the text is that long. Example: "abcd" to "abXcd" gives old "c", new "Xc",
        /// StartIndex 2 and EndIndex 3.
        /// </summary>
        private void FindChangedText(out int StartIndex, out int EndIndex, ref string LastText, ref string CurrentText)
        {
            // With no difference, the range collapses to the caret.
            if (LastText == CurrentText)
            {
                StartIndex = this.SelectionStart;
                EndIndex = this.SelectionStart;
                return;
            }
            int ssame = 0;
            for (; ssame < LastText.Length && ssame < CurrentText.Length; ssame++)
            {
                if (LastText[ssame] != CurrentText[ssame]) break;
            }

            int esame1 = CurrentText.Length - 1, esame2 = LastText.Length - 1;
            while (esame1 > ssame && esame2 > ssame)
            {
                if (CurrentText[esame1] != LastText[esame2]) break;
                esame1--;
                esame2--;
            }

            LastText = LastText.Substring(ssame, esame2 - ssame + 1);
            CurrentText = CurrentText.Substring(ssame, esame1 - ssame + 1);
            StartIndex = ssame;
            EndIndex = esame1;

        }

        /// <summary>
        /// The end line is taken at the character after the selection, so a selection ending right
        /// after a line break also takes in the next line.
        /// </summary>
        private void AreaOfSelectedLine(out int StartLine, out int EndLine)
        {
            StartLine = this.GetLineFromCharIndex(this.SelectionStart);
            EndLine = this.GetLineFromCharIndex(this.SelectionStart + this.SelectionLength);
        }

        private void SelectLine(int Line)
        {
            int startindex = this.GetFirstCharIndexFromLine(Line);
            this.SelectionStart = startindex;
            this.SelectionLength = this.Lines[Line].Length;
        }

        public void SelectBackLine(int line)
        {
            SelectLine(BackColorLine);
            this.SelectionBackColor = SystemData.TextBackColor;
            this.SelectionLength = 0;
            this.SelectionStart = this.Text.Length;

            SelectLine(line);
            this.SelectionBackColor = Color.Orange;
            this.SelectionLength = 0;
            this.SelectionStart += this.Lines[line].Length;

            BackColorExist = true;
            BackColorLine = line;
        }

        private EditRecorder Recorder;

        /// <summary>
        /// Text as of the last handled change; Text_Changed diffs against it.
        /// </summary>
        public string LastText;
        public bool isChanged;
        /// <summary>
        /// Set by Undone and Redone so the change they cause is not recorded; cleared in
        /// Text_Changed.
        /// </summary>
        private bool isUndoOrRedo;
        /// <summary>
        /// Drag state from Text_MouseDown: StartIndex is the pressed line's first character, FIndex
        /// the pressed character, and isAllLine selects whole-line mode.
        /// </summary>
        int StartIndex;
        int FIndex;
        bool isAllLine;

        /// <summary>
        /// Number of mouse-move messages dropped after a press or double-click before dragging
        /// selects.
        /// </summary>
        private const int FirstClickNumber = 5;
        private int AllLineTick;

        private int FirstClick;
        private bool FocusFirstClick;

        public bool isNew;
        /// <summary>
        /// While true, SetAreaColor leaves redraw off, so a batch edit repaints once at its end.
        /// </summary>
        public bool NotRefresh;
        /// <summary>
        /// When set and SystemData.isSuperUser is not, Enter, cut, paste and the extras in
        /// Text_KeyPress are skipped.
        /// </summary>
        public bool isSystemFile;

        private int LastSelectionStart;

        /// <summary>
        /// Whether a highlight from SelectBackLine is showing, and on which line.
        /// </summary>
        private bool BackColorExist;
        private int BackColorLine;


    }
}
