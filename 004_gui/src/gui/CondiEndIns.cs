/*
 * Draws the closing marker of a block instruction and acts on the instruction that opened it, held
 * in InsStart. With CanLinked true, which the constructor sets, the marker is a flow-colored box
 * that can add an else branch to an if-instruction on click. With CanLinked false it shows an End
 * label, colored by the kind of opener.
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
using n_EventIns; 
using n_IfElseIns;




namespace n_CondiEndIns
{
	public class CondiEndIns:MyIns
	{
	      const int W=49;
	      public bool CanLinked;
	      public MyIns InsStart;
	      
	      public CondiEndIns():base()
		 {
		   // Height starts at 20 and is replaced by the font-based height once SetUserValue runs.
		   Width=W; Height=20;
		   
		   CanLinked=true;
		 }
	      public void SetUserValue(String vName,String vGroupMes,int vX,int vY,int vAngle)
            {   
               Name=vName;GroupMes=vGroupMes;
               SX=vX;  SY=vY;   Height=GUIset.ExpFont.Height+4;
            }   
            
	      public override void UserMouseClick(int mX,int mY)       
         {
             // A click adds an else branch only when the opener is an if-instruction that has none
             // yet; clicks under any other opener do nothing.
             if (InsStart is IfElseIns)
                {
                    IfElseIns ins=(IfElseIns)InsStart;
                    if (ins.ElseIns==null) ins.EnableElse();
                }
         }
          public override void UserMouseMove(bool isMouseOn,int mX,int mY)  
         {
         }
         
         public override void Draw1(Graphics g)//overwrite
         {
             if (isNewTick!=0) return; 
             
             Rectangle drawRECT=new Rectangle(SX,SY,W,Height);
             GraphicsPath gp=Shape.CreateRoundedRectanglePath(drawRECT);
             
             if (CanLinked)
                {
                     g.FillPath(FlowBackColor,gp);
                     // The add-else hint appears only while the pointer is over the marker and no
                     // else branch exists, so it matches what a click would do.
                     if (isMouseOn && InsStart is IfElseIns)
                        {
                            IfElseIns tins=(IfElseIns)InsStart;
                            if (tins.ElseIns==null) g.DrawString(Language.AddElse,GUIset.ExpFont,FlowForeColor,SX+3,SY+2);
                        }
                }
             else
                {
                    // In the End form, an event opener with no owner is filled silver and an owned
                    // one gets the event color; any other opener gets the user color.
                    if (InsStart is EventIns)
                     {
                           EventIns gglo=(EventIns)InsStart;
                           if (gglo.owner==null) g.FillPath(Brushes.Silver,gp);
                           else g.FillPath(EventBackColor,gp);
                    }
                    else g.FillPath(UserBackColor,gp);  
                         
                     
                    g.DrawString(Language.End,GUIset.ExpFont,EventForeColor,SX+3,SY+2);
                }
             
          }
	}
}
