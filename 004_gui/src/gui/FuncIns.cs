/*
 * Wraps one editable expression as a standalone instruction whose size always equals the
 * expression's size. Mes keeps the raw text given to SetUserValue, and each expression change
 * resizes the block and calls FormatLocation on the previous instruction.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using n_MyIns;
using n_EXP;
using n_Language; 
using S = n_MainSystemData.SystemData;
using n_Shape; 
using n_GroupList; 
using n_GUIcoder; 
using n_GUIset; 
using n_GUICommon; 



namespace n_FuncIns
{
	public class FuncIns:MyIns
	{
	      public EXP MyEXP;
	      public String Mes;
	      
	      public FuncIns():base()
		 {
		   MyEXP=new EXP(this,0,0);
		   MyEXP.ExpChanged+=new EXP.deleExpChanged(ExpChanged);
		 }
	      public void SetUserValue(String vName,String vGroupMes,String vMes,int vX,int vY,int vAngle)
            {   
               Name=vName;GroupMes=vGroupMes; Mes=vMes;
               MyEXP.Set(vMes);
               SX=vX;  SY=vY;      
            }
	      public void ExpChanged()
            {
                 Width=MyEXP.Width; Height=MyEXP.Height;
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
         
         /// <summary>
         /// Unlike the other blocks here, no label or box is drawn and isNewTick is not checked;
         /// only the expression paints itself.
         /// </summary>
         public override void Draw1(Graphics g)//overwrite
         {
             //----------
               MyEXP.Draw(g,0-Width/2,0-Height/2);
          }
	}
}
