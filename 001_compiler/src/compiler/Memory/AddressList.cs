/*
 * Allocates and frees variable addresses in the virtual data areas listed by VdataList, using one
 * bool per address cell. Reset builds the tables and must follow the registration of areas and
 * functions, since it sizes arrays by VdataList.length and FunctionList.length; only areas marked
 * AutoAllot get a bitmap, and the allocator returns -1 for the rest. ApplyVarAddress does a
 * first-fit search and returns an absolute address, while RemoveVar converts a variable's stored
 * address back to cells and frees them. Number keeps the high-water mark per area.
 */
using System;

using n_FunctionList;
using n_ET;
using n_VarType;
using n_VarList;
using n_VdataList;

namespace n_AddressList
{
    public static class AddressList
    {
        public static bool[][] Address;//对于连续的地址的，直接用bool[][]数组表示会比较浪费

        public static int[] Number;//每个区域已经分配的内存空间大小

        //读入下列用于检查栈空间推测中程序最大需求
        public static int[] StaticMaxAddr;

        public static int[][] MaxUsedAddressList;
        public static string[][] UsedAddressList;

        public static void Reset()
        {
            Address=new bool[VdataList.length][];
            Number=new int[VdataList.length];

            StaticMaxAddr=new int[VdataList.length];

            MaxUsedAddressList=new int[VdataList.length][];
            UsedAddressList=new string[VdataList.length][];
            for(int i=0;i<Address.Length;i++)
            {
                if(VdataList.Get(i).AutoAllot)
                {
                    Number[i]=0;
                    // Starts one below the area start, so any real address passed to
                    // RefreshMaxStaticUsedAddress raises it.
                    StaticMaxAddr[i]=VdataList.Get(i).StartAddress-1;
                    Address[i]=new bool[VdataList.Get(i).EndAddress-VdataList.Get(i).StartAddress+1];
                }
                // Each area gets one slot per registered function, set to -1 here and to "" in
                // UsedAddressList below.
                MaxUsedAddressList[i]=new int[FunctionList.length];
                for(int j=0;j<MaxUsedAddressList[i].Length;j++)
                {
                    MaxUsedAddressList[i][j]=-1;
                }

                UsedAddressList[i]=new string[FunctionList.length];
                for(int j=0;j<UsedAddressList[i].Length;j++)
                {
                    UsedAddressList[i][j]="";
                }
            }
        }

        public static void Clear()
        {
            // Frees every cell but leaves Number and StaticMaxAddr as they were, so those keep
            // their highs across Clears.
            for(int i=0;i<Address.Length;i++)
            {
                if(VdataList.Get(i).AutoAllot)
                {
                    for(int j=0;j<Address[i].Length;j++)
                    {
                        Address[i][j]=false;
                    }
                }
            }
        }

        public static int ApplyVarAddress(string Type)//返回一个空闲变量的虚拟存储单元的地址
        {
            string fType=VarType.GetStoreType(Type);
            int fIndex=VdataList.GetIndex(fType);
            if(fIndex==-1)
            {
                ET.WriteParseError(0,"在申请变量存储空间时发现未定义的虚拟数据类型:"+fType);
                return -1;
            }
            if(!VdataList.Get(fIndex).AutoAllot)
            {
                return -1;
            }
            int fNum=VarType.GetSize(Type);
            // Worked case: area start 100, cells 0 and 1 taken, size 2 requested: i=0 and i=1 hit
            // a taken cell, i=2 finds cells 2 and 3 free, marks them, sets Number to 4 and returns
            // 102.
            for(int i=0;i<Address[fIndex].Length;i++)
            {
                bool fFind=true;
                for(int j=0;j<fNum;j++)
                {
                    // Reaching the end of the bitmap means no later start can fit either, so the
                    // search stops here with an error.
                    if(i+j>=Address[fIndex].Length)
                    {
                        ET.WriteLineError(0,0,"此类型存储区的分配空间已经不足: "+fType);
                        return -1;
                    }
                    if(Address[fIndex][i+j]==true)
                    {
                        fFind=false;
                    }
                }
                if(fFind==true)
                {
                    for(int j=0;j<fNum;j++)
                    {
                        Address[fIndex][i+j]=true;
                        // Number is one past the highest offset ever taken, not a count of cells
                        // in use.
                        if(i+j>=Number[fIndex])
                        {
                            Number[fIndex]=i+j+1;
                        }
                    }
                    return i+VdataList.Get(fIndex).StartAddress;
                }
            }
            return -1;//没有找到空闲的存储单元
        }

        public static void RemoveVar(int VarIndex)//释放单个变量的存储空间
        {
            if(!VarList.Get(VarIndex).IsExist)
            {
                return;
            }
            if(VarList.Get(VarIndex).IsOut)//当此变量是输出存储器里的变量时，不删除，留给下次使用
            {
                return;
            }
            // Cleared before the remaining checks, so a second RemoveVar on the same variable
            // returns at the first test instead of freeing cells twice.
            VarList.Get(VarIndex).IsExist=false;//因为出现不正常情况，有变量被删除两次的，所以设置这个标志

            string fType=(VarList.Get(VarIndex)).Type;
            string fStoreType=VarType.GetStoreType(fType); 
            int fIndex=VdataList.GetIndex(fStoreType);

            if(fIndex==-1)
            {
                ET.WriteParseError(0,"在释放变量存储空间时发现未定义的虚拟数据类型:"+fStoreType);
                return;
            }
            if(!VdataList.Get(fIndex).AutoAllot)
            {
                return;
            }
            int fNum=VarType.GetSize(fType);

            string fAddr=VarList.GetAddr(VarIndex);

            if(fAddr==null)
            {
                ET.WriteParseError(VarList.Get(VarIndex).Location,"不能删除未分配地址的变量");
                return;
            }
            
            // The stored address is absolute; for "102" in an area starting at 100 with size 2,
            // cells 2 and 3 are freed.
            int fBegin=int.Parse(fAddr);
            if(fBegin==-1)
            {
                ET.ShowError("系统错误: 试图释放未分配地址的变量: "+fStoreType+" "+fType+" "+VarIndex);
                return;
            }
            fBegin-=VdataList.Get(fIndex).StartAddress;
            for(int i=fBegin;i<fBegin+fNum;i++)
            {
                // A cell already free is reported but still cleared, and the loop goes on.
                if(!Address[fIndex][i])
                {
                    ET.ShowError("系统错误: 变量已经被释放: "+fIndex+" "+fBegin);
                }
                Address[fIndex][i]=false;
            }
        }
        
        public static void RefreshMaxStaticUsedAddress(int UnitIndex,int Addr)
        {
            // Keeps the maximum address seen for the slot given by UnitIndex.
            if(StaticMaxAddr[UnitIndex]<Addr)
            {
                StaticMaxAddr[UnitIndex]=Addr;
            }
        }

        public static string Show()
        {
            string fReport="";
            for(int i=0;i<Number.Length;i++)
            {
                fReport+="第 "+i+" 个元件类型分配的地址数目: "+Number[i]+"\n";
            }
            return fReport;
        }
    }
}
