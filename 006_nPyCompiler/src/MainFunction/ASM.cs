/*
 * Holds an empty Init hook and a check for whether an instruction name is one of four jump-style
 * opcodes that ControlSence emits.
 */
namespace n_ASM
{
    public static partial class ASM
    {
        public static void Init()
        {
            
        }

        /// <summary>
        ///  有无跳转字符串,检查是否有跳转
        /// </summary>
        private static bool ExistJump(string ins)
        {
            // The match is on the whole string, so a caller must pass the bare opcode;
            // 'POP_JUMP_IF_FALSE ifend_5' returns false.
            if (ins == "POP_JUMP_IF_FALSE" || ins == "JUMP_FORWARD" || ins == "SETUP_LOOP" || ins == "JUMP_ABSOLUTE")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
