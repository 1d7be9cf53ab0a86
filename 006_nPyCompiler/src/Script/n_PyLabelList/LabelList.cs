/*
 * Stores name and address pairs in a fixed array of 1000 and searches it linearly, so with
 * duplicate names the first one added wins.
 */
namespace n_PyLabelList
{
    public static class LabelList
    {
        static n_PyLabelNode.LabelNode[] NodeSet;
        public static int length;

        public static void Init()
        {
            NodeSet = new n_PyLabelNode.LabelNode[1000];
            length = 0;
        }

        /// <summary>
        /// Only the count is reset; old entries stay in the array until later Adds overwrite them.
        /// </summary>
        public static void Clear()
        {
            length = 0;
        }

        public static string Show()
        {
            string str = "";
            for (int i = 0; i < length; i++)
            {
                str += NodeSet[i].ToString() + "\n";
            }
            return str;
        }

        public static void Add(string n, int Addr)
        {
            n_PyLabelNode.LabelNode f = new n_PyLabelNode.LabelNode(n,Addr);
            NodeSet[length] = f;
            length++;
        }

        public static bool isExist(string Name)
        {
            for (int i = 0; i < length; i++)
            {
                if (NodeSet[i].Name == Name)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns -1 when no label has the name; isExist does the same scan.
        /// </summary>
        public static int GetAddr(string Name)
        {
            for (int i = 0; i < length; i++)
            {
                if (NodeSet[i].Name == Name)
                    return NodeSet[i].Addr;
            }
            return -1;
        }
    }
}
