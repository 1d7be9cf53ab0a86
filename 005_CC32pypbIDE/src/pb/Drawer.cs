/*
 * Colors a range of a CTextBox's text by token kind. The whole range is first set to the note
 * color and the box's font. The range is then split into words by Accidence.CutSource, and each
 * word from WordList is recolored according to its TypeIndex. Init must run before DrawArea,
 * because kind 1 reads ColorValueList, which RefreshColor fills from SystemData.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using n_ctext;
using n_WordList;
using n_Accidence;
using n_WordNode;
using n_MainSystemData;

namespace n_Drawer
{
    public static class Drawer
    {
        private static Color[] ColorValueList;

        public static void Init()
        {
            ColorValueList = new Color[7];
            RefreshColor();
        }

        public static void DrawArea(CTextBox ctext, int StartIndex, int EndIndex)//对字符串着色
        {
            int length = EndIndex - StartIndex + 1;
            // EndIndex is inclusive, so EndIndex = StartIndex - 1 gives length 0 and nothing is
            // drawn.
            if (length == 0) return;
            ctext.Select(StartIndex, length);
            ctext.SelectionColor = SystemData.NoteColor;

            ctext.SelectionFont = ctext.Font;

            Accidence.CutSource(ctext.Text.Substring(StartIndex, length));
            WordNode[] list = WordList.GetList();
            int len = WordList.GetLength();
            for (int i = 0; i < len; ++i)
            {
                WordNode node = list[i];
                int Column = node.Column;
                int Line = node.Line;
                int Index = node.Index;
                int WordLength = node.WordLength;
                int TypeIndex = node.TypeIndex;


                // Word indexes are relative to the cut substring, so StartIndex is added back. For
                // example, a word at 4 in a range starting at 120 is selected at 124.
                ctext.SelectionStart = StartIndex + Index;
                ctext.SelectionLength = WordLength;


                switch (TypeIndex)
                {
                    case 3:
                        ctext.SelectionColor = SystemData.OperColor;
                        break;
                    case 1:
                        ctext.SelectionColor = ColorValueList[node.ColorIndex];
                        break;
                    case 2:
                        ctext.SelectionColor = SystemData.IdentColor;
                        break;
                    case 8:
                        ctext.SelectionColor = SystemData.NumberColor;
                        break;
                    case 4:
                        ctext.SelectionColor = SystemData.SplitColor;
                        break;
                    case 6:
                        ctext.SelectionColor = SystemData.CharColor;
                        break;
                    case 5:
                        ctext.SelectionColor = SystemData.StringColor;
                        break;
                    case 9:
                    case 7:
                        ctext.SelectionColor = SystemData.SysInsColor;
                        break;
                    // Kind 0 keeps the note color set for the whole range.
                    case 0:
                        break;
                    default:
                        MessageBox.Show("未知的着色项: " + TypeIndex);
                        break;
                }
            }
            // The caret is left at the last word's start; callers such as SetAreaColor restore it
            // themselves.
            ctext.SelectionLength = 0;

        }

        public static void RefreshColor()
        {
            // Slots 0 to 6 are what node.ColorIndex selects for kind 1 words; calling this again
            // picks up changed SystemData colors.
            ColorValueList[0] = SystemData.MemberValueColor;
            ColorValueList[1] = SystemData.FunctionTypeColor;
            ColorValueList[2] = SystemData.InsetConstColor;
            ColorValueList[3] = SystemData.MemberTypeColor;
            ColorValueList[4] = SystemData.VarTypeColor;
            ColorValueList[5] = SystemData.FlowColor;
            ColorValueList[6] = SystemData.OtherColor;
        }

    }
}
