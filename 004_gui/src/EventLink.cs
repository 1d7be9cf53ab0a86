/*
 * Records which event of which module leads to which event-instruction entry. Add replaces any
 * earlier note for the same module and event, Rename keeps notes in step with module renames, and
 * Link sets each EventIns owner from the notes.
 */
using System.Collections.Generic;

using n_MyObject;
using n_MyObjectList;
using n_MyFileObject;
using n_EventIns;

namespace n_EventLink
{
	//一条事件连接: 模块的某个事件 -> 事件指令的入口函数名
	public class ELNote
	{
		public string ModuleName;
		public string EventPath;
		public string EventEntry;

		public ELNote(string module, string eventPath, string eventEntry)
		{
			ModuleName = module;
			EventPath = eventPath;
			EventEntry = eventEntry;
		}
	}

	//画布上所有的事件连接
	public class EventLink
	{
		List<ELNote> NoteList;

		public EventLink()
		{
			NoteList = new List<ELNote>();
		}

		public int Length {
			get { return NoteList.Count; }
		}

		public void Add(ELNote n)
		{
			Delete(n.ModuleName, n.EventPath);
			NoteList.Add(n);
		}

		public void Delete(string module, string eventPath)
		{
			NoteList.RemoveAll(n => n.ModuleName == module && n.EventPath == eventPath);
		}

		public void Clear()
		{
			NoteList.Clear();
		}

		//模块改名后, 更新连接
		public void Rename(string oldName, string newName)
		{
			foreach(ELNote n in NoteList) {
				if(n.ModuleName == oldName) {
					n.ModuleName = newName;
					// Entries prefixed with the old name are renamed too: if M1 is renamed to M2,
					// M1_click becomes M2_click.
					if(n.EventEntry.StartsWith(oldName + "_")) {
						n.EventEntry = newName + n.EventEntry.Remove(0, oldName.Length);
					}
				}
			}
		}

		//把每个事件指令连接到它的模块, 没有连接的事件指令 owner 为 null
		public void Link(MyObjectList list)
		{
			foreach(MyObject m in list) {
				if(!(m is EventIns)) {
					continue;
				}
				EventIns e = (EventIns)m;
				// The owner is reset first so an instruction with no matching note ends with no
				// owner; the first match wins, and a module that is not a MyFileObject also yields
				// null.
				e.owner = null;
				foreach(ELNote n in NoteList) {
					if(n.EventEntry == e.EventEntry) {
						e.owner = list.GetModuleFromName(n.ModuleName) as MyFileObject;
						break;
					}
				}
			}
		}
	}
}
