/*
 * Builds the small fixed-size (114×80) panel for a note item. Delete is refused during simulation
 * and otherwise asks for confirmation. Edit stores the dialog's result as the note text and then
 * refreshes the note's height.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using n_MyPanel;

using n_MyTextBox;

using n_MyButton;
using n_MyLabel;

using n_GNote;
using n_Debug;


namespace n_NotePanel
{
	public class NotePanel : MyPanel
	{
		GNote owner;
		public MyTextBox NameTextBox;
		public MyButton NameButton;
		public MyButton DeleteButton;
		public MyButton EditButton;
		public MyLabel MyLabelType;

		public NotePanel(GNote v)
		{
			owner = v;
			BackBrush = new SolidBrush(Color.FromArgb(200,150,200,150));

			DeleteButton = new MyButton(this);
			DeleteButton.Text = "删除";
			DeleteButton.X = 5;
			DeleteButton.Y = 40;
			DeleteButton.MyMouseDown += DeleteButtonMouseDown;
			AddControl(DeleteButton);

			EditButton = new MyButton(this);
			EditButton.Text = "编辑";
			EditButton.X = 70;
			EditButton.Y = 40;
			EditButton.MyMouseDown += EditButtonMouseDown;
			AddControl(EditButton);

			Width = 114;
			Height = 80;

		}//end NotePanel

		/// <summary>
		/// Empty text is ignored, so the note keeps its last non-empty name.
		/// </summary>
		void NameTextBoxTextChanged(object sender)
		{
			if(NameTextBox.Text != "")
			{
				owner.Name = NameTextBox.Text;
			}//end if

		}//end NameTextBoxTextChanged

		void DeleteButtonMouseDown(object sender)
		{
			if(G.SimulateMode == true)
			{
				Warning.WarningMessage = "仿真模式下无法删除模块, 请先结束仿真";
			}//end if
			else
			{
				DialogResult D = MessageBox.Show("您确定删除当前组件吗?", "组件删除确认", MessageBoxButtons.OKCancel);
				if(D == DialogResult.OK)
				{
					owner.Remove();

				}//end if

			}//end else

		}//end DeleteButtonMouseDown

		void EditButtonMouseDown(object sender)
		{
			// A null result means the dialog was cancelled. Otherwise the text is stored and the
			// height recomputed, since the note's size follows its text.
			string rs = G.NoteBox.Run(owner, owner.Value);
			if(rs != null)
			{
				owner.Value = rs;
				owner.RefreshHeight();

			}//end if

		}//end EditButtonMouseDown

	}//end NotePanel

}//end n_NotePanel
