/*
 * Draws a counted-loop header: an expression between two labels, Loop1 before it and Loop2 after
 * it, with a vertical bar down to the closing marker InsEnd. The expression offset and the painted
 * box width depend on Language.isChinese. Each expression change resizes the block and calls
 * FormatLocation on the previous instruction.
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



namespace n_LoopIns
{
	public class LoopIns:MyIns
	{
	      public EXP MyEXP;
           public CondiEndIns InsEnd;
	      
	      public LoopIns():base()
		 {
		   // Chinese labels move the expression's starting offset from 35 to 60.
		   if (Language.isChinese) MyEXP=new EXP(this,60,0);
		   else MyEXP=new EXP(this,35,0);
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
                 // Width adds 25 pixels in every language, while Draw1 chooses its own box width:
                 // 25 extra for Chinese and 42 otherwise.
                 Width=25+MyEXP.X+MyEXP.Width; Height=MyEXP.Height;
                //----------
                 if (PreIns!=null) FormatLocation(PreIns);
            }
            public override void UserMouseClick(int mX,int mY)
         {
            MyEXP.MouseClick(mX-SX,mY-SY);
         }
          public override void UserMouseMove(bool isMouseOn,int mX,int mY)
         {
            MyEXP.MouseMove(isMouseOn,mX-SX,mY-SY);
         }
         
         public override void Draw1(Graphics g)//overwrite
         {
             if (isNewTick!=0) return;
             
             // detH lowers the label box so it lines up with the bottom of a taller expression;
             // the bar then runs down to InsEnd.SY.
             int detH=MyEXP.Height-(GUIset.ExpFont.Height+4);
             int tSX=SX;     int tSY=SY;        
             //--draw line--
               int xSY=InsEnd.SY;
               g.FillRectangle(FlowBackColor,tSX,tSY+5+detH,5,(xSY-tSY));
             
             Rectangle drawRECT;
               if (Language.isChinese)
            drawRECT=new Rectangle(tSX,tSY+detH,25+MyEXP.X+MyEXP.Width,GUIset.ExpFont.Height+4);
               else drawRECT=new Rectangle(tSX,tSY+detH,42+MyEXP.X+MyEXP.Width,GUIset.ExpFont.Height+4);
             GraphicsPath gp=Shape.CreateRoundedRectanglePath(drawRECT);
             g.FillPath(FlowBackColor,gp);
             g.DrawString(Language.Loop1,GUIset.ExpFont,FlowForeColor,tSX+3,tSY+2+detH);
             // Loop2 starts 3 pixels past the expression's right edge; for example, X 35 and width
             // 40 put it at SX+78.
             g.DrawString(Language.Loop2,GUIset.ExpFont,FlowForeColor,tSX+MyEXP.X+MyEXP.Width+3,tSY+2+detH);
             
             //----------
               MyEXP.Draw(g,0-Width/2,0-Height/2);
          }
	}
}
