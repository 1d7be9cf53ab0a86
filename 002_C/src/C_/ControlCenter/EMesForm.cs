/*
 * Modal question shown when a program displays values but never clears them; Run returns true when
 * the user chooses to abort the download and false to continue. The abort button carries
 * DialogResult.Yes and the continue button No, so closing the window from its title bar (result
 * Cancel) also counts as continue.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace n_EMesForm
{
    //程序用了"显示数值"指令却没有"清除数值"指令时的提示: 返回 true 表示中止下载
    public class EMesForm : Form
    {
        Label labelMes;
        Button buttonGoOn;
        Button buttonAbort;

        public EMesForm()
        {
            Text = "提示";
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(420, 150);

            labelMes = new Label();
            labelMes.Location = new Point(12, 12);
            labelMes.Size = new Size(396, 80);
            labelMes.Text = "程序中使用了显示数值的指令, 但是没有清除显示的指令, 数值可能会重叠在一起显示.\n是否中止下载, 先添加清除显示的指令?";
            Controls.Add(labelMes);

            buttonAbort = new Button();
            buttonAbort.Text = "中止下载";
            buttonAbort.Location = new Point(220, 105);
            buttonAbort.Size = new Size(90, 30);
            buttonAbort.DialogResult = DialogResult.Yes;
            Controls.Add(buttonAbort);

            buttonGoOn = new Button();
            buttonGoOn.Text = "继续下载";
            buttonGoOn.Location = new Point(318, 105);
            buttonGoOn.Size = new Size(90, 30);
            buttonGoOn.DialogResult = DialogResult.No;
            Controls.Add(buttonGoOn);

            // Enter picks abort and Esc picks continue.
            AcceptButton = buttonAbort;
            CancelButton = buttonGoOn;
        }

        public bool Run()
        {
            return ShowDialog() == DialogResult.Yes;
        }
    }
}
