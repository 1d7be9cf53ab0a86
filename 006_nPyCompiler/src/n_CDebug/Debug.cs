/*
 * Holds one global message flag: Clear turns it off, Deal sets it from the commands message_on and
 * message_off, and any other command is reported through ET.ShowError.
 */
namespace n_CDebug
{
    public static class Debug
    {
        public static bool ShowMessage;

        public static void Clear()
        {
            ShowMessage = false;
        }

        public static void Deal(string Command)
        {
            if (Command == "message_on")
            {
                ShowMessage = true;

                return;
            }

            if (Command == "message_off")
            {
                ShowMessage = false;

                return;
            }

            n_PyET.ET.ShowError("<Debug> 未知的命令: " + Command);
        }
    }
}
