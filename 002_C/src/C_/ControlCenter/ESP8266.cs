/*
 * Tracks whether an ESP8266 link is open for simulation: OpenSim sets isSim and opens ESP8266Link,
 * CloseSim and MyClose clear the flag and close the link, and Init only clears the flag.
 */
using System;
using n_ESP8266Link;

namespace n_ESP8266
{
    //仿真时与 ESP8266 无线模块的连接: 仿真开始时打开, 停止仿真或退出时关闭
    public static class ESP8266
    {
        public static bool isSim;

        public static void Init()
        {
            isSim = false;
        }
        public static void OpenSim()
        {
            isSim = true;
            ESP8266Link.Open();
        }
        public static void CloseSim()
        {
            isSim = false;
            ESP8266Link.Close();
        }
        public static void MyClose()
        {
            CloseSim();
        }
    }
}
