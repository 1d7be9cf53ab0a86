/*
 * Keeps the edit history as a doubly linked list of notes, with an empty head node and a cursor on
 * the latest applied edit. Adding links a new note after the cursor. Moving back or forward shifts
 * the cursor, and each move returns false at either end.
 */
using System;

namespace n_TextLinker
{
    public class Linker
    {
        private Note CurrentNote;

        public Linker()
        {
            //初始化一个空头结点。
            CurrentNote = new Note(0, 0, null, null);
        }

        public void Add(int SelectionStart,int index, string OldString, string NewString)//加入一个操作结点
        {
            Note note = new Note( SelectionStart,index, OldString, NewString);//创建一个新结点
            note.LastNote = CurrentNote;//令新结点的上一个结点指向当前结点
            // This overwrites any forward link, so notes that could have been redone after an undo
            // are no longer reachable.
            CurrentNote.NextNote = note;//令当前结点的下一个结点指向新结点
            CurrentNote = note;//移动记录指针到新结点
        }

        public bool MovetoHead()//为了撤销一次操作，移动当前结点指向上一个结点
        {
            // The head node has no LastNote, so undo stops there and never applies its null
            // strings.
            if (CurrentNote.LastNote == null) return false;
            CurrentNote = CurrentNote.LastNote;
            return true;
        }

        public bool MovetoEnd()//为了恢复一次操作，移动当前结点指向下一个结点
        {
            if (CurrentNote.NextNote == null) return false;
            CurrentNote = CurrentNote.NextNote;
            return true;
        }

        public Note GetCurrentNote()
        {
            //由于历史记录与撤销挂钩，顾用此函数获取当前结点的内容
            return CurrentNote;
        }



    }

    public class Note
    {
        public int index;

        public string Newstring;
        public string Oldstring;
        public Note LastNote;
        public Note NextNote;
        public Note(int Selectionstart,int Index, string OldString, string NewString)
        {
            this.Newstring = NewString;
            this.Oldstring = OldString;
            this.index = Index;
            this.LastNote = null;
            this.NextNote = null;
        }
    }
}
