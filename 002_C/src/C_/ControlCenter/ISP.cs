/*
 * Writes HEX text to a fixed file in the temp folder, programs it through avrdude with the usbasp
 * programmer and the part for Config.GetCPU(), deletes the file, and then reports success or the
 * avrdude output in a message box.
 */
using System;
using System.IO;
using System.Windows.Forms;
using n_Config;
using n_AvrdudeTool;

namespace n_ISP
{
    //通过 USBasp ISP下载线把HEX文本写入芯片
    public static class ISP
    {
        public static bool OK;
        public static string Message;

        public static string GetArguments(string CPU, string file)
        {
            return "-p " + n_AVRdude.AVRdude.GetPart(CPU) + " -c usbasp -U flash:w:\"" + file + "\":i";
        }

        public static void DownLoad(string HEXText)
        {
            string file = Path.Combine(Path.GetTempPath(), "linkboy_isp.hex");
            File.WriteAllText(file, HEXText);
            OK = AvrdudeTool.Run(GetArguments(Config.GetCPU(), file), out Message);
            File.Delete(file);
            MessageBox.Show(OK? "下载成功": "下载失败:\n" + Message);
        }
    }
}
