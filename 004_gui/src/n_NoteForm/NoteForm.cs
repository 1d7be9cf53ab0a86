/*
 * Note editor driven by Run, which fills the text box, shows the form and pumps
 * Application.DoEvents until the form hides. It returns the text only when confirmed. Closing the
 * window is cancelled and turned into a hide with isOK false, so one instance is reused. The
 * prompt text is shown grey and cleared on the first click. The auto button writes a template
 * listing the variables and user functions in G.CGPanel.myModuleList that share the owning note's
 * group.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace n_NoteForm
{
	public partial class NoteForm : Form
	{
		public NoteForm()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
			this.ImeMode = ImeMode.Off;

			isOK = false;
			
			fm = new c_FormMover.FormMover(this);
		}
		public string Run(n_GNote.GNote o, string Mes)
		{
			myOwner = o;
			// A call while the form is already open returns null at once.
			if (this.Visible) return null;
			if (Mes == "请在此输入您的注释信息")
			{
				richTextBox1.ForeColor = Color.Gray;
			}
			else
			{
				richTextBox1.ForeColor = Color.Black;
			}
			richTextBox1.Text = Mes;
			richTextBox1.SelectionStart = Mes.Length;
			this.Visible = true;
			// Blocks the caller while keeping the UI responsive until a button or close hides the
			// form.
			while (this.Visible)
			{
				Application.DoEvents();
			}
			if (isOK) return richTextBox1.Text;
			return null;
			
		}
		void Button确定Click(object sender, EventArgs e)
		{
			richTextBox1.Focus();
			isOK = true;
			this.Visible = false;
		}
		void RichTextBox1MouseDown(object sender, MouseEventArgs e)
		{
			if (richTextBox1.Text == "请在此输入您的注释信息")
			{
				richTextBox1.Text = "";
				richTextBox1.ForeColor = Color.Black;
			}
		}
		void NoteFormFormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancelling keeps the form alive for the next Run.
			e.Cancel = true;
			richTextBox1.Focus();
			isOK = false;
			this.Visible = false;

		}
		void ButtonAutoClick(object sender, EventArgs e)
		{
			string str = "";
			if (myOwner.GroupMes == null)
			{
				str += "<name> # #,\n";
			}
			else
			{
				str += "<name> " + myOwner.GroupMes + " " + myOwner.GroupMes + ",\n";

			}

			str += "未找到此框架:" + myOwner.GroupMes + "的描述信息\n";

			str += "</name>\n";
			foreach (n_MyObject.MyObject mo in G.CGPanel.myModuleList)
			{
				// Same group means both groups are null or the strings are equal.
				if ((myOwner.GroupMes == null && mo.GroupMes == null)
					|| (myOwner.GroupMes == mo.GroupMes))
				{
					if (mo is n_GVar.GVar)
					{

						str += "<member> temp " + mo.Name + " " + mo.Name + ",\n";

						str += "这是用户的自定义变量:" + mo.Name + ", 未找到此变量的描述信息\n";

						str += "</member>\n";
					}
				}
			}

			// A second pass lists all variables before any functions.
			foreach (n_MyObject.MyObject mo in G.CGPanel.myModuleList)
			{
				if ((myOwner.GroupMes == null && mo.GroupMes == null)
					|| (myOwner.GroupMes == mo.GroupMes))
				{
					if (mo is n_UserFunctionIns.UserFunctionIns)
					{
						n_UserFunctionIns.UserFunctionIns uf =
							(n_UserFunctionIns.UserFunctionIns)mo;


						str += "<member> temp " + uf.GetFuncName() + " " + uf.GetFuncName() + ",\n";


						str += "这是用户的自定义函数:" + uf.GetFuncName() + ", 未找到此函数的描述信息\n";

						str += "</member>\n";

					}
				}
			}
			richTextBox1.Text = str;
			richTextBox1.ForeColor = Color.Black;
		}
	
	}
}
