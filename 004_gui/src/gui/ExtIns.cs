/*
 * An instruction block whose head shows an order label, an editable expression and a list label,
 * with a bar on its left that reaches down to its paired end block InsEnd. When the expression
 * changes, the block recomputes its size and re-lays out the chain from its predecessor. A click
 * that misses the expression asks a Yes/No/Cancel question that sets ShunXu, and ShunXu picks
 * which label Draw1 paints.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using n_GUICommon;
using n_GUIset;
using n_Language;
using n_MyObject;
using n_MainSystemData;
using n_Recycler;
using n_MyIns;
using n_CondiEndIns;
using n_EXP;
using n_Shape;
using n_IfElseIns;

namespace n_ExtIns
{
	public class ExtIns:MyIns
	{
		public EXP MyEXP;
		public CondiEndIns InsEnd;
		public bool ShunXu;

		public ExtIns()
		{	
			MyEXP=new EXP(this,60,0);
			MyEXP.ExpChanged+=new EXP.deleExpChanged(ExpChanged);
			ShunXu=true;
		}

		public void SetUserValue(string vName,string vGroupMes,string vMes,int vX,int vY,int vAngle)
		{
			Name=vName;
			GroupMes=vGroupMes;
			MyEXP.Set(vMes);
			SX=vX;
			SY=vY;
		}

		public void ExpChanged()
		{
			// The width covers the head labels plus the expression. For example, an expression at
			// X 60 that is 40 wide gives a width of 135.
			Width=35+MyEXP.X+MyEXP.Width;
			Height=MyEXP.Height;

			if(PreIns!=null)
			{
				// Laying out from the predecessor repositions this block and every block after it,
				// so a size change reaches the whole chain.
				FormatLocation(PreIns);
			}
		}

		public override void UserMouseClick(int mX,int mY)
		//处理鼠标在模块上单击时的设置过程
		{
			// The coordinates are made relative to the block before hit-testing. A false result
			// means the click missed the expression.
			bool b=MyEXP.MouseClick(mX-SX,mY-SY);

			if(b==false)
			{
				DialogResult aDialogResult=MessageBox.Show(Language.I_IterSetMes1,Language.I_IterSetMes2,MessageBoxButtons.YesNoCancel);
				if(aDialogResult==DialogResult.Yes)
				{
					// Yes sets the flag and No clears it. Cancel or closing the dialog leaves it
					// unchanged.
					ShunXu=true;
				}
				else if(aDialogResult==DialogResult.No)
				{
					ShunXu=false;
				}
				else
				{
				}
			}
		}

		public override void UserMouseMove(bool isMouseOn,int mX,int mY)
		//处理模块输入栏内的鼠标移动过程
		{
			MyEXP.MouseMove(isMouseOn,mX-SX,mY-SY);
		}

		public override void Draw1(Graphics g)
		{
			if(isNewTick!=0)
			{
				return;
			}

			// When the expression is taller than one text line, the head is pushed down so it
			// lines up with the expression's bottom.
			int YOffset=MyEXP.Height-(n_GUIset.GUIset.ExpFont.Height+4);

			// The bar spans from this block's top to InsEnd.SY, so InsEnd must be set before
			// drawing.
			g.FillRectangle(FlowBackColor,SX,SY+5+YOffset,5,InsEnd.SY-SY);

			Rectangle rect=new Rectangle(SX,SY+YOffset,35+MyEXP.X+MyEXP.Width,n_GUIset.GUIset.ExpFont.Height+4);
			GraphicsPath aPath=Shape.CreateRoundedRectanglePath(rect);

			g.FillPath(FlowBackColor,aPath);

			if(ShunXu==true)
			{
				g.DrawString(Language.I_SHunXu,n_GUIset.GUIset.ExpFont,FlowForeColor,SX+3,SY+2+YOffset);
			}
			else
			{
				g.DrawString(Language.I_FanXu,n_GUIset.GUIset.ExpFont,FlowForeColor,SX+3,SY+2+YOffset);
			}
			g.DrawString(Language.I_List,n_GUIset.GUIset.ExpFont,FlowForeColor,SX+MyEXP.X+MyEXP.Width+3,SY+2+YOffset);

			MyEXP.Draw(g,0-Width/2,0-Height/2);
		}
	}
}
