/*
 * Score editor window with a toolbar, a score panel that draws two voices, and a piano keyboard.
 * Edits flow two ways. When the selected note changes, TNodeSet calls SelChanged, which copies the
 * note into the controls while Syncing is set. Control edits go back into the note or the TNode
 * statics through ChangeNode and SettingChanged, each ending in RefreshScore. Playback is a timer
 * that steps both voices one 1/128 unit per tick. In standalone mode the window works on files
 * itself; otherwise Run shows it as a blocking editor that hides on OK or Cancel.
 */
namespace n_MusicForm
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using c_MIDI;
    using n_MusicPanel;
    using n_MusicSystemData;
    using n_Node;
    using n_OS;
    using n_PianoPanel;
    using n_TNodeSet;

    // 乐谱编辑器主窗口. 乐谱文本为三行: 标题, 主旋律, 伴奏.
    public class MusicForm : Form
    {
        /// <summary>
        /// Shown as the title when the first line of an opened text is empty.
        /// </summary>
        private const string DefaultTitle = "我的音乐";

        public RadioButton radioButtonScale;
        private RadioButton radioButtonMove;
        private RadioButton radioButtonMain;
        private RadioButton radioButtonSecond;
        private ComboBox comboBoxTime;
        private CheckBox checkBoxTie;
        private NumericUpDown numericTone;
        private NumericUpDown numericDoEqual;
        private NumericUpDown numericTimeTick;
        private NumericUpDown numericPiN;
        private ComboBox comboBoxFen;
        private NumericUpDown numericVolume0;
        private NumericUpDown numericVolume1;
        private TextBox textBoxTitle;
        private FlowLayoutPanel toolPanel;
        private Panel pianoHost;
        private Timer timerPlay;

        private MusicPanel musicPanel;
        private PianoPanel pianoPanel;
        /// <summary>
        /// Index 0 is the main melody and index 1 the accompaniment; the same index is the voice
        /// number passed to Music.
        /// </summary>
        private TNodeSet[] Sets;

        /// <summary>
        /// True when the window works on files by itself; false when it is an editor driven through
        /// Run.
        /// </summary>
        private bool Standalone;
        /// <summary>
        /// Null for a score that has no file yet, in which case Save asks for a path.
        /// </summary>
        private string FilePath;
        /// <summary>
        /// Set by the OK button and read by Run once the window is hidden.
        /// </summary>
        private bool isOK;
        // 正在把选中音符显示到控件上, 此时不修改音符.
        private bool Syncing;
        // 播放时每个声部当前音符剩余的节拍数, 及是否已播放完.
        private int[] PlayLeft;
        private bool[] PlayEnd;

        public MusicForm(string filePath, bool standalone)
        {
            // Settings are loaded from the saved file when it exists; otherwise the two volumes
            // get defaults. The timbres are applied before any note can play.
            n_Main.Program.f = this;
            this.Standalone = standalone;
            SystemData.Init();
            if (File.Exists(OS.SystemRoot + "Resource" + OS.PATH_S + "MusicBox" + OS.PATH_S + "系统数据.ser"))
            {
                SystemData.Load();
            }
            else
            {
                SystemData.MainVolume = 127;
                SystemData.SecondVolume = 80;
            }
            Music.SetTimbre(0, SystemData.Timbre[0]);
            Music.SetTimbre(1, SystemData.Timbre[1]);

            // The voices must exist before InitControls, which passes them to the MusicPanel. The
            // selection callback is hooked only after the controls it fills have been built.
            this.Sets = new TNodeSet[] { new TNodeSet(0), new TNodeSet(1) };
            this.PlayLeft = new int[2];
            this.PlayEnd = new bool[2];
            this.InitControls();
            TNodeSet.d_SelChanged = this.SelChanged;

            if (filePath != null)
            {
                this.OpenText(VIO.OpenTextFile(filePath), false);
                this.FilePath = filePath;
            }
            else
            {
                this.OpenText("", false);
            }
            this.ShowFileName();
        }

        private void InitControls()
        {
            this.ClientSize = new Size(1000, 660);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.toolPanel = new FlowLayoutPanel();
            this.toolPanel.Dock = DockStyle.Top;
            this.toolPanel.AutoSize = true;

            // FilePath is cleared after OpenText, so the new score is saved through the dialog.
            this.AddButton("新建", delegate { this.OpenText("", false); this.FilePath = null; this.ShowFileName(); });
            this.AddButton("打开", this.OpenClick);
            this.AddButton("导入旧版", this.OpenOldClick);
            this.AddButton("保存", this.SaveClick).Name = "buttonSave";
            this.AddButton("播放", delegate { this.StartPlay(); }).Name = "buttonPlay";
            this.AddButton("停止", delegate { this.StopPlay(); });
            this.AddButton("休止符", delegate { this.AddTone(0); });
            this.AddButton("删除", this.DeleteClick).Name = "buttonDelete";
            // OK and Cancel only hide the window, which ends the wait loop in Run.
            if (!this.Standalone)
            {
                this.AddButton("确定", delegate { this.isOK = true; this.Visible = false; }).Name = "buttonOK";
                this.AddButton("取消", delegate { this.isOK = false; this.Visible = false; });
            }
            this.AddLabel("标题");
            this.textBoxTitle = new TextBox();
            this.textBoxTitle.Width = 160;
            this.textBoxTitle.TextChanged += delegate { this.musicPanel.Title = this.textBoxTitle.Text; this.musicPanel.Invalidate(); };
            this.toolPanel.Controls.Add(this.textBoxTitle);
            // A flow break starts a new toolbar row after this control.
            this.toolPanel.SetFlowBreak(this.textBoxTitle, true);

            // 声部选择.
            FlowLayoutPanel voice = this.AddGroup();
            this.radioButtonMain = this.AddRadio(voice, "主旋律");
            this.radioButtonSecond = this.AddRadio(voice, "伴奏");
            this.radioButtonMain.Checked = true;
            this.radioButtonSecond.Name = "radioButtonSecond";

            // 选中音符 (或新音符) 的时值, 连音, 音调.
            this.AddLabel("时值(1/128)");
            this.comboBoxTime = new ComboBox();
            this.comboBoxTime.Name = "comboBoxTime";
            this.comboBoxTime.Width = 60;
            // Durations are in 1/128 units, so 32 is a quarter note and 128 a whole note.
            this.comboBoxTime.Items.AddRange(new object[] { "128", "96", "64", "48", "32", "24", "16", "12", "8", "6", "4", "3", "2", "1" });
            this.comboBoxTime.Text = "32";
            this.comboBoxTime.TextChanged += this.TimeChanged;
            this.toolPanel.Controls.Add(this.comboBoxTime);
            this.checkBoxTie = new CheckBox();
            this.checkBoxTie.Name = "checkBoxTie";
            this.checkBoxTie.Text = "连音";
            this.checkBoxTie.AutoSize = true;
            this.checkBoxTie.CheckedChanged += delegate { this.ChangeNode(); };
            this.toolPanel.Controls.Add(this.checkBoxTie);
            this.numericTone = this.AddNumber("音调", 0, 127, 60);
            this.numericTone.Name = "numericTone";
            this.numericTone.ValueChanged += delegate { this.ChangeNode(); };

            // 滚轮: 缩放乐谱或上下移动乐谱.
            FlowLayoutPanel wheel = this.AddGroup();
            this.radioButtonScale = this.AddRadio(wheel, "滚轮缩放");
            this.radioButtonMove = this.AddRadio(wheel, "滚轮翻页");
            this.radioButtonMove.Checked = true;
            this.toolPanel.SetFlowBreak(wheel, true);

            // 曲速, 调, 拍号, 音量.
            this.numericDoEqual = this.AddNumber("1=(移调)", -127, 127, 0);
            // Milliseconds per 1/128 unit during playback.
            this.numericTimeTick = this.AddNumber("速度(ms)", 0, 10000, 15);
            this.numericPiN = this.AddNumber("拍数", 0, 15, 4);
            this.AddLabel("分音符为一拍");
            this.comboBoxFen = new ComboBox();
            this.comboBoxFen.Name = "comboBoxFen";
            this.comboBoxFen.Width = 50;
            this.comboBoxFen.Items.AddRange(new object[] { "1", "2", "4", "8", "16", "32", "64", "128" });
            this.comboBoxFen.Text = "4";
            this.toolPanel.Controls.Add(this.comboBoxFen);
            this.numericVolume0 = this.AddNumber("主旋音量", 0, 127, 127);
            this.numericVolume1 = this.AddNumber("伴奏音量", 0, 127, 80);
            this.numericVolume1.Name = "numericVolume1";
            // A single handler serves all score-wide settings, and each call copies every control
            // into TNode and the voices at once.
            EventHandler setting = delegate { this.SettingChanged(); };
            this.numericDoEqual.ValueChanged += setting;
            this.numericTimeTick.ValueChanged += setting;
            this.numericPiN.ValueChanged += setting;
            this.comboBoxFen.TextChanged += setting;
            this.numericVolume0.ValueChanged += setting;
            this.numericVolume1.ValueChanged += setting;

            this.musicPanel = new MusicPanel(this.Sets[0], this.Sets[1], this.ClientSize.Width, 480);
            this.pianoPanel = new PianoPanel();
            this.pianoPanel.MyKeyPress += this.AddTone;
            this.pianoHost = new Panel();
            this.pianoHost.Dock = DockStyle.Bottom;
            this.pianoHost.AutoScroll = true;
            // The host is made tall enough for the piano plus a horizontal scroll bar, so the
            // scroll bar does not cover the keys.
            this.pianoHost.Height = this.pianoPanel.Height + SystemInformation.HorizontalScrollBarHeight + 2;
            this.pianoHost.Controls.Add(this.pianoPanel);
            this.Controls.Add(this.musicPanel);
            this.Controls.Add(this.toolPanel);
            this.Controls.Add(this.pianoHost);
            // 乐谱坐标从左上角开始, 琴键显示中音区.
            this.Load += delegate
            {
                // Uses the panel's size at Load time, after docking, to put the camera centre at
                // half the panel's width and height.
                this.musicPanel.CamMidX = this.musicPanel.Width / 2;
                this.musicPanel.CamMidY = this.musicPanel.Height / 2;
                this.pianoHost.AutoScrollPosition = new Point(450, 0);
            };

            this.timerPlay = new Timer();
            // The interval is set from TimeTick each time playback starts.
            this.timerPlay.Tick += this.PlayTick;
        }

        private Button AddButton(string text, EventHandler click)
        {
            Button b = new Button();
            b.Text = text;
            b.AutoSize = true;
            b.Click += click;
            this.toolPanel.Controls.Add(b);
            return b;
        }

        private void AddLabel(string text)
        {
            Label l = new Label();
            l.Text = text;
            l.AutoSize = true;
            l.Margin = new Padding(3, 8, 0, 0);
            this.toolPanel.Controls.Add(l);
        }

        private NumericUpDown AddNumber(string text, int min, int max, int value)
        {
            // The label is added first, so it sits just before its control in the flow.
            this.AddLabel(text);
            NumericUpDown n = new NumericUpDown();
            n.Minimum = min;
            n.Maximum = max;
            n.Value = value;
            n.Width = 55;
            this.toolPanel.Controls.Add(n);
            return n;
        }

        private FlowLayoutPanel AddGroup()
        {
            FlowLayoutPanel p = new FlowLayoutPanel();
            p.AutoSize = true;
            p.BorderStyle = BorderStyle.FixedSingle;
            this.toolPanel.Controls.Add(p);
            return p;
        }

        private RadioButton AddRadio(FlowLayoutPanel p, string text)
        {
            RadioButton r = new RadioButton();
            r.Text = text;
            r.AutoSize = true;
            p.Controls.Add(r);
            return r;
        }

        // IDE 中编辑音乐变量: 返回编辑后的三行文本, 取消时返回 null.
        public string Run(string value)
        {
            // Returns null at once if the window is already showing. Otherwise it pumps messages
            // until OK, Cancel or the close box hides the window. isOK is cleared first, so any
            // hide other than OK counts as cancel, and playback is stopped before the result is
            // read.
            if (this.Visible)
            {
                return null;
            }
            this.OpenText(value, false);
            this.isOK = false;
            this.Visible = true;
            while (this.Visible)
            {
                Application.DoEvents();
            }
            this.StopPlay();
            if (this.isOK)
            {
                return this.GetText();
            }
            return null;
        }

        // 关闭时停止声音并保存设置.
        public void Quit()
        {
            // Settings are written only if something marked them changed, such as a volume edit in
            // SettingChanged.
            this.StopPlay();
            if (SystemData.isChanged)
            {
                SystemData.Save();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (this.Standalone)
            {
                this.Quit();
            }
            else
            {
                // In embedded mode the close is cancelled and the window hidden instead, so Run
                // can show the same instance again and the close counts as cancel.
                e.Cancel = true;
                this.isOK = false;
                this.Visible = false;
            }
            base.OnFormClosing(e);
        }

        // 滚轮翻页.
        public void UpDown(int delta)
        {
            // A positive delta lowers CamMidY. Because the delta is divided by CamScale, the
            // larger the scale, the smaller the change.
            this.musicPanel.CamMidY -= delta / this.musicPanel.CamScale;
        }

        private string GetText()
        {
            // The three lines match what OpenText reads back: title, main voice, accompaniment.
            return this.musicPanel.Title + "\n" + this.Sets[0].Save() + "\n" + this.Sets[1].Save();
        }

        // 读取三行乐谱文本, 空文本为新乐谱.
        private void OpenText(string text, bool old)
        {
            // Stops playback before the notes are replaced, so no sound is left on. Defaults and
            // volumes are set before the voices are opened, and the controls are filled from them
            // afterwards. Whatever Open leaves in these values is therefore what the controls
            // show.
            this.StopPlay();
            // Removing carriage returns lets text with CRLF line ends split cleanly into lines.
            string[] line = text.Replace("\r", "").Split('\n');
            TNode.DoEqual = 0;
            TNode.TimeTick = 15;
            TNode.PiN = 4;
            TNode.Fen = 4;
            this.Sets[0].Volume = SystemData.MainVolume;
            this.Sets[1].Volume = SystemData.SecondVolume;
            // A missing voice line opens as an empty voice.
            this.Sets[0].Open(line.Length > 1 ? line[1] : "", old);
            this.Sets[1].Open(line.Length > 2 ? line[2] : "", old);
            MusicPanel.Error = "";
            // Syncing stops the controls' change handlers from calling SettingChanged while the
            // controls are being filled.
            this.Syncing = true;
            // Split always returns at least one element, so line[0] exists even for empty text.
            this.textBoxTitle.Text = line[0] != "" ? line[0] : DefaultTitle;
            this.numericDoEqual.Value = TNode.DoEqual;
            this.numericTimeTick.Value = TNode.TimeTick;
            this.numericPiN.Value = TNode.PiN;
            this.comboBoxFen.Text = TNode.Fen.ToString();
            this.numericVolume0.Value = this.Sets[0].Volume;
            this.numericVolume1.Value = this.Sets[1].Volume;
            this.Syncing = false;
            this.RefreshScore();
        }

        private void ShowFileName()
        {
            this.Text = "乐谱编辑器 - " + (this.FilePath == null ? "新乐谱" : this.FilePath);
        }

        private void OpenClick(object sender, EventArgs e)
        {
            OpenFileDialog d = new OpenFileDialog();
            d.Filter = "乐谱 (*.txt)|*.txt|所有文件|*.*";
            if (d.ShowDialog() == DialogResult.OK)
            {
                this.OpenText(VIO.OpenTextFile(d.FileName), false);
                this.FilePath = d.FileName;
                this.ShowFileName();
            }
        }

        // 旧版乐谱 (指令字节) 转换后打开, 作为新乐谱.
        private void OpenOldClick(object sender, EventArgs e)
        {
            OpenFileDialog d = new OpenFileDialog();
            if (d.ShowDialog() == DialogResult.OK)
            {
                // The converted score gets no path, so saving asks for a new file rather than
                // overwriting the old one.
                this.OpenText(n_VersionConvert.VersionConvert.Get(VIO.OpenTextFile(d.FileName)), true);
                this.FilePath = null;
                this.ShowFileName();
            }
        }

        private void SaveClick(object sender, EventArgs e)
        {
            // If the dialog is cancelled, FilePath stays null and nothing is saved.
            if (this.FilePath == null)
            {
                SaveFileDialog d = new SaveFileDialog();
                d.Filter = "乐谱 (*.txt)|*.txt|所有文件|*.*";
                if (d.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                this.FilePath = d.FileName;
                this.ShowFileName();
            }
            VIO.SaveTextFile(this.FilePath, this.GetText());
        }

        private TNodeSet CurrentSet()
        {
            return this.radioButtonMain.Checked ? this.Sets[0] : this.Sets[1];
        }

        // 琴键或休止符: 加在选中音符之后, 无选中音符时加在声部末尾.
        private void AddTone(int tone)
        {
            // Tone 0 is a rest, as sent by the rest button. A duration that is not in the list
            // falls back to 32.
            TNodeSet ts = this.CurrentSet();
            int time = this.comboBoxTime.Items.Contains(this.comboBoxTime.Text) ? int.Parse(this.comboBoxTime.Text) : 32;
            // When the voice's note array is full, an error is shown and nothing is added.
            if (ts.TNodeListLength == ts.TNodeList.Length)
            {
                n_Main.Program.MusicError("一个声部最多 " + ts.TNodeList.Length + " 个音符");
            }
            else if (TNodeSet.SelectedTNode != null && TNodeSet.SelectedTNode.owner == ts)
            {
                ts.Add(tone, time);
            }
            else
            {
                // Without a selected note in this voice, the note is appended and then selected,
                // so the next key goes after it.
                ts.AddEnd(tone, time, false);
                TNodeSet.SelectedTNode = ts.TNodeList[ts.TNodeListLength - 1];
            }
            this.RefreshScore();
        }

        private void DeleteClick(object sender, EventArgs e)
        {
            if (TNodeSet.SelectedTNode != null)
            {
                // Deletion goes through the selected note's own voice, whichever voice the radio
                // buttons show.
                TNodeSet.SelectedTNode.owner.Delete();
                this.RefreshScore();
            }
        }

        // 选中音符改变: 显示其声部, 时值, 连音, 音调.
        private void SelChanged()
        {
            TNode n = TNodeSet.SelectedTNode;
            if (n == null)
            {
                return;
            }
            // Syncing stops the control changes below from writing back into the note through
            // ChangeNode and TimeChanged. Both radio buttons are set, so the voice shown follows
            // the note.
            this.Syncing = true;
            this.radioButtonMain.Checked = n.owner == this.Sets[0];
            this.radioButtonSecond.Checked = n.owner == this.Sets[1];
            this.comboBoxTime.Text = n.Time.ToString();
            this.checkBoxTie.Checked = n.LianYin;
            this.numericTone.Value = n.Tone;
            this.Syncing = false;
        }

        private void TimeChanged(object sender, EventArgs e)
        {
            if (this.Syncing)
            {
                return;
            }
            // An unlisted duration is reported, and the note keeps its old duration.
            if (!this.comboBoxTime.Items.Contains(this.comboBoxTime.Text))
            {
                n_Main.Program.MusicError("不支持的时值: " + this.comboBoxTime.Text);
                this.musicPanel.Invalidate();
                return;
            }
            this.ChangeNode();
        }

        // 把控件的值写入选中音符.
        private void ChangeNode()
        {
            TNode n = TNodeSet.SelectedTNode;
            if (this.Syncing || n == null)
            {
                return;
            }
            // Tie and tone are always copied, but the duration only when the text is a listed
            // value.
            if (this.comboBoxTime.Items.Contains(this.comboBoxTime.Text))
            {
                n.Time = int.Parse(this.comboBoxTime.Text);
            }
            n.LianYin = this.checkBoxTie.Checked;
            n.Tone = (int)this.numericTone.Value;
            this.RefreshScore();
        }

        private void SettingChanged()
        {
            if (this.Syncing)
            {
                return;
            }
            // Writes every setting at once, whichever control changed. If the beat text is not a
            // number, TryParse sets Fen to 0.
            TNode.DoEqual = (int)this.numericDoEqual.Value;
            TNode.TimeTick = (int)this.numericTimeTick.Value;
            TNode.PiN = (int)this.numericPiN.Value;
            int.TryParse(this.comboBoxFen.Text, out TNode.Fen);
            this.Sets[0].Volume = (int)this.numericVolume0.Value;
            this.Sets[1].Volume = (int)this.numericVolume1.Value;
            // Volumes go to SystemData only when they differ, and isChanged makes Quit save them.
            if (SystemData.MainVolume != this.Sets[0].Volume || SystemData.SecondVolume != this.Sets[1].Volume)
            {
                SystemData.MainVolume = this.Sets[0].Volume;
                SystemData.SecondVolume = this.Sets[1].Volume;
                SystemData.isChanged = true;
            }
            this.RefreshScore();
        }

        private void RefreshScore()
        {
            // The accompaniment is refreshed first and its warning kept. If the main voice then
            // leaves no warning, the accompaniment's warning is reported; otherwise
            // MusicPanel.Warning keeps the main voice's text.
            MusicPanel.Error = "";
            // 每个声部刷新时都会清除提示, 保留先刷新的声部的提示.
            this.Sets[1].RefreshSize();
            string warning = MusicPanel.Warning;
            this.Sets[0].RefreshSize();
            if (MusicPanel.Warning == "")
            {
                n_Main.Program.MusicTimeWarning(warning);
            }
            this.musicPanel.Invalidate();
        }

        // 播放: 每 TimeTick 毫秒为 1/128 音符, 两个声部同时播放; 连音的下一个同音不再发音.
        private void StartPlay()
        {
            // StopPlay silences any note still sounding and sets each PlayIndex to -1. With
            // PlayLeft at 0, the first tick decrements it to -1 and starts the first note at once.
            // The interval is at least 1 ms because TimeTick may be 0 and a Timer needs a positive
            // interval.
            this.StopPlay();
            for (int v = 0; v < 2; v++)
            {
                this.PlayLeft[v] = 0;
                this.PlayEnd[v] = false;
            }
            this.timerPlay.Interval = Math.Max(1, TNode.TimeTick);
            this.timerPlay.Start();
        }

        private void PlayTick(object sender, EventArgs e)
        {
            for (int v = 0; v < 2; v++)
            {
                TNodeSet ts = this.Sets[v];
                // Each tick is one 1/128 unit per voice: with TimeTick 15, a note of time 32 lasts
                // 32 ticks, about 480 ms. A voice moves to its next note only when its count
                // reaches zero.
                if (this.PlayEnd[v] || --this.PlayLeft[v] > 0)
                {
                    continue;
                }
                TNode last = ts.PlayIndex >= 0 ? ts.TNodeList[ts.PlayIndex] : null;
                ts.PlayIndex++;
                TNode n = ts.PlayIndex < ts.TNodeListLength ? ts.TNodeList[ts.PlayIndex] : null;
                // A tie into a note of the same tone keeps the sound on and only adds the new
                // note's duration, so 60 tied to 60 sounds as one long note.
                if (n != null && last != null && last.LianYin && last.Tone == n.Tone)
                {
                    this.PlayLeft[v] = n.Time;
                    continue;
                }
                if (last != null && last.Tone != 0)
                {
                    // DoEqual is added here just as when the note was started, so the same pitch
                    // is released.
                    Music.CloseSound(v, last.Tone + TNode.DoEqual);
                }
                if (n == null)
                {
                    // A voice that reaches its end is marked done and its PlayIndex reset, while
                    // the other voice keeps playing.
                    ts.PlayIndex = -1;
                    this.PlayEnd[v] = true;
                    continue;
                }
                if (n.Tone != 0)
                {
                    Music.PlaySound(v, n.Tone + TNode.DoEqual, ts.Volume);
                }
                this.PlayLeft[v] = n.Time;
            }
            // The timer stops only when both voices have ended.
            if (this.PlayEnd[0] && this.PlayEnd[1])
            {
                this.timerPlay.Stop();
            }
            this.musicPanel.Invalidate();
        }

        private void StopPlay()
        {
            this.timerPlay.Stop();
            for (int v = 0; v < 2; v++)
            {
                TNodeSet ts = this.Sets[v];
                // The note at PlayIndex is released unless it is a rest, which has no sound to
                // close.
                if (ts.PlayIndex >= 0 && ts.TNodeList[ts.PlayIndex].Tone != 0)
                {
                    Music.CloseSound(v, ts.TNodeList[ts.PlayIndex].Tone + TNode.DoEqual);
                }
                ts.PlayIndex = -1;
            }
            this.musicPanel.Invalidate();
        }
    }
}
