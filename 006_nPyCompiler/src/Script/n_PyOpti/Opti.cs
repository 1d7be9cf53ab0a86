/*
 * Init, Reset, Run and SetSubUsed have empty bodies, so calls to them change nothing.
 */
namespace n_PyOpti
{ 
    public static class Opti
    {
        public static void Init()
        {
        }

        public static void Reset()
        {
        }

        public static void Run()
        {
        }

        public static void SetSubUsed(int FuncIndex)
        {
        }
    }
}
