/*
 * Names the target CPUs as string constants and classifies a target name: isExist accepts names
 * that start with MEGA or MCS plus four exact names, and isShortInterruptAddr accepts only MEGA48
 * and MEGA8.
 */
using System;

namespace n_PyCPUType
{
    public static class CPUType
    {
        public const string MCS_X = "MCS";
        public const string MEGA_X = "MEGA";

        private const string MEGA8 = "MEGA8";
        private const string MEGA16 = "MEGA16";
        private const string MEGA32 = "MEGA32";
        private const string MEGA64 = "MEGA64";
        private const string MEGA128 = "MEGA128";
        private const string MEGA48 = "MEGA48";
        private const string MEGA328 = "MEGA328";
        private const string MEGA644 = "MEGA644";
        public const string MEGA2560 = "MEGA2560";

        public const string SPCE061A = "SPCE061A";
        public const string LPC1114 = "LPC1114";
        public const string PC80X86 = "PC80X86";
        public const string VM = "VM";

        public static bool isExist(string T_CPU)
        {
            // Prefix matching lets any name starting with "MEGA" or "MCS" pass, including names
            // that match none of the constants above.
            if (T_CPU.StartsWith(MEGA_X) || T_CPU.StartsWith(MCS_X) ||
                T_CPU == SPCE061A || T_CPU == LPC1114 || T_CPU == PC80X86 || T_CPU == VM)
            {
                return true;
            }

            return false;
        }
        public static bool isShortInterruptAddr(string T_CPU)
        {
            if (T_CPU == MEGA48 || T_CPU == MEGA8)
            {
                return true;
            }
            return false;
        }
    }
}
