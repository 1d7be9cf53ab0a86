/*
 * Holds a module's description tables for the graphical editor, and the IPort connection points
 * drawn above and below the module. CreateIPortList builds ports from InterfaceList (above) and
 * LinkInterfaceList (below), and RefreshIPortList moves them after a size change.
 * IPortListMouseDown connects ports in two clicks: the first click stores a port in the shared
 * myObjectList.SelectIPort, and the second pairs a link port with an interface port. The pairing
 * is recorded as "Module.port" in the link row. CommonRemove clears such records in other modules
 * before this module leaves ModuleList.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using n_MyObject;

namespace n_MyFileObject
{
	public abstract class MyFileObject : MyObject
	{
		/// <summary>
		/// Vertical padding reserved on an edge that has ports; each port sits half of this beyond
		/// that edge.
		/// </summary>
		public const int IPort2R=20;
		
		public string Version;
		//
		public string ImageName;
		public string[] NameList;
		public bool isClientChannel;
		public bool isControlModule;
		public bool CanSwap;
		
		//
		public string[] ResourceList;
		//
		public string[] UIModuleEXList;
		//
		public string IncPackFilePath;
		public string MacroFilePath;
		public string MacroFilePathPart;
		public string IncBasePath;
		public string BasePath;
		//
		public int SimulateType;
		//
		public string CommonRefFile;
		//
		public string ModuleImageList;
		public string ChipType;
		//
		public string[] LanguageList;
		public string Language;
		//
		public string[][] InterfaceList;
		public string[][] LinkInterfaceList;
		//
		public string[][] EventList;
		//
		public string[][] VarList;
		//
		public string[][] ElementList;
		//
		public n_GUIcoder.ModuleMessage[] mm;
		//
		
		//
		//"255 255 255"
	    protected Brush BackBrush;
		private Color vvBackColor;
	    /// <summary>
	    /// The setter also rebuilds BackBrush, so the brush always matches the colour; the
	    /// constructor sets it, so the brush is not null after construction.
	    /// </summary>
	    public Color BackColor
	    {
	    	set
	    	{
	    		vvBackColor=value;
	    		BackBrush=new SolidBrush(vvBackColor);
	    	}
	    	get
	    	{
	    		return vvBackColor;
	    	}
	    }
		
		//
		//"0 0 0"
	    private Color vvFrameColor;
		protected Pen FramePen;
	    public Color FrameColor
	    {
	    	set
	    	{
	    		vvFrameColor=value;
	    		FramePen=new Pen(vvFrameColor);
	    	}
	    	get
	    	{
	    		return vvFrameColor;
	    	}
	    }

		//"0 0 0"
		private Color vvForeColor;
		protected Brush ForeBrush;
	    public Color ForeColor
	    {
	    	set
	    	{
	    		vvForeColor=value;
	    		ForeBrush=new SolidBrush(vvForeColor);
	    	}
	    	get
	    	{
	    		return vvForeColor;
	    	}
	    }
	    //
	    public string Text;
		public string v_ExtendValue;

		protected string KeyMes;
		protected string TickMes;
		protected int TickMesN;
		public n_Keyboard.KeyNote myKeyNote;

	    /// <summary>
	    /// For a "SYS_Keyboard" module the value has the form "key tick", for example "A 100",
	    /// which gives KeyMes "A" and TickMesN 100. A value without a space throws at aaa[1], and a
	    /// non-numeric tick throws in int.Parse. The constructor's empty value passes because
	    /// ImageName is still null then.
	    /// </summary>
	    public string ExtendValue
	    {
	    	set
	    	{
	    		v_ExtendValue=value;
	    		if(ImageName=="SYS_Keyboard")
	    		{
	    			if(this.myKeyNote!=null){myKeyNote.ResetKey();}
	    			string[] aaa=v_ExtendValue.Split(new char[]{' '});
		    		KeyMes=aaa[0];
		    		TickMes=aaa[1];
		    		TickMesN=int.Parse(TickMes);
	    		}
	    	}
	    	get
	    	{
	    		return v_ExtendValue;
	    	}
	    }
		//
		public string ExtendValue1;
		public Font TextFont;
		//
		public IPort[] IPortList;
		//
		public void SetIPortListOwner(MyFileObject m)
		{
			for(int i=0;i<IPortList.Length;i++)
			{
				IPortList[i].Owner=m;
			}
		}
		//
		public MyFileObject()
		{
			//
			ignoreHit=false;
			//
			ExYLPadding=0;
			ExYHPadding=0;
			//
			CommonRefFile=null;
			//
			ResourceList=null;
			//
			LanguageList=null;
			Language=null;
			//
			SimulateType=0;//模拟器控制参数
			//
			IPortList=null;
			//
			BackColor=Color.White;
			//
			FrameColor=Color.Black;
			//
			ForeColor=Color.Black;
			//
			TextFont=new Font("宋体",12);
        	Text="";
        	ExtendValue="";
        	ExtendValue1="";
        	//
        	ModuleImageList="";
        	ChipType="";
        	//
		}
		
		//
		public void CreateIPortList()
		{
			// Interface ports take indices 0..n-1 and link ports follow them; CommonRemove finds
			// link port i2 at InterfaceList.Length+i2.
			IPortList=new IPort[InterfaceList.Length+LinkInterfaceList.Length];
			int Index=0;
			//
			if(InterfaceList.Length!=0)
			{
				ExYHPadding=IPort2R;
				//
				int TmpX=Width/InterfaceList.Length/2-Width/2;
				int TmpWidth=Width/InterfaceList.Length;
				//
				for(int i=0;i<InterfaceList.Length;i++)
				{
					// Places the port above the top edge: with Height 40 and padding 20, y =
					// -20-10 = -30.
					IPortList[Index]=new IPort(this,false,i,TmpX,0-this.Height/2-ExYHPadding/2);
					Index++;
					//
					TmpX+=TmpWidth;
				}
			}
			//
			if(LinkInterfaceList.Length!=0)
			{
				ExYLPadding=IPort2R;
				//
				int TmpX=Width/LinkInterfaceList.Length/2-Width/2;
				int TmpWidth=Width/LinkInterfaceList.Length;
				//
				for(int i=0;i<LinkInterfaceList.Length;i++)
				{
					IPortList[Index]=new IPort(this,true,i,TmpX,this.Height/2+ExYLPadding/2);
					Index++;
					//
					TmpX+=TmpWidth;
				}
			}
		}
		//
		public void RefreshIPortList()
		{
			// Rewrites only MidX/MidY, not SourceX/SourceY, and assumes IPortList was built for
			// the same table lengths and padding.
			if(InterfaceList.Length+LinkInterfaceList.Length==0)
			{
				return;
			}
			//
			int Index=0;
			//
			if(InterfaceList.Length!=0)
			{
				int TmpX=Width/InterfaceList.Length/2-Width/2;
				int TmpWidth=Width/InterfaceList.Length;
				//
				for(int i=0;i<InterfaceList.Length;i++)
				{
					IPortList[Index].MidX=TmpX;
					IPortList[Index].MidY=0-this.Height/2-ExYHPadding/2;
					Index++;
					//
					TmpX+=TmpWidth;
				}
			}
			//
			if(LinkInterfaceList.Length!=0)
			{
				int TmpX=Width/LinkInterfaceList.Length/2-Width/2;
				int TmpWidth=Width/LinkInterfaceList.Length;
				//
				for(int i=0;i<LinkInterfaceList.Length;i++)
				{
					IPortList[Index].MidX=TmpX;
					IPortList[Index].MidY=this.Height/2+ExYLPadding/2;
					Index++;
					//
					TmpX+=TmpWidth;
				}
			}
		}
		//
		protected void CommonRemove()
		{
			//断开本模块的超链接
			foreach(MyObject t in this.myObjectList)
			{
				//断开超链接
				if(!(t is MyFileObject))
				{
					continue;
				}
				MyFileObject XXX=(MyFileObject)t;
				for(int i2=0;i2<XXX.LinkInterfaceList.Length;i2++)
				{
					if(XXX.LinkInterfaceList[i2][0]=="")
					{
						continue;
					}
					// A link record starts with "Module.port"; the first space-separated token is
					// cut at '.' to get the module name, so "Led1.Out" gives "Led1".
					string[] aaa=XXX.LinkInterfaceList[i2][0].Split(new char[]{' '});
					string[] bbb=aaa[0].Split(new char[]{'.'});
					string ObName=bbb[0];
					if(ObName==this.Name)
			        {
			        	// Clears both the text record and the matching port's target, so the two
			        	// agree.
			        	XXX.LinkInterfaceList[i2][0]="";
			        	//
			        	XXX.IPortList[XXX.InterfaceList.Length+i2].TargetIPort=null;
			        }
				}
			}
			//
			//移除事件定义
			for(int i=0;i<this.EventList.Length;i++)
			{
				// Rows with an empty first column are skipped; for the others, column 2 names the
				// event to delete for this module.
				string ModuleName=this.EventList[i][0];
				if(ModuleName=="")
				{
					continue;
				}
				myObjectList.GPanel.EL.Delete(this.Name,EventList[i][2]);
			}
			//
			//从对象列表中ModuleList里面移除
	        for(int i=0;i<myObjectList.MLength;i++)
	        {
	        	// The slot is set to null rather than removed, so the indices of other modules do
	        	// not shift.
	        	if(myObjectList.ModuleList[i]==this)
	        	{
	        		myObjectList.ModuleList[i]=null;
	        		break;
	        	}
	        }
		}
		//
		public int GetLC()
		{
			// Language columns in the tables start at column 3, so a language at index 1 gives
			// column 4.
			int LIndex=GetLIndex();
			return LIndex+3;
		}
		public int GetLIndex()
		{
			for(int i=0;i<LanguageList.Length;i++)
			{
				if(LanguageList[i]==Language)
				{
					return i;
				}
			}
			// When Language is not found or is null, the first language is used.
			return 0;
		}
		//
		//
		public string GetInnerName(string Name)
		{
			// The column after the language column holds names joined by '+', where "#" stands for
			// "_"; "Set+#+Value" becomes "Set_Value". A match returns column 2, and no match
			// returns null.
			int CLi=GetLC();
			//
			CLi++;
			for(int i=0;i<ElementList.Length;i++)
			{
				string[] AAA=ElementList[i][CLi].Split(new char[]{'+'});
				
				string CCC="";
				for(int i2=0;i2<AAA.Length;i2++)
				{
					if(AAA[i2]=="#")
					{
						CCC+="_";
					}
					else
					{
						CCC+=AAA[i2];
					}
				}
				if(CCC==Name)
				{
					return ElementList[i][2];
				}
			}
			return null;
		}
		//
		protected void DrawInterface(Graphics g)
		{
			for(int i=0;i<IPortList.Length;i++)
			{
				IPortList[i].Draw(g);
			}
		}
		//
		protected void ResetInterfaceLocation()
		{
			for(int i=0;i<IPortList.Length;i++)
			{
				IPortList[i].ResetLocation();
			}
		}
		//
		protected bool IPortListMouseDown(int mX,int mY)
		{
			for(int i=0;i<IPortList.Length;i++)
			{
				if(IPortList[i].isMouseInPort(mX,mY))
				{
					if(myObjectList.SelectIPort!=null)
					{
						// Io ends up as the link-side port and Il as the interface-side port. A
						// failed check breaks out of the loop, so the method returns false and the
						// selection stays in place.
						IPort Io=null;
						IPort Il=null;
						
						if(myObjectList.SelectIPort.isLink==true)
						{
							Io=myObjectList.SelectIPort;
						}
						else
						{
							Il=myObjectList.SelectIPort;
						}

						if(IPortList[i].isLink==true)
						{
							Io=IPortList[i];
						}
						else
						{
							Il=IPortList[i];
						}
						
						if(Io==null || Il==null)
						{
							G.FlashBox.Run("只能把需求端口和提供端口连接起来, 而不能连接同类端口");
							break;
						}
						
						if(Io.Owner==Il.Owner)
						{
							G.FlashBox.Run("接口不能连接到自身上");
							break;
						}
						
						//
						//检查接口类型是否匹配
						//
						string OIT=Io.Owner.LinkInterfaceList[Io.Index][1];
						// The type is the text after the first '_' in column 1 (for example
						// "I_Uart" gives "Uart"); with no '_' the index throws.
						string OITType=OIT.Split(new char[]{'_'})[1];
						//
						string LIT=Il.Owner.InterfaceList[Il.Index][1];
						string LITType=LIT.Split(new char[]{'_'})[1];
						//
						if(OITType!=LITType)
						{
							G.FlashBox.Run("接口类型不相同, 无法连接: "+OITType+" - "+LITType);
							break;
						}
						//
						string ConnectedModuleName=Il.Owner.Name+"."+Il.Owner.InterfaceList[Il.Index][2];
						Io.Owner.LinkInterfaceList[Io.Index][0]=ConnectedModuleName;
						//
						Io.TargetIPort=Il;
						//
						myObjectList.SelectIPort=null;
					}
					else
					{
						// Clicking a link port with nothing selected first disconnects it, then
						// selects it as the start of a new link.
						if(IPortList[i].isLink==true)
						{
							IPortList[i].TargetIPort=null;
							//
							LinkInterfaceList[IPortList[i].Index][0]="";
						}
						//
						myObjectList.SelectIPort=IPortList[i];
					}
					return true;
				}
			}
			return false;
		}
	}
	
	//
	public class IPort
	{
		/// <summary>
		/// SourceX/SourceY keep the unscaled position; MidX/MidY are the current offset from the
		/// owner's centre, which is what drawing and hit tests use.
		/// </summary>
		public MyFileObject Owner;
		public bool isLink;
		public int Index;
		public int SourceX;
		public int SourceY;
		public int MidX;
		public int MidY;
		public int Width;
		public int Height;
		public IPort TargetIPort;//针对链接的情况，实际上是从父类中转储的
		private Font f;
		//
		public IPort(MyFileObject v_owner,bool v_isLink,int v_index,int x,int y)
		{
			Owner=v_owner;
			isLink=v_isLink;
			Index=v_index;
			//
			TargetIPort=null;
			//
			Width=20;
			Height=20;
			
			SourceX=x;
			SourceY=y;
			//
			MidX=x;
			MidY=y;
			f=new Font("宋体",12);
		}
		public void ResetLocation()
		{
			// The owner must be a HardModule, or the cast throws. Its CScale multiplies the
			// unscaled position, so a scale of 2 turns -30 into -60.
			MidX=(int)(SourceX*(((n_HardModule.HardModule)(Owner)).CScale));
			MidY=(int)(SourceY*(((n_HardModule.HardModule)(Owner)).CScale));
		}
		
		//
		public string[] GetMessage()
		{
			if(isLink==true)
			{
				return Owner.LinkInterfaceList[Index];
			}
			else
			{
				return Owner.InterfaceList[Index];
			}
		}
		
		//
		//端口标识刷新，端口地址刷新
		public void Refresh()
		{
			// Only connected link ports have a target. This rewrites the text record to the
			// target's current name and port, so the record follows a rename of the target module.
			if(TargetIPort==null)
			{
				return;
			}
			//
			string Ss=Owner.LinkInterfaceList[Index][0];//插口数据
			string ToSSS=TargetIPort.Owner.Name+"."+TargetIPort.Owner.InterfaceList[TargetIPort.Index][2];//端口数据
			//
			if(Ss!=ToSSS)
			{
				Owner.LinkInterfaceList[Index][0]=ToSSS;
			}
		}
		//
		public void Draw(Graphics g)
		{
			// Builds a five-point shape 14 pixels wide, pointing down; a tension of 0 gives
			// straight edges.
			int Rz=7;
			Point[] p1=new Point[]{new Point(Owner.MidX+MidX-Rz,Owner.MidY+MidY-Rz),
									new Point(Owner.MidX+MidX+Rz,Owner.MidY+MidY-Rz),
									new Point(Owner.MidX+MidX+Rz,Owner.MidY+MidY+Rz-7),
									new Point(Owner.MidX+MidX,Owner.MidY+MidY+Rz),
									new Point(Owner.MidX+MidX-Rz,Owner.MidY+MidY+Rz-7)
									};
			g.FillClosedCurve(Brushes.Orange,p1,System.Drawing.Drawing2D.FillMode.Winding,0f);
		}
		
		//
		//选中时重绘当前插口
		public void DrawHighLight(Graphics g)
		{
			int Rz=7;
			Point[] p1=new Point[]{new Point(Owner.MidX+MidX-Rz,Owner.MidY+MidY-Rz),
									new Point(Owner.MidX+MidX+Rz,Owner.MidY+MidY-Rz),
									new Point(Owner.MidX+MidX+Rz,Owner.MidY+MidY+Rz-7),
									new Point(Owner.MidX+MidX,Owner.MidY+MidY+Rz),
									new Point(Owner.MidX+MidX-Rz,Owner.MidY+MidY+Rz-7)
									};
			
			g.FillClosedCurve(Brushes.Yellow,p1,System.Drawing.Drawing2D.FillMode.Winding,0f);
			//
			string[] s=GetMessage();
			//
			int SSS=-20;//上
			if(isLink==true)
			{
				SSS=20;//下
			}
			//
			if(n_MainSystemData.SystemData.isBlack==true)
			{
				g.DrawString(s[2]+"("+s[1]+")",f,Brushes.WhiteSmoke,Owner.MidX+MidX,Owner.MidY+MidY-10+SSS);
			}
			else
			{
				g.DrawString(s[2]+"("+s[1]+")",f,Brushes.DarkSlateGray,Owner.MidX+MidX,Owner.MidY+MidY-10+SSS);
			}
		}
		//
		public bool isMouseInPort(int mX,int mY)
		{
			// Converts the mouse position to owner-relative coordinates and tests a 21x21 square
			// around the port centre.
			int oX=mX-Owner.MidX;
			int oY=mY-Owner.MidY;
			//
			int R=10;
			if(oX>=MidX-R && oX<=MidX+R && oY>=MidY-R && oY<=MidY+R)
			{
				return true;
			}
			return false;
		}
		//
	}
}
