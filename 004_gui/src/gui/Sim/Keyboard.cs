/*
 * Feeds the PC keyboard into keyboard modules during simulation. Init must run before the other
 * methods. SetKeyTarget registers a module and links it back through myKeyNote, and Clear undoes
 * every link. KeyDown and KeyUp pass each event to every note whose key matches, so several
 * modules can share one key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using n_HardModule;

namespace n_Keyboard
{
	//仿真时的键盘监控: 把电脑按键送给"键盘"模块(SYS_Keyboard)
	//扩展参数格式: "按键名 触发间隔毫秒", 例如 "A 200"
	//模块寄存器: DataList[1] = 按键状态(1按下/0松开), DataList[2] = 触发次数(按住时每隔触发间隔加一)
	public static class Keyboard
	{
		static List<KeyNote> NoteList;

		public static void Init()
		{
			NoteList = new List<KeyNote>();
		}
		public static void Clear()
		{
			foreach(KeyNote k in NoteList) {
				k.Owner.myKeyNote = null;
			}
			NoteList.Clear();
		}
		public static void SetKeyTarget(HardModule m)
		{
			KeyNote k = new KeyNote(m);
			m.myKeyNote = k;
			NoteList.Add(k);
		}
		public static void KeyDown(int KeyValue)
		{
			foreach(KeyNote k in NoteList) {
				if((int)k.Key == KeyValue) {
					k.Press();
				}
			}
		}
		public static void KeyUp(int KeyValue)
		{
			foreach(KeyNote k in NoteList) {
				if((int)k.Key == KeyValue) {
					k.ResetKey();
				}
			}
		}
	}

	//一个键盘模块的按键记录
	public class KeyNote
	{
		public HardModule Owner;
		public Keys Key;
		public int Tick;
		public bool isPress;
		DateTime LastTime;

		public KeyNote(HardModule m)
		{
			Owner = m;
			string[] cut = m.ExtendValue.Split(' ');
			Key = ParseKey(cut[0]);
			// A missing interval means 0, so every repeat counts. A non-numeric interval makes
			// int.Parse throw, and Enum.Parse, which ignores case, throws on an unknown key name.
			Tick = cut.Length > 1? int.Parse(cut[1]): 0;
			isPress = false;
		}
		public static Keys ParseKey(string name)
		{
			if(name.Length == 1 && char.IsDigit(name[0])) {
				// A single digit maps to the top-row key, e.g. "7" becomes Keys.D7; Enum.Parse
				// alone would read a digit string as a numeric enum value.
				return Keys.D0 + (name[0] - '0');
			}
			return (Keys)Enum.Parse(typeof(Keys), name, true);
		}
		//按下(包括按住时系统的重复按键)
		public void Press()
		{
			DateTime now = DateTime.Now;
			// The first press always counts; repeats count only once Tick milliseconds have
			// passed. With Tick 200 and system repeats every 30 ms, that is one count per 210 ms.
			if(!isPress || (now - LastTime).TotalMilliseconds >= Tick) {
				Owner.DataList[2]++;
				LastTime = now;
			}
			isPress = true;
			Owner.DataList[1] = 1;
			Owner.DataListChanged = true;
		}
		//松开
		public void ResetKey()
		{
			isPress = false;
			if(Owner.DataList == null) {
				return;
			}
			Owner.DataList[1] = 0;
			Owner.DataListChanged = true;
		}
	}
}
