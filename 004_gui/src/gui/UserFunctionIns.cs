/*
 * Represents a user-defined function block whose signature is one space-separated string: a return
 * type, then name words mixed with "?type name" parameter pairs. Setting UserName splits it into
 * RType, FName and FNameCut. The Get* methods turn these into a name, C-like and Python-like
 * definitions, a call pattern and variable lists. Clicks either edit the signature or show and
 * hide the body down to InsEnd, and Draw1 recomputes HeadWidth and Width as it paints. isEvent and
 * Target mark event handler blocks, which get their own colors and a link line.
 */
using System;
using System.Collections.Generic;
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



namespace n_UserFunctionIns
{
	public class UserFunctionIns:MyIns
	{
	      const int OffetWidth=5;
	      
	      String vvUserName;
	      public String UserName
	      {  get
	      	 {
	      	 	return vvUserName;
	      	 }
	      	 set
	      	 {
	      	 	vvUserName=value;
	      	 	
	      	 	// The string is split at its first space; for example, "?int32 add ?int32 a ?int32
	      	 	// b" gives RType "?int32", FName "add ?int32 a ?int32 b" and FNameCut [add,
	      	 	// ?int32, a, ?int32, b]. A value with no space makes IndexOf return -1, and Remove
	      	 	// then throws.
	      	 	RType=vvUserName.Remove(vvUserName.IndexOf(' '));
	      	 	FName=vvUserName.Remove(0,vvUserName.IndexOf(' ')+1);
                      // This is only a first width estimate; Draw1 replaces Width with the width
                      // of what it actually lays out.
                      Width=HeadWidth+((int)GUIset.mg.MeasureString(FName,GUIset.ExpFont).Width+8)+OffetWidth;
                      
                          //get Function args type and name
                      FNameCut=FName.Split(' ');
	      	 }
	      }
	      
	      public String RType;   //return type
	      String FName;          //Function name+Function type
	      String[] FNameCut;  //Function name and Type and arg name,List without Rtype
	      
	      /// <summary>
	      /// HeadWidth is measured on "?int32" at construction and on the shown type label in each
	      /// Draw1. UserMouseClick uses it to test whether a click hit the header.
	      /// </summary>
	      int HeadWidth;
	      
	      /// <summary>
	      /// isEvent marks an event handler block, and Target is the block it is linked to. A
	      /// non-event block that has a Target refuses edits on click.
	      /// </summary>
	      public bool isEvent;
	      public UserFunctionIns Target;
	      public String tempTargetName;
	      public CondiEndIns InsEnd;   //if show follow
	      
	      public UserFunctionIns():base()
		 {
		   Width=200; Height=35;
		   isEvent=false;
		   tempTargetName=null;
		   
		   HeadWidth=(int)GUIset.mg.MeasureString("?int32",GUIset.ExpFont).Width;
		 }
	      
	      public String[] GetVarList(String NeedType,List<String> TypeList,List<String> VarTypeList)
            {
            	String STR=null; 
            	for(int i=0;i<FNameCut.Length;++i)
            	  {
            	  	if (FNameCut[i].StartsWith("?"))
            	  	  {
                              if (FNameCut[i]==NeedType 
                              	   || (NeedType=="?void" && (FNameCut[i]=="?bool" || FNameCut[i]=="?int32"))
                              	   || (NeedType=="?bool" && FNameCut[i]=="?int32")
                              	   || FNameCut[i]=="?Cstring"
                              	 )
                                   {
                                   	STR+=FNameCut[i+1]+" ";
                                   	TypeList.Add("@VAR");
                                   	VarTypeList.Add(FNameCut[i]);
                                   }
                              // Every "?type" entry is followed by its parameter name, and this
                              // skips the name.
                              i++;
                          }
                  }
                 
                 // The result is null when no parameter matched, rather than an empty array.
                 if (STR==null) return null;	 
              return STR.TrimEnd(' ').Split(' ');
              }
            public String GetUserType()
            {
            	// Drops the leading marker character, so "?int32" becomes "int32".
            	return RType.Remove(0,1);
            }
            public String GetFuncName()
            {
            	// Joins the name words and puts one underscore in place of each parameter pair, so
            	// "add ?int32 a ?int32 b" gives "add__".
            	String[] tstr=FName.Split(' ');
            	String rstr="";   String pstr="";
            	for(int i=0;i<tstr.Length;i++)
            	  {
            	  	if (tstr[i].StartsWith("?"))
            	  	  {
            	  	  	rstr+="_";
            	  	  	String htstr=tstr[i].Remove(0,1);
            	  	  	if (htstr=="Cstring") htstr="[#.code uint8*?]";
            	  	  	pstr+=" "+htstr+" "+tstr[++i]+",";
            	  	  }
            	  	else rstr+=tstr[i]; 
            	  }
            	return rstr;
            }
            public String GetFuncDefine()
            {
            	// Builds a C-like declaration; for example, RType "?int32" with "add ?int32 a
            	// ?int32 b" gives "int32 add__( int32 a, int32 b )", and with no parameters "go"
            	// gives "int32 go( )".
            	String[] tstr=FName.Split(' ');
            	String rstr="";   String pstr="";
            	int i=0;
            	for(;i<tstr.Length;i++)
            	  {
            	  	if (tstr[i].StartsWith("?"))
            	  	  {
            	  	  	rstr+="_";
            	  	  	String htstr=tstr[i].Remove(0,1);
            	  	  	// Cstring parameters are written with a fixed type text instead of the
            	  	  	// bare type name.
            	  	  	if (htstr=="Cstring") htstr="[#.code uint8*?]";
            	  	  	pstr+=" "+htstr+" "+tstr[++i]+",";
            	  	  }
            	  	else rstr+=tstr[i]; 
            	  }
            	return GetUserType()+" "+rstr+"("+pstr.TrimEnd(',')+" )";
            }
            public String GetFuncDefinePython()
            {
            	// Same name scheme, but untyped; for example, "add ?int32 a ?int32 b" gives "def
            	// add__( a, b ):".
            	String[] tstr=FName.Split(' ');
            	String rstr="";   String pstr="";
            	for(int i=0;i<tstr.Length;i++)
            	  {
            	  	if (tstr[i].StartsWith("?"))
            	  	  {
            	  	  	rstr+="_";
            	  	  	pstr+=" "+tstr[++i]+",";
            	  	  }
            	  	else rstr+=tstr[i]; 
            	  }
            	return "def "+rstr+"("+pstr.TrimEnd(',')+" ):";
            }
            public String GetFuncCall()
            {
            	// Keeps the name words and replaces each parameter pair with its type in
            	// parentheses, so "add ?int32 a ?int32 b" gives "add ( ?int32 )  ( ?int32 ) ".
            	String[] tstr=FName.Split(' ');
            	String rstr="";
            	for(int i=0;i<tstr.Length;i++)
            	  {
            	  	if (tstr[i].StartsWith("?"))
            	  	  {
            	  	  	rstr+=" ( "+tstr[i]+" ) ";
            	  	  	++i;
            	  	  }
            	  	else rstr+=tstr[i]; 
            	  }
            	return rstr;
            }
	      public void SetUserValue(String vName,String vGroupMes,String vMes,int vX,int vY,int vAngle,bool sf)
            {   
               Name=vName;GroupMes=vGroupMes; 
               // Assigning UserName re-parses the signature and resets Width; the font-based
               // Height and the body visibility flag sf are set afterwards.
               UserName=vMes;
               SX=vX;  SY=vY;  Height=GUIset.ExpFont.Height+4;
               ShowFollow=sf;
            }
            
            public override void UserMouseClick(int mX,int mY)       
         {
         	
            // Non-event blocks that are linked to a Target only show a message box and stay
            // unchanged.
            if (!isEvent && Target!=null)
              {
              	MessageBox.Show("框架事件响应函数暂不允许自行修改");
              	return;
              }
            
                 //click on head
            if ((mX-SX)<HeadWidth)
              {
                     //Function Name Editor
                 String QString = G.UserFuncEXPBox.Run(UserName);
                 // A result starting with "*" marks the block as an event: the star is stripped,
                 // isEvent is set, and a shown body is hidden.
                 if (QString!=null && QString.StartsWith("*"))
                      {
                      	QString=QString.Remove(0,1);
                      	
                      	isEvent=true;
                      	if (ShowFollow) { ShowFollow=false; SetFollowVisible(ShowFollow); }
                      	//no switch follow
                      }
                 else if (QString!=null) isEvent=false;
                 
                 // A null result from the editor leaves both the signature and isEvent unchanged.
                 if (QString!=null) UserName=QString;
                 
              }
            else  //switch ShowFollow
              {
                 // Clicks outside the header show or hide the body, but only for non-event blocks.
                 if (!isEvent)
                 {
                     ShowFollow=!ShowFollow;
                     SetFollowVisible(ShowFollow);
                 }
              }
         
         }
          public override void UserMouseMove(bool isMouseOn,int mX,int mY)  
         {
         }
         
         public override void Draw1(Graphics g)//overwrite
         {
             if (isNewTick!=0) return;
             
             // When the body is shown, a bar runs down to InsEnd; when it is hidden, non-event
             // blocks draw a hint string just below the box.
             int tSX=SX;     int tSY=SY;       
             //--draw line--
               if (ShowFollow)
                {
                   int xSY=InsEnd.SY;
                   g.FillRectangle(UserBackColor,tSX,tSY+5,5,(xSY-tSY));
                }   
             else
                {
                	int ydeY=(Height*2)/3;
                	if (!isEvent)
                	  g.DrawString("点击上方指令框可展开",GUIset.ExpFont,Brushes.DarkSlateGray,SX,(SY+6+Height));
                }
             
             Rectangle drawRECT=new Rectangle(tSX,tSY,Width,Height);
             GraphicsPath gp=Shape.CreateRoundedRectanglePath(drawRECT);
             // Event blocks are filled Peru and others get the user color; when the body is
             // hidden, the outline is SaddleBrown with the event line for events and Purple
             // otherwise.
             if (isEvent)
                 {
                 	 g.FillPath(Brushes.Peru,gp);
                 }
             else
             	g.FillPath(UserBackColor,gp);
             
             if (!ShowFollow)
                 {
                 	 if(isEvent) 
                 	 	{ 
                 	 		 g.DrawPath(Pens.SaddleBrown,gp);
                 	 		 
                 	 		 DrawEventLine(g);
                 	 	}
                 	 else g.DrawPath(Pens.Purple,gp);
                }
             
             //----------
               String headSTR="";
               // RType picks the header label, and any type other than void, bool or int32 shows
               // "Error".
               if (RType=="?void") headSTR=Language.Void;
               else if (RType=="?bool") headSTR=Language.Bool;
               else if (RType=="?int32") headSTR=Language.Int32;
               else headSTR="Error";
               
               // HeadWidth is re-measured on every draw, which changes the area UserMouseClick
               // treats as the header.
               HeadWidth=(int)GUIset.mg.MeasureString(headSTR,GUIset.ExpFont).Width+1;
               Rectangle hRECT=new Rectangle(tSX+1+OffetWidth,tSY+1,HeadWidth+2,Height-2);
                   GraphicsPath hGP=Shape.CreateRoundedRectanglePath(hRECT);
                   
               g.FillPath(Brushes.WhiteSmoke,hGP);
               g.DrawPath(Pens.GreenYellow,hGP);                    
               // While hovered, the header turns orange and shows the Setting label in place of
               // the type.
               if (isMouseOn) 
                 {
                   g.FillPath(Brushes.Orange,hGP);
                   g.DrawPath(Pens.Green,hGP);                    
                   g.DrawString(Language.Setting,GUIset.ExpFont,Brushes.Black,tSX+2+OffetWidth,tSY+2);
                 }
               else
                 {
                   g.FillPath(Brushes.WhiteSmoke,hGP);
                   g.DrawPath(Pens.Green,hGP);
                   g.DrawString(headSTR,GUIset.ExpFont,Brushes.Black,tSX+2+OffetWidth,tSY+2);
                 }
              
              // tUX walks right across FNameCut. Each parameter name is drawn in a pill 4 pixels
              // wider than its measured text, then tUX advances by the pill width plus 2. Plain
              // words advance by their measured width plus 2, and parameter type entries are
              // skipped.
              int tUX=tSX+HeadWidth+4+OffetWidth;
              for(int i=0;i<FNameCut.Length;++i)
                {
                  if (FNameCut[i].StartsWith("?"))
                     {  i++;
                        int tHW=(int)GUIset.mg.MeasureString(FNameCut[i],GUIset.ExpFont).Width+4;
                            Rectangle uRECT=new Rectangle(tUX+1,SY-3,tHW-2,Height);
                            GraphicsPath uGP=Shape.CreateRoundedRectanglePath(uRECT);
                        g.FillPath(EXP.WordBrush,uGP);
                        g.DrawPath(Pens.DarkGreen,uGP);
                        g.DrawString(FNameCut[i],GUIset.ExpFont,Brushes.WhiteSmoke,tUX+2,SY-2);
                        tUX+=(tHW+2);
                     }
                  else  
                     {
                        // S.isBlack selects black text for name words; otherwise they are drawn in
                        // WhiteSmoke.
                        if (S.isBlack) g.DrawString(FNameCut[i],GUIset.ExpFont,Brushes.Black,tUX,SY+1);
                        else g.DrawString(FNameCut[i],GUIset.ExpFont,Brushes.WhiteSmoke,tUX,SY+1);
                        tUX+=(int)GUIset.mg.MeasureString(FNameCut[i],GUIset.ExpFont).Width+2;
                     }
                   
                }
                
                // Width is synced to the laid-out extent, so later layout and hit tests use the
                // drawn size.
                if (Width!=tUX-tSX) Width=tUX-tSX;
              
          }
      
      public void DrawEventLine(Graphics g)
      {
      	 // The link line is drawn only for event blocks that have a Target, through
      	 // Shape.DrawEventLine with the panel's group list.
      	 if (isEvent && Target!=null)
           {
              float ffx,ffy; //Event
	      if (GroupMes!=null && !GroupVisible)
	      {	  
  		 Group ffg=G.CGPanel.mGroupList.FindGroup(GroupMes);
		 ffx=ffg.GetMidX();    ffy=ffg.GetMidY();
	      }
	      else
	      {	      	
	 	 ffx=MidX;    ffy=MidY;
	      }
	   
	      Shape.DrawEventLine(g,G.CGPanel.mGroupList,this,Target);
	   }
      }
	}
	
}
