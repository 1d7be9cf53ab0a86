/*
 * Builds the floating property panel for one module (owner) and turns clicks and edits on it into
 * changes to that module. The constructor lays out fixed header controls, then threads a running Y
 * offset (StartHeight, from 80) through AddUIModuleEXList or AddHardModuleEXList, AddVarList and
 * AddEventList in that order, so each section starts below the last and the final offset becomes
 * the panel height. Handlers write straight back into owner's fields and string tables: VarList,
 * EventList, ExtendValue, colours and name. Every list control stores its row index in iMes, which
 * is how a handler finds its VarList or EventList row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using n_MyPanel;
using n_MyLabel;
using n_MyButton;
using n_MyTextBox;
using n_UIModule;
using n_MyFileObject;
using n_HardModule;
using n_EventLink;
using n_EventIns;
using n_CondiEndIns;
using n_Language;
using n_Debug;
using n_GUICommon;
using n_SG_MySprite;

namespace n_MyFileObjectPanel
{
	public class MyFileObjectPanel : MyPanel
	{
		/// <summary>
		/// The module this panel edits; every handler reads or writes it, and some cast it to
		/// UIModule or HardModule.
		/// </summary>
		public MyFileObject owner;

		public MyTextBox NameTextBox;
		public MyButton DeleteButton;
		public MyButton RolLeftButton;
		public MyButton RolRightButton;
		public MyButton SwapButton;
		public MyButton MesButton;
		public MyButton ExampleButton;
		/// <summary>
		/// Parallel to owner.EventList: element i shows row i and carries i in iMes.
		/// </summary>
		MyButton[] EventButtonList;
		MyButton[] EventDeleteList;
		/// <summary>
		/// Parallel to owner.VarList; a VarTextBoxList slot stays null when the row's type is not
		/// one of the handled numeric types.
		/// </summary>
		MyLabel[] VarLabelList;
		MyTextBox[] VarTextBoxList;

		/// <summary>
		/// Header layout: Mes and Example buttons at Y=5 next to the name box at X=95, and the
		/// action buttons at Y=40. The sections below begin at Y=80.
		/// </summary>
		public MyFileObjectPanel(MyFileObject h)
		{
			owner = h;
			BackBrush = new SolidBrush(Color.FromArgb(200, 160, 180, 190));

			NameTextBox = new MyTextBox(this, owner.Name);
			NameTextBox.isName = true;
			NameTextBox.X = 95;
			NameTextBox.Y = 5;
			NameTextBox.Width = 110;
			NameTextBox.MyTextChanged += NameTextBoxTextChanged;
			AddControl(NameTextBox);

			DeleteButton = new MyButton(this);
			DeleteButton.Text = Language.MFP_Delete;
			DeleteButton.X = 5;
			DeleteButton.Y = 40;
			DeleteButton.ForeColor = Color.OrangeRed;
			DeleteButton.FrameColor = Color.OrangeRed;
			DeleteButton.hForeColor = Color.OrangeRed;
			DeleteButton.hBackColor = Color.LightPink;
			DeleteButton.hFrameColor = Color.OrangeRed;
			DeleteButton.MyMouseDown += DeleteButtonMouseDown;
			AddControl(DeleteButton);

			RolLeftButton = new MyButton(this);
			RolLeftButton.Text = Language.MFP_Left;
			RolLeftButton.X = 55;
			RolLeftButton.Y = 40;
			RolLeftButton.ForeColor = Color.Blue;
			RolLeftButton.FrameColor = Color.Blue;
			RolLeftButton.hForeColor = Color.Blue;
			RolLeftButton.hBackColor = Color.SlateBlue;
			RolLeftButton.hFrameColor = Color.Blue;
			RolLeftButton.MyMouseDown += RolLeftButtonMouseDown;
			// Rotate buttons are always created but only added for HardModule owners, since their
			// handlers cast owner to HardModule.
			if(owner is HardModule) AddControl(RolLeftButton);

			RolRightButton = new MyButton(this);
			RolRightButton.Text = Language.MFP_Right;
			RolRightButton.X = 105;
			RolRightButton.Y = 40;
			RolRightButton.ForeColor = Color.Blue;
			RolRightButton.FrameColor = Color.Blue;
			RolRightButton.hForeColor = Color.Blue;
			RolRightButton.hBackColor = Color.SlateBlue;
			RolRightButton.hFrameColor = Color.Blue;
			RolRightButton.MyMouseDown += RolRightButtonMouseDown;
			if(owner is HardModule) AddControl(RolRightButton);

			// SwapButton stays null unless owner.CanSwap. Even when it is created, it is only
			// added for a HardModule owner.
			if(owner.CanSwap)
			{
				SwapButton = new MyButton(this);
				SwapButton.Text = Language.MFP_Swap;
				SwapButton.X = 155;
				SwapButton.Y = 40;
				SwapButton.ForeColor = Color.Blue;
				SwapButton.FrameColor = Color.Blue;
				SwapButton.hForeColor = Color.Blue;
				SwapButton.hBackColor = Color.SlateBlue;
				SwapButton.hFrameColor = Color.Blue;
				SwapButton.MyMouseDown += SwapButtonMouseDown;
				if(owner is HardModule) AddControl(SwapButton);

			}//end if

			MesButton = new MyButton(this);
			MesButton.Text = Language.MFP_Mes;
			MesButton.X = 5;
			MesButton.Y = 5;
			MesButton.Height = 25;
			MesButton.ForeColor = Color.LightGreen;
			MesButton.BackColor = Color.DarkGreen;
			MesButton.FrameColor = Color.LightGreen;
			MesButton.hForeColor = Color.LightGreen;
			MesButton.hBackColor = Color.Green;
			MesButton.hFrameColor = Color.LightGreen;
			MesButton.MyMouseDown += MesButtonMouseDown;
			AddControl(MesButton);

			ExampleButton = new MyButton(this);
			ExampleButton.Text = Language.MFP_Example;
			ExampleButton.X = 50;
			ExampleButton.Y = 5;
			ExampleButton.Height = 25;
			ExampleButton.ForeColor = Color.LightGreen;
			ExampleButton.BackColor = Color.DarkGreen;
			ExampleButton.FrameColor = Color.LightGreen;
			ExampleButton.hForeColor = Color.LightGreen;
			ExampleButton.hBackColor = Color.Green;
			ExampleButton.hFrameColor = Color.LightGreen;
			ExampleButton.MyMouseDown += ExampleButtonMouseDown;
			AddControl(ExampleButton);

			// Running Y offset passed by ref through each section builder. Each builder advances
			// it past its own rows, so the call order below is the vertical order on screen.
			int StartHeight = 80;

			if(owner is UIModule)
			{
				AddUIModuleEXList(ref StartHeight);

			}//end if
			else
			{
				AddHardModuleEXList(ref StartHeight);

			}//end else

			AddVarList(ref StartHeight);

			AddEventList(ref StartHeight);

			Width = 210;
			Height = StartHeight;

		}//end MyFileObjectPanel

		void AddVarList(ref int StartHeight)
		{
			// Reading VarList rows as the code uses them: [0] is the current value, [1] is a
			// '_'-separated descriptor, and GetLC() picks the label column.
			int C = owner.VarList.Length;
			VarLabelList = new MyLabel[C];
			VarTextBoxList = new MyTextBox[C];

			for(int i=0;i<C;i++)
			{
				string mes = owner.VarList[i][owner.GetLC()];
				VarLabelList[i] = new MyLabel(this, mes);
				VarLabelList[i].X = 5;
				VarLabelList[i].Y = StartHeight;
				VarLabelList[i].Width = 140;
				VarLabelList[i].iMes = i;
				AddControl(VarLabelList[i]);

				// Descriptor fields: part[1] is the type, part[2] is the default value, and the
				// optional part[3] is a note. For example "v_uint8_10_max" gives type "uint8",
				// default "10" and label suffix "(max)". A descriptor with fewer than two fields
				// would throw at part[1].
				string[] part = owner.VarList[i][1].Split('_');

				string type = part[1];
				// Only these types get an editable numeric box. Any other type only shows a
				// message box, so the row has a label and no box.
				if(type == "int8" || type == "int16" || type == "int32" || type == "fix" || type == "uint8" || type == "uint16" || type == "uint32" ||  type == "bit")
				{
					VarTextBoxList[i] = new MyTextBox(this, owner.VarList[i][0]);
					VarTextBoxList[i].isNumber = true;
					VarTextBoxList[i].X = 5 + 115;
					VarTextBoxList[i].Y = StartHeight;
					VarTextBoxList[i].Width = 80;
					VarTextBoxList[i].iMes = i;
					VarTextBoxList[i].MyTextChanged = VarTextBoxTextChanged;
					AddControl(VarTextBoxList[i]);
					// 属性值为空, 则填入类型后面的那串数字 
					if(owner.VarList[i][0] == "")
					{
						owner.VarList[i][0] = part[2];
						VarTextBoxList[i].Text = owner.VarList[i][0];
					}//end if

				}//end if
				else
				{
					MessageBox.Show("<AddVarList> 未处理的类型: " + type);

				}//end else

				// 若有附加说明, 则追加到标签文字后面 
				if(part.Length >= 4)
				{
					VarLabelList[i].Text = VarLabelList[i].Text + "(" + part[3] + ")";

				}//end if

				// Each variable row takes 30 px whether or not a box was added.
				StartHeight += 30;
			}//end for
		}//end AddVarList

		void AddEventList(ref int StartHeight)
		{
			// Rows of EventList: [0] is the bound entry name, or empty when unbound. [2] is passed
			// to the ELNote list, and GetLC() picks the button caption.
			int C = owner.EventList.Length;
			EventButtonList = new MyButton[C];
			EventDeleteList = new MyButton[C];

			int W = 200;
			bool isDouble = false;
			// More than 8 events switches to two columns of width (200-4)/2 = 98, at X=5 and
			// X=5+5+98=108.
			if(C > 8)
			{
				isDouble = true;
				W = (200-4)/2;

			}//end if

			int X = 5;
			for(int i=0;i<C;i++)
			{
				string mes = owner.EventList[i][owner.GetLC()];

				EventButtonList[i] = new MyButton(this);
				EventButtonList[i].Text = mes;
				EventButtonList[i].X = X;
				EventButtonList[i].Y = StartHeight;
				EventButtonList[i].Width = W;
				EventButtonList[i].iMes = i;
				EventButtonList[i].MyMouseDown = EventButtonMouseDown;
				AddControl(EventButtonList[i]);

				// In two-column mode, Y advances only after the right-hand column is filled.
				if(isDouble == true)
				{
					if(X == 5)
					{
						X = 5+5+W;

					}//end if
					else
					{
						X = 5;
						StartHeight += 25;

					}//end else
				}//end if
				else
				{
					StartHeight += 25;

				}//end else
			}//end for

			// Closes an odd last row. With 9 events, the 9th sits alone in the left column, X is
			// left at 108, and this adds the final 25 px, for 5 rows = 125 px.
			if(isDouble == true && X != 5) StartHeight += 25;

		}//end AddEvnetList

		/// <summary>
		/// Lays out the UI module's extra editors left to right on one row, moving X by each
		/// control's width plus 5. Each "button+caption" entry instead gets its own full-width row,
		/// 30 px lower, with the caption taken from after the '+'. A null list adds no height at
		/// all.
		/// </summary>
		void AddUIModuleEXList(ref int StartHeight)
		{
			UIModule I = (UIModule)owner;
			string[] UIModuleEXList = I.UIModuleEXList;
			if(UIModuleEXList == null) return;

			float X = 5;
			for(int i=0;i<UIModuleEXList.Length;i++)
			{
				MyButton B;
				
				// Colour entries show the module's current colour as the button's normal and hover
				// background; the handlers below update both the module and this swatch.
				if(UIModuleEXList[i] == "背景颜色")
				{
					B = new MyButton(this);
					B.BackColor = I.BackColor;
					B.hBackColor = I.BackColor;
					B.Text = "背景";
					B.X = X;
					B.Y = StartHeight;
					B.Height = 25;
					B.MyMouseDown = BackColorButtonMouseDown;
					AddControl(B);
					X += B.Width + 5;

				}//end if
				
				else if(UIModuleEXList[i] == "边框颜色")
				{
					B = new MyButton(this);
					B.BackColor = I.FrameColor;
					B.hBackColor = I.FrameColor;
					B.Text = "边框";
					B.X = X;
					B.Y = StartHeight;
					B.Height = 25;
					B.MyMouseDown = FrameColorButtonMouseDown;
					AddControl(B);
					X += B.Width + 5;

				}//end else if

				else if(UIModuleEXList[i] == "文字颜色")
				{
					B = new MyButton(this);
					B.BackColor = I.ForeColor;
					B.hBackColor = I.ForeColor;
					B.Text = "文字";
					B.X = X;
					B.Y = StartHeight;
					B.Height = 25;
					B.MyMouseDown = ForeColorButtonMouseDown;
					AddControl(B);
					X += B.Width + 5;

				}//end else if

				else if(UIModuleEXList[i] == "字体")
				{
					B = new MyButton(this);
					B.Text = "字体";
					B.X = X;
					B.Y = StartHeight;
					B.Height = 25;
					B.MyMouseDown = FontButtonMouseDown;
					AddControl(B);
					X += B.Width + 5;

				}//end if

				else if(UIModuleEXList[i] == "文字")
				{
					MyTextBox T = new MyTextBox(this, owner.Text);
					T.X = X;
					T.Y = StartHeight;
					T.Width = 80;
					T.MyTextChanged = EXTextBoxTextChanged;
					AddControl(T);
					X += T.Width + 5;

				}//end else if

				else if(UIModuleEXList[i].StartsWith("button+"))
				{
					string[] part = UIModuleEXList[i].Split('+');
					B = new MyButton(this);
					B.BackColor = Color.LightGreen;
					StartHeight += 30;
					B.X = 5;
					B.Y = StartHeight;
					B.Width = 200;
					B.Height = 25;
					B.Text = part[1];
					B.MyMouseDown = ExtendButtonMouseDown;
					AddControl(B);

				}//end if
				else
				{
					// Unrecognised entries are reported and skipped without taking space.
					G.FlashBox.Run("未处理的控件属性: " + UIModuleEXList[i]);

				}//end else
			}//end for

			// Moves past the last row so the variable list starts below it.
			StartHeight += 30;

		}//end AddUIModuleEXList

		/// <summary>
		/// Hardware modules only get the full-width "button+caption" rows from the same list; other
		/// entries are ignored without a message.
		/// </summary>
		void AddHardModuleEXList(ref int StartHeight)
		{
			HardModule I = (HardModule)owner;
			string[] UIModuleEXList = I.UIModuleEXList;
			if(UIModuleEXList == null) return;

			for(int i=0;i<UIModuleEXList.Length;i++)
			{
				if(UIModuleEXList[i].StartsWith("button+"))
				{
					string[] part = UIModuleEXList[i].Split('+');
					MyButton B = new MyButton(this);
					B.BackColor = Color.LightGreen;
					StartHeight += 30;
					B.X = 5;
					B.Y = StartHeight;
					B.Width = 200;
					B.Height = 25;
					B.Text = part[1];
					B.MyMouseDown = ExtendButtonMouseDown;
					AddControl(B);

				}//end if

			}//end for

			StartHeight += 30;

		}//end AddHardModuleEXList

		/// <summary>
		/// Copies the text box content into owner.Text on every change, including empty text.
		/// </summary>
		void EXTextBoxTextChanged(object sender)
		{
			MyTextBox I = (MyTextBox)sender;
			owner.Text = I.Text;

		}//end EXTextBoxTextChanged

		/// <summary>
		/// After OK, the picked colour goes to both the swatch button (normal and hover) and the
		/// module. Cancel changes nothing.
		/// </summary>
		void BackColorButtonMouseDown(object sender)
		{
			ColorDialog T = new ColorDialog();
			if(T.ShowDialog() == DialogResult.OK)
			{
				((MyButton)sender).BackColor = T.Color;
				((MyButton)sender).hBackColor = T.Color;

				((UIModule)owner).BackColor = T.Color;

			}//end if

		}//end BackColorButtonMouseDown

		void FrameColorButtonMouseDown(object sender)
		{
			ColorDialog T = new ColorDialog();
			if(T.ShowDialog() == DialogResult.OK)
			{
				((MyButton)sender).BackColor = T.Color;
				((MyButton)sender).hBackColor = T.Color;

				((UIModule)owner).FrameColor = T.Color;

			}//end if

		}//end FrameColorButtonMouseDown

		void ForeColorButtonMouseDown(object sender)
		{
			ColorDialog T = new ColorDialog();
			if(T.ShowDialog() == DialogResult.OK)
			{
				((MyButton)sender).BackColor = T.Color;
				((MyButton)sender).hBackColor = T.Color;

				((UIModule)owner).ForeColor = T.Color;

			}//end if

		}//end ForeColorButtonMouseDown

		/// <summary>
		/// The dialog opens preset to the module's current font, and the module keeps it if the
		/// dialog is cancelled.
		/// </summary>
		void FontButtonMouseDown(object sender)
		{
			FontDialog T = new FontDialog();
			T.Font = ((UIModule)owner).TextFont;
			DialogResult D = T.ShowDialog();
			if(D == DialogResult.OK)
			{
				((UIModule)owner).TextFont = T.Font;

			}//end if

		}//end FontButtonMouseDown

		/// <summary>
		/// Dispatches on owner.ImageName, because each module kind edits ExtendValue through its
		/// own dialog. A null result from these dialogs is treated as cancel and leaves the value
		/// unchanged, except for Sound, where cancel clears it.
		/// </summary>
		void ExtendButtonMouseDown(object sender)
		{
			if(owner.ImageName == "SYS_Keyboard")
			{
				string S = G.KeyboardBox.Run(owner.ExtendValue);
				if(S != null)
				{
					owner.ExtendValue = S;

				}//end if

			}//end if
			else if(owner.ImageName == "MIDI")
			{
				string S = G.YSelectBox.Run();
				if(S != null)
				{
					owner.ExtendValue = S;

				}//end if

			}//end if
			else if(owner.ImageName == "Sound")
			{
				string T1 = OpenFile();
				if(T1 != null)
				{
					// Sound keeps a '*'-terminated list of files, so each successful pick appends.
					// For example, two picks give "a.wav*b.wav*".
					owner.ExtendValue += T1 + "*";
				}//end if
				else
				{
					owner.ExtendValue = "";

				}//end else
			}//end if
			else if(owner.ImageName == "ControlPad")  
			{
				string S = G.ControlSetBox.Run(owner.ExtendValue);
				if(S != null)
				{
					owner.ExtendValue = S;
				}//end if
			}//end if
			else if(owner.ImageName == "ImagePanel")  
			{
				string S = G.ImagePanelSetBox.Run(owner.ExtendValue);
				if(S != null)
				{
					owner.ExtendValue = S;
				}//end if
			}//end if
			else if(owner.ImageName == "OpenCV")  
			{
				return;

			}//end if
			else if(owner.ImageName == "Sprite")  
			{
				string S = G.SpriteSetBox.Run((MySprite)(((UIModule)owner).myControl), owner.ExtendValue);
				if(S != null)
				{
					owner.ExtendValue = S;
				}//end if
			}//end if
			else if(owner.ImageName == "Date")
			{
				MyButton B = (MyButton)sender;
				// Date modules have two extension buttons, told apart by caption. Storage location
				// goes to ExtendValue and current time goes to ExtendValue1.
				if(B.Text == "设置存储位置")
				{
					string S1;

					S1 = G.extendEXPBox.Run("?memory");
					if(S1 != null)
					{
						// Drops everything up to and including the first space, then turns the
						// remaining spaces into dots. For example "x 1 2" becomes "1.2". A result
						// containing the default word clears the value instead.
						S1 = S1.Remove(0, S1.IndexOf(' ')+1);
						if(S1.IndexOf("默认") != -1)
						{
							owner.ExtendValue = "";
						}//end if
						else
						{
							owner.ExtendValue = S1.Replace(' ', '.');
						}//end else
					}//end if
				}//end if

				if(B.Text == "设置当前时间")
				{
					string S;

					S = G.timeEXPBox.Run(false);
					if(S != null)
					{
						owner.ExtendValue1 = S;
					}//end if

				}//end if
			}//end if
			else
			{
				MessageBox.Show("未知的对象类型: " + owner.ImageName);
			}//end else

		}//end ExtendButtonMouseDown

		/// <summary>
		/// Asks the user for a file and returns its path, or null on cancel. Paths under
		/// G.ccode.FilePath come back relative by stripping that prefix. For example, with FilePath
		/// "C:\p\" the file "C:\p\s\a.wav" gives "s\a.wav". Other files keep their full path.
		/// </summary>
		string OpenFile()
		{
			OpenFileDialog T = new OpenFileDialog();
			T.Filter = "所有类型文件 | *.*";
			T.Title = "请选择文件";

			// 设置路径 
			if(G.ccode.isStartFile != true)
			{
				T.InitialDirectory = G.ccode.FilePath;

			}//end if
			else
			{
				string mes;

				mes = "您的这个文件尚未保存到电脑硬盘上, 所以无法设置图片资源的默认文件夹,\n";
				mes += "强烈建议您先保存一下这个文件到电脑上, 再选择图片路径, 这样方便系统记录您的默认文件夹.\n";
				mes += "否则系统将会使用全局文件路径记录, 这样会导致您的vex程序复制到其他目录后运行异常.\n";
				MessageBox.Show(mes);

			}//end else

			// 打开文件对话框 
			DialogResult D = T.ShowDialog();
			if(D == DialogResult.OK)
			{
				if(T.FileName.StartsWith(G.ccode.FilePath) == true)
                {
				    return T.FileName.Remove(0, G.ccode.FilePath.Length);

                }//end if
                else
                {
                    return T.FileName;
                }//end else

			}//end if
			else return null;

		}//end OpenFile

		/// <summary>
		/// Empty text is not stored, so clearing the box leaves the last non-empty value in
		/// VarList.
		/// </summary>
		void VarTextBoxTextChanged(object sender)
		{
			MyTextBox I = (MyTextBox)sender;
			if(I.Text != "")
			{
				owner.VarList[I.iMes][0] = I.Text;
			}//end if


		}//end VarTextBoxTextChanged

		/// <summary>
		/// The first click on an unbound event binds it: the entry name becomes owner name + "_" +
		/// caption (for example "Key1_Press"). A linked pair of an EventIns start block and a
		/// CondiEndIns end block is added to the object list, and the binding is recorded in the
		/// panel's EL list. Clicks on an already bound event skip this.
		/// </summary>
		void EventButtonMouseDown(object sender)
		{
			MyButton Bt = (MyButton)sender;
			int iMes = Bt.iMes;
			string name = owner.EventList[iMes][owner.GetLC()]; 

			if(owner.EventList[iMes][0]=="")
			{
				owner.EventList[iMes][0] = owner.Name + "_" + name;
				EventIns Ei = new EventIns();
				Ei.isNewTick = 3;
				Ei.SetUserValue(GUICommon.SearchName(G.CGPanel), null, owner.EventList[iMes][0], 0,0,0, true);
				owner.myObjectList.Add(Ei);

				CondiEndIns CnI = new CondiEndIns();
				CnI.SetUserValue(GUICommon.SearchName(G.CGPanel), null, 200, 280, 0);
				CnI.isNewTick = 3;
				CnI.CanLinked = false;
				CnI.InsStart = Ei;
				owner.myObjectList.Add(CnI);

				// Links both ways, start to end and next/previous, so the pair is one block from
				// creation.
				Ei.InsEnd = CnI;
				Ei.NextIns = CnI;
				CnI.PreIns = Ei;

				ELNote EL = new ELNote(owner.Name, owner.EventList[iMes][2], owner.EventList[iMes][0]);
				owner.myObjectList.GPanel.EL.Add(EL);

			}//end if

			// Clears the owner's highlight and hover target on every click, bound or not.
			owner.isHighLight = false;
			owner.myObjectList.MouseOnObject = null;


		}//end EventButtonMouseDown

		/// <summary>
		/// Unbinds event row iMes. Outside simulation it removes the first EventIns whose
		/// EventEntry matches the stored name, clears the entry so a later click can bind it again,
		/// hides the row's delete button and drops the EL record.
		/// </summary>
		void EventDeleteMouseDown(object sender)
		{
			if(G.SimulateMode == true)
			{
				Warning.WarningMessage = "仿真模式下无法删除模块, 请先结束仿真";
			}//end if
			else
			{
				MyButton Bt = (MyButton)sender;
				int iMes = Bt.iMes;
				string Name = owner.EventList[iMes][0]; 

				int mlength = owner.myObjectList.MLength;
				for(int i=0;i<mlength;i++)
				{
					if(owner.myObjectList.ModuleList[i] == null)
					{
						continue;

					}//end if
					else if(owner.myObjectList.ModuleList[i] is EventIns)
					{
						EventIns I = (EventIns)owner.myObjectList.ModuleList[i];
						if(I.EventEntry == Name)
						{
							I.Remove();
							break;

						}//end if
					}//end if

				}//end for

				owner.EventList[iMes][0] = "";
				EventDeleteList[iMes].Visible = false;

				owner.myObjectList.GPanel.EL.Delete(owner.Name, owner.EventList[iMes][2]);

			}//end else

		}//end EventDeleteMouseDown

		/// <summary>
		/// Applies a non-empty new name only if it is unused and valid. Otherwise owner keeps the
		/// old name, and only the invalid cases set an error message.
		/// </summary>
		void NameTextBoxTextChanged(object sender)
		{
			if(NameTextBox.Text != null && NameTextBox.Text != "")
			{
				// The old name is captured before owner.Name changes, because RenameModule needs
				// both names.
				string lastName = owner.Name;
				string newName = NameTextBox.Text;

				// 名称已被使用则不处理 
				if(G.CGPanel.myModuleList.NameisUsed(newName) == true)
				{
					return;

				}//end if

				// 首字母不能为数字避免和数字冲突 
				if(newName[0] >= '0' && newName[0] <= '9')
				{
					MessageBox.Show("组件名称不能以纯数字开始");
					Warning.ErrorMessage = "组件名称不能以纯数字开始";

				}//end if
				/// 变量名称中不能带空格和制表符 
				else if(newName.IndexOf(' ') != -1 || newName.IndexOf('\t') != -1)
				{
					Warning.ErrorMessage = "变量名称中出现了空格或者制表符: " + newName;

				}//end if
				else
				{
					owner.Name = newName;
					G.CGPanel.RenameModule(lastName, newName);
					// Bound event entries embed the module name, so they are rebuilt with the new
					// name; unbound (empty) entries stay empty.
					for(int i=0;i<owner.EventList.Length;i++)
					{
						if(owner.EventList[i][0] == "")
						{
							continue;

						}//end if
						else owner.EventList[i][0] = owner.Name + "_" + owner.EventList[i][owner.GetLC()];

					}//end for
				}//end if
			}//end if

		}//end NameTextBoxTextChanged

		/// <summary>
		/// Deletion is refused while simulating and otherwise needs OK in a confirmation box.
		/// Resource errors are refreshed after the module is removed.
		/// </summary>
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
					G.CGPanel.RefreshResourceError();

				}//end if

			}//end else

		}//end DeleteButtonMouseDown

		/// <summary>
		/// Rotate by -1 (left) or +1 (right); these handlers are only reachable for HardModule
		/// owners because the buttons are only added for them.
		/// </summary>
		void RolLeftButtonMouseDown(object sender)
		{
			((HardModule)owner).Rol(-1);

		}//end RolLeftButtonMouseDown

		void RolRightButtonMouseDown(object sender)
		{
			((HardModule)owner).Rol(1);

		}//end RolRightButtonMouseDown

		void SwapButtonMouseDown(object sender)
		{
			((HardModule)owner).Swap();

		}//end SwapButtonMouseDown

		void MesButtonMouseDown(object sender)
		{
			G.DescriptionBox.Run(owner);

		}//end MesButtonMouseDown

		void ExampleButtonMouseDown(object sender)
		{
			G.ExampleBox.Run(owner);

		}//end ExampleButtonMouseDown

	}//end MyFileObjectPanel

}//end n_MyFileObjectPanel
