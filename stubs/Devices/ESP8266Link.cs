// 替身 (stand-in): the link to an ESP8266 WiFi module. The original keeps a connection to the
// module while a program is simulated, so the simulated program can reach the real module.
// No module is present here: Open and Close only keep the link state (ESP8266Link.isOpen) and
// record each step in ESP8266Link.Log (also printed to the console); nothing is sent.
using System;
using System.Collections.Generic;

namespace n_ESP8266Link
{
	public static class ESP8266Link
	{
		public static bool isOpen;
		public static List<string> Log = new List<string>();

		public static void Open()
		{
			isOpen = true;
			Write("open (no ESP8266 module attached)");
		}
		public static void Close()
		{
			if(isOpen) {
				Write("close");
			}
			isOpen = false;
		}
		static void Write(string s)
		{
			Log.Add(s);
			Console.WriteLine("ESP8266 " + s);
		}
	}
}
