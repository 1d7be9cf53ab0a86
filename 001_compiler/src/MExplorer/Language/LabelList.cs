/*
 * Stores LabelNode entries in a fixed 1000-slot array after Init and finds them by a linear scan
 * on the pair of source name and function index, so the same name may appear in different
 * functions without clashing.
 */
using System.Collections.Generic;
using n_LabelNode;

namespace n_LabelList
{
    public static class LabelList
    {
        private static Dictionary<string,LabelNode> NodeDic=null;
        private static LabelNode[] NodeSet=null;
        public static int length=0;

        public static void Init()
        {
            NodeSet=new LabelNode[1000];
            NodeDic=new Dictionary<string,LabelNode>();
        }

        public static void Clear()
        {
            // Resets only the count; old slots are overwritten by later Adds.
            length=0;
            NodeDic.Clear();
        }

        public static string Show()
        {
            string fReturn="";
            for(int i=0;i<length;i++)
            {
                fReturn+=NodeSet[i].ToString()+"\n";
            }
            return fReturn;
        }

        public static void Add(LabelNode f)
        {
            NodeSet[length]=f;
            length++;
        }

        public static bool isExist(string Name,int FunctionIndex)
        {
            for(int i=0;i<length;i++)
            {
                if(NodeSet[i].Name==Name&&NodeSet[i].FunctionIndex==FunctionIndex)
                {
                    return true;
                }
            }
            return false;
        }

        public static string GetLabelName(string Name,int FunctionIndex)
        {
            for(int i=0;i<length;i++)
            {
                if(NodeSet[i].Name==Name&&NodeSet[i].FunctionIndex==FunctionIndex)
                {
                    // The first entry added for the pair wins; null means no such label.
                    return NodeSet[i].LabelName;
                }
            }
            return null;
        }
    }
}
