/*
 * Runs the Python word list through the C compiler's shared parser using a separate grammar. Init
 * must run first to read the grammar text. Parse then loads that grammar into the parser, reports
 * any failure through ET, and finally resets the parser to its C grammar.
 */
namespace n_PyParseNet
{
    //语法分析器: 用C编译器的语法分析器 n_ParseNet.ParseNet 按 py-compiler\grammar.lst 分析本编译器的单词表
    public static class ParseNet
    {
        static string Grammar;

        public static string[][] NodeSet { get { return n_ParseNet.ParseNet.NodeSet; } }
        public static int Length { get { return n_ParseNet.ParseNet.Length; } }

        public static void Init()
        {
            n_ParseNet.ParseNet.Init();
            Grammar = i_Compiler.Compiler.OpenCompileFile("py-compiler" + n_OS.OS.PATH_S + "grammar.lst");
        }

        public static void Parse()
        {
            string[] Words = new string[n_PyWordList.WordList.GetLength()];
            for (int i = 0; i < Words.Length; i++)
            {
                Words[i] = n_PyWordList.WordList.GetWord(i);
            }
            // The grammar is loaded on every call because the previous Parse left the shared
            // parser reset to the C grammar.
            n_ParseNet.ParseNet.LoadGrammar(Grammar);
            if (!n_ParseNet.ParseNet.ParseWords(Words))
            {
                n_PyET.ET.WriteParseError(n_ParseNet.ParseNet.ErrorIndex, n_ParseNet.ParseNet.ErrorMessage);
            }
            //恢复C编译器的语法表
            n_ParseNet.ParseNet.Init();
        }
    }
}
