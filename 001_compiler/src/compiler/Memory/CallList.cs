/*
 * Records, for each function index, the callees added by AddSubFunction as one space-terminated
 * string; Clear sizes it by FunctionList.length, so it must run after functions are registered.
 */
using System;

using n_FunctionList;
using n_UnitList;

namespace n_CallList
{
    public static class CallList
    {
        private static string[] FunctionCallList;

        public static void Clear()
        {
            FunctionCallList=new string[FunctionList.length];
            for(int i=0;i<FunctionCallList.Length;i++)
            {
                FunctionCallList[i]="";
            }
        }
		
		public static string GetSubFunction(int Index)
		{
			return FunctionCallList[Index];
		}
		
		//记录函数 Index 调用了函数 SubIndex
		public static void AddSubFunction(int Index,string SubIndex)
		{
			// Adding "3" then "5" to one function gives "3 5 ".
			FunctionCallList[Index]+=SubIndex+" ";
		}
    }
}
