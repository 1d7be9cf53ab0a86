/*
 * Drives the music editor through piano key labels, mouse events on the MusicPanel, buttons and
 * input controls. It then checks the voice's TNodeSet, the MIDI messages recorded in Music.Sent,
 * saved files and MusicPanel.Error. Protected OnXxx handlers are invoked by reflection, so no real
 * input is needed. Scores are written to temp text files and opened by path. The static
 * TNodeSet.SelectedTNode leads to the voice that piano keys add notes to. The static constructor
 * sets up OS, SG and a font before any form is made.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using c_MIDI;
using n_MusicForm;
using n_MusicPanel;
using n_Node;
using n_TNodeSet;
using Xunit;

// The music editor driven as a user drives it: piano keys, clicks on the score, the tool bar.
public class MusicFormTests
{
    /// <summary>
    /// A title line and two voice lines. Playback shows the first voice sounding tones 60 and 62 on
    /// channel 0 at volume 100, and the second voice sounding tone 48 on channel 1 at volume 90.
    /// </summary>
    const string Score = "歌\n254,0,1,253,68,127,100,126,0,188,4,60,4,62,4,\n254,0,1,253,68,127,90,126,0,48,8,\n";

    static MusicFormTests()
    {
        TestHost.ProgramBase();
        n_OS.OS.Init();
        n_SG.SG.Init();
        n_SG.SG.MString.AddNewFont("宋体", true);
    }

    static MusicForm Open(string text)
    {
        string path = null;
        // A null text opens the form with no file.
        if (text != null)
        {
            path = Path.Combine(Path.GetTempPath(), "music_" + Guid.NewGuid() + ".txt");
            File.WriteAllText(path, text);
        }
        MusicForm f = new MusicForm(path, true);
        f.Show();
        // DoEvents handles the messages that Show queued before the test raises any events.
        Application.DoEvents();
        return f;
    }

    static T Find<T>(Form f, string name) where T : Control
    {
        // Searches nested controls and takes the first match; it throws if there is none.
        return (T)f.Controls.Find(name, true)[0];
    }

    static void Raise(Control c, string on, EventArgs e)
    {
        typeof(Control).GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
    }

    static void Key(Form f, int index)
    {
        // Key labels are named by their index. In these tests index 36 adds tone 60, 38 adds 62,
        // 40 adds 64 and 43 adds 67.
        Raise(Find<Label>(f, index.ToString()), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
    }

    static MusicPanel Panel(Form f)
    {
        return f.Controls.OfType<MusicPanel>().First();
    }

    // A left click on a note of the score (the first click of a session only hides the help image).
    static void ClickNote(Form f, TNode n)
    {
        MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, n.X + 3, n.Y + 20, 0);
        // The MouseMove comes before Down and Up so the panel sees the pointer over the note
        // first.
        Raise(Panel(f), "OnMouseMove", e);
        Raise(Panel(f), "OnMouseDown", e);
        Raise(Panel(f), "OnMouseUp", e);
    }

    static void Click(Form f, string button)
    {
        Find<Button>(f, button).PerformClick();
    }

    [Fact]
    public void PianoKeyAddsNoteThatTheScoreDraws()
    {
        MusicForm f = Open(null);
        // Sent is a shared static list, so it is cleared so that only this test's messages are
        // checked.
        Music.Sent.Clear();
        Key(f, 36);
        Key(f, 38);
        TNodeSet ts = TNodeSet.SelectedTNode.owner;
        Assert.Equal(2, ts.TNodeListLength);
        Assert.Equal(new[] { 60, 62 }, ts.TNodeList.Take(2).Select(n => n.Tone));
        Assert.True(ts.TNodeList[1].X > ts.TNodeList[0].X);
        // 90 3C 7F is a MIDI note-on for channel 0, key 0x3C (60), velocity 0x7F (127), followed
        // by its decoded text.
        Assert.Contains("90 3C 7F  on ch0 tone60 vol127", Music.Sent);
        using (var b = new System.Drawing.Bitmap(Panel(f).Width, Panel(f).Height))
        {
            Panel(f).DrawToBitmap(b, new System.Drawing.Rectangle(0, 0, b.Width, b.Height));
            TNode n = ts.TNodeList[0];
            // Any pixel with red below 100 inside the note's box counts as ink.
            bool ink = false;
            for (int x = n.X; x < n.X + n.Width; x++)
                for (int y = n.Y; y < n.Y + n.Height; y++)
                    ink |= b.GetPixel(x, y).R < 100;
            Assert.True(ink);
        }
        f.Close();
    }

    [Fact]
    public void NoteIsSelectedChangedAndDeleted()
    {
        MusicForm f = Open(Score);
        Key(f, 40);
        TNodeSet ts = TNodeSet.SelectedTNode.owner;
        TNode second = ts.TNodeList[1];
        // The first click only hides the help image, and the second selects the note.
        ClickNote(f, second);
        ClickNote(f, second);
        Assert.Same(second, TNodeSet.SelectedTNode);
        Assert.Equal("4", Find<ComboBox>(f, "comboBoxTime").Text);

        // Each control writes through to the selected note, as the three asserts show.
        Find<ComboBox>(f, "comboBoxTime").Text = "64";
        Find<CheckBox>(f, "checkBoxTie").Checked = true;
        Find<NumericUpDown>(f, "numericTone").Value = 67;
        Assert.Equal(64, second.Time);
        Assert.True(second.LianYin);
        Assert.Equal(67, second.Tone);

        Click(f, "buttonDelete");
        Assert.Equal(3, ts.TNodeListLength);
        Assert.Equal(new[] { 60, 62, 64 }, ts.TNodeList.Take(3).Select(n => n.Tone));
        // After the delete, the selection moves to the note now at index 1.
        Assert.Same(ts.TNodeList[1], TNodeSet.SelectedTNode);
        f.Close();
    }

    [Fact]
    public void PlaybackPlaysBothVoicesAndHoldsTiedNotes()
    {
        MusicForm f = Open(Score);
        Music.Sent.Clear();
        Click(f, "buttonPlay");
        Stopwatch w = Stopwatch.StartNew();
        // Pumps messages until tone 62 is switched off, giving up after 10 seconds.
        while (!Music.Sent.Any(m => m.EndsWith("off ch0 tone62")) && w.ElapsedMilliseconds < 10000)
        {
            Application.DoEvents();
        }
        // Drops everything up to the double space, keeping only the decoded text of each message.
        string[] notes = Music.Sent.Select(m => m.Substring(m.IndexOf("  ") + 2)).ToArray();
        Assert.Equal(new[] { "on ch0 tone60 vol100", "off ch0 tone60", "on ch0 tone62 vol100", "off ch0 tone62" },
            notes.Where(m => m.Contains("ch0")));
        Assert.Equal(new[] { "on ch1 tone48 vol90", "off ch1 tone48" }, notes.Where(m => m.Contains("ch1")));
        f.Close();
    }

    [Fact]
    public void SavedScoreOpensAsTheSameScore()
    {
        MusicForm f = Open(Score);
        // The form's title holds the file path after " - ".
        string path = f.Text.Substring(f.Text.IndexOf(" - ") + 3);
        Find<RadioButton>(f, "radioButtonSecond").Checked = true;
        Key(f, 43);
        Click(f, "buttonSave");
        f.Close();
        string saved = File.ReadAllText(path);
        // The third line is the second voice, which ends with its 48,8 note and then the new
        // key-43 note, tone 67 with time 32.
        Assert.EndsWith("48,8,67,32,", saved.Split('\n')[2]);

        f = new MusicForm(path, true);
        f.Show();
        Click(f, "buttonSave");
        // Saving the reopened file writes exactly the same text back.
        Assert.Equal(saved, File.ReadAllText(path));
        f.Close();
    }

    // A score of more than 500 notes opens whole and takes more notes from the piano.
    [Fact]
    public void LongScoreOpensAndTakesMoreNotes()
    {
        // 600 notes already loaded plus one from a piano key must give 601.
        MusicForm f = Open("歌\n254,0,1,253,68,127,100,126,0," + string.Concat(Enumerable.Repeat("60,4,", 600)) + "\n\n");
        Key(f, 40);
        Assert.Equal(601, TNodeSet.SelectedTNode.owner.TNodeListLength);
        f.Close();
    }

    [Fact]
    public void BadNoteValueShowsTheErrorBar()
    {
        MusicForm f = Open(Score);
        Key(f, 36);
        Find<ComboBox>(f, "comboBoxTime").Text = "5";
        // A time of 5 is rejected: the error text is set and the note keeps its time of 32.
        Assert.Equal("不支持的时值: 5", MusicPanel.Error);
        Assert.Equal(32, TNodeSet.SelectedTNode.Time);
        f.Close();

        // A loaded note with time 5 sets the same error when the panel repaints.
        f = Open("歌\n254,0,15,253,68,127,100,126,0,60,5,\n\n");
        Panel(f).Refresh();
        Assert.Equal("不支持的时值: 5", MusicPanel.Error);
        f.Close();
    }

    [Fact]
    public void WheelZoomsOrScrollsAsTheRadioButtonsSay()
    {
        MusicForm f = new MusicForm(null, false);
        f.Show();
        MouseEventArgs e = new MouseEventArgs(MouseButtons.None, 0, 100, 100, 120);
        float y = Panel(f).CamMidY;
        Raise(Panel(f), "OnMouseWheel", e);
        // In the default mode a wheel delta of 120 scrolls CamMidY by 120; with radioButtonScale
        // checked the same wheel sets CamScale to 1.5.
        Assert.Equal(y - 120, Panel(f).CamMidY);
        f.radioButtonScale.Checked = true;
        Raise(Panel(f), "OnMouseWheel", e);
        Assert.Equal(1.5f, Panel(f).CamScale);
        f.Dispose();
    }

    [Fact]
    public void RunEditsTheIdeValue()
    {
        MusicForm f = new MusicForm(null, false);
        Action<Action> whenShown = act =>
        {
            EventHandler h = null;
            // The handler removes itself on the first show and queues the action, so it runs
            // inside Run's modal loop once the form is visible.
            h = (s, e) => { if (f.Visible) { f.VisibleChanged -= h; f.BeginInvoke(act); } };
            f.VisibleChanged += h;
        };
        whenShown(() => Click(f, "buttonOK"));
        string[] empty = f.Run("").Split('\n');
        // An empty input comes back as three lines: a default title, a voice line ending in
        // "126,0,", and an empty last piece.
        Assert.Equal(3, empty.Length);
        Assert.Equal("我的音乐", empty[0]);
        Assert.EndsWith("126,0,", empty[1]);

        whenShown(() => { Key(f, 38); Click(f, "buttonOK"); });
        // Key 38 appends tone 62 with time 32 to the first voice, and the text returned has no
        // trailing newline.
        Assert.Equal("歌\n254,0,1,253,68,127,100,126,0,188,4,60,4,62,4,62,32,\n254,0,1,253,68,127,90,126,0,48,8,",
            f.Run(Score));

        whenShown(() => f.Close());
        // Closing without OK makes Run return null.
        Assert.Null(f.Run(Score));
        f.Dispose();
    }

    [Fact]
    public void VolumeSettingIsKeptForTheNextStart()
    {
        string ser = n_OS.OS.SystemRoot + "Resource/MusicBox/系统数据.ser";
        // The settings file is deleted before and after, so the test starts from defaults and
        // leaves nothing behind.
        File.Delete(ser);
        MusicForm f = Open(null);
        Find<NumericUpDown>(f, "numericVolume1").Value = 55;
        f.Close();
        f = Open(null);
        Assert.Equal(55, Find<NumericUpDown>(f, "numericVolume1").Value);
        f.Close();
        File.Delete(ser);
    }
}
