/*
 * Collects file paths as one newline-joined string and counts them in FileNumber. SplitPath must
 * run before GetPath, which reads the split array. Each Add ends with a newline, so two paths
 * split into three entries, the last one empty.
 */
using System;

namespace n_PyUseFileList
{
    public static class UseFileList
    {
        private static Int32 FileNumber;
        private static string[] FilePathList;//进行解析时才分割
        private static string PathList;//文件路径列表

        public static void Clear()
        {
            PathList = "";
            FileNumber = 0;
        }

        public static void Add(String Path)
        {
            FileNumber++;
            PathList = PathList + Path + "\n";
        }

        public static void SplitPath()
        {
            FilePathList = PathList.Split('\n');
        }

        public static int GetNumber()
        {
            return (FileNumber);
        }

        public static string GetPath(int Index)
        {
            return (FilePathList[Index]);
        }
    }
}
