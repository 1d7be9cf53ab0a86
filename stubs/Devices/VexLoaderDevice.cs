// 替身 (stand-in): the serial loader that writes a compiled .vex program into an Intel Curie or
// ST Nucleo board running the linkboy virtual machine. Its transfer protocol is not part of this
// project, so this class checks what it can (the file exists and is not empty, the serial port
// is present), records the request in VexLoaderDevice.Log, and reports that no loader is attached
// instead of sending anything. Send therefore always returns false with the reason.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;

namespace n_VexLoaderDevice
{
	public static class VexLoaderDevice
	{
		public static List<string> Log = new List<string>();

		public static bool Send(string port, string file, out string message)
		{
			Log.Add(port + " " + file);
			if(!File.Exists(file) || new FileInfo(file).Length == 0) {
				message = "目标文件不存在或为空: " + file;
				return false;
			}
			if(Array.IndexOf(SerialPort.GetPortNames(), port) == -1) {
				message = "没有找到串口: " + port;
				return false;
			}
			message = "此版本没有 vex 下载器 (no Curie/Nucleo loader in this build), 文件 " + new FileInfo(file).Length + " 字节未发送";
			return false;
		}
	}
}
