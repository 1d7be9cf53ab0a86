/*
 * Draws and edits a wait instruction: a rounded label box followed by an editable expression, with
 * the expression's size setting the block's size. Mouse input is shifted into the expression's
 * coordinates, and each expression change resizes the block and calls FormatLocation on the
 * previous instruction.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using n_MyIns;
using n_EXP;
using n_Language; 
using S = n_MainSystemData.SystemData;
using n_Shape; 
using n_GroupList; 
using n_GUIcoder; 
using n_GUIset; 
using n_GUICommon; 



namespace n_WaitIns
{
	public class WaitIns:MyIns
	{
	      public EXP MyEXP;
	      
	      public WaitIns():base()
		 {
		   MyEXP=new EXP(this,35,0);
		   MyEXP.ExpChanged+=new EXP.deleExpChanged(ExpChanged);
		 }
	      public void SetUserValue(String vName,String vGroupMes,String vMes,int vX,int vY,int vAngle)
            {   
               Name=vName;GroupMes=vGroupMes; 
               MyEXP.Set(vMes);
               SX=vX;  SY=vY;      
            }
	      public void ExpChanged()
            {
                 // Width covers the label gap plus the expression; for example, MyEXP.X 35 and
                 // MyEXP.Width 40 give 6+35+40 = 81.
                 Width=6+MyEXP.X+MyEXP.Width; Height=MyEXP.Height;
                //----------
                 if (PreIns!=null) FormatLocation(PreIns);
            }
            public override void UserMouseClick(int mX,int mY)
         {
            // Coordinates are made relative to the block's top-left corner before the expression
            // sees them.
            MyEXP.MouseClick(mX-SX,mY-SY);
         }
          public override void UserMouseMove(bool isMouseOn,int mX,int mY)
         {
            MyEXP.MouseMove(isMouseOn,mX-SX,mY-SY);
         }
         
         public override void Draw1(Graphics g)//overwrite
         {
             if (isNewTick!=0) return;
             
             // detH pushes the label box down so its bottom lines up with the expression's bottom;
             // for example, a 12-pixel font gives a 16-pixel box, and a 30-pixel expression gives
             // detH 14.
             int detH=MyEXP.Height-(GUIset.ExpFont.Height+4);
             int tSX=SX;     int tSY=SY;        
             
             Rectangle drawRECT=new Rectangle(tSX,tSY+detH,6+MyEXP.X+MyEXP.Width,GUIset.ExpFont.Height+4);
             GraphicsPath gp=Shape.CreateRoundedRectanglePath(drawRECT);
             g.FillPath(FlowBackColor,gp);
             g.DrawString(Language.I_Wait,GUIset.ExpFont,FlowForeColor,tSX+3,tSY+2+detH);
             
             //----------
               MyEXP.Draw(g,0-Width/2,0-Height/2);
          }
	}
	
}
