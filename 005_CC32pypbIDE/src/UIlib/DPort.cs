/*
 * Draws one simulated port and updates its value from mouse events passed down by the panel. Type
 * 0 is a circle that only shows its value: blue at zero and orange-red otherwise. Type 1 is a
 * square push button that holds Value 1 while pressed and 0 after release, and type 2 is drawn
 * plain purple. MouseMove must run first to set MouseOn, because MouseDown acts only on a port
 * already under the cursor. Only types 1 and 2 draw a black hover outline.
 */
using System;
using System.Drawing;

namespace n_DPort
{
	public class DPort
	{
		public int Type;
		public float PosX;
		public float PosY;
		public float Width;
		public float Height;
		
		public int Value;
		
		
		public bool MouseOn;
		public bool MousePress;
		public DPort(int t,float x,float y,float w,float h)
		{
			
			Type=t;
			PosX=x;
			PosY=y;
			Width=w;
			Height=h;
			
			MouseOn=false;
			MousePress=false;
			
		}
		public void Draw(Graphics g)
		{
			Brush Color=Brushes.CornflowerBlue;
			
			if(Value!=0)
			{
				Color=Brushes.OrangeRed;
			}
			
			if(Type==0)
			{
				g.FillEllipse(Color,PosX,PosY,Width,Height);
			}
			else
			{
				if(Type==1)
				{
					g.FillRectangle(Color,PosX,PosY,Width,Height);
				}
				if(Type==2)
				{
					g.FillRectangle(Brushes.Purple,PosX,PosY,Width,Height);
				}
				if(MouseOn)
				{
					g.DrawRectangle(Pens.Black,PosX,PosY,Width,Height);
				}
			}
			
		}
		public void MouseDown(float mx,float my)
		{
			if(MouseOn)
			{
				MousePress=true;
				if(Type==1)
				{
					Value=1;
				}
			}
		}
		public void MouseUp(float mx,float my)
		{
			if(MousePress)
			{
				MousePress=false;
				if(Type==1)
				{
					Value=0;
				}
			}
		}
		public void MouseMove(float mx,float my)
		{
			// Hit test is inclusive on all four edges; a 20×20 port at (60,30) counts x from 60 to
			// 80.
			if(mx>=PosX && mx<=PosX+Width && my>=PosY && my<=PosY+Height)
			{
				MouseOn=true;
			}
			else
			{
				MouseOn=false;
			}
		}
	}
}
