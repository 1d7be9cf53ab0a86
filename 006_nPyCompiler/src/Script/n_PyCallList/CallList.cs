/*
 * Holds one string per recorded function, all set to empty by Clear. Clear must run before
 * GetSubFunction, and the array size is read from FunctionList.length at that moment.
 */
using System;

namespace n_PyCallList
{
    public static class CallList
    {
        static string[] FunctionCallList;

        /// <summary>
        /// 清空所有记录
        /// </summary>
        public static void Clear()
        {
            FunctionCallList = new string[n_PyFunctionList.FunctionList.length];
            for (int i = 0; i < FunctionCallList.Length; i++)
            {
                FunctionCallList[i] = "";
            }
        }
      
        public static string GetSubFunction(int Index)
        {
            return FunctionCallList[Index];
        }
    }
}
