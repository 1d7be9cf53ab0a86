using System;
using System.Windows.Forms;
using System.Drawing;
using n_Assets;
using n_Overwork;
using n_Platform;
using n_MyTimer;
using n_MatrixCore;
using n_MyIns;
using n_EXP;
using n_Language; 
using G = n_MyGlobal.MyGlobal;
using S = n_MainSystemData.SystemData;
using n_Timer136; 
using n_Shape; 
using n_GroupList; 
using n_Mouse_Event; 
using n_Matrix_Event; 
using n_FileTool; 
using n_GUIcoder; 
using n_GUIset; 
using n_GUICommon; 
using n_SpineSlotBox; 
using n_GUIDesigner;


using n_DebugConsole;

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
         
         public override void Draw1(Graphics g)//overwrite
         {
             //----------
               MyEXP.Draw(g,0-Width/2,0-Height/2);
          }
	}
}
