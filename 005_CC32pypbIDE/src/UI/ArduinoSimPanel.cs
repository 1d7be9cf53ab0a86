/*
 * Shows a simulated board of 44 ports that a program can write and read, and lets the user pan,
 * zoom and press ports with the mouse. Each mouse event is passed to every DPort so each one
 * tracks hover and press itself, and then the panel repaints. ModuleWrite and ModuleRead share one
 * address scheme: a high part of zero picks a port, and any other high part picks a slot in a side
 * table of integers. Zoom picks a step from a precomputed scale table, and OnPaint turns that step
 * into a graphics transform.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using n_DPort;
namespace n_ArduinoSimPanel
{
	public class ArduinoSimPanel:Panel
	{
		public float StartX;
		public float StartY;
		/// <summary>
		/// Zoom value that stands for 100%; OnPaint scales by AScale divided by this value.
		/// </summary>
		public int AScaleMid=1024;
		
		
		
		bool isMousePress;
		int Last_mX;
		int Last_mY;
		public int ScaleIndex;
		public int [] ScaleList;
		public int AScale;
		
		Font textFont;
		DPort [] DPortList;
		
		
		/// <summary>
		/// Side table for non-port addresses, indexed by high part times 10 plus low part.
		/// </summary>
		int [] temp;
		
		public ArduinoSimPanel()
		{ 
			this.BorderStyle=BorderStyle.None;
			this.BackColor=Color.Black;
			this.SetStyle(
			ControlStyles.UserPaint |
			ControlStyles.ResizeRedraw |
			ControlStyles.SupportsTransparentBackColor |
			ControlStyles.AllPaintingInWmPaint |
			ControlStyles.OptimizedDoubleBuffer,true);
			
			this.Dock=DockStyle.Fill;
			this.ImeMode=System.Windows.Forms.ImeMode.NoControl;
			StartX=0;
			StartY=0;
			
			isMousePress=false;
			
			
			
			
			this.MouseMove+=new MouseEventHandler(this.UserMouseMove);
			this.MouseUp+=new MouseEventHandler(this.UserMouseUp);
			this.MouseDown+=new MouseEventHandler(this.UserMouseDown);
			this.MouseWheel+=new MouseEventHandler(this.UserMouseWheel);
			
			textFont=new Font("微软雅黑",12);
			
			InitAScale();
			
			temp=new int [100];
			DPortList=new DPort[44];
			
			// Column of 22 circles at x=60 and a column of 22 squares at x=90, both 30 units apart
			// starting at y=30; index 5 sits at y=180 and index 27 at y=180.
			for(int i=0;i<22;i++)
			{
				DPortList[i]=new DPort(0,60,30+i*30,20,20);
			}
			for(int i=22;i<44;i++)
			{
				DPortList[i]=new DPort(1,90,30+(i-22)*30,20,20);
			}
		}
		/// <summary>
		/// V1 packs a high part in V1/65536 and an index in V1%65536. For example, 65537 gives high
		/// part 1 and index 1, which stores V2 in temp[11], the value drawn at the top of the
		/// panel.
		/// </summary>
		public void ModuleWrite(int V1,int V2)
		{
			int m=V1/65536,n=V1%65536;
			if(m==0)
			{
				DPortList[n].Value=V2;
			}
			else
			{
				temp[m*10+n]=V2;
			}
			Invalidate();
		}
		public int ModuleRead(int V1)
		{
			int m=V1/65536,n=V1%65536;
			if(m==0)
			{
				return DPortList[n].Value;
			}
			else
			{
				return temp[m*10+n];
			}
		}
		/// <summary>
		/// Clears only the port values and does not repaint; the temp table keeps its values.
		/// </summary>
		public void ResetSim()
		{
			for(int i=0;i<DPortList.Length;i++)
			{
				DPortList[i].Value=0;
			}
		}
		public void StopSim()
		{
			ResetSim();
			Invalidate();
		}
		/// <summary>
		/// Fills 21 zoom steps around the 1024 midpoint, shrinking by 0.8 below it and growing by
		/// 1/0.8 above it, with truncation to int. For example, index 9 is 1024*80/100=819, index
		/// 11 is 1024*125/100=1280, and index 12 uses (int)156.25=156 to give 1597.
		/// </summary>
		private void InitAScale()
		{
			AScale=AScaleMid;
			ScaleIndex=10;
			
			ScaleList=new int[21];
			
			float A=100,B=100,b=0.8f;
			
			ScaleList[10]=AScaleMid*100/100;
			A*=b;B/=b;
			ScaleList[9]=AScaleMid*(int)A/100;ScaleList[11]=AScaleMid*(int)B/100;
			A*=b;B/=b;
			ScaleList[8]=AScaleMid*(int)A/100;ScaleList[12]=AScaleMid*(int)B/100;
			A*=b;B/=b;
			ScaleList[7]=AScaleMid*(int)A/100;ScaleList[13]=AScaleMid*(int)B/100;
			A*=b;B/=b;
			ScaleList[6]=AScaleMid*(int)A/100;ScaleList[14]=AScaleMid*(int)B/100;
			A*=b;B/=b;
			ScaleList[5]=AScaleMid*(int)A/100;ScaleList[15]=AScaleMid*(int)B/100;
			A*=b;B/=b;
			ScaleList[4]=AScaleMid*(int)A/100;ScaleList[16]=AScaleMid*(int)B/100;
			A*=b;B/=b;
			ScaleList[3]=AScaleMid*(int)A/100;ScaleList[17]=AScaleMid*(int)B/100;
			A*=b;B/=b;
			ScaleList[2]=AScaleMid*(int)A/100;ScaleList[18]=AScaleMid*(int)B/100;
			A*=b;B/=b;
			ScaleList[1]=AScaleMid*(int)A/100;ScaleList[19]=AScaleMid*(int)B/100;
			A*=b;B/=b;
			ScaleList[0]=AScaleMid*(int)A/100;ScaleList[20]=AScaleMid*(int)B/100;
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g=e.Graphics;
			
			g.SmoothingMode=SmoothingMode.HighQuality;
			g.InterpolationMode=InterpolationMode.Default;
			
			g.PixelOffsetMode=PixelOffsetMode.Half;
			
			// ScaleTransform is applied before the translate, so the pan offset is in unscaled
			// units and gets multiplied by the zoom.
			if(AScale!=AScaleMid)
			{
				g.ScaleTransform((float)AScale/AScaleMid,(float)AScale/AScaleMid);
			}
			
			g.TranslateTransform(StartX,StartY);
			
			g.Clear(Color.WhiteSmoke);
			for(int i=0;i<DPortList.Length;i++)
			{
				DPortList[i].Draw(g);
				if(i<22)
				{
					g.DrawString("D"+i+":",textFont,Brushes.Black,5,DPortList[i].PosY);
				}
			}
			g.DrawString("延时时间(毫秒):"+temp[11],textFont,Brushes.Green,15,2);
		}
		
		public void NeedRefresh()
		{
			Invalidate();
		}
		void UserMouseDown(object sender, MouseEventArgs e)
		{
			Focus();
			int mX=e.X,mY=e.Y;
			if(e.Button==MouseButtons.Left)
			{
				isMousePress=true;
				Last_mX=mX;
				Last_mY=mY;
				for(int i=0;i<DPortList.Length;i++)
				{
					DPortList[i].MouseDown(-StartX+mX,-StartY+mY);
				}
				
			}
			
			if(e.Button==MouseButtons.Right)
			{
				
			}
			
			if(e.Button==MouseButtons.Middle)
			{
				
			}
			Invalidate();
		}
		void UserMouseUp(object sender, MouseEventArgs em)
		{
			int mX=em.X,mY=em.Y;
			if(em.Button==MouseButtons.Left)
			{
				isMousePress=false;
				for(int i=0;i<DPortList.Length;i++)
				{
					DPortList[i].MouseUp(-StartX+mX,-StartY+mY);
				}
				
			}
			
			if(em.Button==MouseButtons.Right)
			{
				
			}
			
			if(em.Button==MouseButtons.Middle)
			{
				
			}
			Invalidate();
		}
		void UserMouseMove(object sender, MouseEventArgs em)
		{
			int mX=em.X,mY=em.Y;
			for(int i=0;i<DPortList.Length;i++)
			{
				DPortList[i].MouseMove(-StartX+mX,-StartY+mY);
			}
			if(isMousePress)
			{
				// Mouse movement is in screen pixels, while StartX is in unscaled units, so the
				// delta is divided by the zoom. At AScale=2048, a 10-pixel drag moves StartX by 5.
				float dX=(mX-Last_mX)*1024f/AScale;
				float dY=(mY-Last_mY)*1024f/AScale;
				StartX+=dX;
				StartY+=dY;
				Last_mX=mX;Last_mY=mY;
			}
			
			Invalidate();
		}
		void UserMouseWheel(object sender, MouseEventArgs e)
		{
			float x,y;
			if(e.Delta>0){
				if(ScaleIndex<ScaleList.Length-1)
				{
					
					// Integer arithmetic finds the unscaled point under the cursor before the zoom
					// step changes. StartX is then recomputed so that the same point stays under
					// the cursor after the step.
					x=e.X*AScaleMid/AScale-StartX;
					y=e.Y*AScaleMid/AScale-StartY;
					ScaleIndex++;
					
					AScale=ScaleList[ScaleIndex];
					
					StartX=e.X*AScaleMid/AScale-x;
					StartY=e.Y*AScaleMid/AScale-y;
				}
			}
			else{
				if(ScaleIndex>0)
				{
					x=e.X*AScaleMid/AScale-StartX;
					y=e.Y*AScaleMid/AScale-StartY;
					ScaleIndex--;
					
					AScale=ScaleList[ScaleIndex];
					StartX=e.X*AScaleMid/AScale-x;
					StartY=e.Y*AScaleMid/AScale-y;
				}
			}
			
			Invalidate();
		}
		
		public void Close()
		{
		}
	}
	
	
}
