/*
 * Downloads a HEX file to a board through avrdude and a serial port. Download picks a port (the
 * stored Port, or else the first port the system lists) and may first show the warning-image
 * dialog. It then builds the command line from Config.GetCPU() with GetArguments and passes it to
 * AvrdudeTool.Run, leaving the result and output in the static OK and Message fields. A port that
 * worked is stored back in Port so later calls reuse it. AVRdudeSetForm holds the picture that
 * SetWarningImage loads, and its HasWarningImage flag decides whether Download shows that picture.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using n_Config;
using n_AvrdudeTool;

namespace n_AVRdude
{
    //通过 avrdude 把HEX文件下载到 arduino 主板 (串口引导程序)
    public static class AVRdude
    {
        public static string BoardType; //"ISP", "Curie", "Nucleo", "Edison", 其他为 arduino
        public static string Port;      //串口号, 为空时用第一个串口
        public static bool OK;          //最近一次下载是否成功
        public static bool tempISP;     //临时改用ISP下载线
        public static string Message;   //最近一次下载的输出

        static AVRdudeSetForm v_SetForm;
        public static AVRdudeSetForm myAVRdudeSetForm
        {
            get {
                if(v_SetForm == null) {
                    v_SetForm = new AVRdudeSetForm();
                }
                return v_SetForm;
            }
        }

        //avrdude 的芯片名
        public static string GetPart(string CPU)
        {
            if(CPU == "MEGA2560") return "atmega2560";
            if(CPU == "MEGA644") return "atmega644p";
            if(CPU == "MEGA32") return "atmega32";
            if(CPU == "MEGA8") return "atmega8";
            return "atmega328p";
        }
        //下载命令行参数
        public static string GetArguments(string CPU, string port, string file)
        {
            // Only MEGA2560 uses the wiring programmer; e.g. CPU "MEGA2560", port "COM3" and file
            // a.hex give -p atmega2560 -c wiring -P COM3 -b 115200 -D -U flash:w:"a.hex":i.
            string programmer = CPU == "MEGA2560"? "wiring": "arduino";
            return "-p " + GetPart(CPU) + " -c " + programmer + " -P " + port + " -b 115200 -D -U flash:w:\"" + file + "\":i";
        }

        //下载文件; KeepHEXFile 为 false 时下载后删除HEX文件; ShowMes 为 true 时显示下载提示和失败原因
        public static bool Download(string file, bool KeepHEXFile, bool ShowMes)
        {
            // Cleared first so that an early return leaves OK false.
            OK = false;
            string port = Port;
            // This returns before the deletion below, so the HEX file stays on disk when no port
            // exists.
            if(port == null || port == "") {
                string[] ports = SerialPort.GetPortNames();
                if(ports.Length == 0) {
                    Message = "没有找到串口, 请连接主板";
                    if(ShowMes) MessageBox.Show(Message);
                    return false;
                }
                port = ports[0];
            }
            if(ShowMes && myAVRdudeSetForm.HasWarningImage) {
                myAVRdudeSetForm.ShowDialog();
            }
            OK = AvrdudeTool.Run(GetArguments(Config.GetCPU(), port, file), out Message);
            // Only a port that worked is remembered.
            if(OK) {
                Port = port;
            }
            // The file is deleted whether or not the download succeeded.
            if(!KeepHEXFile && File.Exists(file)) {
                File.Delete(file);
            }
            if(!OK && ShowMes) {
                MessageBox.Show("下载失败:\n" + Message);
            }
            return OK;
        }
    }

    //下载前的提示窗口: 显示主板的下载提示图片(例如需要按复位键)
    public class AVRdudeSetForm : Form
    {
        PictureBox pictureBox1;
        Button buttonOK;
        public bool HasWarningImage;

        public AVRdudeSetForm()
        {
            Text = "下载提示";
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(500, 420);
            pictureBox1 = new PictureBox();
            pictureBox1.Location = new Point(10, 10);
            pictureBox1.Size = new Size(480, 360);
            pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            Controls.Add(pictureBox1);
            buttonOK = new Button();
            buttonOK.Text = "开始下载";
            buttonOK.Location = new Point(390, 380);
            buttonOK.Size = new Size(100, 30);
            buttonOK.DialogResult = DialogResult.OK;
            Controls.Add(buttonOK);
            AcceptButton = buttonOK;
            HasWarningImage = false;
        }

        //设置提示图片, null 或文件不存在时不提示
        public void SetWarningImage(string fileName)
        {
            // The previous picture is disposed before loading, so repeated calls do not keep old
            // bitmaps alive.
            if(pictureBox1.Image != null) {
                pictureBox1.Image.Dispose();
                pictureBox1.Image = null;
            }
            HasWarningImage = fileName != null && File.Exists(fileName);
            if(HasWarningImage) {
                // Copying into a new Bitmap and disposing the loaded image releases the file,
                // which Image.FromFile keeps open while its image lives.
                using(Image img = Image.FromFile(fileName)) {
                    pictureBox1.Image = new Bitmap(img);
                }
            }
        }
    }
}
