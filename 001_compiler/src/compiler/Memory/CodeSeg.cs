/*
 * Collects generated code text per chip in separate StringBuilders. Reset creates one buffer per
 * chip and sets the chip index to -1, so SetChipIndex must be called before Add or GetSeg, which
 * both use the current chip. Reset also clears isChanged but leaves TotalByteNumber as it was.
 */
using System;

namespace n_CodeData
{
    public static class CodeData
    {
        private static System.Text.StringBuilder[] CodeDataSet;
        private static int ChipIndex;

        public static int TotalByteNumber = 0;
        
        public static bool isChanged;//在代码优化完成时，需要扫描检查这个标志，已经修改过代码的进行重新的底层代码化
                                    //或者设置isUsed的Node才需要扫描
        public static void Reset( int ChipNumber)
        {
            CodeDataSet=new System.Text.StringBuilder[ChipNumber];
            for(int i=0;i<CodeDataSet.Length;i++)
            {
                CodeDataSet[i]=new System.Text.StringBuilder("");
            }

            ChipIndex=-1;

            isChanged=false;
        }

        public static void SetChipIndex(int Index)
        {
            ChipIndex=Index;
        }

        public static string GetSeg()
        {
            return CodeDataSet[ChipIndex].ToString();
        }

        public static void Add(string Data)
        {
            // Each piece becomes its own line.
            CodeDataSet[ChipIndex].Append(Data+"\n");
        }
        
        public static string Show()
        {
            string fInfo="";
            for(int i=0;i<CodeDataSet.Length;i++)
            {
                // Chips are printed in index order, each followed by a dashed divider.
                fInfo+=CodeDataSet[i]+"\n---------------------------------------------\n";
            }
            return fInfo;
        }
    }
}
