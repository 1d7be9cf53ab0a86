/*
 * Expands a block of text line by line, evaluating constant definitions and conditional sections
 * and returning the lines that remain. Lines beginning with "$" are evaluated by GetValue into
 * "name,value" pairs that build up in a space-separated list. Every later line has each pair
 * substituted into it as plain text before it is examined. "#if" lines keep or drop the lines up
 * to the next "#endif", and "#endif" lines never reach the output.
 */
using System.Text;
using n_ConstString;
using n_ET;
 
namespace n_ConstExpression
{
	public static class ConstExpression
	{	
		static public StringBuilder Expression(string Source)
		{
			string Define=null;
			StringBuilder Result=new StringBuilder("");
			// Trailing newlines are trimmed so the split adds no empty last line.
			string[] Cut=Source.TrimEnd('\n').Split('\n');
			for(int i=0;i<Cut.Length;i++)
			{
				if(Cut[i].StartsWith("#endif"))
				{
					continue;
				}
				
				if(Define!=null)
				{
					string[] D=Define.TrimEnd(' ').Split(' ');
					for(int j=0;j<D.Length;j++)
					{
						string[] k=D[j].Split(',');
						// Substitution runs before the "$" and "#if" checks, so a definition may
						// use earlier names and an "#if" argument may be a defined name: if "$n"
						// was defined as 3, "#if $n" becomes "#if 3".
						Cut[i]=Cut[i].Replace(k[0],k[1]);				
					}
				}				
				
				if(Cut[i].StartsWith("$"))
				{
					Define=Define+GetValue(Cut[i])+" ";
				}
				else if(Cut[i].StartsWith("#if "))
				{
					// The second token must parse as an int; zero skips forward to the "#endif"
					// line, which the loop's increment then steps past, while nonzero drops only
					// the "#if" line and keeps the body.
					string Val=Cut[i].Split(' ')[1];
					if(int.Parse(Val)==0)
					{
						while(!Cut[i].StartsWith("#endif"))++i;
					}
					else continue;
				}
				else Result.Append(Cut[i]+"\n");
			}
			return Result;
		}
		
		static string GetValue(string Exp)
		{			
			// The token count selects the form: three tokens assign, four apply a unary operator,
			// five a binary one; the second token is never read, and the first, "$" included,
			// becomes the name.
			string[] Cut=Exp.Split(' ');
			if(Cut.Length==3)
			{
				return 赋值运算(Cut);
			}			
			else if(Cut.Length==4)
			{
				return 单目运算(Cut);
			}
			else if(Cut.Length==5)
			{
				return 双目运算(Cut);
			}
			else
			{
				ET.ShowError("未知的常量表达式类型: "+Exp);
				return null;
			}
		}
		
		static string 赋值运算(string[] Cut)
		{	
			string s=null;//废弃路线
			// The operand text goes through ConstString.GetValue and must yield an int.
			int v=int.Parse(ConstString.GetValue(ref s,Cut[2],0));
			return Cut[0]+","+v;
		}
		
		static string 单目运算(string[] Cut)
		{
			string s=null;//废弃路线
			int v=int.Parse(ConstString.GetValue(ref s,Cut[3],0));
			// "-" negates the value; "!" gives 1 for zero and 0 otherwise.
			if(Cut[2]=="-")
			{
				return Cut[0]+","+(-v);
			}
			else if(Cut[2]=="!")
			{
				if(v==0)
				{
					return Cut[0]+",1";
				}
				else 
				{
					return Cut[0]+",0";
				}
			}
			else 
			{
				ET.ShowError("未定义的单目运算: "+Cut[2]);
				return null;
			}
		}
		
		static string 双目运算(string[] Cut)
		{
			string Draw=null;//废弃路线
			// "string_equal" compares the two operand tokens as raw text without evaluating them.
			if(Cut[3]=="string_equal")
			{
				if(Cut[2]==Cut[4])
				{
					return Cut[0]+",1";
				}
				else 
				{
					return Cut[0]+",0";
				}
			}
			else
			{
				// Both operands are ulong, so subtraction wraps: 2 - 3 gives 18446744073709551615.
				ulong V0=ulong.Parse(ConstString.GetValue(ref Draw,Cut[2],0));
				ulong V1=ulong.Parse(ConstString.GetValue(ref Draw,Cut[4],0));
				if(Cut[3]=="+"){return Cut[0]+","+(V0+V1);}
				else if(Cut[3]=="-"){return Cut[0]+","+(V0-V1);}
				else if(Cut[3]=="*"){return Cut[0]+","+(V0*V1);}
				else if(Cut[3]=="/"){return Cut[0]+","+(V0/V1);}
				else if(Cut[3]=="%"){return Cut[0]+","+(V0%V1);}
				else if(Cut[3]=="`"){return Cut[0]+","+(ulong)System.Math.Pow(V0,(V1%256));}
				
				else if(Cut[3]=="<<"){return Cut[0]+","+(V0<<((int)(V1%256)));}
				else if(Cut[3]==">>"){return Cut[0]+","+(V0>>((int)(V1%256)));}
				
				else if(Cut[3]=="&&")
				{
					// Logical and comparison operators yield 1 or 0.
					if(V0!=0&&V1!=0)
					{
						return Cut[0]+",1";
					}
					else return Cut[0]+",0";
				}
				else if(Cut[3]=="||")
				{
					if(V0!=0||V1!=0)
					{
						return Cut[0]+",1";
					}
					else return Cut[0]+",0";
				}
				
				else if(Cut[3]==">")
				{
					if(V0>V1)
					{
						return Cut[0]+",1";
					}
					else return Cut[0]+",0";
				}else if(Cut[3]=="<")
				{
					if(V0<V1)
					{
						return Cut[0]+",1";
					}
					else return Cut[0]+",0";
				}else if(Cut[3]==">=")
				{
					if(V0>=V1)
					{
						return Cut[0]+",1";
					}
					else return Cut[0]+",0";
				}else if(Cut[3]=="<=")
				{
					if(V0<=V1)
					{
						return Cut[0]+",1";
					}
					else return Cut[0]+",0";
				}else if(Cut[3]=="==")
				{
					if(V0==V1)
					{
						return Cut[0]+",1";
					}
					else return Cut[0]+",0";
				}else if(Cut[3]=="!=")
				{
					if(V0!=V1)
					{
						return Cut[0]+",1";
					}
					else return Cut[0]+",0";
				}
				
				else 
				{
					ET.ShowError("未定义的双目运算: "+Cut[3]);
					return null;
				}
			}
		}
	}
}
