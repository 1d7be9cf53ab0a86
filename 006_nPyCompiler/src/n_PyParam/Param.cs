/*
 * Holds a global function_used flag, reset by Clear, alongside its name constant.
 */
namespace n_PyParam
{
    public static class Param
    {
        public const string FUNCTION_USED = "FUNCTION_USED";

        public static bool function_used;

        public static void Clear()
        {
            function_used = false;
        }
    }
}
