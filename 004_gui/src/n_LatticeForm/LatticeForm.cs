/*
 * Edits a monochrome dot-matrix picture held by a PointPanel and converts between its text form
 * and a bool[x][y] grid. RunBitmap decodes the value into the panel and shows the form modally; on
 * OK it encodes the panel's PointSet back. GetBitmap reuses the same panel only to render an
 * image. Decode and Encode are static and mirror each other.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using n_PointPanel;

namespace n_LatticeForm
{
	/// <summary>
	/// 点阵图片编辑窗体.
	/// 数据格式: "V1_RightDown,0,0,宽低字节,宽高字节,高,0,0,0,0,\n" + 点阵字节;
	/// 字节按从左到右, 再从上到下每8行一组排列, 每个字节的第k位是这一组的第k行
	/// </summary>
	public class LatticeForm : Form
	{
		public PointPanel MPanel;
		protected NumericUpDown numericWidth;
		protected NumericUpDown numericHeight;

		public LatticeForm() : this("点阵图片编辑")
		{
		}

		protected LatticeForm(string Title)
		{
			this.Text = Title;
			this.ClientSize = new Size(600, 500);
			this.StartPosition = FormStartPosition.CenterScreen;

			Panel bar = new Panel();
			bar.Dock = DockStyle.Top;
			bar.Height = 40;
			numericWidth = AddNumeric(bar, "numericWidth", "宽", 10);
			numericHeight = AddNumeric(bar, "numericHeight", "高", 110);
			AddButton(bar, "buttonSize", "改变尺寸", 210).Click += new EventHandler(ButtonSizeClick);
			AddButton(bar, "buttonClear", "清空", 290).Click += new EventHandler(ButtonClearClick);
			AddButton(bar, "buttonReverse", "反色", 370).Click += new EventHandler(ButtonReverseClick);
			Button ok = AddButton(bar, "buttonOK", "确定", 450);
			ok.DialogResult = DialogResult.OK;
			this.AcceptButton = ok;
			Button cancel = AddButton(bar, "buttonCancel", "取消", 520);
			cancel.DialogResult = DialogResult.Cancel;
			this.CancelButton = cancel;

			MPanel = new PointPanel(8, 8, null);
			this.Controls.Add(MPanel);
			this.Controls.Add(bar);
		}

		NumericUpDown AddNumeric(Panel bar, string Name, string Label, int x)
		{
			Label l = new Label();
			l.Text = Label;
			l.SetBounds(x, 12, 25, 20);
			NumericUpDown n = new NumericUpDown();
			n.Name = Name;
			n.SetBounds(x + 25, 8, 60, 25);
			n.Minimum = 1;
			n.Maximum = 1024;
			bar.Controls.Add(l);
			bar.Controls.Add(n);
			return n;
		}

		Button AddButton(Panel bar, string Name, string Text, int x)
		{
			Button b = new Button();
			b.Name = Name;
			b.Text = Text;
			b.SetBounds(x, 6, 70, 28);
			bar.Controls.Add(b);
			return b;
		}

		//编辑点阵, 确定时返回true并写回尺寸和数据; 编辑后的图像在 MPanel.back 中
		public bool RunBitmap(string Value, ref int Width, ref int Height, ref string NewValue)
		{
			// Decode takes the size from a V1_RightDown header when there is one, otherwise from
			// the Width and Height passed in.
			MPanel.SetSize(Width, Height, Decode(Value, Width, Height));
			numericWidth.Value = Width;
			numericHeight.Value = Height;
			MPanel.ResetScale();
			bool ok = this.ShowDialog() == DialogResult.OK;
			if (ok) {
				Width = MPanel.PointSet.Length;
				Height = MPanel.PointSet[0].Length;
				NewValue = Encode(MPanel.PointSet);
			}
			// On cancel Width, Height and NewValue keep the caller's values, so the panel is
			// reloaded from them and the discarded edits are dropped; ShowImage then renders the
			// result into MPanel.back.
			MPanel.SetSize(Width, Height, Decode(NewValue, Width, Height));
			MPanel.ShowImage();
			return ok;
		}

		//得到点阵数据对应的图像
		public Bitmap GetBitmap(int Width, int Height, string Value)
		{
			MPanel.SetSize(Width, Height, Decode(Value, Width, Height));
			MPanel.ShowImage();
			// The Bitmap constructor copies back, so later edits on the panel do not change the
			// returned image.
			return new Bitmap(MPanel.back);
		}

		//点阵数据 -> PointSet[x][y]; 空数据为全空白
		public static bool[][] Decode(string Value, int Width, int Height)
		{
			// Removing \r lets both CRLF and LF line endings split the same way.
			string[] Lines = Value.Replace("\r", "").Split('\n');
			int Start = 0;
			if (Value.StartsWith("V1_RightDown")) {
				string[] h = Lines[0].Split(',');
				// Width is stored as a low byte then a high byte, e.g. fields 3 and 4 of "64,1"
				// give 64 + 1*256 = 320; height is a single field.
				Width = int.Parse(h[3]) + int.Parse(h[4]) * 256;
				Height = int.Parse(h[5]);
				Start = 1;
			}
			bool[][] Set = new bool[Width][];
			for (int x = 0; x < Width; x++) {
				Set[x] = new bool[Height];
			}
			// The data lines are joined with commas and split on commas and spaces with empties
			// dropped, so trailing commas and line breaks produce no empty entries.
			string[] Bytes = string.Join(",", Lines, Start, Lines.Length - Start).Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// At most Width * ceil(Height/8) bytes are read, e.g. 16x10 gives 16*2 = 32; extra
			// bytes are ignored and missing ones leave pixels false.
			for (int i = 0; i < Bytes.Length && i < Width * ((Height + 7) / 8); i++) {
				int b = Bytes[i].StartsWith("0x")? Convert.ToInt32(Bytes[i], 16): int.Parse(Bytes[i]);
				// Byte i maps to column i % Width in band i / Width, e.g. with Width 16 byte 20 is
				// column 4, rows 8 to 15.
				int x = i % Width;
				int y0 = i / Width * 8;
				// In the last band only the rows below Height are used; e.g. for Height 10 only
				// bits 0 and 1 of the second band count.
				for (int k = 0; k < 8 && y0 + k < Height; k++) {
					Set[x][y0 + k] = (b >> k & 1) != 0;
				}
			}
			return Set;
		}

		//PointSet[x][y] -> 点阵数据
		public static string Encode(bool[][] Set)
		{
			int Width = Set.Length;
			// Needs at least one column, because the height is read from Set[0].
			int Height = Set[0].Length;
			// The width is split into low and high bytes, e.g. 300 becomes 44,1; the other header
			// fields are written as 0.
			string s = "V1_RightDown,0,0," + Width % 256 + "," + Width / 256 + "," + Height + ",0,0,0,0,\n";
			for (int y0 = 0; y0 < Height; y0 += 8) {
				for (int x = 0; x < Width; x++) {
					int b = 0;
					for (int k = 0; k < 8 && y0 + k < Height; k++) {
						if (Set[x][y0 + k]) b |= 1 << k;
					}
					s += b + ",";
				}
				// Every byte is followed by a comma; a line break separates bands, with none after
				// the last.
				if (y0 + 8 < Height) s += "\n";
			}
			return s;
		}

		void ButtonSizeClick(object sender, EventArgs e)
		{
			// Resizes to the numeric values while passing the current PointSet as the content.
			MPanel.SetSize((int)numericWidth.Value, (int)numericHeight.Value, MPanel.PointSet);
			MPanel.Invalidate();
		}

		void ButtonClearClick(object sender, EventArgs e)
		{
			MPanel.Clear();
			MPanel.Invalidate();
		}

		void ButtonReverseClick(object sender, EventArgs e)
		{
			MPanel.Reverse();
			MPanel.Invalidate();
		}
	}
}
