/*
 * Builds the per-user start-file path under the system Resource/startfile folder once, in Init,
 * and keeps it in SFile.
 */
using n_OS;

namespace n_StartFile
{
    public static class StartFile
    {
        public static void Init()
        {
            StartFile.SFile = OS.SystemRoot + "Resource" + OS.PATH_S + "startfile" + OS.PATH_S + OS.USER + "." + OS.LinkboyFile;
        }

        public static string SFile;
    }
}
