/*
 * Builds an on-screen piano of 85 Label controls and plays a MIDI note on channel 0 when a key is
 * pressed. Label index a stands for sound a + 24; each label's Name holds its index, and the
 * handlers parse it back from the sender. Last remembers the note most recently started, so
 * starting a new note first closes the previous one. With isMoveMode set, entering a key with the
 * cursor plays it. Each left press raises MyKeyPress with the sound number.
 */
namespace n_PianoPanel
{
    using c_MIDI;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using n_MusicFunction;

    public class PianoPanel : Panel
    {
        private const int StartSoundIndex = 24;
        private const int WhiteKeyWidth = 0x1c;
        private const int WhiteKeyHeight = 90;
        private const int BlackKeyWidth = 0x10;
        private const int BlackKeyHeight = 0x3a;
        private const int X_Offset = 0x1c;
        private const int KeyNumber = 0x55;
        /// <summary>
        /// When true, moving the cursor onto a key plays it without a click.
        /// </summary>
        public bool isMoveMode;
        private Label[] Key;
        /// <summary>
        /// Sound number of the note last started on channel 0, or -1 before any note.
        /// </summary>
        private int Last;
        /// <summary>
        /// Passed to PlaySound for every note; starts at 127.
        /// </summary>
        public int Volume;
        private Font sf0;
        private Font sfb;

        public event MyKeyPressEventHandler MyKeyPress;

        public PianoPanel()
        {
            base.BorderStyle = BorderStyle.None;
            this.BackColor = Color.White;
            this.Width = 0x94c;
            this.Height = 0x5f;
            this.Volume = 0x7f;
            this.isMoveMode = false;
            this.Last = -1;
            this.InitKetboard();
        }

        /// <summary>
        /// A white key is placed at X and moves X right by one white width. A black key is centred
        /// on the current X, which is the right edge of the white key before it. Black keys are
        /// added to Controls in this loop and white keys only in the second loop. WinForms stacks
        /// earlier-added controls on top, so the shorter black keys cover the whites.
        /// </summary>
        private void InitKetboard()
        {
            this.sfb = new Font("CHWJP3B", 12f, FontStyle.Bold);
            this.sf0 = new Font("CHWJP3B", 10f, FontStyle.Regular);
            int dY = 0;
            int X = 7;
            int n = 0;
            this.Key = new Label[0x55];
            for (int a = 0; a < this.Key.Length; a++)
            {
                this.Key[a] = new Label();
                this.Key[a].Name = a.ToString();
                this.Key[a].TextAlign = ContentAlignment.BottomCenter;
                this.Key[a].Font = this.sf0;
                this.Key[a].MouseDown += new MouseEventHandler(this.MDown);
                this.Key[a].MouseUp += new MouseEventHandler(this.MUp);
                this.Key[a].MouseEnter += new EventHandler(this.MEnter);
                this.Key[a].MouseLeave += new EventHandler(this.MLeave);
                this.Key[a].MouseMove += new MouseEventHandler(this.MMove);
                this.Key[a].BorderStyle = BorderStyle.FixedSingle;
                if (MusicFunction.isWhiteKey(a))
                {
                    this.Key[a].Width = 0x1c;
                    this.Key[a].Height = 90;
                    this.Key[a].Location = new Point(X - 1, dY);
                    // White keys are labelled 1 to 7 in turn by how many white keys came before;
                    // the eighth white key gets 1 again.
                    this.Key[a].Text = ((n % 7) + 1).ToString();
                    this.Key[a].BackColor = Color.White;
                    X += 0x1c;
                    n++;
                }
                else
                {
                    this.Key[a].Width = 0x10;
                    this.Key[a].Height = 0x3a;
                    this.Key[a].Location = new Point(X - (this.Key[a].Width / 2), dY);
                    this.Key[a].BackColor = Color.Black;
                    base.Controls.Add(this.Key[a]);
                }
                // Text colour marks groups of 12 label indexes: dark blue below 24, blue below 36,
                // black and bold below 48, red below 60, dark red from 60 up.
                if (a < 0x18)
                {
                    this.Key[a].ForeColor = Color.FromArgb(0, 0, 100);
                    continue;
                }
                if (a < 0x24)
                {
                    this.Key[a].ForeColor = Color.Blue;
                    continue;
                }
                if (a < 0x30)
                {
                    this.Key[a].ForeColor = Color.Black;
                    this.Key[a].Font = this.sfb;
                    continue;
                }
                if (a < 60)
                {
                    this.Key[a].ForeColor = Color.Red;
                    continue;
                }
                this.Key[a].ForeColor = Color.FromArgb(100, 0, 0);
            }
            for (int i = 0; i < this.Key.Length; i++)
            {
                if (MusicFunction.isWhiteKey(i))
                {
                    base.Controls.Add(this.Key[i]);
                }
            }
        }

        private void MDown(object sender, MouseEventArgs e)
        {
            int s = int.Parse(((Label) sender).Name);
            // 0x18 is 24, the same offset as StartSoundIndex, turning the label index into a sound
            // number.
            s += 0x18;
            if (e.Button == MouseButtons.Left)
            {
                // Closing the previous note first leaves only one note sounding from this panel.
                if (this.Last != -1)
                {
                    c_MIDI.Music.CloseSound(0, this.Last);
                }
                c_MIDI.Music.PlaySound(0, s, this.Volume);
                this.Last = s;
                if (MusicFunction.isWhiteKey(s))
                {
                    ((Label) sender).BackColor = Color.Orange;
                }
                else
                {
                    ((Label) sender).BackColor = Color.SlateBlue;
                }
                // Subscribers receive the sound number, not the label index.
                if (this.MyKeyPress != null)
                {
                    this.MyKeyPress(s);
                }
            }
        }

        private void MEnter(object sender, EventArgs e)
        {
            int s = int.Parse(((Label) sender).Name);
            s += 0x18;
            if (this.isMoveMode)
            {
                if (this.Last != -1)
                {
                    c_MIDI.Music.CloseSound(0, this.Last);
                }
                c_MIDI.Music.PlaySound(0, s, this.Volume);
                this.Last = s;
            }
            // The hover tint is applied in both modes; MLeave or MUp restores the plain colour.
            if (MusicFunction.isWhiteKey(s))
            {
                ((Label) sender).BackColor = Color.LightSlateGray;
            }
            else
            {
                ((Label) sender).BackColor = Color.DarkSlateGray;
            }
        }

        private void MLeave(object sender, EventArgs e)
        {
            // Restores the base colour only; the note keeps sounding until another key closes it
            // through Last.
            int s = int.Parse(((Label) sender).Name);
            if (MusicFunction.isWhiteKey(s))
            {
                ((Label) sender).BackColor = Color.White;
            }
            else
            {
                ((Label) sender).BackColor = Color.Black;
            }
        }

        private void MMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Release only restores the colour; no sound is closed here.
        /// </summary>
        private void MUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                int s = int.Parse(((Label) sender).Name);
                if (MusicFunction.isWhiteKey(s))
                {
                    ((Label) sender).BackColor = Color.White;
                }
                else
                {
                    ((Label) sender).BackColor = Color.Black;
                }
            }
        }

        /// <summary>
        /// Handler signature for MyKeyPress; KeyIndex is the sound number, which is the label index
        /// plus 24.
        /// </summary>
        public delegate void MyKeyPressEventHandler(int KeyIndex);
    }
}
