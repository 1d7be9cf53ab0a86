/*
 * Builds two parallel tables of pens, indexed 0 to 9, which give each index one RGB colour as a
 * wide translucent back stroke and a thin, more opaque fore stroke. Init must run before either
 * array is read, since both stay null until then.
 */
using System.Drawing;

namespace n_HardModule
{
    public static class PortPenList
    {
        /// <summary>
        /// Sizes both arrays, so valid indices run from 0 to Number - 1.
        /// </summary>
        public const int Number = 10;
        //端口线条
        public static Pen[] BackLinePen;
        //端口线条
        public static Pen[] ForeLinePen;

        public static void Init()
        {
            BackLinePen = new Pen[Number];
            ForeLinePen = new Pen[Number];

            // Back pens use alpha 200 and fore pens 240, so the wide stroke is more see-through
            // than the thin one.
            int alp0 = 200;
            int alp1 = 240;
            // Each index pairs a 3-pixel back pen with a 1-pixel fore pen of the same RGB, e.g.
            // index 2 is (240, 64, 64) in both.
            BackLinePen[0] = new Pen(Color.FromArgb(alp0, 64 , 64 , 64), 3f);
            ForeLinePen[0] = new Pen(Color.FromArgb(alp1, 64, 64, 64), 1f);
            BackLinePen[1] = new Pen(Color.FromArgb(alp0, 128 , 64 , 64), 3f);
            ForeLinePen[1] = new Pen(Color.FromArgb(alp1, 128 , 64 , 64), 1f);
            BackLinePen[2] = new Pen(Color.FromArgb(alp0, 240 , 64 , 64), 3f);
            ForeLinePen[2] = new Pen(Color.FromArgb(alp1, 240, 64, 64), 1f);
            BackLinePen[3] = new Pen(Color.FromArgb(alp0, 230, 128 , 64), 3f);
            ForeLinePen[3] = new Pen(Color.FromArgb(alp1, 230, 128, 64), 1f);
            BackLinePen[4] = new Pen(Color.FromArgb(alp0, 190, 190 , 20), 3f);
            ForeLinePen[4] = new Pen(Color.FromArgb(alp1, 190, 190 , 20), 1f);
            BackLinePen[5] = new Pen(Color.FromArgb(alp0, 84 , 220 , 84), 3f);
            ForeLinePen[5] = new Pen(Color.FromArgb(alp1, 84, 220, 84), 1f);
            BackLinePen[6] = new Pen(Color.FromArgb(alp0, 30, 210 , 210), 3f);
            ForeLinePen[6] = new Pen(Color.FromArgb(alp1, 30, 210, 210), 1f);
            BackLinePen[7] = new Pen(Color.FromArgb(alp0, 64 , 64 , 240), 3f);
            ForeLinePen[7] = new Pen(Color.FromArgb(alp1, 64 , 64 , 240), 1f);
            BackLinePen[8] = new Pen(Color.FromArgb(alp0, 200, 64 , 240), 3f);
            ForeLinePen[8] = new Pen(Color.FromArgb(alp1, 200, 64, 240), 1f);
            BackLinePen[9] = new Pen(Color.FromArgb(alp0, 135 , 140 , 145), 3f);
            ForeLinePen[9] = new Pen(Color.FromArgb(alp1, 135, 140, 145), 1f);
        }
    }
}
