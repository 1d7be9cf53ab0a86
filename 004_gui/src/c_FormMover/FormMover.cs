/*
 * Lets a form be dragged by pressing the left button anywhere on it. The constructor hooks the
 * form's mouse events, a press stores the screen cursor position, each move shifts the form by the
 * cursor change since the last event, and release ends the drag.
 */
using System.Drawing;
using System.Windows.Forms;

namespace c_FormMover
{
	//按住窗体任意位置拖动窗体 (用于无边框窗体)
	public class FormMover
	{
		Form owner;
		bool isDown;
		Point Last;

		public FormMover(Form f)
		{
			owner = f;
			owner.MouseDown += MyMouseDown;
			owner.MouseMove += MyMouseMove;
			owner.MouseUp += MyMouseUp;
		}

		void MyMouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left) {
				isDown = true;
				// Screen coordinates are used because the form moves under the cursor, and client
				// coordinates would shift with it.
				Last = Control.MousePosition;
			}
		}

		void MyMouseMove(object sender, MouseEventArgs e)
		{
			if(!isDown) {
				return;
			}
			Point p = Control.MousePosition;
			owner.Left += p.X - Last.X;
			owner.Top += p.Y - Last.Y;
			Last = p;
		}

		void MyMouseUp(object sender, MouseEventArgs e)
		{
			isDown = false;
		}
	}
}
