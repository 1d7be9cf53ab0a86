/*
 * Draws one note as a digit with duration marks and octave dots, and hit-tests the mouse against
 * the note's box. A TNodeSet owns each node, and its layout pass sets X, Y, Width, Height and
 * Cent. Draw then picks a colour from TimeError and the owner's Channel, and draws the digit, an
 * optional flat sign, marks chosen by Time, any bar lines, and finally the octave dots. Bar length
 * comes from GetPercent, which reads the static PiN and Fen shared by every node in every set, so
 * those must be set before layout or drawing. MouseMove must run before MouseDown, because
 * MouseDown only reports the hover flag that MouseMove left behind.
 */
using System.Drawing;

namespace n_Node
{
    // 乐谱节点.
    public class TNode
	{
		/// <summary>
		/// Vertical offset from Y where DrawLevel places the first dot above the digit.
		/// </summary>
		private const int FonfSize = 11;
		/// <summary>
		/// Spacing between stacked underline rows; DrawLevel uses it to start low-octave dots below
		/// however many rows Draw drew.
		/// </summary>
		private const int PerDLineHeigh = 3;
          
        /// <summary>
        /// Horizontal slot width: layout makes node widths multiples of it, and Draw places dots,
        /// dashes and bar lines whole slots to the right of the note.
        /// </summary>
        public const int PerWidth = 13;
        public const int PerHeight = 50;
		/// <summary>
		/// Vertical step between successive octave dots.
		/// </summary>
		private const int PerLevelHeight = 5;

        /// 调试模式.
        public static bool DebugMode = false;

        // 父对象.
        public n_TNodeSet.TNodeSet owner;

		// 外观坐标, 宽度, 高度.
        public int X, Y, Width, Height;

        // 音调, 音高.
		public int Tone;
        // 时值.
        public int Time;
        
		// 在小节中的位置.
		public int Cent;

        // 设定曲速和拍号, 全局变量.
        static public int DoEqual;
        /// <summary>
        /// DoEqual and TimeTick are only stored here for TNodeSet.Save and Open. PiN multiplies,
        /// and Fen selects, the per-beat tick count in GetPercent, and both are shared by all
        /// nodes.
        /// </summary>
        static public int TimeTick;
        static public int PiN;
        static public int Fen;

        /// 是否延音.
        public bool LianYin;

        /// 音符时值总和错误.
        public bool TimeError;

        // 是否鼠标选中.
        private bool MouseOn;

		// 字体颜色.
		private Color fc;
        
        ////////////////////////////////
        /// 初始化.
        ////////////////////////////////
        public TNode(n_TNodeSet.TNodeSet o, int to, int ti)
        {
			// The owner must be non-null, because Draw and DrawLine read owner.Channel. Position
			// and size stay zero until the owning set's RefreshSize runs.
			owner = o;
			Tone = to; Time = ti;
			MouseOn = false;
			TimeError = false;
			LianYin = false;
			fc = Color.Black;
        }

        /// 获取百分比
        public static int GetPercent()
        {
            // Returns the ticks in one bar: 128 divided by Fen for power-of-two Fen from 1 to 128,
            // times PiN. With the defaults PiN 4 and Fen 4 this is 32 × 4 = 128. Any other Fen
            // reports MusicError and yields 0.
            int tmp = 0;
            if (Fen == 1)   tmp = 128;
            if (Fen == 2)   tmp = 64;
            if (Fen == 4)   tmp = 32;
            if (Fen == 8)   tmp = 16;
            if (Fen == 16)  tmp = 8;
            if (Fen == 32)  tmp = 4;
            if (Fen == 64)  tmp = 2;
            if (Fen == 128) tmp = 1;
            if (tmp == 0)
            {
                n_Main.Program.MusicError("不支持的音符分数:" + Fen);
            }
            return tmp * PiN;
        }

        ////////////////////////////////
        /// 绘制节点.
        ////////////////////////////////
        public void Draw(bool s,bool isPlay)
        {
			// A timing error overrides the voice colour; the main voice (Channel 0) is black and
			// other voices are dim gray.
			if(TimeError)
				fc = Color.Red;
			else if(owner.Channel == 0)
				fc = Color.Black;
			else
				fc = Color.DimGray;
            
            // Anchor points are the centre of the first slot, the vertical middle of the box, and
            // the top of the underline stack 15 pixels above the box bottom.
            int perImageCenter = X + PerWidth / 2 + 1;
            int perImageY = Y + Height / 2;
            int perImageLowY = Y + Height - 15;

            // Ticks per bar, compared below with Cent and Time to decide where bar lines fall.
            int PerTick = GetPercent();

            if(DebugMode)
            {
                n_SG.SG.MRectangle.Draw(Color.Silver, 1, X, Y, Width, Height);
            }

            // A selected node gets the blue highlight and skips the hover and playback fills.
            // TNodeSet.Draw repaints the selected node last with s set.
            if(s)
            {
                n_SG.SG.MRectangle.Fill(Color.LightSteelBlue, X, Y, Width, Height);
                n_SG.SG.MRectangle.Draw(Color.Blue, 1, X, Y, Width, Height);
            }
            else
            {
                if(MouseOn)
                {
                    n_SG.SG.MRectangle.Fill(Color.Silver, X, Y, Width, Height);
                }
                // The playback fill is painted after the hover fill, so it covers it when both
                // apply.
                if(isPlay)
                {
                    n_SG.SG.MRectangle.Fill(Color.LightBlue, X, Y, Width, Height);
                    n_SG.SG.MRectangle.Draw(Color.Blue, 1, X, Y, Width, Height);
                }
            }

            int l = n_MusicFunction.MusicFunction.GetLevel(Tone);

            int simpleType = 0;
            // GetSimpleNumer returns the digit and reports through simpleType whether a flat sign
            // is drawn to its upper left.
            int number = n_MusicFunction.MusicFunction.GetSimpleNumer(Tone, ref simpleType);
            n_SG.SG.MString.DrawAtCenter(number.ToString(), fc, 11, perImageCenter - 1, perImageY);
            if(simpleType != 0)
            {
                n_SG.SG.MString.DrawAtCenter("♭", fc, 8, perImageCenter -7, perImageY-5);
            }
            
            // Values below 32 get stacked underlines, with one row fewer each time the value
            // doubles (1 gives five rows, 16 gives one). Dotted values 3, 6, 12, 24 and 48 add a
            // dot one slot to the right and repeat their underlines in that slot. Value 32 draws
            // nothing here.
            switch (Time)
            {
                case 1:
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY + 3);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY + 6);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY + 9);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY + 12);
                    break;
                case 2:
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY + 3);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY + 6);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY + 9);
                    break;
                case 3:
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter + PerWidth, perImageLowY);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter + PerWidth, perImageLowY + 3);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter + PerWidth, perImageLowY + 6);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter + PerWidth, perImageLowY + 9);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY + 3);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY + 6);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY + 9);
                    n_SG.SG.MString.DrawAtCenter(".", fc, 11, perImageCenter + PerWidth, perImageY);
                    break;
                case 4:
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY + 3);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY + 6);
                    break;
                case 6:
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter + PerWidth, perImageLowY);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter + PerWidth, perImageLowY + 3);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter + PerWidth, perImageLowY + 6);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY + 3);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY + 6);
                    n_SG.SG.MString.DrawAtCenter(".", fc, 11, perImageCenter + PerWidth, perImageY);
                    break;
                case 8:
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY + 3);
                    break;
                case 12:
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter + PerWidth, perImageLowY);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter + PerWidth, perImageLowY + 3);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY + 3);
                    n_SG.SG.MString.DrawAtCenter(".", fc, 11, perImageCenter + PerWidth, perImageY);
                    break;
                case 16:
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY);
                    break;
                case 24:
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter + PerWidth, perImageLowY);
                    n_SG.SG.MString.DrawAtCenter("―", fc, 11, perImageCenter, perImageLowY);
                    n_SG.SG.MString.DrawAtCenter(".", fc, 11, perImageCenter + PerWidth, perImageY);
                    break;
                case 32:
                    break;
                case 48:
                    n_SG.SG.MString.DrawAtCenter(".", fc, 11, perImageCenter + PerWidth, perImageY);
                    break;
                case 64:
                    // Long values add one dash per extra 32 ticks. If the first extension reaches
                    // the bar end (Cent + 32 ≥ PerTick), a bar line takes that slot and the dash
                    // moves one slot further. Example: PerTick 128, Cent 96 and Time 64 give 128 ≥
                    // 128, so the line goes in slot 1 and the dash in slot 2.
                    if (Cent + 32 >= PerTick)
                    {
                        DrawLine(perImageCenter-1+PerWidth, perImageY);
                        n_SG.SG.MString.DrawAtCenter("-", fc, 11, perImageCenter-1+2*PerWidth, perImageY);
                    }
                    else
                        n_SG.SG.MString.DrawAtCenter("-", fc, 11, perImageCenter - 1 + PerWidth, perImageY);
                    break;
                case 96:
                    if (Cent + 32 >= PerTick)
                    {
                        DrawLine(perImageCenter - 1 + PerWidth, perImageY);
                        n_SG.SG.MString.DrawAtCenter("-", fc, 11, perImageCenter - 1 + 2 * PerWidth, perImageY);
                        n_SG.SG.MString.DrawAtCenter("-", fc, 11, perImageCenter - 1 + 3 * PerWidth, perImageY);
                    }
                    else
                    {
                        n_SG.SG.MString.DrawAtCenter("-", fc, 11, perImageCenter - 1 + PerWidth, perImageY);
                        // The same test for the second 32-tick extension: the bar line lands in
                        // the first slot that reaches the bar end, and any later dashes shift one
                        // slot right.
                        if (Cent + 64 >= PerTick)
                        {
                            DrawLine(perImageCenter - 1 + 2 * PerWidth, perImageY);
                            n_SG.SG.MString.DrawAtCenter("-", fc, 11, perImageCenter - 1 + 3 * PerWidth, perImageY);
                        }
                        else
                        {
                            n_SG.SG.MString.DrawAtCenter("-", fc, 11, perImageCenter - 1 + 2 * PerWidth, perImageY);
                        }
                    }
                    break;
                case 128:
                    if (Cent + 32 >= PerTick)
                    {
                        DrawLine(perImageCenter - 1 + PerWidth, perImageY);
                        n_SG.SG.MString.DrawAtCenter("-", fc, 11, perImageCenter - 1 + 2 * PerWidth, perImageY);
                        n_SG.SG.MString.DrawAtCenter("-", fc, 11, perImageCenter - 1 + 3 * PerWidth, perImageY);
                        n_SG.SG.MString.DrawAtCenter("-", fc, 11, perImageCenter - 1 + 4 * PerWidth, perImageY);
                    }
                    else
                    {
                        n_SG.SG.MString.DrawAtCenter("-", fc, 11, perImageCenter - 1 + PerWidth, perImageY);
                        if (Cent + 64 >= PerTick)
                        {
                            DrawLine(perImageCenter - 1 + 2 * PerWidth, perImageY);
                            n_SG.SG.MString.DrawAtCenter("-", fc, 11, perImageCenter - 1 + 3 * PerWidth, perImageY);
                            n_SG.SG.MString.DrawAtCenter("-", fc, 11, perImageCenter - 1 + 4 * PerWidth, perImageY);
                        }
                        else
                        {
                            n_SG.SG.MString.DrawAtCenter("-", fc, 11, perImageCenter - 1 + 2 * PerWidth, perImageY);
                            // Third extension check for the 128 case. With Cent 32 and PerTick
                            // 128, the sums are 64, 96 and then 128, so dashes go in slots 1 and
                            // 2, the bar line in slot 3, and the last dash in slot 4.
                            if (Cent + 96 >= PerTick)
                            {
                                DrawLine(perImageCenter - 1 + 3 * PerWidth, perImageY);
                                n_SG.SG.MString.DrawAtCenter("-", fc, 11, perImageCenter - 1 + 4 * PerWidth, perImageY);
                            }
                            else
                            {
                                n_SG.SG.MString.DrawAtCenter("-", fc, 11, perImageCenter - 1 + 3 * PerWidth, perImageY);      
                            }
                        }
                    }
                    break;
                default:
                    // An unsupported value reports an error but still falls through to the
                    // end-of-bar check and the octave dots.
                    n_Main.Program.MusicError("不支持的时值: " + Time);
                    break;
            }

            // A note that ends exactly on the bar boundary gets a bar line after its box. With
            // PerWidth 13, DrawLine receives X + Width + 7.
            if (Cent + Time == PerTick)
                DrawLine(X + Width + PerWidth - PerWidth / 2, perImageY);

            DrawLevel(l);
        }

        /// 绘制音高
        private void DrawLevel(int Level)
        {
            // Level 5 is the unmarked octave. Higher levels stack dots upward from Y + 11, and
            // lower levels stack dots downward below the underlines.
            if (Level == 5)
                return;

            int perImageCenter = X + PerWidth / 2 + 2;

            if (Level > 5)
            {
                int C = Level - 5;
                for (int i = 0; i < C; ++i)
                    n_SG.SG.MString.DrawAtCenter(".", fc, 11, perImageCenter, Y + FonfSize - i * PerLevelHeight);
            }
            else
            {
                // 音符高度.
                int perImageY;
                // Dots start below the underline rows Draw drew for this Time, at 3 pixels per
                // row. For example, Time 8 has two rows, so level 3 puts dots at Y + 36 and Y +
                // 41.
                if (Time < 2) 
                    perImageY = Y + 30 + 5 * PerDLineHeigh;
                else if (Time < 4)
                    perImageY = Y + 30 + 4 * PerDLineHeigh;
                else if (Time < 8)
                    perImageY = Y + 30 + 3 * PerDLineHeigh;
                else if (Time < 16)
                    perImageY = Y + 30 + 2 * PerDLineHeigh;
                else if (Time < 32)
                    perImageY = Y + 30 + 1 * PerDLineHeigh;
                else 
                    perImageY = Y + 30 + 0 * PerDLineHeigh;

                int C = 5 - Level;
                for (int i = 0; i < C; ++i)
                    n_SG.SG.MString.DrawAtCenter(".", fc, 11, perImageCenter, perImageY + i * PerLevelHeight);
            }
        }

        ////////////////////////////////
        /// 绘制指示线.
        ////////////////////////////////
        private void DrawLine(int x,int y)
        {
			// Bar lines are drawn one pixel left of x. The main voice's line runs from y − 13 to y
			// + 23, and other voices use y − 23 to y + 13: the same 36-pixel length, shifted up.
			if(owner.Channel == 0)
			{
				n_SG.SG.MLine.Draw(Color.FromArgb(0, 0, 0), 1, x - 1, y - PerWidth, x - 1, y + TNode.PerWidth + 10);
			}
			else
			{
				n_SG.SG.MLine.Draw(Color.FromArgb(0, 0, 0), 1, x - 1, y - 23, x - 1, y + TNode.PerWidth);
			}
        }

        ////////////////////////////////
        /// 鼠标消息.
        ////////////////////////////////
        public bool MouseDown(PointF p)
        {
            // 无动作，仅选择.
            return MouseOn;
        }
        /// <summary>
        /// Release changes no state; TNodeSet.MouseUp forwards here for each node.
        /// </summary>
        public void MouseUp(PointF p)
        {
        }
        public void MouseMove(PointF p)
        {
            // A half-open hit test, so a point on the shared edge of two adjacent boxes hovers
            // only the right or lower one.
            if(p.X >= X && p.X < X + Width && p.Y >= Y && p.Y < Y + Height)
            {
                MouseOn = true;
            }
            else 
            {
                MouseOn = false;
            }
        }
    };
}
