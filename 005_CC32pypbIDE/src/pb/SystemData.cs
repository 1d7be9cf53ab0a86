/*
 * Keeps the text editor's display settings as static fields shared across the program: switches
 * for superuser editing and the left column, the source font stored as a name plus an integer
 * size, and one colour per kind of token. The font property builds its Font object lazily from the
 * name and size fields.
 */
using System;
using System.Drawing;

namespace n_MainSystemData
{
	/// <summary>
	/// 文本编辑器的设置: 字体, 着色的颜色, 左侧行号栏; 和其他系统设置一起保存在 Resource\SystemData.txt
	/// </summary>
	public static partial class SystemData
	{
		public static bool isSuperUser = false;			//可以修改系统文件
		public static bool isShowLeftBox = true;		//显示左侧栏
		public static bool isShowLineNumber = true;		//显示行号
		public static bool isShowCurrentIcon = true;	//标出当前行
		
		//字体按名称和大小保存
		public static string SourceFontName = "Consolas";
		public static int SourceFontSize = 12;
		static Font v_SourceTextFont;
		public static Font SourceTextFont
		{
			get {
				// Rebuilds the cached Font whenever the name or size fields no longer match it, so
				// assigning SourceFontName or SourceFontSize directly takes effect on the next
				// read.
				if(v_SourceTextFont == null || v_SourceTextFont.Name != SourceFontName || v_SourceTextFont.Size != SourceFontSize) {
					v_SourceTextFont = new Font(SourceFontName, SourceFontSize);
				}
				return v_SourceTextFont;
			}
			set {
				SourceFontName = value.Name;
				// The size is cut to an integer, so a 10.5-point font is stored as 10; clearing
				// the cache makes the next read build the font from the stored fields.
				SourceFontSize = (int)value.Size;
				v_SourceTextFont = null;
			}
		}
		
		public static Color TextBackColor = Color.White;
		public static Color NoteColor = Color.Green;			//注释 (没有切分成单词的部分)
		public static Color OperColor = Color.DarkRed;
		public static Color IdentColor = Color.Black;
		public static Color NumberColor = Color.Purple;
		public static Color SplitColor = Color.Gray;
		public static Color CharColor = Color.Brown;
		public static Color StringColor = Color.Brown;
		public static Color SysInsColor = Color.Blue;
		public static Color MemberValueColor = Color.DarkCyan;	//关键字的7类颜色
		public static Color FunctionTypeColor = Color.Blue;
		public static Color InsetConstColor = Color.Purple;
		public static Color MemberTypeColor = Color.Teal;
		public static Color VarTypeColor = Color.Blue;
		public static Color FlowColor = Color.DarkBlue;
		public static Color OtherColor = Color.Black;
	}
}
