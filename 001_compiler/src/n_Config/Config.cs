/*
 * Static per-compilation target settings shared by the rest of the compiler. AddCPU and
 * AddStartFunction each append a name plus a space to a space-separated list, and a name's
 * position in each list is its chip index. SetChipIndex selects one position, derives the
 * reentrancy and interrupt-protection flags from the CPU name, and passes the index on to VarType,
 * CodeData and Interrupt. GetCPU, GetStartFunction and the path and type helpers then read the
 * entry at ChipIndex. Reset clears all of this, so it must run before the lists are rebuilt for
 * another compilation.
 */
using System;
using n_PyCPUType;
using n_CodeData;
using n_ET;
using n_FunctionList;
using n_FunctionNode;
using n_Interrupt;
using n_OS;
using n_VarList;
using n_VarType;

namespace n_Config
{
    static public class Config
    {
        static public int OptimizeFlag;
        //-------
        static public int ChipNumber;
        static public int ChipIndex;
        /// <summary>
        /// Set only by SetChipIndex and read through isProtectBaseCodeVarAtInt. It is always the
        /// opposite of isReentranted.
        /// </summary>
        static bool ProtectBaseCodeVarAtInt;
        static bool isReentranted;
        static string TargetCPUList;

        public static void Init()
        {
        }
        public static void Reset()
        {
            TargetCPUList = null;
            StartFunctionNameList = null;
            ChipNumber = 0;
            ChipIndex = 0;
            isReentranted = false;
            ProtectBaseCodeVarAtInt = false;
            OptimizeFlag = 0;
        }
        /// <summary>
        /// Precondition: AddCPU must already have added at least Index+1 CPUs, because
        /// TargetCPUList is split and indexed directly.
        /// </summary>
        static public void SetChipIndex(int Index)
        {
            ChipIndex = Index;


            // The trailing space added by AddCPU makes Split return one extra empty element. With
            // "VM LPC1114 " the result is ["VM","LPC1114",""], and Index 1 selects "LPC1114".
            string[] ss = TargetCPUList.Split(new char[] { ' ' });
            string SS = ss[Index];
            // Only CPU names starting with "MCS" are non-reentrant and protect base-code variables
            // at interrupt time. Every other CPU, such as "LPC1114", gets isReentranted true and
            // protection false.
            if (!SS.StartsWith("MCS"))
            {
                isReentranted = true;
                ProtectBaseCodeVarAtInt = false;
            }
            else
            {
                isReentranted = false;
                ProtectBaseCodeVarAtInt = true;
            }
            // The three modules get the same index, so their per-chip tables must line up with the
            // order of TargetCPUList.
            VarType.SetBaseType(Index);
            CodeData.SetChipIndex(Index);//注意和chip代码数组数量相同
            Interrupt.SetChipIndex(Index);
        }

        /// <summary>
        /// An unknown CPU is reported at the given source line and left out of the list, so chip
        /// indexes shift to count only the accepted CPUs.
        /// </summary>
        static public void AddCPU(int Line, string CPU)
        {
            if (!CPUType.isExist(CPU))
            {
                ET.WriteLineError(0, Line, "未知的目标cpu型号: " + CPU);
                return;
            }
            TargetCPUList += CPU + " ";
        }

        
        static string StartFunctionNameList;
        /// <summary>
        /// Names are matched to chips by position. The second call supplies the start function for
        /// chip index 1.
        /// </summary>
        static public void AddStartFunction(string StartFunction)
        {
            StartFunctionNameList += StartFunction + " ";
        }
        /// <summary>
        /// Returns -1 when no start function was added or ChipIndex is past the split list. It also
        /// returns -1 when FunctionList does not know the name, after reporting a parse error.
        /// </summary>
        static public int GetStartFunction()
        {
            if (StartFunctionNameList == null)
                return -1;

            string[] ss = StartFunctionNameList.Split(new char[] { ' ' });

            // Because of the trailing empty element, ss.Length is one more than the number of
            // names added.
            if (ChipIndex >= ss.Length) 
                return -1;

            string FunctionName = ss[ChipIndex];
            int index = FunctionList.GetIndex(FunctionName);
            if (index == -1)
                ET.WriteParseError(0, "起始函数未定义: "+FunctionName);
            return index;
        }
        //------------------
        static public string GetChipName()
        {
            // The chip name is only the decimal index text, for example "0" for the first CPU.
            return ChipIndex.ToString();
        }
        //----------
        static public string GetCPU()
        {
            string[] ss = TargetCPUList.Split(new char[] { ' ' });
            return ss[ChipIndex];
        }
        static public bool CPUExist()
        {
            // Reset and the initial state leave the list null, and the first successful AddCPU
            // makes it non-null.
            return TargetCPUList != null;
        }

        /// <summary>
        /// Builds a relative path compiler, CPU, family folder and file name, joined with
        /// OS.PATH_S. CPUs starting with "MEGA" get a file named after the CPU itself inside
        /// ATMEGA. The other known families share a file named System.txt in their own folder. Any
        /// other CPU gives null.
        /// </summary>
        static public string GetSystemFilePathFromCPUType()
        {
            string CPUType = GetCPU();
            if (CPUType.StartsWith("MEGA"))
                return "compiler" + OS.PATH_S + "CPU" + OS.PATH_S + "ATMEGA" + OS.PATH_S + CPUType + "_System.txt";
            else if (CPUType.StartsWith("MCS"))
                return "compiler" + OS.PATH_S + "CPU" + OS.PATH_S + "MCS51" + OS.PATH_S + "System.txt";
            else if (CPUType == "SPCE061A")
                return "compiler" + OS.PATH_S + "CPU" + OS.PATH_S + "SPCE061A" + OS.PATH_S + "System.txt";
            else if (CPUType == "LPC1114")
                return "compiler" + OS.PATH_S + "CPU" + OS.PATH_S + "CORTEX M0" + OS.PATH_S + "System.txt";
            else if (CPUType == "PC80X86")
                return "compiler" + OS.PATH_S + "CPU" + OS.PATH_S + "PC80X86" + OS.PATH_S + "System.txt";
            else if (CPUType == "VM" )
                return "compiler" + OS.PATH_S + "CPU" + OS.PATH_S + "VM" + OS.PATH_S + "System.txt";
            else
                return null;
        }
        /// <summary>
        /// Gives the type name used for function pointers on the current CPU: uint16 for MCS, MEGA
        /// and SPCE061A, uint32 for LPC1114 and PC80X86, uint24 for VM, and null otherwise.
        /// </summary>
        static public string GetFunctionPointType()
        {
            string CPUType = GetCPU();
            if (GetCPU().StartsWith("MCS"))
                return "uint16";
            else if (CPUType.StartsWith("MEGA"))
                return "uint16";
            else if (CPUType == "SPCE061A")
                return "uint16";
            else if (CPUType == "LPC1114" )
                return "uint32";
            else if (CPUType == "PC80X86")
                return "uint32";
            else if (CPUType == "VM")
                return "uint24";
            else
                return null;
        }
        /// <summary>
        /// Matches GetFunctionPointType except for VM, which gets uint16 here instead of uint24.
        /// </summary>
        static public string GetFunctionSizeType()//目前用不上
        {
            string CPUType = GetCPU();
            if (GetCPU().StartsWith("MCS"))
                return "uint16";
            else if (CPUType.StartsWith("MEGA"))
                return "uint16";
            else if (CPUType == "SPCE061A")
                return "uint16";
            else if (CPUType == "LPC1114")
                return "uint32";
            else if (CPUType == "PC80X86")
                return "uint32";
            else if (CPUType == "VM")
                return "uint16";
            else
                return null;
        }

        static public bool isReentrant()
        {
            return isReentranted;
        }

        static public bool isProtectBaseCodeVarAtInt()
        {
            return ProtectBaseCodeVarAtInt;
        }
        //------------
        static public readonly string LOAD = "#include";
        static public readonly string PathPre_ModuleLib = "ModuleLib";
        static public readonly string PathPre_CurrentDir = "CurrentDir";
    }
}
