using System;
using System.Collections.Generic;
using n_OS;

namespace n_GUIcoder
{
    public class ResourceList
    {
        public const string EA = "EA";
        public const string TIMER0 = "TIMER0";
        private static string[][] StaticResList;
        string[][] ResList;
        public int Number;
        public string ExistResUser;
        public string ExistRes;
        public string ExistEAUser;
        public static void Init()
        {///打开ATMEGA.lst文件并读取
            // The file must contain "\n<end>", or IndexOf returns -1 and Remove throws. Each
            // earlier line becomes a name with trailing commas removed.
            string grounpPath = OS.SystemRoot + @"Lib" + OS.PATH_S + "resource" + OS.PATH_S + "ATMEGA.lst";
            string txt = VIO.OpenTextFile(grounpPath);
            string p = txt.Remove(txt.IndexOf("\n<end>"));
            string[] list = p.Split('\n');
            StaticResList = new string[list.Length][];
            for (int i = 0; i < list.Length; i += 1)
            {
                StaticResList[i] = new string[2];
                StaticResList[i][0] = list[i].TrimEnd(',');
            }
        }
        public ResourceList()
        {
            // Init must have run first. Each instance copies the names with no users assigned.
            ResList = new string[StaticResList.Length][];
            for (int i = 0; i < ResList.Length; i++)
            {
                ResList[i] = new string[2];
                ResList[i][0] = StaticResList[i][0];
            }
            Number = ResList.Length;
        }
        public void Clear()
        {
            // Names are kept and only the users are cleared.
            for (int i = 0; i < ResList.Length; i++)
            {
                ResList[i][1] = null;
            }
            ExistResUser = null;
            ExistRes = null;
            ExistEAUser = null;
        }
        public int GetIndex(string Name)
        {
            for (int i = 0; i < ResList.Length; i += 1)
            {
                if (ResList[i][0] == Name)
                {
                    return i;
                }
            }
            // Returns -1 when the name is absent, and GetName, GetUser and SetUser throw on -1.
            return -1;
        }
        public string GetName(int Index)
        {
            return ResList[Index][0];
        }
        public string GetUser(int Index)
        {
            return ResList[Index][1];
        }
        public void SetUser(int Index, string UserName, string ImageName)
        {
            ResList[Index][1] = UserName;
            // Only the last qualifying call survives: a resource other than TIMER0 or EA set with
            // "NOT_EA" goes into ExistRes and ExistResUser.
            if (ResList[Index][0] != TIMER0 && ResList[Index][0] != EA)
            {
                if (ImageName == "NOT_EA")
                {
                    ExistResUser = UserName;
                    ExistRes = ResList[Index][0];
                }
            }
            if (ResList[Index][0] == EA)
            {
                ExistEAUser = UserName;
            }
        }
    }
    public class MemberMes
    {
        public string InnerName;
        public string UserName;
        public string Type;
        public string Mes;
    }
}
