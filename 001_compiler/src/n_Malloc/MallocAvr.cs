/*
 * Drives AVR address assignment across all chips. AddressList, VarList and CodeData are reset
 * once. A first pass then assigns static addresses for every chip, and a second pass translates
 * each chip's functions through SuperASM, collecting one output string per chip. A function is
 * translated only if it is used, is an interrupt, or is the start function. Each translated
 * function starts from a cleared AddressList with the VBase start address set to 0.
 */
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

namespace n_Malloc
{
    public static class MallocAvr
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
            // CodeData gets one slot per chip before any ROM constant is added by
            // ApplyStaticAddress.
            CodeData.Reset(Config.ChipNumber);

            // Index i of the returned array holds the assembler text for chip i.
            string[] Result_Chip = new string[Config.ChipNumber];

            //第一部分，为所有的芯片分配静态变量地址
            for (int i = 0; i < Config.ChipNumber; i++)
            {
                // The Config chip index is set to match the ChipIndex argument before each call,
                // in both passes.
                Config.SetChipIndex(i);
                Malloc.ApplyStaticAddress(i);
            }

            //第二部分 执行SuperASM转换
            for (int i = 0; i < Config.ChipNumber; i++)
            {
                Config.SetChipIndex(i);
                SwitchOnceChipCode(i);
                // SwitchOnceChipCode replaces Malloc.Result with a new buffer, so it must be read
                // right after each chip, before the next chip overwrites it.
                Result_Chip[i] = Malloc.Result.ToString();
            }

            return Result_Chip;
        }

        /// <summary>
        /// Walks the function array in FunctionList order. Null entries (other chips) and unused
        /// non-interrupt functions other than the start function produce no output.
        /// </summary>
        private static void SwitchOnceChipCode(int ChipIndex)
        {
            Malloc.Result = new StringBuilder("");

            string[] Function_Array = Malloc.GetFunctionArray(ChipIndex);

            for (int i = 0; i < Function_Array.Length; i++)
            {
                if (Function_Array[i] != null)
                {
                    if (FunctionList.Get(i).isUsed == false
                        && FunctionList.Get(i).InterType != "interrupt"
                        && (i != n_Config.Config.GetStartFunction()))
                    {
                        //未被使用的函数将被忽略
                        //系统中断I0_Init,Main 不属于被调用关系，但是是默认需要编译的
                        //但是其他中断未被调用也不需要编译
                    }
                    else
                    {
                        // This state is reset per function, so each function's temporaries are
                        // placed from a clean AddressList with VBase starting at 0. No space is
                        // carried over from the function before.
                        AddressList.Clear();//名存实亡，不用再分配空间，只是重置
                        VdataList.Get(VdataList.GetIndex(VarType.VBase)).StartAddress = 0;
                        SuperASM.Run(i, Function_Array[i]);
                    }

                }
            }
        }

    }
}
