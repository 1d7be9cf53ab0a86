/*
 * Modal dialog for a sprite's settings. Run loads a comma-separated key=value string into the
 * fields through ValueSet and shows the form. On OK it rebuilds that string from the fields and
 * writes the edge-collision choice straight onto the sprite. The constructor only lays out and
 * limits the controls; all data passes through Run.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using n_FormSet;
using n_SG_MySprite;
using n_ValueSet;

namespace n_SpriteSetForm
{
	/// <summary>
	/// 精灵设置窗体: 图片列表, 旋转中心, 朝向角度, 反弹速度比例, 边缘碰撞方式
	/// 扩展参数格式: Image=a.png|b.png,RolX=0.5,RolY=0.5,FowardAngle=0,Bounce=100
	/// </summary>
	public class SpriteSetForm : Form
	{
		private TextBox textBoxImage;
		private NumericUpDown numericRolX;
		private NumericUpDown numericRolY;
		private NumericUpDown numericAngle;
		private TextBox textBoxBounce;
		private ComboBox comboBoxEage;

		public SpriteSetForm()
		{
			FormSet.Init(this, "精灵设置", 420, 185);
			textBoxImage = FormSet.Add(this, new TextBox(), "textBoxImage", "图片(|分隔)", 10, 10, 400, 25);
			numericRolX = FormSet.Add(this, new NumericUpDown(), "numericRolX", "旋转中心X", 10, 40, 250, 25);
			numericRolY = FormSet.Add(this, new NumericUpDown(), "numericRolY", "旋转中心Y", 10, 70, 250, 25);
			// The rotation centre is a fraction of the image from 0 (NumericUpDown's default
			// minimum) to 1, shown with two decimals and stepped by 0.05.
			numericRolX.DecimalPlaces = 2;
			numericRolY.DecimalPlaces = 2;
			numericRolX.Increment = 0.05m;
			numericRolY.Increment = 0.05m;
			numericRolX.Maximum = 1;
			numericRolY.Maximum = 1;
			numericAngle = FormSet.Add(this, new NumericUpDown(), "numericAngle", "朝向角度", 10, 100, 250, 25);
			numericAngle.Minimum = -360;
			numericAngle.Maximum = 360;
			textBoxBounce = FormSet.Add(this, new TextBox(), "textBoxBounce", "反弹比例", 10, 130, 250, 25);
			comboBoxEage = FormSet.Add(this, new ComboBox(), "comboBoxEage", "边缘碰撞", 10, 160, 250, 25);
			comboBoxEage.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxEage.Items.AddRange(new object[] { "0 矩形边框", "1 图片轮廓" });
		}

		//返回新的扩展参数, 同时设置精灵的边缘碰撞方式; 取消时返回null
		public string Run(MySprite s, string Value)
		{
			ValueSet.SetValue(Value);
			textBoxImage.Text = ValueSet.GetValue("Image") ?? "";
			// Missing keys fall back to the centre, 0.5. Invariant culture keeps '.' as the
			// decimal point, which matches the ToString calls below. A malformed number makes
			// decimal.Parse throw, and a value outside 0..1 makes the Value setter throw.
			numericRolX.Value = decimal.Parse(ValueSet.GetValue("RolX") ?? "0.5", CultureInfo.InvariantCulture);
			numericRolY.Value = decimal.Parse(ValueSet.GetValue("RolY") ?? "0.5", CultureInfo.InvariantCulture);
			// Parsed with the current culture; a non-integer throws, and so does a value outside
			// -360..360 once it is assigned.
			numericAngle.Value = int.Parse(ValueSet.GetValue("FowardAngle") ?? "0");
			textBoxBounce.Text = ValueSet.GetValue("Bounce") ?? "";
			// Any collision type other than 1 is shown as the first entry.
			comboBoxEage.SelectedIndex = s.DL_EageHitType == 1? 1: 0;
			if (this.ShowDialog() != DialogResult.OK) {
				return null;
			}
			// The sprite is changed only after OK; a cancel leaves it as it was.
			s.DL_EageHitType = comboBoxEage.SelectedIndex;
			string r = "Image=" + textBoxImage.Text.Trim() +
				",RolX=" + numericRolX.Value.ToString(CultureInfo.InvariantCulture) +
				",RolY=" + numericRolY.Value.ToString(CultureInfo.InvariantCulture) +
				",FowardAngle=" + numericAngle.Value;
			int b;
			// Bounce is optional: "80" appends ",Bounce=80", while an empty or non-integer box
			// such as "abc" drops the key entirely.
			if (int.TryParse(textBoxBounce.Text.Trim(), out b)) {
				r += ",Bounce=" + b;
			}
			return r;
		}
	}
}
