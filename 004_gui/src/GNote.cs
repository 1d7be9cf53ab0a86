/*
 * A note box on the canvas that draws wrapped text in a rounded rectangle and can be dragged.
 * isNewTick drives creation: at 3, the next mouse move centres the note on the cursor and starts a
 * drag. Later moves count it down to 0, and until it reaches 0 the note is neither drawn nor
 * released by MouseUp1. RefreshHeight fits Height to the text and moves the panel.
 */
namespace n_GNote
{
	using System.Drawing;
	using System.Drawing.Drawing2D;

	using n_MyObject;
	using n_GUIset;
	using n_Shape;
	using n_NotePanel;

	//画布上的注释框
	public class GNote : MyObject
	{
		public string Value;

		const int Padding = 6;

		static Brush NoteBrush = new SolidBrush(Color.FromArgb(230, 250, 240, 190));
		static Pen NotePen = new Pen(Color.DarkKhaki, 1);
		static Pen HighLightPen = new Pen(Color.Green, 3);

		public GNote()
		{
			Value = "";
			CanFloat = false;
			Width = 100;
			Height = 30;
		}

		public void SetUserValue(string vName, string vGroupMes, string vValue, int vX, int vY, int vWidth)
		{
			Name = vName;
			GroupMes = vGroupMes;
			Value = vValue;
			SX = vX;
			SY = vY;
			Width = vWidth;
			VPanel = new NotePanel(this);
			RefreshHeight();
		}

		//按照文字内容重新计算高度
		public void RefreshHeight()
		{
			// Text wraps to Width minus 12; with Width 100 and a measured height of 40.6, Height
			// becomes 52.
			SizeF s = GUIset.mg.MeasureString(Value, GUIset.ExpFont, Width - Padding * 2);
			Height = (int)s.Height + Padding * 2;
			RefreshPanelLocation();
		}

		public override void Remove()
		{
			// The slot is cleared instead of shrinking the list, so entries after it do not shift.
			for(int i = 0; i < myObjectList.MLength; i++) {
				if(myObjectList.ModuleList[i] == this) {
					myObjectList.ModuleList[i] = null;
					return;
				}
			}
		}

		public override bool MouseIsInEX(int mX, int mY)
		{
			return false;
		}

		public override void Draw1(Graphics g)
		{
			if(isNewTick != 0) {
				return;
			}
			Rectangle r = new Rectangle(SX, SY, Width, Height);
			GraphicsPath p = Shape.CreateRoundedRectanglePath(r);
			g.FillPath(NoteBrush, p);
			g.DrawPath(NotePen, p);
			RectangleF rt = new RectangleF(SX + Padding, SY + Padding, Width - Padding * 2, Height - Padding * 2);
			g.DrawString(Value, GUIset.ExpFont, Brushes.DimGray, rt);
			if(isSelect) {
				g.DrawRectangle(HighLightPen, SX, SY, Width, Height);
			}
		}
		public override void Draw2(Graphics g)
		{
		}
		public override void Draw3(Graphics g)
		{
		}
		public override void DrawHighLight(Graphics g)
		{
			if(isNewTick != 0 || isMousePress) {
				return;
			}
			g.DrawRectangle(HighLightPen, SX - 2, SY - 2, Width + 4, Height + 4);
			VPanel.Draw(g);
		}

		public override bool MouseDown1(int mX, int mY)
		{
			if(!MouseIsInside(mX, mY)) {
				return false;
			}
			isMousePress = true;
			Last_mX = mX;
			Last_mY = mY;
			return true;
		}

		public override void MouseUp1(int mX, int mY)
		{
			if(isNewTick == 0) {
				isMousePress = false;
				ignoreHit = false;
			}
		}

		/// <summary>
		/// Returns 2 while dragging, 1 when only hovering over the note and 0 otherwise.
		/// </summary>
		public override int MouseMove1(int mX, int mY)
		{
			//新建的注释跟随鼠标
			if(isNewTick == 3) {
				isNewTick--;
				isMousePress = true;
				SX = mX - Width / 2;
				SY = mY - Height / 2;
				RefreshPanelLocation();
				Last_mX = mX;
				Last_mY = mY;
				return 2;
			}
			if(isNewTick > 0) {
				isNewTick--;
			}
			if(!isMousePress) {
				return MouseIsInside(mX, mY) ? 1 : 0;
			}
			// The note moves by the mouse change since the last event; e.g. moving the mouse from
			// (50,40) to (53,38) shifts the note 3 right and 2 up.
			SX += mX - Last_mX;
			SY += mY - Last_mY;
			RefreshPanelLocation();
			Last_mX = mX;
			Last_mY = mY;
			return 2;
		}
	}
}
