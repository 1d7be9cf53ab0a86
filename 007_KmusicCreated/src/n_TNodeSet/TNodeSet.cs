/*
 * Holds one voice's notes in a growable array, together with a static selection shared by all
 * voices. Open parses the comma-separated text that Save produces, and RefreshSize then sets each
 * note's position, size, bar offset and timing-error flag. Draw paints tie curves and then each
 * note. Add and Delete edit around SelectedTNode, whose setter fires d_SelChanged on every
 * assignment. The metre lives in TNode's static PiN and Fen, so this constructor resets it for
 * every set and Open overwrites it.
 */
using System;
using System.Drawing;

namespace n_TNodeSet
{
    // 乐谱节点集合.
    public class TNodeSet
	{
        // 乐谱节点.
        public n_Node.TNode[] TNodeList;
        /// <summary>
        /// Count of live entries; slots at or beyond it are ignored even if they still hold nodes.
        /// </summary>
        public int TNodeListLength;

        // 当前播放的节点.
        public int PlayIndex;

		// 声音.
		public int Volume;

        public delegate void D_SelChanged();
        public static D_SelChanged d_SelChanged = null;

        // 当前选择的节点.
        private static n_Node.TNode v_SelectedTNode;
        /// <summary>
        /// Any assignment, even null or the same node, invokes d_SelChanged, including those made
        /// by the constructor and Clear.
        /// </summary>
        public static n_Node.TNode SelectedTNode
        {
			get {return v_SelectedTNode;}
            set
            {
                v_SelectedTNode = value;
                if(d_SelChanged != null) d_SelChanged();
            }
        }
    
        // 一行上显示的节点数目.
        public int NumberPerLine;

		// 声部序号, 0 为主声部.
		public int Channel;
               
        ////////////////////////////////
        /// 初始化.
        ////////////////////////////////
        public TNodeSet(int i)
        {
            // Starts with 500 slots; Add and AddEnd double the array when it is full.
            TNodeList = new n_Node.TNode[500];
            TNodeListLength = 0;
			Channel    = i;
            SelectedTNode = null;
            NumberPerLine = 7;
            // 设定音符分数默认值四分音符.
            n_Node.TNode.PiN = 4;
            // Because PiN and Fen are static, building any set resets the metre for all sets and
            // discards values an earlier Open loaded.
            n_Node.TNode.Fen = 4;
            // -1 marks no note as playing, since Draw compares each index with this value.
            PlayIndex = -1;
        }

        ////////////////////////////////
        /// 保存数据.
        ////////////////////////////////
		public string Save()
		{
			// The header uses tags: 254 carries DoEqual and TimeTick, 253 packs Fen × 16 + PiN
			// (Fen 4 and PiN 3 give 67), 127 carries the volume, and 126 is followed by 0.
			string ret = "";

			// 返回数据.
            ret += "254," + n_Node.TNode.DoEqual + "," + n_Node.TNode.TimeTick + ",";
            ret += "253," + (n_Node.TNode.Fen * 16 + n_Node.TNode.PiN) + ",";
            ret += "127," + Volume + ",";
			ret += "126," + 0 + ",";

            int Index ;
            for(Index = 0; Index < TNodeListLength; Index++)
            {
                // Each note is written as a tone,time pair, and a tied note adds 128 to its tone
                // so Open can recover it with & 127 and & 128. For example, tied tone 20 with time
                // 32 is written as "148,32,".
                ret += (TNodeList[Index].LianYin ? 128 + TNodeList[Index].Tone : TNodeList[Index].Tone) + "," 
                      + TNodeList[Index].Time + ",";
            }

			return ret;
		}

        ////////////////////////////////
        /// 读取数据.
        ////////////////////////////////
		public void Open(string Text, bool Old)
		{
			// Empty fields are dropped after a trailing comma is trimmed. Clear runs before any
			// parsing, so the set is already empty if a later int.Parse throws.
			string[] Str = Text.TrimEnd(',').Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			Clear();
			for(int i = 0; i < Str.Length; i++)
			{
				Str[i] = Str[i].Trim('\n');
				// Entries with a 0x prefix are rewritten as decimal text, so the second pass
				// parses every entry the same way.
				if(Str[i].StartsWith("0x"))
				{
					Str[i] = int.Parse(Str[i].Remove(0, 2), System.Globalization.NumberStyles.HexNumber).ToString();
				}
			}
			for(int i = 0; i < Str.Length; i++)
			{
				int v = int.Parse(Str[i]);
				// Tags are tested before the note case, and each branch advances i past its
				// arguments. Tag 253 unpacks as PiN = value % 16 and Fen = value / 16, so 67 gives
				// PiN 3 and Fen 4.
				if(v == 254)
				{
					n_Node.TNode.DoEqual = int.Parse(Str[i + 1]);
					n_Node.TNode.TimeTick = int.Parse(Str[i + 2]);
					i += 2;
				}
				else if(v == 253)
				{
					int pf = int.Parse(Str[i + 1]);
					n_Node.TNode.PiN = pf % 16;
					n_Node.TNode.Fen = pf / 16;
					i++;
				}
				else if(v == 127)
				{
					Volume = int.Parse(Str[i + 1]);
					i++;
				}
				else if(v == 126)
				{
					i++;
				}
				else
				{
					int time = int.Parse(Str[i + 1]);
					// When Old is set, nonzero values are lowered by 6 before the tie bit and tone
					// are split out.
					if(Old && v != 0)
						v -= 6;
					// AddEnd appends without touching the selection; positions stay unset until
					// RefreshSize runs.
					AddEnd(v & 127, time, (v & 128) != 0);
					i++;
				}
			}
		}

        ////////////////////////////////
        /// 重新定义大小.
        ////////////////////////////////
		public void RefreshSize()
		{
            // 坐标记录.
            int perImageCenter = 20, perImageLowY = 50 + 50 * Channel;
            // 节拍记录.
            int id = n_Node.TNode.GetPercent(), i = 0, k = 0;
            n_Main.Program.MusicTimeWarning("");
            // i counts ticks into the current bar and k counts finished bars. Every NumberPerLine
            // bars the row drops 120 pixels (PerHeight * 120 / PerHeight) and X returns to 20, and
            // each channel's first row starts 50 pixels below the previous channel's.
            for(int index = 0; index < TNodeListLength; index++)
            {
                TNodeList[index].TimeError = false;
                // The tick offset where the note starts within its bar, which TNode.Draw uses to
                // place bar lines inside long notes.
                TNodeList[index].Cent = i;
                // Width is PerWidth times the value NumberOfTime returns for the duration.
                int w = n_Node.TNode.PerWidth * n_MusicFunction.MusicFunction.NumberOfTime(TNodeList[index].Time);
                i += TNodeList[index].Time;
                // A note that overruns the bar is flagged, its overflow is carried into the next
                // bar, and one extra slot of width is added. Example: with a bar of 128 and i at
                // 96, a 64 makes i 160 and carries 32.
                if(i > id)
                {
                    n_Main.Program.MusicTimeWarning("第"+index+"个音符时值超出了一个小节, 如果需要跨小节演奏同一音符, 请拆分成两个音符, 并设置好第一个音的连音标志"); 
                    TNodeList[index].TimeError = true;
                    i = i - id;
                    w += n_Node.TNode.PerWidth;
                    k++;
                    if(k % NumberPerLine == 0)
                    {
						perImageLowY += n_Node.TNode.PerHeight * 120 / n_Node.TNode.PerHeight;
                        perImageCenter = 20;
                    }
                }
                {
                    TNodeList[index].X = perImageCenter;
                    TNodeList[index].Y = perImageLowY;

                    TNodeList[index].Width = w;
                    TNodeList[index].Height = 50;
                    
                    perImageCenter += w;
                }
                // A note that ends exactly on the bar end closes the bar: i wraps and a one-slot
                // gap is left for the bar line.
                if(i >= id)
                {
                    i = i - id;
                    perImageCenter += n_Node.TNode.PerWidth;
                    k++;
                    if(k % NumberPerLine == 0)
                    {
						perImageLowY += n_Node.TNode.PerHeight * 120 / n_Node.TNode.PerHeight;
                        perImageCenter = 20;
                    }
                }
            }
        }
        
        ////////////////////////////////
        /// 清除.
        ////////////////////////////////
 		public void Clear()
		{
			TNodeListLength = 0;
			SelectedTNode = null;
		}

        ////////////////////////////////
        /// 增加值.
        ////////////////////////////////
		public void Add(int ToneIndex,int Time)
		{
			// Insertion only happens right after the selected node; with no selection, or a
			// selection from another set, nothing is added.
			if(TNodeListLength >= TNodeList.Length)
				Array.Resize(ref TNodeList, TNodeList.Length * 2);
			int i;
			for(i=0;i<TNodeListLength;i++)
				if(TNodeList[i] == SelectedTNode)
				{
					// The length grows first, then entries from the old last index down to i + 1
					// shift right by one. Example: length 3 and i 0 move [2] to [3] and [1] to
					// [2], and the new note goes to [1] and becomes selected.
					TNodeListLength++;
					int j;
					for(j=TNodeListLength-2;j>i;j--)
						TNodeList[j+1] = TNodeList[j];
					TNodeList[i+1] = new n_Node.TNode(this,ToneIndex,Time);
					SelectedTNode = TNodeList[i+1];
					break;
				}
            
		}
		/// 增加，但不显示，读取时用该函数而不用Add.
		public void AddEnd(int ToneIndex, int Time, bool ly)
		{
			if(TNodeListLength >= TNodeList.Length)
				Array.Resize(ref TNodeList, TNodeList.Length * 2);
			TNodeList[TNodeListLength] = new n_Node.TNode(this, ToneIndex, Time);
			TNodeList[TNodeListLength].LianYin = ly;
			TNodeListLength++;
		}


        ////////////////////////////////
        /// 删除值.
        ////////////////////////////////
        public void Delete()
        {
            int i;
			for(i=0;i<TNodeListLength;i++)
				if(TNodeList[i] == SelectedTNode)
				{
					int j;
					for(j=i;j<TNodeListLength-1;j++)
						TNodeList[j] = TNodeList[j+1];
					TNodeListLength--;
					// The selection moves to the note that slid into the removed slot, or clears
					// if the last note was removed.
					if(i >= TNodeListLength)
						SelectedTNode = null;
					else
						SelectedTNode = TNodeList[i];
					break;
				}
        }
        
        ////////////////////////////////
        /// 鼠标消息.
        ////////////////////////////////
 		public n_Node.TNode MouseDown(PointF p)
		{
			// If several nodes report hover, the last one in list order is returned.
			n_Node.TNode ret = null;
			for(int i=0;i<TNodeListLength;i++)
				if(TNodeList[i].MouseDown(p))
					ret = TNodeList[i];
			
			return ret;
		}
		public void MouseUp(PointF p)
		{
			for(int i=0;i<TNodeListLength;i++)
				TNodeList[i].MouseUp(p);
		}
		public void MouseMove(PointF p)
		{
			for(int i=0;i<TNodeListLength;i++)
				TNodeList[i].MouseMove(p);
		}
        
        ////////////////////////////////
        /// 绘制节点.
        ////////////////////////////////
  		public void Draw()
		{
            n_Node.TNode BeginTNode = null;
			// A tie curve runs from the first node in a run of LianYin nodes to the first later
			// node without the flag. The last node's flag is ignored, so any open run closes on
			// it.
			for(int i=0;i<TNodeListLength;i++)
			{
                // 绘制连音.
                if(TNodeList[i].LianYin && i != TNodeListLength-1)
                {
                    if(BeginTNode == null)
                    {
                        BeginTNode = TNodeList[i];
                    }
                }
                else
                {
                    if(BeginTNode != null)
                    {
                        int curX1 = BeginTNode.X + n_Node.TNode.PerWidth / 2;
                        int curY1 = BeginTNode.Y + n_Node.TNode.PerWidth / 2 + 1;
                        int curX2 = TNodeList[i].X + n_Node.TNode.PerWidth / 2;
                        int curY2 = TNodeList[i].Y + n_Node.TNode.PerWidth / 2 + 1;
                        // Control points sit 3 pixels inward and 4 pixels above each end, giving a
                        // shallow arch between the two notes.
                        int curLeftUpX = curX1 + 3;
                        int curLeftUpY = curY1 - 4;
                        int curLeftDownX = curX2 - 3;
                        int curLeftDownY = curY2 - 4;
                        n_SG.SG.g.DrawBezier(Pens.Black, curX1, curY1, curLeftUpX, curLeftUpY, curLeftDownX, curLeftDownY, curX2, curY2);
                        BeginTNode = null;
                    }
                }
                TNodeList[i].Draw(false, i == PlayIndex);
			}
			// The selected node is drawn a second time, after all others, so its highlight stays
			// on top.
			if(SelectedTNode != null)
				SelectedTNode.Draw(true,false);
		}
        
	}
}
