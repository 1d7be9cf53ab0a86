/*
 * Assigns addresses to one chip's static variables and collects that chip's function code for the
 * back-end drivers. ApplyStaticAddress walks VarList and skips entries that are not static, that
 * have RealRefType "link", or that belong to another chip. A variable with no address gets one
 * from AddressList, and the maximum used static address of its store type is raised. A "@code "
 * initializer gets a ROM address, and its element list is resolved into one CodeData entry.
 * GetFunctionArray returns function code at FunctionList indices, with null for other chips, and
 * SuperASM.Run appends to the shared Result buffer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using n_VarList;
using n_AddressList;
using n_VdataList;
using n_VarType;
using n_FunctionCodeList;
using n_FunctionList;
using n_CallList;
using n_ConstString;
using n_CodeData;
using n_Config;
using n_ET;
using n_WordList;
using n_SuperASM;

//静态变量定义后在常量子集中，扫描效率很高
//但是在变量子集中，扫描效率不高
//但是考虑到该项作为AVR铁电编译器的实施
//暂不作为优化重点

namespace n_Malloc
{
    //////////////////
    // 空间分配思路：
    // (1) 先分配固定空间 例如寄存器组1 和 位内部
    //     这种内存仅能按顺序分配，不存在空洞
    // (2) 再分配静态内存
    //     这种内存分配可以与栈结合起来优化，Uno翻译器就是这么做的。但是分配指令太复杂了，这种方式却没有被广泛的利用。
    //     改进办法是，静态变量仅按照顺序编排空间，这种方式的实现可以有效的减小指令数量。不仅内存分配可以减小指令数量，
    //     静态变量的读取写入，指针自增都可以减小一条指令。对于8x51嵌入式(静态变量较多的系统)来说，好处很多。
    //     最后，静态变量完全可以与指令操作精简到一起构成新的指令，变成动态链接(在函数调用中，将所有哦格式为 load A x 的动作替换
    //     为load A x的动作)。
    // (3) 再分配栈内存
    //     节省内存。栈内存可以根据动态扫描调用图的方式来显著增加可用内存
    //     一种方式是将一个中断的所有栈桢区域构成一个较大中断栈，函数中的栈内存引用计算时考虑到中断的情况
    //     对于重入型函数的调用，每进入一次函数，函数指针就偏移基地址值，内存完全不会交叠，这种方式在
    //     FPGA方面有用，但是在8x51方面没有用途。大量的寄存器操作还不如使用内存。
    //     这种方式比较重要。
    //     
    //////////////////


    public static class Malloc
    {
        /// <summary>
        /// Shared output buffer. The chip drivers put a new StringBuilder here before translating
        /// each chip, and SuperASM.Run appends one text line per emitted instruction. It stays null
        /// until a driver sets it.
        /// </summary>
        public static StringBuilder Result;

        public static void ApplyStaticAddress(int ChipIndex)
        {
            for (int i = 0; i < VarList.length; i++)
            {
                if (VarList.Get(i).ActiveType != "static")
                    continue;
                //连接类型的需要单作处理，因为他们的分配部分连接类型不同
                if (VarList.Get(i).RealRefType == "link")
                {
                    continue;
                }


                if (VarList.Get(i).ChipIndex != ChipIndex)
                {
                    continue;
                }


                string addr = VarList.GetAddr(i);//返回静态量的值

                if (addr == null)//动态分配静态量(Vbase,Vlocal,Vconst)
                {
                    //获得分配的地址
                    int a = AddressList.ApplyVarAddress(VarList.Get(i).Type); //记录到地址表中
                    // The address is stored on the variable before the store type is checked, so a
                    // variable whose store type is unknown still keeps its address. Only the
                    // maximum-address update is skipped for it.
                    VarList.Get(i).Address = a.ToString();//记录到变量表中

                    //记录分配的最大静态使用地址
                    string storetype = VarType.GetStoreType(VarList.Get(i).Type);
                    int index = VdataList.GetIndex(storetype);
                    if (index == -1)
                    {
                        ET.WriteParseError(VarList.Get(i).Location,
                            "分配静态变量地址时发现未定义的虚拟数据类型:" + storetype);
                        continue;
                    }
                    int size = VarType.GetSize(VarList.Get(i).Type);
                    // Records the last byte the variable occupies. For example, a=10 and size=4
                    // raise the maximum to 13.
                    AddressList.RefreshMaxStaticUsedAddress(index, a + size - 1);

                    //在写入表的过程中，存在一个变量对应多个地址的问题
                    //使用起始地址地首先加载，直接比较加载，加载的时候多个地址加载即可
                }
                else if (addr.StartsWith("@code "))//静态映射 地址加载,需要增加同时存储整个数组的内容
                {
                    string type = VarList.Get(i).Type;
                    int location = VarList.Get(i).Location;
                    // Array constants are accepted only in ROM storage. Anything else is reported
                    // and skipped before any address is taken.
                    if (VarType.StoreTypeisVcode(type) == false)
                    {
                        ET.WriteParseError(location,
                        "数组常量只能放在ROM存储区中: " + VarType.GetStoreType(type));
                        continue;
                    }



                    int a = AddressList.ApplyVarAddress(type);
                    VarList.Get(i).Address = a.ToString();

                    string cpu = Config.GetCPU();

                    // The element type is the last space-separated word of the type string. For
                    // example, a type ending in " uint8" gives "uint8".
                    string datatype = type.Remove(0, type.LastIndexOf(' ') + 1);

                    //不能将参数转移到常量里
                    //                    \"1,2,3#b,4,5,6#a\"
                    string varss = addr.Split(' ')[1];

                    int size = VarType.GetSize(type);
                    //特例：在ATmega的Flash存储器中，最小单位是16位的字
                    //如果存储器中是8位数，且数组长度是奇数，最后补0
                    //系统中，存储器只支持整型，而ASM表中 存储器 = 16位
                    if (cpu.StartsWith("MEGA"))
                    {
                        // The padding check uses the whole array's byte size. For example, five
                        // uint8 elements give size 5, which is odd, so ",0" is appended and six
                        // bytes fill three 16-bit flash words.
                        if (size % 2 != 0
                            && (datatype == "uint8" || datatype == "int8"
                            || datatype == "bool" || datatype == "bit"))

                        {
                            varss += ",0";//增加一个0 对齐到 uint16
                                          //为补充的 0 分配地址
                            string type2 = VarType.CreatVdataType(VarType.VCode, "int8");
                            // Reserves a ROM address for the padding element, so the next
                            // allocation starts after it.
                            int a2 = AddressList.ApplyVarAddress(type2);
                            //不需要设置名字表
                        }
                    }

                    string[] mixaddr = varss.Split(',');

                    varss = "";

                    for (int j = 0; j < mixaddr.Length; j++)
                    {
                        string address = null;
                        //可能是起始地址，也有可能是静态变量的引用
                        if (mixaddr[j].StartsWith("#"))
                        {
                            //可能是静态量引用 #
                            string varname = mixaddr[j].Remove(0, 1);
                            int index = VarList.GetStaticIndex(varname);
                            if (index == -1)
                            {
                                ET.WriteParseError(location,
                                    "扫描数组常量时遇到未定义的静态变量: " + varname);
                                continue;
                            }
                            address = VarList.Get(index).Address;


                            // The element is written out as its original "#name" text.
                            address = mixaddr[j];
                        }
                        else
                        {
                            //当作一个常量处理
                            address = ConstExpression.GetRealValue(mixaddr[j], datatype);

                        }


                        // GetRealValue returns null when the text does not fit datatype. The error
                        // is reported and "0" is written instead, so the list keeps its length.
                        if (address == null)
                        {
                            ET.WriteParseError(location, "常量超出范围: " + mixaddr[j]);

                            address = "0";
                        }
                        varss += address;
                        // Commas go between elements only, never after the last one.
                        if (j != mixaddr.Length - 1)
                        {
                            varss += ',';
                        }
                    }




                    // Adds one CodeData line per array: the element type, then the resolved list.
                    // For example: "uint8 1,2,3,0".
                    CodeData.Add(datatype + ' ' + varss);

                    //地址字符串为 @code uint8 什么什么 什么 的形式
                }
            }
        }

        /// <summary>
        /// The array length equals FunctionList.length, so index i here is function i. Functions
        /// with ChipIndex -1 are shared and get their code on every chip.
        /// </summary>
        public static string[] GetFunctionArray(int ChipIndex)
        {
            string[] Function_Array = new string[FunctionList.length];
            for (int i = 0; i < FunctionList.length; i++)
            {
                if (FunctionList.Get(i).ChipIndex == ChipIndex
                    || FunctionList.Get(i).ChipIndex == -1)
                {
                    Function_Array[i] = FunctionCodeList.GetCode(i);
                }
                else
                {
                    Function_Array[i] = null;
                }
            }
            return Function_Array;
        }


    }
}
