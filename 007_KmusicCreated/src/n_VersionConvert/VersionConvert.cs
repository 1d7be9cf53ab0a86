/*
 * Converts a score given as command codes, in decimal or 0x hex, into comma-separated tone,
 * duration and 253 metre values under a fixed title line. Get resets the static ToneList and
 * ToneNumber, DecodeArray groups the codes into Node commands by argument count, and Convert walks
 * those commands to build the text.
 */
using System;

namespace n_VersionConvert
{
	public static class VersionConvert
	{
		private static Node[] ToneList;
		private static int ToneNumber;
        
        public static string Get(string m)
        {
            ToneList = new Node[500];
            ToneNumber = 0;
            DecodeArray(m);
            return "我的音乐\n" + Convert();
        }
		static void DecodeArray(string m)
		{
			// Empty input leaves ToneNumber at 0, so Get returns only the title line.
			if(m == "")
				return;
			// Newlines and tabs become spaces, so entries split across lines still parse after
			// each one is trimmed.
			string[] Str = m.Replace('\n',' ').Replace('\t',' ').Trim(' ').Trim(',').Split(',');
			
			int Length = Str.Length;
			int[] Value = new int[Length];
			for(int i=0;i<Str.Length;i++)
			{
				Str[i] = Str[i].Trim(' ');
				if(Str[i].StartsWith("0x"))
				{
					Value[i] = Int32.Parse(Str[i].Remove(0,2), System.Globalization.NumberStyles.HexNumber);
				}
				else
				{
					Value[i] = Int32.Parse(Str[i]);
				}
			}
			ToneNumber=0;
			ToneList = new Node[Length];
			for(int i=0;i<Length;)
			{
				Int32 value0 = Value[i];
				Node t;
				// Argument values are consumed with their command and never tested as codes;
				// unknown codes are skipped one value at a time.
				switch(value0)
				{
					// 无参数的指令.
					case Node.t_结束乐谱0:
					case Node.t_结束乐谱1:
					case Node.t_延音:
					case Node.t_连音开始:
					case Node.t_连音结束:
						i = i+1;
						t = new Node(value0);
						ToneList[ToneNumber] = t;
						ToneNumber++;
						break;
					// 带一个参数的指令.
					case Node.t_发出音符:
					case Node.t_延时时值:
					case Node.t_设置音色:
					case Node.t_设置时值单位:
					case Node.t_设置移调偏移:
					case Node.t_设置音量:
						t = new Node(value0);
						t.Value1 = Value[i+1];
						i = i+2;
						ToneList[ToneNumber] = t;
						ToneNumber++;
						break;
					// 带两个参数的指令.
					case Node.t_设置音节时值:
						t = new Node(value0);
						t.Value1 = Value[i+1];
						t.Value2 = Value[i+2];
						i = i+3;
						ToneList[ToneNumber] = t;
						ToneNumber++;
						break;
					default:
						i = i+1;
						break;
				}
			}
		}

		class Node
		{
			public const int t_结束乐谱1		= 0xFF;
			public const int t_结束乐谱0		= 0x00;
			public const int t_发出音符		= 0xFE;
			public const int t_延音			= 0xFD;
			public const int t_延时时值		= 0xFC;
			public const int t_设置音色		= 0xFB;
			public const int t_设置时值单位	= 0xFA;
			public const int t_设置移调偏移	= 0xF9;
			public const int t_设置音节时值	= 0xF8;
			public const int t_设置音量		= 0xF6;
			public const int t_连音开始		= 0xF5;
			public const int t_连音结束		= 0xF4;

			public int Type;
			public int Value1;
			public int Value2;

			public Node(int t)
			{
				Type = t;
			}
		}

		private static string Convert()
		{
            int time_0 = 25, level_0 = 127;
            string m = "";
            // A sustain command sets nStandBy to 253, and the next delay first repeats the last
            // note's tone to form a fresh tone,time pair. Example: note 5, delay 32, sustain,
            // delay 16 produces "5,32,5,16,".
            int nStandBy = -1;
            int nTmpStore = 0;

            for (int i = 0; i < ToneNumber; i++)
            {
                int _set_type = ToneList[i].Type;
                switch (_set_type)
                {
                    // “结束乐谱音符” v1, v0.
                    case Node.t_结束乐谱0:
                    case Node.t_结束乐谱1:
                        // Either end code stops conversion and drops any later commands.
                        return m;
                        // “发出音符”.
                    case Node.t_发出音符:
                        m += ToneList[i].Value1 + ",";
                        nTmpStore = ToneList[i].Value1;
                        break;
                        // “设置音量”.
                    case Node.t_设置音量:
                        level_0 = ToneList[i].Value1;
                        break;
                        // “设置时值单位”.
                    case Node.t_设置时值单位:
                        time_0 = ToneList[i].Value1;
                        break;
                        // “延时时值”.
                    case Node.t_延时时值:
                        if (nStandBy == 253) //延音
                        {
                            m += nTmpStore + ",";
                            nStandBy = -1;
                        }
                        m += ToneList[i].Value1 + ",";
                        break;
                    //重置延音.
                    case Node.t_延音:
                        nStandBy = 253;
                        break;
                    //设置音节时值.
                    case Node.t_设置音节时值:
                        // Written as tag 253 with Value1 + Value2 × 16, the packing TNodeSet.Open
                        // splits into PiN and Fen; for example, 4 and 4 give 68.
                        m += "253," + (ToneList[i].Value1 + ToneList[i].Value2 * 16) + ",";
                        break;
				    //无效的指令.
				    case Node.t_设置音色:
					case Node.t_连音开始:
					case Node.t_连音结束:
					case Node.t_设置移调偏移:
						break;
                }
            }
            return m;
        }
	}
}
