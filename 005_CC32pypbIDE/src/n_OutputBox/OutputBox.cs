/*
 * Builds the output tab page around a read-only text box and feeds it the compiler's progress.
 * Init subscribes to the compiler's step events, and each step's description is appended as it
 * arrives. Init must run before Clear or the message methods, because they use the box, tab and
 * page it stores.
 */
using System;
using System.Windows.Forms;
using n_Compiler;
using System.Drawing;

namespace n_OutputBox
{
    public static class OutputBox
    {
        private static TabPage panel;
        public static RichTextBox OText;
        private static TabControl tab;

        private const int WM_SETREDRAW = 0x000B;
        [System.Runtime.InteropServices.DllImport("user32")]
        private static extern int SendMessage(IntPtr hwnd, int wMsg, int wParam, IntPtr lParam);


        public static TabPage Init(TabControl Tab)
        {
            tab = Tab;
            OText = new RichTextBox();
            OText.Dock = DockStyle.Fill;
            OText.Visible = true;
            OText.ReadOnly = true;
            OText.BackColor = Color.White;
            OText.Font = new Font("宋体", 9.0F, FontStyle.Regular);
            OText.BorderStyle = BorderStyle.None;

            Compiler.CompilingStep += AddMessage;//每编译一步，就会调用AddMessage
            Compiler.CheckStep += AddCheckMessage;//每检查一步穿，会调用AddCheckMessage


            panel = new TabPage();
            panel.Text = "输出信息";
            panel.Controls.Add(OText);
            panel.BorderStyle = BorderStyle.None;
            return panel;
        }

        public static void Clear()
        {
            OText.Text = "";
            tab.SelectTab(panel);
            tab.Refresh();
        }

        /// <summary>
        /// Empty descriptions add nothing. Other descriptions get a newline before each one except
        /// the first, so the text has no trailing line break.
        /// </summary>
        public static void AddMessage(int Step)
        {
            string s = Compiler.GetDescribe(Step);
            if (s != "")
            {
                if (OText.Text == "")
                {
                    OText.Text += s;
                }
                else
                {
                    OText.Text += "\n" + s;
                }
            }
            // Refresh forces an immediate repaint after each step.
            OText.Refresh();
        }

        public static void AddCheckMessage(int Step)
        {
            // Unlike AddMessage, each check message ends with its own newline, even when the
            // description is empty.
            string s = Compiler.GetCheckDescribe(Step);
            OText.Text += s + "\n";
            OText.Refresh();
        }


    }
}
