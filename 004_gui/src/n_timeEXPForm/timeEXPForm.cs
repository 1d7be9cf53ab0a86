/*
 * One modal dialog serves two uses, chosen by Run's flag: a millisecond duration returned as
 * "@WORD n", or a clock time returned as six comma-separated numbers. The control not in use is
 * disabled. The date picker is reset to the current time on every call, while the millisecond box
 * keeps its last value.
 */
using System;
using System.Windows.Forms;
using n_FormSet;

namespace n_timeEXPForm
{
	/// <summary>
	/// 时间设置窗体
	/// Run(true): 表达式中的时序参数, 返回 "@WORD 毫秒数";
	/// Run(false): 时钟模块的当前时间, 返回 "年,月,日,时,分,秒"
	/// </summary>
	public class timeEXPForm : Form
	{
		private NumericUpDown numericMs;
		private DateTimePicker dateTimePicker1;

		public timeEXPForm()
		{
			FormSet.Init(this, "设置时间", 300, 75);
			numericMs = FormSet.Add(this, new NumericUpDown(), "numericMs", "时长(毫秒)", 10, 10, 280, 25);
			numericMs.Maximum = int.MaxValue;
			dateTimePicker1 = FormSet.Add(this, new DateTimePicker(), "dateTimePicker1", "当前时间", 10, 45, 280, 25);
			dateTimePicker1.Format = DateTimePickerFormat.Custom;
			dateTimePicker1.CustomFormat = "yyyy-MM-dd HH:mm:ss";
		}

		public string Run(bool isEXP)
		{
			numericMs.Enabled = isEXP;
			dateTimePicker1.Enabled = !isEXP;
			dateTimePicker1.Value = DateTime.Now;
			if (this.ShowDialog() != DialogResult.OK) {
				return null;
			}
			if (isEXP) {
				return "@WORD " + numericMs.Value;
			}
			DateTime t = dateTimePicker1.Value;
			// Components have no zero padding, so 9:05 gives "9" and "5" for hour and minute.
			return t.Year + "," + t.Month + "," + t.Day + "," + t.Hour + "," + t.Minute + "," + t.Second;
		}
	}
}
