/*
 * Pairs a label name with its address; ToString formats both for listings.
 */
namespace n_PyLabelNode
{
    public class LabelNode
    {
        public string Name;
        public int Addr;
        public LabelNode(string name ,int a)
        {
            Name = name;
            Addr = a;
        }
        public override string ToString()
        {
            return "名称: " + Name + " 地址: " + Addr;
        }
    }
}
