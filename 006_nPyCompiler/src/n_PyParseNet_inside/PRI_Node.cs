namespace n_PyParseNet_inside
{
	//运算符优先级的结点
	public class PRI_Node
	{
		public string Oper;
		/// <summary>
		/// The level comes from pri.lst. GetPRI gives -1 for operators that are not listed.
		/// </summary>
		public int Level;
		
		//================================================
		//功  能：构造函数
		//参  数：string v_Oper    运算符
		//        int    v_Level   运算符的优先级
		//返回值：
		//================================================   
		public PRI_Node(string v_Oper , int v_Level)
		{
			Oper = v_Oper;
			Level = v_Level;   
		}
	}
}
