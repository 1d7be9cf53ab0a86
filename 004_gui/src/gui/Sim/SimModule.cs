/*
 * Simulation object for one hardware module, drawn from its image and movable or rotatable with
 * the mouse. It counts as a motor if any of its simulation entries has type 6. Each RunStep turns
 * the direction and speed registers into a target speed and eases toward it by inertia. A non-zero
 * speed is reported through LocChanged, and the scene does the actual motion.
 */
using System;
using System.Drawing;
using n_SOblect;
using n_HardModule;
using n_SimPanel;
using n_SG;

namespace n_SimModule
{
	//仿真场景中的硬件模块(如小车的电机): 显示模块图片, 可拖动和旋转
	//带马达仿真元素(SimType 6)的模块为电机: DataList[0] 方向(0停止,1正转,其他反转), DataList[1] 速度
	//电机转动时通过 LocChanged 通知场景, 由场景以另一个电机为支点转动整个小车
	public class SimModule : SObject
	{
		public const int SimType_Motor = 6;

		public delegate void D_LocChanged(SimModule m, float r);
		public D_LocChanged LocChanged;

		//其他模块相对本模块的位置 (下标为其他模块的Index)
		public LocNote[] LocList;

		float Speed;	//当前速度(带惯性)

		static Font NameFont;

		public static void SimModuleInit()
		{
			NameFont = new Font("微软雅黑", 10f);
		}

		public SimModule(HardModule o, int idx) : base(o, idx)
		{
			Width = o.SourceWidth;
			Height = o.SourceHeight;
			// All 500 entries are filled up front, so any index below 500 can be used without a
			// null check.
			LocList = new LocNote[500];
			for(int i = 0; i < LocList.Length; i++) {
				LocList[i] = new LocNote();
			}
			isMotor = false;
			for(int i = 0; i < o.SimList.Length; i++) {
				if(o.SimList[i] != null && o.SimList[i].SimType == SimType_Motor) {
					isMotor = true;
				}
			}
			Speed = 0;
		}

		public override void ResetSimVar()
		{
			Speed = 0;
		}

		//电机按速度前进, 速度低于启动功率时不动, 惯性越大速度变化越慢
		public override void RunStep(Bitmap Back, float DotNumber, float ix, float iy)
		{
			if(!isMotor || Owner.DataList == null) {
				return;
			}
			float target = 0;
			// Stopped, or below StartPower, gives target 0, so the motor runs down through inertia
			// instead of halting at once.
			if(Owner.DataList[0] != 0 && Owner.DataList[1] >= StartPower) {
				// Example: speed 500 with SpeedDown 2 gives 1.0; direction 2 flips it to -1.0, and
				// SwapPin flips it again.
				target = Owner.DataList[1] * SpeedDown / 1000f;
				if(Owner.DataList[0] != 1) {
					target = -target;
				}
				if(SwapPin) {
					target = -target;
				}
			}
			// Easing: inertia 0 jumps straight to the target and 100 never changes speed. With
			// inertia 80, going from 0 toward 1.0 gives 0.2, 0.36, 0.488 and so on.
			Speed += (target - Speed) * (100 - inertia) / 100f;
			// Tiny speeds snap to 0, and the callback is skipped.
			if(Math.Abs(Speed) < 0.001f) {
				Speed = 0;
				return;
			}
			if(LocChanged != null) {
				LocChanged(this, Speed);
			}
		}

		public override void Draw(Graphics g)
		{
			if(!Visible) return;
			// Nothing is drawn when Z minus CamZ is below CamFocusDis.
			if((Z - SimPanel.CamZ) < SimPanel.CamFocusDis) return;

			// The graphics state is saved so any transform changes made while drawing this module
			// are undone by Restore before later objects draw.
			System.Drawing.Drawing2D.GraphicsState SaveState = g.Save();
			SG.Scale(SimPanel.CamMidX, SimPanel.CamMidY, GetFZTrans());
			SG.Rotate(MidX, MidY, -Angle);
			if(Owner.SourceImage != null) {
				g.DrawImage(Owner.SourceImage, SX, SY, Width, Height);
			}
			else {
				g.DrawRectangle(Pens.Gray, SX, SY, Width, Height);
			}
			if(Selected || isMousePress || isMouseOn || isRolOn || isRolPress) {
				g.DrawRectangle(Selected? SelectPen: Pens.SlateGray, SX, SY, Width, Height);
				g.DrawString(Owner.Name, NameFont, Brushes.Black, SX, SY - 20);
				Brush b = isRolPress? Brushes.OrangeRed: (isRolOn? Brushes.SlateBlue: Brushes.DarkGray);
				// Rotation handle: a 20-pixel circle just inside the right edge, coloured for
				// pressed, hovered or idle.
				g.FillEllipse(b, MidX + Width / 2 - 20, MidY - 10, 20, 20);
			}
			g.Restore(SaveState);
		}

		public override bool LeftMouseDown(float eX, float eY)
		{
			if(!Visible) return false;
			// A press grabs the module or its handle only if the last move found the pointer over
			// it; hover state is set in LeftMouseMove.
			isMousePress = isMouseOn;
			isRolPress = isRolOn;
			Last_mX = eX;
			Last_mY = eY;
			return isMousePress | isRolPress;
		}
		public override void LeftMouseUp(float eX, float eY)
		{
			isMousePress = false;
			isRolPress = false;
		}
		public override bool LeftMouseMove(float eX, float eY, bool MoveAll)
		{
			if(!Visible) return false;
			float mX, mY;
			GetWorldTrans(eX, eY, out mX, out mY);
			MouseIsInside(mX, mY);
			MouseIsInsideRol(mX, mY);
			isMouseOn |= MoveAll;

			if(isRolPress) {
				float sx2, sy2;
				GetScreenTrans(MidX, MidY, out sx2, out sy2);
				float dx = eX - sx2;
				float dy = eY - sy2;
				float len = (float)Math.Sqrt(dx * dx + dy * dy);
				if(len < 0.001f) len = 0.001f;
				// Angle from the module's screen centre to the pointer, in degrees
				// counter-clockwise with screen y pointing down: straight right gives 0, above 90,
				// below 270. The length clamp avoids dividing by zero.
				float ang = (float)Math.Acos(dx / len);
				if(dy > 0) {
					ang = 2 * (float)Math.PI - ang;
				}
				Angle = 180 * ang / (float)Math.PI;
			}
			else if(isMousePress) {
				// The screen drag is multiplied by GetZTrans before moving the module.
				SX += (eX - Last_mX) * GetZTrans();
				SY += (eY - Last_mY) * GetZTrans();
			}
			Last_mX = eX;
			Last_mY = eY;
			return isMousePress | isRolPress;
		}
	}

	//一个模块相对电机的位置: 方向角, 距离, 自身角度
	public class LocNote
	{
		public float Angle;
		public float R;
		public float SAngle;
	}
}
