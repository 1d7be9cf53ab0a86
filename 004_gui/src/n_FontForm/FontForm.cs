using System;
using n_LatticeForm;

namespace n_FontForm
{
	/// <summary>
	/// 字库编辑窗体: 与点阵图片编辑相同, 每个字符格 8x16 点, 用粗线提示字符边界
	/// </summary>
	public class FontForm : LatticeForm
	{
		public FontForm() : base("字库编辑")
		{
			// Grid hint of 8x16 dots per character cell.
			MPanel.SetTip(8, 16);
		}
	}
}
