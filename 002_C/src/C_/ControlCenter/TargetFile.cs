/*
 * Holds the output of the latest compile, as filled in by callers: TargetFileList gives file paths
 * with the main chip first, and TargetHEXFileList gives the HEX text for each chip by index.
 */
using System;

namespace n_TargetFile
{
    //最近一次编译生成的目标文件: 每个芯片一个文件路径和一段HEX文本
    public static class TargetFile
    {
        public static string[] TargetFileList;
        public static string[] TargetHEXFileList;

        //主芯片的目标文件路径, 还没有编译时为 null
        public static string GetTargetFilePath()
        {
            if(TargetFileList == null || TargetFileList.Length == 0) {
                return null;
            }
            return TargetFileList[0];
        }
        //第 ChipIndex 个芯片的HEX文本
        public static string GetTargetFile(int ChipIndex)
        {
            return TargetHEXFileList[ChipIndex];
        }
    }
}
