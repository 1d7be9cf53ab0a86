/*
 * Fixed byte counts for several operand kinds, plus a writable count for goto operands.
 */
namespace n_VCODE
{
    public static class COM
    {
        public const int ConstByteNumber = 4;
        public const int InterfaceByteNumber = 4;
        public const int VarAddrByteNumber = 2;
        public const int SubValueByteNumber = 1;

        public static uint GotoByteNumber = 3;
    }
}
