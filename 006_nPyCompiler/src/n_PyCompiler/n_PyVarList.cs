/*
 * Stores variables in a fixed 20000-slot array in declaration order and searches the first length
 * entries linearly. Init creates the array once, and Clear resets the count and the static address
 * counter. Add gives each static variable the next address, starting at 1, while non-static ones
 * keep Addr -1. Index lookups scan from the end, so a later definition with the same name shadows
 * an earlier one.
 */
using System;

namespace n_PyVarList
{
    //要存放在VarProxy中的变量要用VarList,其他没有用VarList的变量及常量要存放在VdataList中
    public static class VarList
    {
        private static n_PyVarNode.VarNode[] NodeSet;
        public static int length;

        private static Int32 StaticAddr;//静态变量地址分配

        public static void Init()
        {
            NodeSet = new n_PyVarNode.VarNode[20000];
        }

        public static void Clear()
        {
            length = 0;
            StaticAddr = 0;
        }

        //是否允许定义静态变量
        public static Boolean CanDefineStatic(string Name)
        {
            // Refuses a name only if a static variable already has it; a local variable of the
            // same name does not block it.
            for (int i = 0; i < length; i++)
            {
                if (NodeSet[i].Name == Name && NodeSet[i].Static) return (false);
            }
            return (true);
        }

        //是否允许定义局部变量
        public static Boolean CanDefineLocal(int FunctionIndex, string Name)
        {
            // Any variable under the same function index with that name blocks, whether it is
            // static or not.
            for (int i = 0; i < length; i++)
            {
                if (NodeSet[i].FunctionIndex == FunctionIndex && NodeSet[i].Name == Name) return (false);//过程名重复定义也不算
            }
            return (true);
        }

        //得到局部变量的下标（索引很慢）
        public static int GetLocalIndex(int FunctionIndex, string Name)
        {
            for (int i = length - 1; i >= 0; i--)//注意,不能从0开始搜索,只能找最后一个匹配的
            {
                if (!NodeSet[i].Static && NodeSet[i].Name == Name && NodeSet[i].FunctionIndex == FunctionIndex) return (i);
            }
            return (-1);
        }

        //得到静态变量的下标（索引很慢）
        public static int GetStaticIndex(string Name)
        {
            for (int i = length - 1; i >= 0; i--)//注意,不能从0开始搜索,只能找最后一个匹配的
            {
                if (NodeSet[i].Name == Name && NodeSet[i].Static) return (i);
            }
            return (-1);
        }

        //添加新变量
        public static int Add(n_PyVarNode.VarNode v)
        {
            if (v.Static)
            {
                // Incrementing first means the first static gets address 1, the second 2, and so
                // on.
                StaticAddr++;
                v.Addr = StaticAddr;
            }
            NodeSet[length] = v;
            length++;
            // The returned index is the one Get and the Get*Index methods work with.
            return (length - 1);
        }

        public static string Show()
        {
            string info = "";
            for (int i = 0; i < length; i++)
            {
                info = info + "Name:" + NodeSet[i].Name + ", FIndex:" + NodeSet[i].FunctionIndex + ", Static:" + NodeSet[i].Static + ", Addr:" + NodeSet[i].Addr + "\n";
            }
            return (info);
        }

        public static n_PyVarNode.VarNode Get(int Index)
        {
            return (NodeSet[Index]);
        }
    }

}
