/*
 * Records for one call whether space was allocated, the sub-functions it calls, and one
 * used-address string per unit.
 */
namespace n_PyCallNode
{
    public class CallNode
    {
        public bool isMalloc;
        public string CallFuncList;
        /// <summary>
        /// 记录使用的BAA空间 0 1 2 3
        /// </summary>
        public string[] UsedAddressList;
        public CallNode()
        {
            isMalloc = false;
            CallFuncList = "";
            // Sized by UnitList.length at construction, so units recorded afterwards get no slot.
            UsedAddressList = new string[n_PyUnitList.UnitList.length];
            for (int i = 0; i < UsedAddressList.Length;i++)
            {
                UsedAddressList[i] = "";
            }
        }
        /// <summary>
        /// Lists the allocation flag and sub-function list, then each unit slot by index.
        /// </summary>
        public override string ToString()
        {
            string str = null;
            str = "已分配:" + isMalloc + "  子函数:<" + CallFuncList + ">\n已用空间:\n";

            for (int i = 0; i < UsedAddressList.Length; i++)
            {
                str += i + ": " + UsedAddressList[i] + "\n";
            }
            return str;
        }
    }
}
