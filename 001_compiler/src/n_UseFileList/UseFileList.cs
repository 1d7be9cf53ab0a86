/*
 * Gathers source file paths into a newline-joined string. SplitPath must run after the last Add
 * and before GetPath. The trailing newline adds an empty last element, so valid indexes are 0 to
 * GetNumber()-1.
 */
using System;

namespace n_UseFileList
{
    public static class UseFileList
    {
        static int FileNumber;
        static string[] FilePathList;
        static string PathList;
        static public void Clear()
        {
            PathList = "";
            FileNumber = 0;
        }
        static public void Add(string Path)
        {
            FileNumber++;
            PathList += Path + "\n";
        }
        static public void SplitPath()
        {
            FilePathList=PathList.Split(new char[]{'\n'});                  
        }
        static public int GetNumber()
        {
            return FileNumber;
        }
        static public string GetPath(int Index)
        {
            return FilePathList[Index];
        }
    }
}
