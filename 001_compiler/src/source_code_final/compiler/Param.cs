/*
 * Holds three global switches, and Clear sets all of them to false.
 */
namespace n_Param
{
    public static class Param
    {
        public static bool function_used;
        public static bool UserspaceOn;
        public static bool TestOn;

        public static void Clear()
        {
            function_used = false;
            UserspaceOn = false;
            TestOn = false;
        }
    }
}
