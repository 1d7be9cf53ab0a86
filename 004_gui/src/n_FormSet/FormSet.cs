/*
 * Shared layout for dialogs. Init makes the window fixed-size, centred and absent from the
 * taskbar, and puts OK and Cancel buttons in a strip under the requested client area. HideOnClose
 * turns user closes into hides, and Add places a control with an optional label in front of it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace n_FormSet
{
	/// <summary>
	/// 对话框的公共布局: 固定边框, 屏幕居中, 底部的确定/取消按钮
	/// </summary>
	public static class FormSet
	{
		public static void Init(Form f, string Title, int Width, int Height)
		{
			f.Text = Title;
			f.StartPosition = FormStartPosition.CenterScreen;
			f.FormBorderStyle = FormBorderStyle.FixedDialog;
			f.MaximizeBox = false;
			f.MinimizeBox = false;
			f.ShowInTaskbar = false;
			// The extra 45 pixels hold the buttons: with Width 420 and Height 150 the client area
			// is 420x195, and the buttons sit at y 158, x 220 and x 320.
			f.ClientSize = new Size(Width, Height + 45);

			Button buttonOK = new Button();
			buttonOK.Name = "buttonOK";
			buttonOK.Text = "确定";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.SetBounds(Width - 200, Height + 8, 90, 30);

			Button buttonCancel = new Button();
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Text = "取消";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.SetBounds(Width - 100, Height + 8, 90, 30);

			f.Controls.Add(buttonOK);
			f.Controls.Add(buttonCancel);
			// Enter and Esc press these buttons, and their DialogResult closes a modal dialog with
			// that result.
			f.AcceptButton = buttonOK;
			f.CancelButton = buttonCancel;
		}

		//用户关闭时只是隐藏 (程序退出时才真正关闭)
		public static void HideOnClose(Form f)
		{
			f.FormClosing += delegate(object sender, FormClosingEventArgs e) {
				// Only closes made by the user are cancelled; closes for other reasons, such as
				// application exit, go through.
				if (e.CloseReason == CloseReason.UserClosing) {
					e.Cancel = true;
					f.Hide();
				}
			};
		}

		//在对话框上添加一个带标签的控件
		public static T Add<T>(Form f, T c, string Name, string Label, int x, int y, int w, int h) where T : Control
		{
			if (Label != null) {
				Label l = new Label();
				l.Text = Label;
				l.AutoSize = true;
				l.Location = new Point(x, y + 4);
				f.Controls.Add(l);
				// A label takes the first 90 pixels of the slot: x 10 and w 400 give the control x
				// 100 and w 310.
				x += 90;
				w -= 90;
			}
			c.Name = Name;
			c.SetBounds(x, y, w, h);
			f.Controls.Add(c);
			return c;
		}
	}
}
