/*
 * Collects compile errors. WriteParseError and WriteLineError each append one formatted line to a
 * shared message and set the error flag. Clear resets both, isErrors reads the flag, and Show
 * returns the text with outer newlines trimmed. ShowError leaves this state unchanged and passes
 * its text to Compiler.Show.
 */
using System;

namespace n_PyET
{
    public static class ET
    {
        private static string ErrorMessage;
        private static bool isError;

        public static void Clear()
        {
            ErrorMessage = "";
            isError = false;
        }

        public static bool isErrors()
        {
            return isError;
        }

        public static string Show()
        {
            return ErrorMessage.Trim('\n');
        }

        public static void ShowError(string Describe)
        {
            i_Compiler.Compiler.Show(Describe);
        }

        public static void WriteParseError(int Index, string Describe)
        {
            isError = true;

            // Index -1 is reported at the first word.
            if (Index == -1)
            {
                Index = 0;
            }

            try
            {
                int line = n_PyWordList.WordList.GetLine(Index) + 1;
                int column = n_PyWordList.WordList.GetColumn(Index);

                ErrorMessage += "词 " + n_PyWordList.WordList.GetFileIndex(Index) + " " + line + " " + column + " " +
                    n_PyWordList.WordList.GetWord(Index).Length + " ,第" + line + "行有错: " + Describe + "\n";
            }
            catch
            {
                // If any WordList lookup throws, the text goes to ShowError instead, while isError
                // stays set.
                ShowError("输出错误时发生异常, 当前的错误描述:\n" + Describe + "\n出错点: " + Index);
            }
        }

        public static void WriteLineError(int FileIndex, int Line, string Describe)
        {
            isError = true;

            // Line arrives zero-based and is reported one-based.
            Line += 1;
            ErrorMessage += "行 " + FileIndex + " " + Line + "," + FileIndex + "-第" + Line + "行有错: " + Describe + "\n";

        }
    }
}
