/*
 * Holds per-call bookkeeping: an allocation flag, the text of called functions, and one
 * used-address string for each UnitList entry, which ToString prints as numbered lines.
 */
using n_UnitList;

namespace n_CallNode
{
    public class CallNode
    {
        public bool isMalloc;
        public string CallFuncList;
        public string[] UsedAddressList;

        public CallNode()
        {
            isMalloc=false;
            CallFuncList="";
            // Sized from UnitList.length when the node is built, so units added later get no slot
            // here.
            UsedAddressList=new string[UnitList.length];
            for(int i=0;i<UsedAddressList.Length;i++)
            {
                UsedAddressList[i]="";
            }
        }

        public override string ToString()
        {
            string fReturn=null;
            fReturn="已分配:"+isMalloc+"  子函数:<"+CallFuncList+">\n已用空间:\n";
            for(int i=0;i<UsedAddressList.Length;i++)
            {
                fReturn+=i+": "+UsedAddressList[i]+"\n";
            }
            return fReturn;
        }
    }
}
