/*
 * Draws the header of an endless loop: a fixed 70-pixel label box plus a 5-pixel vertical bar down
 * to its closing marker InsEnd. Clicks and mouse moves are ignored.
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
using n_CondiEndIns;



namespace n_ForeverIns
{
	public class ForeverIns:MyIns
	{
	      const int W=70;
	      public CondiEndIns InsEnd;
	      
	      public ForeverIns():base()
		 {
		   Width=W;  Height=GUIset.ExpFont.Height+4;
		 }
	      public void SetUserValue(String vName,String vGroupMes,int vX,int vY,int vAngle)
            {   
               Name=vName;GroupMes=vGroupMes;
               SX=vX;  SY=vY;      
            }
	      
            public override void UserMouseClick(int mX,int mY)       {  }
          public override void UserMouseMove(bool isMouseOn,int mX,int mY)  {   }
         
         public override void Draw1(Graphics g)//overwrite
         {
             // Nothing is drawn while isNewTick is nonzero. Otherwise InsEnd is read without a
             // null check, so it must be assigned first; the bar's height is the distance down to
             // it, for example 100 when InsEnd.SY is SY+100.
             if (isNewTick!=0) return; 
             
             //--draw line--
               g.FillRectangle(FlowBackColor,SX,SY+5,5,(InsEnd.SY-SY));
             
             Rectangle drawRECT=new Rectangle(SX,SY,W,GUIset.ExpFont.Height+4);
             GraphicsPath gp=Shape.CreateRoundedRectanglePath(drawRECT);
             g.FillPath(FlowBackColor,gp);
             g.DrawString(Language.Forever,GUIset.ExpFont,FlowForeColor,SX+3,SY+2);
         }
	}
}
