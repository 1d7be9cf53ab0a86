/*
 * Keeps a fixed-capacity table of label names and their addresses, stored as decimal strings.
 * AddAddress fills it in one pass and SwitchOffsetAddress searches it in the next. Init must run
 * once before AddNode. Clear only resets the count, so old entries are overwritten on reuse.
 */
namespace n_ASMLabel
{//汇编语言的标号表
    public static class ASMLabel
    {//Name,Address
        public static string[][] NodeSet;
        private static int Length;

        //初始化汇编标号读取表节点
        public static void Init()
        {
            NodeSet = new string[10000][];
        }

        //清空汇编标号表节点
        public static void Clear()
        {
            Length = 0;
        }

        //获取汇编标号表节点
        public static string Show()
        {
            string rst = "";
            for (int i = 0; i < Length; i++)
            {
                rst = rst + i + ":\t" + string.Join(" ", NodeSet[i]) + "\n";
            }
            return rst.Trim('\n');
        }

        //添加一个节点
        public static void AddNode(string Name, string Address)
        {
            NodeSet[Length] = new string[2];
            NodeSet[Length][0] = Name;
            NodeSet[Length][1] = Address;
            Length++;//更新长度
        }

        //按照变量名查找
        public static int GetValue(string Name)
        {
            for (int i = 0; i < Length; i++)
            {
                if (NodeSet[i][0] == Name)
                {
                    // The first match wins, and the address is parsed back from the decimal string
                    // AddNode stored. A return of -1 means the name is absent.
                    return int.Parse(NodeSet[i][1]);
                }
            }
            return -1;
        }
    }
}
