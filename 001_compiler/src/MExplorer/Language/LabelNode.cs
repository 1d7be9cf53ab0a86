
/*
 * Holds one label: its source Name, the generated LabelName, a level, and the index of the owning
 * function, which LabelList matches together with Name.
 */
namespace n_LabelNode
{
    public  class LabelNode
    {
        public string Name;
        public string LabelName;
        public int Level;
        public int FunctionIndex;

        public LabelNode(string name,string labelName,int level,int functionIndex)
        {
            Name=name;
            LabelName=labelName;
            Level=level;
            FunctionIndex=functionIndex;
        }

        public override string ToString()
        {
            return "名称: "+LabelName+" 级别: "+Level+" 函数序号: "+FunctionIndex;
        }
    }
}
