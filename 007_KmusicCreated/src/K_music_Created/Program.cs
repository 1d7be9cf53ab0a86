/*
 * Starts the application, relaunching itself elevated when the user is not an administrator. Under
 * an administrator account it rebuilds a file path from the arguments, initializes OS, SG and a
 * font, then runs a MusicForm. That form is stored in f so MusicPanel can reach it. MusicError and
 * MusicTimeWarning write the shared strings that MusicPanel paints at the bottom of the score.
 */
namespace n_Main
{
    using n_MusicForm;
    using n_MusicPanel;
    using n_OS;
    using n_SG;
    using System;
    using System.Diagnostics;
    using System.Security.Principal;
    using System.Windows.Forms;

    internal class Program
    {
        private static string DefaultFilePath;
        public static MusicForm f;

        [STAThread]
        public static void Main(string[] args)
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            Application.EnableVisualStyles();
            if (new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator))
            {
                Application.EnableVisualStyles();
                DefaultFilePath = null;
                // Arguments are joined with spaces and trimmed, so an unquoted path split by the
                // shell is put back together; args My and Song.mus give "My Song.mus".
                if ((args != null) && (args.Length > 0))
                {
                    string FullPath = "";
                    for (int i = 0; i < args.Length; i++)
                    {
                        FullPath = FullPath + " " + args[i];
                    }
                    DefaultFilePath = FullPath.Trim(new char[] { ' ' });
                }
                OS.Init();
                n_SG.SG.Init();
                n_SG.SG.MString.AddNewFont("宋体", true);
                // Any exception escaping the form's construction or message loop is shown in a
                // message box.
                try
                {
                    f = new MusicForm(DefaultFilePath, true);
                    Application.Run(f);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
            }
            else
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo();
                processStartInfo.FileName = Application.ExecutablePath;
                processStartInfo.Arguments = string.Join(" ", args);
                // runas asks Windows to start the same executable elevated. A declined prompt
                // throws Win32Exception, which is swallowed, and this instance exits either way.
                processStartInfo.Verb = "runas";
                try
                {
                    Process.Start(processStartInfo);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                }
                Application.Exit();
            }
        }

        public static void MusicError(string mes)
        {
            MusicPanel.Error = mes;
        }

        public static void MusicTimeWarning(string mes)
        {
            MusicPanel.Warning = mes;
        }
    }
}
