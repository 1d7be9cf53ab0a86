/*
 * Draws a while-loop header: an expression between the I_While1 and I_While2 labels, with a
 * vertical bar down to the closing marker InsEnd. The expression offset and the painted box width
 * depend on Language.isChinese. Each expression change resizes the block and calls FormatLocation
 * on the previous instruction.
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



namespace n_WhileIns
{
	public class WhileIns:MyIns
	{
	      public EXP MyEXP;
           public CondiEndIns InsEnd;
	      
	      public WhileIns():base()
		 {
		   // The expression's starting offset is 22 for Chinese labels and 40 otherwise.
		   if (Language.isChinese) MyEXP=new EXP(this,22,0);
		   else MyEXP=new EXP(this,40,0);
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
                 // Width adds 75 pixels in every language; for example, X 40 and width 30 give
                 // 145.
                 Width=75+MyEXP.X+MyEXP.Width; Height=MyEXP.Height;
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
             
             int headH=GUIset.ExpFont.Height+4;
             // detH lowers the label box and the bar's start to line up with a taller expression;
             // the bar's height is the distance to InsEnd.SY, which must already be set.
             int detH=MyEXP.Height-headH;
             //--draw line--
               g.FillRectangle(FlowBackColor,SX,SY+5+detH,5,(InsEnd.SY-SY));
             
             // The painted box extends 6 pixels past the expression by default and 75 for Chinese;
             // for example, X 40 and width 30 give 76 or 145.
             int boxW=6+MyEXP.X+MyEXP.Width;
             if (Language.isChinese) boxW=75+MyEXP.X+MyEXP.Width;
             Rectangle drawRECT=new Rectangle(SX,SY+detH,boxW,headH);
             GraphicsPath gp=Shape.CreateRoundedRectanglePath(drawRECT);
             g.FillPath(FlowBackColor,gp);
             g.DrawString(Language.I_While1,GUIset.ExpFont,FlowForeColor,SX+3,SY+2+detH);
             // I_While2 starts 3 pixels past the expression's right edge.
             g.DrawString(Language.I_While2,GUIset.ExpFont,FlowForeColor,SX+MyEXP.X+MyEXP.Width+3,SY+2+detH);
             
             //----------
               MyEXP.Draw(g,0-Width/2,0-Height/2);
          }
	}
}
