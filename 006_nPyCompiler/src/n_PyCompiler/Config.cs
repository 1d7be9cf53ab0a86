/*
 * Holds fixed strings for the include directive and two path prefixes; Init and Reset have empty
 * bodies, so calling them does nothing.
 */
namespace n_PyConfig
{
    public static class Config
    {
        public static void Init()
        {

        }

        public static void Reset()
        {

        }

        public static readonly string LOAD = "#include";//装载

        public static readonly string PathPre_ModuleLib = "ModuleLib";//模块所在位置
        public static readonly string PathPre_CurrentDir = "CurrentDir";
    }
}
