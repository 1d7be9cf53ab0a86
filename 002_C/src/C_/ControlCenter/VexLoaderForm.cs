/*
 * Dialog for sending a vex program file to a board over a serial port. Run stores the file, resets
 * OK and the message, refills the port list and shows the form modally. Each click on the download
 * button calls VexLoaderDevice.Send with the chosen port and that file. The dialog stays open
 * after a click so the user can retry, and when Run returns, OK reflects the last attempt.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;
using n_VexLoaderDevice;

namespace n_VexLoaderForm
{
    //把 vex 程序通过串口下载到 Curie / Nucleo 主板的窗口
    public class VexLoaderForm : Form
    {
        Label labelFile;
        ComboBox comboBoxPort;
        Button buttonDownload;
        Label labelMes;
        string FileName;
        public bool OK;

        public VexLoaderForm()
        {
            Text = "vex 程序下载";
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            ClientSize = new Size(420, 150);

            labelFile = new Label();
            labelFile.Location = new Point(12, 12);
            labelFile.Size = new Size(396, 20);
            Controls.Add(labelFile);

            comboBoxPort = new ComboBox();
            comboBoxPort.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxPort.Location = new Point(12, 40);
            comboBoxPort.Size = new Size(150, 24);
            Controls.Add(comboBoxPort);

            buttonDownload = new Button();
            buttonDownload.Text = "下载";
            buttonDownload.Location = new Point(180, 38);
            buttonDownload.Size = new Size(90, 28);
            buttonDownload.Click += new EventHandler(ButtonDownloadClick);
            Controls.Add(buttonDownload);

            labelMes = new Label();
            labelMes.Location = new Point(12, 75);
            labelMes.Size = new Size(396, 65);
            Controls.Add(labelMes);
        }

        public void Run(string file)
        {
            FileName = file;
            OK = false;
            labelFile.Text = file;
            labelMes.Text = "";
            comboBoxPort.Items.Clear();
            // The list is rebuilt on every Run so newly connected ports appear, and the first port
            // is preselected when any exists.
            comboBoxPort.Items.AddRange(SerialPort.GetPortNames());
            if(comboBoxPort.Items.Count > 0) {
                comboBoxPort.SelectedIndex = 0;
            }
            ShowDialog();
        }

        void ButtonDownloadClick(object sender, EventArgs e)
        {
            // Because the list is drop-down only and its first entry is preselected, no selection
            // means no port was listed.
            if(comboBoxPort.SelectedItem == null) {
                labelMes.Text = "没有找到串口, 请连接主板";
                return;
            }
            string mes;
            OK = VexLoaderDevice.Send((string)comboBoxPort.SelectedItem, FileName, out mes);
            // On failure the label shows the text that Send returned.
            labelMes.Text = OK? "下载成功": mes;
        }
    }
}
