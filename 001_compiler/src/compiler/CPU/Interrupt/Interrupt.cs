/*
 * Records interrupt entries per chip as newline-separated text lines whose first field is the
 * address. Reset sizes the per-chip storage and leaves the chip index at -1, so SetChipIndex must
 * be called before Add, isUsed, GetSet or the stack counters, which all index by it. Each chip
 * also accumulates a total stack count through AddStackNumber.
 */
using System;

namespace n_Interrupt
{
    public static class Interrupt
    {
        public static Int32 StartAddrOfBaseCode;//中断服务程序基本代码存储的起始地址
        
        private static string[] IntSet=null;//：芯片索引,中断2 函数2<已排序>
        private static int[] TatolStackNumber=null;
        private static int ChipIndex;

        public static void Reset( int ChipNumber)
        {
            ChipIndex=-1;
            IntSet=new string[ChipNumber];
            TatolStackNumber=new int[ChipNumber];//各芯片的中断嵌套的全局栈的总大小
            StartAddrOfBaseCode=0;

            for(int i=0;i<ChipNumber;i++)
            {
                IntSet[i]=null;
                TatolStackNumber[i]=0;
            }
        }

        public static void SetChipIndex(int Index)
        {
            ChipIndex=Index;
        }

        //添加一个中断: 地址 函数索引 词索引
        public static void Add(string Line)
        {
            IntSet[ChipIndex]+=Line+"\n";
        }

        public static bool isUsed(int Addr)
        {
            if(IntSet[ChipIndex]==null)
            {
                return false;
            }
            string[] fIntSet=IntSet[ChipIndex].TrimEnd('\n').Split('\n');
            for(int i=0;i<fIntSet.Length;i++)
            {
                // The trailing space keeps address 1 from matching a line for 12.
                if(fIntSet[i].StartsWith(Addr+" "))
                {
                    return true;
                }
            }
            return false;
        }

        public static string Show()
        {
            // String.Join prints a chip with no entries as an empty section.
            return String.Join("\n--------\n",IntSet);
        }

        public static string[] GetSet()
        {
            // Null when the chip has no interrupts.
            if(IntSet[ChipIndex]==null)
            {
                return null;
            }
            string[] fIntSet=IntSet[ChipIndex].TrimEnd('\n').Split('\n');
            // Selection sort by address, ascending: addresses 8,4,6 become 4,8,6 after the first
            // pass and 4,6,8 after the second. Parsing assumes each line starts with an integer.
            for(int i=0;i<fIntSet.Length-1;i++)
            {
                int fMinAddr=Int32.Parse(fIntSet[i].Split(' ')[0]);
                for(int j=i+1;j<fIntSet.Length;j++)
                {
                    int fNewAddr=Int32.Parse(fIntSet[j].Split(' ')[0]);
                    if(fNewAddr<fMinAddr)
                    {
                        string fTemp=fIntSet[j];
                        fIntSet[j]=fIntSet[i];
                        fIntSet[i]=fTemp;
                        fMinAddr=fNewAddr;
                    }
                }
            }
            return fIntSet;
        }

        public static void AddStackNumber(int Number)
        {
            TatolStackNumber[ChipIndex]+=Number;
        }

        public static int GetStackNumber()
        {
            return TatolStackNumber[ChipIndex];
        }
    }
}
