// 替身 (stand-in): the MIDI output device.
// The real c_MIDI.Music sends note-on, note-off and program-change messages to the
// computer's MIDI synthesiser (Windows winmm midiOut*). This machine has no MIDI output,
// so this class builds the same 3-byte messages and, instead of sounding them, prints each
// one to the console ("MIDI 90 3C 7F  on ch0 tone60 vol127") and keeps it in Music.Sent,
// so a run or a test can see which notes were played.
using System;
using System.Collections.Generic;

namespace c_MIDI
{
    public static class Music
    {
        // 已发送的消息 (one line per message, oldest first).
        public static List<string> Sent = new List<string>();

        // 发出音符.
        public static void PlaySound(int channel, int tone, int volume)
        {
            Send(0x90 | channel, tone, volume, "on ch" + channel + " tone" + tone + " vol" + volume);
        }

        // 停止音符.
        public static void CloseSound(int channel, int tone)
        {
            Send(0x80 | channel, tone, 0, "off ch" + channel + " tone" + tone);
        }

        // 设置音色.
        public static void SetTimbre(int channel, int program)
        {
            Send(0xC0 | channel, program, 0, "timbre ch" + channel + " prog" + program);
        }

        static void Send(int status, int d1, int d2, string text)
        {
            string m = (status & 0xFF).ToString("X2") + " " + (d1 & 0x7F).ToString("X2") + " " + (d2 & 0x7F).ToString("X2") + "  " + text;
            Sent.Add(m);
            Console.WriteLine("MIDI " + m);
        }
    }
}
