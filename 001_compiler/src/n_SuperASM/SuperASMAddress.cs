/*
 * Allocates storage for one variable through AddressList. It then records each occupied address in
 * the current function's used-address list for that storage type and raises that function's
 * highest used address.
 */
using System;

using n_VarList;
using n_VarType;
using n_VdataList;
using n_AddressList;

namespace n_SuperASM
{
    public static partial class SuperASM
    {
        //为变量申请存储空间, 并记录到当前函数使用的地址表中
        private static void SetAddress(int VarIndex)
        {
            string type = VarList.Get(VarIndex).Type;
            int a = AddressList.ApplyVarAddress(type);
            // The address is stored even when ApplyVarAddress returns -1; only the bookkeeping
            // below is skipped.
            VarList.Get(VarIndex).Address = a.ToString();

            int index = VdataList.GetIndex(VarType.GetStoreType(type));
            if (index == -1 || a == -1)
            {
                return;
            }
            int size = VarType.GetSize(type);
            // Every occupied cell is appended as space-separated text. Example: a = 8 and size 2
            // append "8 9 ", and the maximum becomes at least 9.
            for (int k = 0; k < size; k++)
            {
                AddressList.UsedAddressList[index][FunctionIndex] += (a + k) + " ";
            }
            if (AddressList.MaxUsedAddressList[index][FunctionIndex] < a + size - 1)
            {
                AddressList.MaxUsedAddressList[index][FunctionIndex] = a + size - 1;
            }
        }
    }
}
