/*
 * Small non-modal window holding two integer coordinates, E and W, which a running simulation can
 * read while the user edits them. Run copies the stored fields into the spin boxes and shows the
 * window. Every edit writes both fields back. Closing only hides the window, so the same instance
 * and its values survive for the next Run.
 */
using System;
using System.Windows.Forms;
using n_FormSet;

namespace n_SimLocateForm
{
	/// <summary>
	/// 仿真定位模块: 仿真运行时由用户设置当前的经度(E)和纬度(W), 仿真程序读取
	/// </summary>
	public class SimLocateForm : Form
	{
		public int E;
		public int W;

		private NumericUpDown numericE;
		private NumericUpDown numericW;

		public SimLocateForm()
		{
			FormSet.Init(this, "仿真定位", 300, 80);
			numericE = FormSet.Add(this, new NumericUpDown(), "numericE", "经度(E)", 10, 10, 280, 25);
			numericW = FormSet.Add(this, new NumericUpDown(), "numericW", "纬度(W)", 10, 45, 280, 25);
			// Widened to the whole int range so the decimal-to-int casts in ValueChanged cannot
			// overflow.
			numericE.Minimum = int.MinValue;
			numericE.Maximum = int.MaxValue;
			numericW.Minimum = int.MinValue;
			numericW.Maximum = int.MaxValue;
			numericE.ValueChanged += new EventHandler(ValueChanged);
			numericW.ValueChanged += new EventHandler(ValueChanged);
			this.FormClosing += new FormClosingEventHandler(SimLocateFormFormClosing);
		}

		//仿真开始时显示, 仿真期间可随时修改
		public void Run()
		{
			numericE.Value = E;
			numericW.Value = W;
			this.Show();
		}

		void ValueChanged(object sender, EventArgs e)
		{
			E = (int)numericE.Value;
			W = (int)numericW.Value;
		}

		void SimLocateFormFormClosing(object sender, FormClosingEventArgs e)
		{
			this.Visible = false;
			// Cancelling the close keeps the form from being disposed, so later Run calls can show
			// it again.
			e.Cancel = true;
		}
	}
}
