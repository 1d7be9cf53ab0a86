/*
 * Drives MCS-51 address assignment one chip at a time, translating functions callee-first: a
 * function reaches SuperASM only after every function it calls directly has been allocated.
 * Interrupt and task functions go first, each preceded by its unallocated callees. The end of the
 * VBase static space after them becomes Interrupt.StartAddrOfBaseCode. Remaining functions are
 * retried in passes until a pass allocates nothing, and any leftover is reported as recursion. In
 * non-reentrant mode, the AddressList bitmap is refilled before each function from statics, the
 * function's callees and already-translated interrupts.
 */
using System;
using System.Text;

using n_FunctionCodeList;
using n_VarList;
using n_CodeData;
using n_WordList;
using n_AddressList;
using n_SuperASM;
using n_VarType;
using n_VdataList;
using n_FunctionList;
using n_OS;
using n_Config;
using n_CallList;
using n_ET;

namespace n_Malloc
{
    public static partial class MallocMcs51
    {

        //#已超出 前向引用声明 表示一个变量已经确定不会超出当前编译的函数子集
        //如 仅有一个中断的编译子集，那么访问该中断的静态变量都可以声明为已超出
        //且更重要的是，如果一个静态变量被声明为了已超出，那么函数表的ReadTable,WriteTable都将忽略该变量
        //这对于优化静态局部变量来说产生了关键性的影响，静态局部变量的使用有利于产生良好的代码
        // 如果不使用这种方法来处理局部变量，所有的局部变量都会是栈变量
        // 此外，这种方式相比于一贯做法，将所有局部变量都内嵌到函数内部，有着更好的系统架构
        //
        //#未知 表示一个变量未知其是否超出当前编译的函数集的影响   
        //对于未知的变量，如果他当前已被声明为未知，那么不需要修改
        // 如果它被声明为了已超出，那么就需要重新置为 未知
        // 例如 如果该变量是一个公共变量，在编译子集的第一个中断已将其声明为 已超出
        //由于公共变量总是作为静态变量实现的，所以在编译第一个子集之前的变量状态都是 未知
        //那么当第一个子集的编译结束后，公共变量被声明为 已超出 ，而当编译下一个子集时，就需要将其置为未知，
        //如果不置为未知，就是错误的优化 错误的代码
        public static string[] ApplyAddress()
        {
            AddressList.Reset();//名存实亡，不用再分配空间，只是重置
            VarList.ResetAllVar();
            CodeData.Reset(Config.ChipNumber);

            string[] Result_Chip = new string[Config.ChipNumber];

            for (int i = 0; i < Result_Chip.Length; i++)
            {
                Config.SetChipIndex(i);
                Result_Chip[i] = ApplyOnceAddress(i);
            }

            return Result_Chip;
        }

        //函数使用情况原则：
        //1 非重入编译 使用子函数优先的搜索方式
        //   a 每个未分配完成的中断函数，首先判断其是否存在未分配完成的子函数，如果存在，则首先分配子函数
        //   b 扫描编译器产生的符号表，找到第一个作为中断函数的函数，并分配子函数的空间


        //2 重入编译 使用顺序扫描(子函数优先的思想) 或 扫描表(符号表，函数表 扫描) 的方式
        // 静态变量的已超出对重入编译非常适合，顺序扫描方式还可能产生严重的优化，本来这个函数是使用了
        // 栈变量，但是设定为满足中断的子函数可分配空间之后，该函数变成了完全静态，无任何栈变量的函数


        // 静态变量的已超出 可防止 UnitIndex 与 interrupt.c文件中定义宏的冲突
        private static bool[] isMalloc;
        /// <summary>
        /// Set to true by each MallocFunction call that actually translates a function. Each loop
        /// sets it to false and repeats while a pass translated at least one function.
        /// </summary>
        private static bool NotComplete;
		/// <summary>
		/// Space-separated indices of interrupt and task functions already translated for this
		/// chip, for example "3 7 ". It is reset to "" per chip.
		/// </summary>
		private static string MalocedIntFunction;

        /// <summary>
        /// The order matters. Statics are placed first, then Result is replaced, then interrupts
        /// and tasks are translated, then everything else. The VBase boundary recorded in between
        /// depends on only interrupt code having run.
        /// </summary>
        private static string ApplyOnceAddress(int ChipIndex)
        {
            //只分配静态变量空间
            Malloc.ApplyStaticAddress(ChipIndex);


            Malloc.Result = new StringBuilder("");
            string[] Function_Array = Malloc.GetFunctionArray(ChipIndex);
            MalocedIntFunction = "";


            // Rebuilt per chip and indexed like FunctionList. It is the only record of which
            // functions are done.
            isMalloc = new bool[FunctionList.length];

            for (int i = 0; i < isMalloc.Length; i++)
            {
                //接口函数是预留空间给外部语句(汇编)调用的函数
				if (FunctionList.Get(i).InterType == "interface" && n_Config.Config.GetCPU() == "PC80X86")
				{
				    // On PC80X86, interface functions count as already allocated. They are never
				    // translated by this driver, and callers do not wait on them.
				    isMalloc[i] = true;
				}
				else
				{
				    isMalloc[i] = false;
				}
            }

            for (int i = 0; i < Function_Array.Length; i++)
            {
                //在分配完普通函数(非中断函数，也非带入口函数)的空间后
                //地址空间可能存在一些空洞，这些空洞需要分配给那两种函数
                //假定一个芯片仅有一种中断函数，那么他的地址不会识读的指针，数组，字符， 小变量 的中间
                //        所以对8位机来说，是不存在对齐空洞的，那么分配也不会带来额外的空间
                //如果将第一个中断分配到了所有静态变量的前面，情况变复杂了，复杂在非PC机器
                // 对非PC机器来说，是用栈倒推存储空间
                // 所以分配在第一个变量前，与分配在其他位置前，在空间计算方面有根本区别
                // 特别是对于寄生栈，它返回的是最低值，这个值可能不是最大栈空间
                // 而对于顺序栈，如果分配在第一个变量前，那么计算最大栈空间必须吧第一个变量空间计算进去
                // 而复杂化的最主要原因在于，中断函数是不确定其是否会中断自身的
                // 如果中断函数是使用try 语句强制化的执行空间，那么中断函数还是可以排在前面，
                // 但是如果需要兼容中断可能使用static语句引起的中断自身的话
                // 这种排序方式就不可行了

                //兼容所有的排序方式(非PC)， 必须采用编译一个，确定一个的方式进行

                //首先按照中断向量表的顺序进行中断编译，中断的调用树向前追踪 ，追踪到第一个非中断函数
                //对于一个中断函数，如果其子函数已经编译完成，那么要编译它自身
                //如果其子函数没有编译完成，那么应当先编译未完成的子函数
                if (FunctionList.Get(i).InterType != "interrupt"
                && FunctionList.Get(i).InterType != "task")
                {
                    continue;
                }

	            // A null entry means the function belongs to another chip.
	            if (Function_Array[i] == null)
	            {
		            continue;
	            }
				//可以优化分配，一旦发现中断调用图中某一类函数都已全部分配，那么可以安全的结束分配算法

				string subf = n_CallList.CallList.GetSubFunction(i);

                // GetSubFunction gives the direct callees as space-separated indices. After
                // trimming, "" means the function calls nothing.
                subf = subf.Trim(' ');

                if (subf != "")
                {
                    string[] lines = subf.Split(' ');
                    // Repeats because MallocFunction refuses a callee whose own callees are not
                    // yet done. Example: an interrupt calls A and B, and A calls B. Pass 1 refuses
                    // A and translates B. Pass 2 translates A. Pass 3 translates nothing, so the
                    // loop ends.
                    do
                    {
                        NotComplete = false;

                        for (int j = 0; j < lines.Length; j++)
                        {
                            int f = int.Parse(lines[j]);

                            if (isMalloc[f] == false)
                            {
                                //优先分配当前没有分配的子函数，NotComplete
                                // 准备清除栈，那么其子函数的所有已分配的内存都被释放
                                MallocFunction(Function_Array, f, ChipIndex);
                                
                            }
                        }
                    } while (NotComplete == true);//只要发现有子函数没有分配则循环
                }

                // Returns without translating if any direct callee is still unallocated.
                MallocFunction(Function_Array, i, ChipIndex);

				// Recording the index makes later non-reentrant allocations re-mark this
				// interrupt's addresses through ResetFunction.
				MalocedIntFunction += i + " "; 

			}
            
            int baseIndex = VdataList.GetIndex(VarType.VBase);
            // Set to one past the highest VBase static address reached by the interrupt phase. For
            // example, a maximum of 47 gives 48.
            n_Interrupt.Interrupt.StartAddrOfBaseCode = AddressList.StaticMaxAddr[baseIndex] + 1;
		

            //分配 用户在代码中声明的非中断函数
            //为配合内部函数，编译器也会主动申请一部分函数，这部分函数的优化不由编译器负担
            //由于用户函数能访问系统函数，所以系统函数的代码的优化程度将决定所有代码的优化程度上限
            do
            {

                NotComplete = false;

                // Each pass tries every remaining function of this chip. A function becomes
                // translatable once all its direct callees were translated in an earlier pass, or
                // earlier in the same pass.
                for (int i = 0; i < Function_Array.Length; i++)
                {
                    if (isMalloc[i] == false && Function_Array[i] != null)
                    {
                        //优先分配当前没有分配的子函数
                        MallocFunction(Function_Array, i, ChipIndex);
                    }
                }

            } while (NotComplete == true);

            // When the loop stops, any function that still has code but is unallocated waits on a
            // callee that never completed. It is reported as recursion at location 0.
            for (int i = 0; i < FunctionList.length; i++)
            {
                if (isMalloc[i] == false && Function_Array[i] != null)
                {
                    ET.WriteParseError(0, "函数中存在递归调用----函数名: " + FunctionList.Get(i).FunctionName);
                }
            }


            return Malloc.Result.ToString();
        }



        /// <summary>
        /// Returns silently, with no state change, if any direct callee is unallocated. Otherwise
        /// it resets the address state, runs SuperASM on the function's code, marks it allocated
        /// and sets NotComplete so the caller's loop runs again.
        /// </summary>
        private static void MallocFunction(string[] Function, int FuncIndex, int ChipIndex)
        {
            //如果该函数有子函数，且子函数未分配完，则禁止分配该函数
            //反之，可以进行空间分配
            string subf = n_CallList.CallList.GetSubFunction(FuncIndex);

            subf = subf.Trim(' ');

            if (subf != "")
            {
                string[] lines = subf.Split(' ');
                for (int i = 0; i < lines.Length; i++)
                {
                    int f = int.Parse(lines[i]);

                    if (isMalloc[f] == false)
                    {
                        return;
                    }
                }
            }
           

            // Cleared before the refill below, so only the slots set by ResetStaticVar and
            // ResetFunction are true when SuperASM starts.
            AddressList.Clear();//名存实亡，不用再分配空间，只是重置



            //在对一个函数分配地址之前，只清空栈即可，但是不能清空中断的空间
            //恢复中断地址空间和栈空间的大小，且释放静态分配的空间
            //先释放函数的子函数申请的内存，否则可能存在栈空间扩大的可能
            //由于是顺序编译法，那么会踩出子函数申请的栈空间
            //但是，如果使用了子函数优先的方式，子函数以外，其他函数绝对不会破坏其他函数的栈空间
            //所以，扫描表扫描的方式可以绕过栈空间的重置
            //对于重入编译 子函数优先法
            if (n_Config.Config.isReentrant() == false)
            {

                //重置已使用的静态变量空间，这里返回的是Static中chipnumer块内存的指针
                ResetStaticVar(ChipIndex);
                //而下面的reset已经是运行时的东西，是每个芯片都有的堆栈

                //relesase 当前函数的所有子函数的栈空间 
                //而不是一次性清空整个栈空间(函数分配的原则保证了不会操作非子函数的函数的栈空间)
                ResetSubFunction(FuncIndex);

				// Every interrupt already translated on this chip has its used addresses marked
				// too, including when the current function is not called by it.
				if (MalocedIntFunction != "")
				{
					// The trailing space is trimmed first, because splitting "3 7 " untrimmed
					// would give an empty last token that int.Parse rejects.
					string[] ff = MalocedIntFunction.TrimEnd(' ').Split(' ');

					for (int i=0;i<ff.Length;i++)
					{						
						int f = int.Parse(ff[i]);
						ResetFunction(f);
					}
				} 
			}
            else //重入代码
            {
                //是子函数优先方式分配的内存，所以不存在子函数已经编译，而空间不能清空的-
                //但是对于顺序编译，其很可能在优化之后成为非重入的方式了
                //如果确实是重入方式，则将中断地址设为0
                int b = VdataList.GetIndex(VarType.VBase);
                // Reentrant mode skips the bitmap refill and only sets the VBase start address to
                // 0.
                VdataList.Get(b).StartAddress = 0;
            }


            SuperASM.Run(FuncIndex, Function[FuncIndex]);

            // Marked after SuperASM.Run, so a function is counted as done only once its code has
            // been emitted into Malloc.Result.
            isMalloc[FuncIndex] = true;

            NotComplete = true;

        }



        // #注1 
        // 逆向查找表法是完全符合重入代码的形式的
        // 因为不论是否重入，内存空间分配时都是由子函数优先的方式分配的
        // 所以不会存在恢复真实地址空间的问题
        // 在重入代码成立的情况下，分配读取表中所有涉及的地址空间即可完成一个函数的空间分配，减小了非重入代码的子函数地址空间比较复杂度




        // #注2 在非重入代码的分配过程中
        // 应最小化内存空间的二次读写
        // 将分配读取表的时间摊薄，可以考虑使用逆向查找表法
        // 优点是，因为采用扫描法，所以是有机会将所有该分配的地址空间全部一次性分配的，提高效率
        // 缺点是，由于走的是函数表分配中断-内存的方式，减少了地址代码生成的机会

        //遍历全局变量表
        static private void ResetStaticVar(int ChipIndex)
        {
            // Sets to true every byte slot of this chip's static variables that are not IsOut and
            // whose store type has AutoAllot. Slots are relative to the store type's StartAddress.
            for (int i = 0; i < VarList.length; i++)
            {
                if (VarList.Get(i).ActiveType != "static")
                    continue;

                if (VarList.Get(i).IsOut == true)
                    continue;

                if (VarList.Get(i).ChipIndex != ChipIndex)
                {
                    continue;
                }


                string type = VarList.Get(i).Type;
                string storetype = VarType.GetStoreType(type);
                int index = VdataList.GetIndex(storetype);

                if (index == -1)
                {
                    ET.WriteParseError(VarList.Get(i).Location,
               "重置静态变量地址时发现未定义的虚拟数据类型:" + storetype);
                    continue;
                }

                if (VdataList.Get(index).AutoAllot == false)
                    continue;
                int size = VarType.GetSize(type);
                // int.Parse expects the plain numeric address that ApplyStaticAddress writes.
                int start = int.Parse(VarList.GetAddr(i));
                int base_start = VdataList.Get(index).StartAddress;
                int base_end = VdataList.Get(index).EndAddress;
                // k runs from size down to 1, covering offsets start-base_start to
                // start-base_start+size-1. For example, start 48, base 32 and size 2 set slots 16
                // and 17.
                for (int k = size; k != 0; k--)
                {
                    AddressList.Address[index][start - base_start + k - 1] = true;
                    //完整方式
                }
            }
        }



        //除去该函数以外的调用图的部分已经分配完成，因为其函数调用的局部性
        //不需要对整个栈进行清除工作
        // 扫描读取表之前，必须扫描寄存器指针表(除了PC机器，其他机器确实存在指针的情况)和间接指针表
        //恢复该函数的所有子函数的栈空间
        //这里，实际上，只需要恢复自身的栈空间
        //但是如果恢复自身的栈空间，还需要查表，确定某些地址是否被使用过
        //所以这里，使用了子函数优先的方式，先恢复子函数的栈空间
        static private void ResetFunction(int FuncIndex)
        {
            //从低端开始，每个芯片都有一个

            //#注
            //清空函数的一个循环中做两个判断
            //但是将循环拼接为一个判断同样的不现实
            //因为这样需要进行大量的其他判断，效果反倒不好
            //除非循环次数很少，是瓶颈所在
            //可以使用序列方式，将函数的使用情况序列化，就可以简化这里，减少判断，减少指针使用

            for (int i = 0; i < VdataList.length; i++)
            {
                // For store type i, holds the absolute addresses used by function FuncIndex as
                // space-separated numbers. "" after trimming means none were used.
                string rf = AddressList.UsedAddressList[i][FuncIndex];
                rf = rf.Trim(' ');

                if (rf == "")
                {
                    continue;
                }
                string[] rfs = rf.Split(' ');

                for (int j = 0; j < rfs.Length; j++)
                {
                    int index = int.Parse(rfs[j]);

                    // Turns an absolute address into a bitmap offset. For example, 40 with
                    // StartAddress 32 gives slot 8.
                    index = index - VdataList.Get(i).StartAddress;//重设地址

                    AddressList.Address[i][index] = true;
                }
            }
        }

    }
}
