/*
 * Produces a machine identifier once at Init: the trimmed contents of /etc/machine-id when present
 * and non-empty, otherwise the machine name joined with the processor count. GetInfo returns null
 * before Init runs.
 */
using System;
using System.IO;

namespace n_SysID
{
	/// <summary>
	/// 本机的机器码
	/// </summary>
	public static class SysID
	{
		static string Info;

		public static void Init()
		{
			string id = null;
			if (File.Exists("/etc/machine-id")) {
				id = File.ReadAllText("/etc/machine-id").Trim();
			}
			if (string.IsNullOrEmpty(id)) {
				// A host named PC with 4 cores gives "PC-4".
				id = Environment.MachineName + "-" + Environment.ProcessorCount;
			}
			Info = id;
		}

		public static string GetInfo()
		{
			return Info;
		}
	}
}
