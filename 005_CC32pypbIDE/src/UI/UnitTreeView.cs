/*
 * Builds and manages the tree of units, functions, variables and constants. It draws each node in
 * colour from the kind stored in the node's Name and jumps the editor to a node's line. Expanded
 * nodes are recorded in one string, so ComeBack can restore them after the tree is rebuilt.
 * isNotUpData is set during programmatic expand and collapse so those changes don't overwrite the
 * record.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using n_ctext;
namespace n_UnitTreeView
{
	public static class UnitTreeView
	{
		public static TreeView UnitTree;
		static bool isNotUpData;
		/// <summary>
		/// Record of expanded nodes as ";Root;Parent-Child;" entries. Init sets it to " ", so
		/// ComeBack before any user expand restores nothing.
		/// </summary>
		static string Expandednodes;
		static Timer timer;
		static CTextBox ctext;
		
		
		
		
		public static TreeView Init()
		{
			UnitTree=new TreeView();
			UnitTree.Visible=true;
			UnitTree.Dock=DockStyle.Fill;
			
			UnitTree.DrawNode+=NodeDraw;
			
			UnitTree.AfterCollapse+=TreeView1AfterCollapse;
			UnitTree.AfterExpand+=TreeView1AfterExpand;
			
			Expandednodes=" ";
			
			isNotUpData=false;
			
			timer=new Timer();
			timer.Enabled=false;
			timer.Interval=1;
			timer.Tick+=Timer_Tick;
			return UnitTree;
		}
		
		public static void Clear()
		{
			UnitTree.Nodes.Clear();
			UnitTree.Refresh();
		}
		
		
		
		public static void AddNode(TreeNode n)
		{
			UnitTree.Nodes.Add(n);
		}
		
		public static void ExpandAll()
		{
			isNotUpData=true;
			UnitTree.ExpandAll();
			isNotUpData=false;
		}
		public static void CollapseAll()
		{
			isNotUpData=true;
			UnitTree.CollapseAll();
			isNotUpData=false;
		}
		/// <summary>
		/// Collapses everything, then expands each root and child whose ";Text;" or
		/// ";Parent-Child;" entry is in the record. Nodes are matched by text only, so two nodes
		/// with the same text share an entry.
		/// </summary>
		public static void ComeBack()
		{
			isNotUpData=true;
			UnitTree.CollapseAll();
			foreach(TreeNode n in UnitTree.Nodes)
			{
				if(Expandednodes.IndexOf(";"+n.Text+";")!=-1)
				{
					n.Expand();
					foreachNodeExpand(n);
				}
			}
			UnitTree.Refresh();
			isNotUpData=false;
		}
		
		/// <summary>
		/// The jump runs on a 1 ms timer tick, so it happens after the current tree event has
		/// finished.
		/// </summary>
		public static void GotoSelectedNode(CTextBox text)
		{
			ctext=text;
			timer.Enabled=true;
		}
		
		
		private static void foreachNodeExpand(TreeNode Fnode)
		{
			foreach(TreeNode n in Fnode.Nodes)
			{
				if(Expandednodes.IndexOf(";"+Fnode.Text+"-"+n.Text+";")!=-1)
				{
					n.Expand();
					foreachNodeExpand(n);
				}
			}
		}
		
		private static void foreachNodeAddName(TreeNode Fnode)
		{
			foreach(TreeNode n in Fnode.Nodes)
			{
				if(n.IsExpanded)
				{
					Expandednodes=Expandednodes+Fnode.Text+"-"+n.Text+";";
					foreachNodeAddName(n);
				}
			}
		}
		
		/// <summary>
		/// Node Name holds "target,kind", and the kind after the comma picks the colour or the
		/// split layout. Nodes whose bounds start left of x=10 draw nothing.
		/// </summary>
		private static void NodeDraw(object sender, DrawTreeNodeEventArgs e)
		{
			
			if(e.Bounds.Location.X<10)
			{
				
				return;
			}
			
			Color UnitC=Color.Navy;
			Color SetC=Color.Green;
			Color VarValueC=Color.Olive;
			Color Const=Color.Gray;
			//色块绘制
			switch(e.Node.Name.Split(',')[1])
			{
				case "unit":Set(e,UnitC);break;
				
				case "PublicFunctionSet":Set(e,SetC);break;
				case "PrivateFunctionSet":Set(e,SetC);break;
				
				case "PublicVarSet":Set(e,VarValueC);break;
				case "PrivateVarSet":Set(e,VarValueC);break;
				
				case "PublicConstSet":Set(e,Const );break;
				case "PrivateConstSet":Set(e,Const);break;
				
				
				case "PublicFunction":Function(e);break;
				case "PrivateFunction":Function(e);break;
				
				case "PublicVar":VarAndConst(e);break;
				case "PrivateVar":VarAndConst(e);break;
				
				case "PublicConst":VarAndConst(e);break;
				case "PrivateConst":VarAndConst(e);break;
			}
			return;
		}
		
		/// <summary>
		/// Any user collapse or expand rebuilds the record from the whole tree. A root U with child
		/// F both expanded gives ";U;U-F;".
		/// </summary>
		private static void TreeView1AfterCollapse(object sender, TreeViewEventArgs e)
		{
			if(isNotUpData)
				return;
			
			Expandednodes=";";
			foreach(TreeNode n in UnitTree.Nodes)
			{
				if(n.IsExpanded)
				{
					Expandednodes=Expandednodes+n.Text+";";
					foreachNodeAddName(n);
				}
			}
		}
		
		private static void TreeView1AfterExpand(object sender, TreeViewEventArgs e)
		{
			if(isNotUpData)
				return;
			
			Expandednodes=";";
			foreach(TreeNode n in UnitTree.Nodes)
			{
				if(n.IsExpanded)
				{
					Expandednodes=Expandednodes+n.Text+";";
					foreachNodeAddName(n);
				}
			}
		}
		
		private static void Set(DrawTreeNodeEventArgs e,Color c)
		{
			e.Graphics.DrawString(e.Node.Text,UnitTree.Font,
			                      new SolidBrush(c),
			                      e.Bounds.Location.X,e.Bounds.Location.Y);
		}
		
		/// <summary>
		/// Splits text such as "int foo(a,b)" at the last '(' and ')' and at the last space before
		/// them, giving type "int", name "foo" and parameters "a" and "b". Each piece is drawn
		/// after the last, and Dec takes 5 pixels off every measured width to close the gaps.
		/// </summary>
		private static void Function(DrawTreeNodeEventArgs e)
		{
			int len=e.Node.Text.LastIndexOf(")");
			int s=e.Node.Text.LastIndexOf("(");
			string head=e.Node.Text.Remove(s);
			string par=e.Node.Text.Substring(s+1,len-s-1);
			int b=head.LastIndexOf(' ');
			string type=head.Remove(b);
			string name=head.Remove(0,b+1);
			int Dec=5;
			float Width=0;
			
			e.Graphics.DrawString(type,UnitTree.Font,
			                      Brushes.Blue,
			                      e.Bounds.Location.X,e.Bounds.Location.Y);
			Width+=e.Graphics.MeasureString(type,UnitTree.Font).Width-Dec;
			
			e.Graphics.DrawString(" "+name,UnitTree.Font,
			                      Brushes.DarkSlateGray,
			                      e.Bounds.Location.X+Width,e.Bounds.Location.Y);
			Width+=e.Graphics.MeasureString(" "+name,UnitTree.Font).Width-Dec;
			
			e.Graphics.DrawString("(",UnitTree.Font,
			                      Brushes.DarkSlateGray,
			                      e.Bounds.Location.X+Width,e.Bounds.Location.Y);
			Width+=e.Graphics.MeasureString("(",UnitTree.Font).Width-Dec;
			
			string [] p= par.Split(',');
			int i;
			for(i=0;i<p.Length;i++)
			{
				e.Graphics.DrawString(p[i],UnitTree.Font,
				                      Brushes.Blue,
				                      e.Bounds.Location.X+Width,e.Bounds.Location.Y);
				Width+=e.Graphics.MeasureString(p[i],UnitTree.Font).Width-Dec;
				if(i==p.Length-1)
					break;
				
				e.Graphics.DrawString(",",UnitTree.Font,
				                      Brushes.DarkSlateGray,
				                      e.Bounds.Location.X+Width,e.Bounds.Location.Y);
				Width+=e.Graphics.MeasureString(",",UnitTree.Font).Width-Dec;
			}
			
			e.Graphics.DrawString(")",UnitTree.Font,
			                      Brushes.DarkSlateGray,
			                      e.Bounds.Location.X+Width,e.Bounds.Location.Y);
			
			
		}
		private static void VarAndConst(DrawTreeNodeEventArgs e)
		{
			// The last space divides type from name; this text has no leading space, so the name
			// starts right at the type's measured width.
			int s=e.Node.Text.LastIndexOf(' ');
			string type=e.Node.Text.Remove(s);
			string name=e.Node.Text.Remove(0,s+1);
			float Width=0;
			
			e.Graphics.DrawString(type,UnitTree.Font,
			                      Brushes.Blue,
			                      e.Bounds.Location.X,e.Bounds.Location.Y);
			Width+=e.Graphics.MeasureString(type,UnitTree.Font).Width;
			
			e.Graphics.DrawString(name,UnitTree.Font,
			                      Brushes.DarkSlateGray,
			                      e.Bounds.Location.X+Width,e.Bounds.Location.Y);
		}
		
		
		/// <summary>
		/// The part before the comma is an editor line number, and "!" means there is no target.
		/// Both an exception and a -1 result from line lookup show the same message in FlashBox and
		/// stop the jump.
		/// </summary>
		private static void Timer_Tick(object sender, EventArgs e)
		{
			timer.Enabled=false;
			string NodeData=UnitTree.SelectedNode.Name;
			
			string i=NodeData.Split(',')[0];
			if(i=="!")
				return;
			
			int a=int.Parse(i);
			int c=0;
			
			try
			{
				c=ctext.GetFirstCharIndexFromLine(a);
			}
			catch
			{
				AppContext.FlashBox.Run("发现无效的函数定位点,可能是以下原因:\n1 目标文件已关闭;\n2 修改后未编译更新;\n3 其他原因.");
				return;
			}
			
			if(c==-1)
			{
				AppContext.FlashBox.Run("发现无效的函数定位点,可能是以下原因:\n1 目标文件已关闭;\n2 修改后未编译更新;\n3 其他原因.");
				return;
			}
			ctext.Focus();
			ctext.SelectBackLine(a);
			ctext.Focus();
			
		}
	}
}
