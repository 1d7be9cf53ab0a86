/*
 * Applies undo and redo to a CTextBox from the edit history kept in a Linker. Each note holds the
 * changed middle part of the text before and after one edit, plus its start index. Undo puts the
 * old part back over the new one, and redo does the reverse. When the history has no further step,
 * a message is flashed instead.
 */
using System;
using n_ctext;
using static AppContext;
using n_TextLinker;

public class EditRecorder
{
        public EditRecorder(CTextBox Ctext)
        {
            ctext = Ctext;
            EditLinker = new Linker();
        }

        public void AddOper(int SelectionStart,int Index, string OldString, string NewString)//添加一个操作
        {
            EditLinker.Add(SelectionStart, Index, OldString, NewString);
        }

        public void Undo()
        {
            // The note is read before moving back, because the current note is the edit being
            // undone.
            Note currentnote = EditLinker.GetCurrentNote();
            if (!EditLinker.MovetoHead())
            {
                FlashBox.Run("已经无法再撤销啦!");
            }
            else
            {
                ctext.SelectionStart = currentnote.index;
                ctext.SelectionLength = currentnote.Newstring.Length;
                ctext.SelectedText = currentnote.Oldstring;
                ctext.Refresh();
            }
        }

        public void Redo()
        {
            if (!EditLinker.MovetoEnd())
            {
                FlashBox.Run("已经无法再重做啦!");
            }
            else
            {
                Note currentnote = EditLinker.GetCurrentNote();
                ctext.SelectionStart = currentnote.index;
                ctext.SelectionLength = currentnote.Oldstring.Length;
                ctext.SelectedText = currentnote.Newstring;
                ctext.Refresh();
            }
        }

        private CTextBox ctext;
        private Linker EditLinker;
}
