/*
 * Draws the else marker of an if-instruction and removes that branch when clicked. InsStart and
 * InsEnd are filled in by IfElseIns.EnableElse, which also splices this marker into the chain just
 * before the closing marker.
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
using n_IfElseIns;
using n_CondiEndIns;



namespace n_ElseIns
{
	public class ElseIns:MyIns
	{
	      const int W=49;
	      public IfElseIns InsStart;
	      public CondiEndIns InsEnd;
	      
	      public ElseIns():base()
		 {
		   Width=W;  Height=GUIset.ExpFont.Height+4;
		 }
	      public void SetUserValue(String vName,String vGroupMes,int vX,int vY,int vAngle)
            {   
               Name=vName;GroupMes=vGroupMes;
               SX=vX;  SY=vY;      
            }
	      
            public override void UserMouseClick(int mX,int mY)       
         {
            // Hands the removal to the owning if-instruction, which drops this marker and every
            // instruction after it up to the closing marker.
            InsStart.DisableElse();
         }
          public override void UserMouseMove(bool isMouseOn,int mX,int mY)  { }
         
         public override void Draw1(Graphics g)//overwrite
         {
             if (isNewTick!=0) return; 
             
             Rectangle drawRECT=new Rectangle(SX,SY,W,Height);
             GraphicsPath gp=Shape.CreateRoundedRectanglePath(drawRECT);
             g.FillPath(FlowBackColor,gp);
             // While hovered, the delete-else prompt replaces the Else label.
             if (isMouseOn) g.DrawString(Language.DelElse,GUIset.ExpFont,FlowForeColor,SX+3,SY+2);
             else g.DrawString(Language.Else,GUIset.ExpFont,FlowForeColor,SX+3,SY+2);
          }
	}
}
