// 替身 (stand-in): the outside program avrdude, which writes a HEX file into an AVR chip,
// through an Arduino board's serial boot loader or through a USBasp ISP programmer.
// The original starts avrdude from its own folder. This class starts `avrdude` from the exe
// folder or from PATH (Debian: apt-get install avrdude) with the given arguments and returns
// its exit code and output. With no avrdude installed it starts nothing and says so, so the
// download fails with that message. Every command line is kept in AvrdudeTool.Sent.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace n_AvrdudeTool
{
	public static class AvrdudeTool
	{
		public static List<string> Sent = new List<string>();

		//找到 avrdude 程序, 没有时返回 null
		public static string Find()
		{
			string[] names = { "avrdude", "avrdude.exe" };
			List<string> dirs = new List<string>();
			dirs.Add(AppDomain.CurrentDomain.BaseDirectory);
			string path = Environment.GetEnvironmentVariable("PATH");
			if(path != null) {
				dirs.AddRange(path.Split(Path.PathSeparator));
			}
			foreach(string d in dirs) {
				foreach(string n in names) {
					if(d != "" && File.Exists(Path.Combine(d, n))) {
						return Path.Combine(d, n);
					}
				}
			}
			return null;
		}

		//运行 avrdude, 返回是否成功; output 为程序输出或失败原因
		public static bool Run(string args, out string output)
		{
			Sent.Add(args);
			string exe = Find();
			if(exe == null) {
				output = "没有找到 avrdude 程序 (avrdude not installed): avrdude " + args;
				return false;
			}
			ProcessStartInfo info = new ProcessStartInfo(exe, args);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			info.CreateNoWindow = true;
			using(Process p = Process.Start(info)) {
				string err = p.StandardError.ReadToEnd();
				output = p.StandardOutput.ReadToEnd() + err;
				p.WaitForExit();
				return p.ExitCode == 0;
			}
		}
	}
}
