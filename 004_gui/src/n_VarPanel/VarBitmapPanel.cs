/**************************************\
    组件编辑专用区域
*****************************
 组件定义:
     class VarBitmapPanel:
         (1) 记录 owner 为 GVar
         (2) 主体的名称
         (3) 删除按钮
         (4) 点阵编辑按钮
*****************************
 整合过程, 实际上还涉及其他方面
     *.\var\VarPanel.cs : GVar 变量定义面板
     *.**\class\UclassPanel.cs : 自定义类 : 类面板
     *.**\class\Class.cs : 自定义类 : 定义面板
\**************************************/
using System;
using System.Drawing;
using System.Windows.Forms;

using n_MyButton;
using n_MyControl;
using n_MyLabel;
using n_MyTextBox;
using n_MyPanel;
using n_GVar;
using n_GUIset;

namespace n_VarPanel
{
	//****************************************************************
	public class VarBitmapPanel : MyPanel
	{
		/// <summary>
		/// The variable this panel edits; renames, deletion, store type and image edits are all
		/// written back to it.
		/// </summary>
		private GVar owner;

		public MyTextBox NameTextBox;
		public MyButton NameButton;
		public MyButton DeleteButton;
		public MyButton EditButton;
		public MyButton StoreTypeButton;
		public MyLabel MyLabelType;
		public VarBitmapPanel(GVar v)
		{
			owner = v;

			// Builds the preview image from the stored value for bitmap and font types; any other
			// type leaves myImage untouched.
			if (owner.VarType=="bitmap") owner.myImage = G.LatticeBox.GetBitmap(owner.BitmapWidth,  owner.BitmapHeight, owner.Value);
			else if (owner.VarType=="font") owner.myImage = G.FontBox.GetBitmap(owner.BitmapWidth,  owner.BitmapHeight, owner.Value);

			BackBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(200,200,180,150));

			NameTextBox = new MyTextBox(this, owner.Name);
			NameTextBox.isName = true;
			NameTextBox.X = 5;
			NameTextBox.Y = 5;
			NameTextBox.Width = 100;
			// Runs on each later Text assignment, including the reassignment made when Enter is
			// pressed.
			NameTextBox.MyTextChanged += new MyTextBox.deleTextChanged(NameTextBoxTextChanged);
			AddControl(NameTextBox);

			DeleteButton = new MyButton(this);
			DeleteButton.AutoSize = true;
			DeleteButton.Text = "删除";
			DeleteButton.X = 5;
			DeleteButton.Y = 40;
			DeleteButton.MyMouseDown += new MyButton.deleMouseDown(DeleteButtonMouseDown);
			AddControl(DeleteButton);

			StoreTypeButton = new MyButton(this);
			StoreTypeButton.AutoSize = true;
			StoreTypeButton.Text = "存放位置";
			StoreTypeButton.X = 50;
			StoreTypeButton.Y = 40;
			StoreTypeButton.MyMouseDown += new MyButton.deleMouseDown(StoreTypeButtonMouseDown);
			AddControl(StoreTypeButton);

			// The store location is offered only for int32, fix and bool variables.
			if (owner.VarType=="int32" || owner.VarType=="fix" || owner.VarType=="bool") StoreTypeButton.Visible = true;
			else StoreTypeButton.Visible = false;

			EditButton = new MyButton(this);
			EditButton.AutoSize = true;
			EditButton.Text = "编辑";
			EditButton.X = 110;
			EditButton.Y = 40;
			EditButton.MyMouseDown += new MyButton.deleMouseDown(EditButtonMouseDown);
			AddControl(EditButton);
			// Image editing is offered only for constant variables.
			EditButton.Visible = owner.isConst;

			MyLabelType = new MyLabel(this, "类型:"+owner.VarType);
			MyLabelType.X=110;
			MyLabelType.Y=5;
			AddControl(MyLabelType);

			Width = 250;
			Height = 80;
		}

		private void NameTextBoxTextChanged(Object sender)
		{
			//因为变量命名问题, 这个事件在编辑过程中会被调用两次

			if (NameTextBox.Text!="")		//变量名不空
			{
				String oldName = owner.Name;
				String newName = NameTextBox.Text;
				// A name already in use returns silently, leaving the box text and owner.Name
				// different.
				if (G.CGPanel.myModuleList.NameisUsed(newName)) return;

				// Only the first character is checked for a digit, so "a1" passes and "1a" is
				// rejected with both a message box and the error text.
				if (newName[0]>='0' && newName[0]<='9')
				{
					MessageBox.Show("组件名称不能以纯数字开始");
					n_Debug.Warning.ErrorMessage = "组件名称不能以纯数字开始";
					return;
				}

				if (newName.IndexOf(' ')!=-1 || newName.IndexOf('\t')!=-1)
				{
					n_Debug.Warning.ErrorMessage = "变量名称中出现了空格或者制表符: " + newName;
					return;
				}

				//修改名称
				owner.Name = newName;
				// The variable is renamed first, and then RenameVar receives the old and new
				// names.
				G.CGPanel.RenameVar(oldName,newName);
			}
		}

		private void DeleteButtonMouseDown(Object sender)
		{
			// Deletion is refused while simulating. Otherwise the variable is removed only after
			// OK in the confirmation box.
			if (G.SimulateMode)
				{n_Debug.Warning.WarningMessage = "仿真模式下无法删除模块, 请先结束仿真";return;}

			if  (MessageBox.Show("您确定删除当前组件吗?", "组件删除确认", MessageBoxButtons.OKCancel) == DialogResult.OK)
			{
				owner.Remove();
			}
		}

		private void StoreTypeButtonMouseDown(Object sender)
		{
			String str = G.extendEXPBox.Run("?memory");

			if (str!=null)
			{
				// Drops everything up to and including the first space, then turns the remaining
				// spaces into dots: "x a b" becomes "a.b". With no space, IndexOf gives -1 and
				// nothing is removed.
				str = str.Remove(0,1+str.IndexOf(' '));
				// A result containing the marker text checked here stores an empty StoreType.
				if (str.IndexOf("默认")!=-1)
					owner.StoreType = "";
				else
					owner.StoreType = str.Replace(' ','.');
			}
		}

		private void EditButtonMouseDown(Object sender)
		{
			Boolean ret;

			if (owner.VarType=="bitmap") //点阵图片
			{
				// RunBitmap can change the width, height and value through the ref arguments. Only
				// when it returns true are the preview and the variable's size refreshed and the
				// panel moved.
				ret = G.LatticeBox.RunBitmap(owner.Value, ref owner.BitmapWidth,  ref owner.BitmapHeight, ref owner.Value);
				if (ret)
				{
					owner.myImage = G.LatticeBox.MPanel.back;
					owner.Width = owner.myImage.Width;
					owner.Height = owner.myImage.Height;

					owner.RefreshPanelLocation();
				}
			}

			else //字体点阵
			{
				// Every type other than bitmap goes through the font editor.
				ret = G.FontBox.RunBitmap(owner.Value, ref owner.BitmapWidth,  ref owner.BitmapHeight, ref owner.Value);
				if (ret)
				{
					owner.myImage = G.FontBox.GetBitmap(owner.BitmapWidth,  owner.BitmapHeight, owner.Value);
					owner.Width = owner.myImage.Width;
					owner.Height = owner.myImage.Height;

					owner.RefreshPanelLocation();
				}
			}
		}
	}
}
