/*
 * Maps a MIDI-style tone to its octave, its numbered-notation digit and a flat flag by using tone
 * modulo 12 as an index into two twelve-entry tables, with tone 0 checked first and treated as a
 * rest. A separate switch maps a time value to a number of cells.
 */
namespace n_MusicFunction
{
    // 音符计算: 音调为 MIDI 音符号 (60 为中音 1), 0 为休止符.
    public static class MusicFunction
    {
        // 一个八度内各半音的简谱数字, 以及是否为降号音 (黑键).
        private static readonly int[] Number = { 1, 2, 2, 3, 3, 4, 5, 5, 6, 6, 7, 7 };
        private static readonly bool[] Flat = { false, true, false, true, false, false, true, false, true, false, true, false };

        // 是否为白键 (按音调或琴键序号, 两者都以 C 开头).
        public static bool isWhiteKey(int n)
        {
            // A negative n gives a negative remainder and so an index outside the table.
            return !Flat[n % 12];
        }

        // 音高的八度, 5 为中音 (60-71), 休止符为 5.
        public static int GetLevel(int tone)
        {
            if (tone == 0)
            {
                return 5;
            }
            // Integer division, so 62 gives 5 and 72 gives 6.
            return tone / 12;
        }

        // 简谱数字, 休止符为 0; 降号音时 flat 不为 0.
        public static int GetSimpleNumer(int tone, ref int flat)
        {
            flat = 0;
            if (tone == 0)
            {
                return 0;
            }
            // Example: tone 61 gives 61 % 12 = 1, Flat[1] is true and Number[1] is 2, so the digit
            // is 2 with flat set to 1.
            if (Flat[tone % 12])
            {
                flat = 1;
            }
            return Number[tone % 12];
        }

        // 时值占用的格数 (音符加附点或延长线).
        public static int NumberOfTime(int time)
        {
            // 128 gives 4, 96 gives 3, the listed values give 2, and any other value, including 0,
            // gives 1.
            switch (time)
            {
                case 128:
                    return 4;
                case 96:
                    return 3;
                case 64:
                case 48:
                case 24:
                case 12:
                case 6:
                case 3:
                    return 2;
            }
            return 1;
        }
    }
}
