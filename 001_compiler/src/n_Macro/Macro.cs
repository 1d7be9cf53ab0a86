/*
 * Expands an intermediate instruction listing into assembly for each configured chip, using named
 * macros from a per-CPU rule file. LoadFile must run first, reading each CPU's "asmoper.lst"
 * through LibStandard into static arrays. DeployOnceMacro selects the chip's array into the shared
 * Lib field that GetRule searches. It rewrites each line by its prefix with sizes and addresses
 * from the function, variable and address lists, then expands the rule named by the line's first
 * token and passes the body to ConstExpression.
 */
using System.Text;
using n_Config;
using n_ConstExpression;
using n_OS;
using n_ET;
using n_FunctionList;
using n_VdataList;
using n_VarType;
using n_AddressList;
using n_Interrupt;
using i_Compiler;
using n_CDebug;

namespace n_Macro
{
	//非常量表达式中的宏编译工作，对所有芯片都有效
	public static class Macro
	{
		//静态的内置汇编
		static string[] MCS51_Lib;
		static string[] ATMEGA_Lib;
		static string[] SPCE061A_Lib;
		static string[] CORTEX_M0_Lib;
		static string[] PC80X86_Lib;
		static string[] VM_Lib;
		/// <summary>
		/// Rule lines for the current chip, set by DeployOnceMacro and read by GetRule.
		/// </summary>
		static string[] Lib;
		
		public static void LoadFile()
		{						
			MCS51_Lib=LibStandard(Compiler.OpenCompileFile("compiler"+OS.PATH_S+"CPU"+OS.PATH_S+"MCS51"+OS.PATH_S+"asmoper.lst"));			
			ATMEGA_Lib=LibStandard(Compiler.OpenCompileFile("compiler"+OS.PATH_S+"CPU"+OS.PATH_S+"ATMEGA"+OS.PATH_S+"asmoper.lst"));
			SPCE061A_Lib=LibStandard(Compiler.OpenCompileFile("compiler"+OS.PATH_S+"CPU"+OS.PATH_S+"SPCE061A"+OS.PATH_S+"asmoper.lst"));
			CORTEX_M0_Lib=LibStandard(Compiler.OpenCompileFile("compiler"+OS.PATH_S+"CPU"+OS.PATH_S+"CORTEX M0"+OS.PATH_S+"asmoper.lst"));
			PC80X86_Lib=null;
			VM_Lib=LibStandard(Compiler.OpenCompileFile("compiler"+OS.PATH_S+"CPU"+OS.PATH_S+"VM"+OS.PATH_S+"asmoper.lst"));			
		}
		
		public static string[] DeployMacro(string[] Source)
		{
			string[] R=new string[Config.ChipNumber];
			for(int i=0;i<Source.Length;++i)
			{
				Config.SetChipIndex(i);
				R[i]=DeployOnceMacro(Source[i]);
			}
			return R;			
		}
		
		public static string DeployOnceMacro(string Source)
		{
			int LabelAmount=0;
			StringBuilder Result=new StringBuilder("");
			StringBuilder TempBuffer=new StringBuilder("");
			string[] Cut=Source.TrimEnd('\n').Split('\n');						
			Lib=SelectLib();			
			//逐行翻译，此处有两个重要的参数：
			//1.行数i，向前减唯一可以将某一条宏变长的行为--这不会发生
			//2.LabelAmount，在遇到宏的时候会自动加一从而保证局_label的唯一性--在遇到宏的时候加
			for(int i=0;i<Cut.Length;++i)
			{
				string[] Split=Cut[i].Split(' ');
				if(Cut[i].StartsWith("函数调用 "))
				{
					int index=int.Parse(Split[1]);
					// Calls to "interface" functions become a direct "call" to RefValue without
					// macro expansion; other calls fall through to rule lookup.
					if(FunctionList.Get(index).InterType=="interface")
					{
						string FunctionName=FunctionList.Get(index).RefValue;
						Result.Append("call "+FunctionName);
						Result.Append("\n");
						continue;
					}					
				}
				
				
				if(Cut[i].StartsWith("内嵌汇编 "))
				{					
					// The prefix "内嵌汇编 " is five characters long, so the rest of the line is
					// copied unchanged.
					Result.Append(Cut[i].Remove(0,5));
					Result.Append("\n");
					continue;
				}
				
				if(Cut[i].StartsWith("系统标志 "))
				{
					string p=Cut[i].Split(' ')[1];
					Debug.Deal(p);
					continue;
				}
				
				
				if(Cut[i].StartsWith("设置堆栈 "))//设置堆栈大小，暂时无法分析
				{					
					int VBaseID=VdataList.GetIndex(VarType.VBase);
					// The stack top n lies past the highest static VBase address plus
					// Interrupt.GetStackNumber(); the length m is 50 unless InterruptSpaceNumber
					// is not -1. With highest address 99, stack number 0 and the default length,
					// the line becomes "设置堆栈 100 49".
					int n=AddressList.StaticMaxAddr[VBaseID]+ 1 + Interrupt.GetStackNumber();//设置堆栈的顶部挪到除VBase的最后一个地址后面即可
					int index=int.Parse(Split[1]);//函数索引
					int m=50;//堆栈长度
					int q=FunctionList.Get(index).InterruptSpaceNumber;
					if(q!=-1)
					{
						m=q;
					}
						
					Interrupt.AddStackNumber(m);
					Cut[i]=Split[0]+" "+n+" "+(m-1);
				}
				
				if(Cut[i].StartsWith("转移形参 "))
				{					
					int index=int.Parse(Split[1]);
					int size=FunctionList.Get(index).VarSize;
					// A zero VarSize drops the line entirely.
					if(size==0)continue;					
					Cut[i]=Split[0]+" "+size;
				}
				
				if(Cut[i].StartsWith("堆栈递增 ")||Cut[i].StartsWith("堆栈递减 "))
				{
					int index=int.Parse(Split[1]);
					int VBaseID=VdataList.GetIndex(VarType.VBase);
					// The highest VBase address recorded for the index, minus the VBase start,
					// plus one, rounded up to a multiple of 4; a negative difference gives 0.
					// Highest 10 and start 0 give 11, padded to 12.
					int dta=AddressList.MaxUsedAddressList[VBaseID][index] - VdataList.Get(VBaseID).StartAddress;
					if(dta<0)dta=0;
					else dta+=1;					
					int remain=dta%4;//补齐
					if(remain!=0)
					{
						dta+=(4-remain);
					}
					Cut[i]=Split[0]+" "+dta;
				}
				
				//接口情况比较特殊：第一次传值的时候转移过来了，实参被冲掉，所以必须在保护和恢复的时候运算实参！压堆栈
				if(Cut[i]=="保护接口实参"||Cut[i]=="恢复接口实参")
				{
					Cut[i]+=" "+Interrupt.StartAddrOfBaseCode;
				}
				
				if(Cut[i].StartsWith("函数尺寸_"))
				{					
					int size=int.Parse(Split[1]);
					int Index=int.Parse(Split[2]);
					string VarName=Split[0].Split('_')[1];
									
					int VBaseID=VdataList.GetIndex(VarType.VBase);
					// Unlike the stack case, d is neither clamped nor padded; the line is renamed
					// into a "常量赋值_" macro and expanded like any other.
					int d=AddressList.MaxUsedAddressList[VBaseID][Index] - VdataList.Get(VBaseID).StartAddress + 1;
															
					
					Cut[i]="常量赋值_"+VarName+" "+size+" "+d+" "+"temp";									
				}
				
				//判断宏并实施替换
				Split=Cut[i].Split(' ');
				string Rule=GetRule(Split[0]);
				// A line whose first token has no rule, or whose rule is only a header, emits
				// nothing.
				if(Rule==null) continue;
				string[] Lib=Rule.TrimEnd('\n').Split('\n');
				string[] Para=Lib[0].Split(' ');
				if(Lib.Length==1)
				{
					continue;
				}
				TempBuffer.Length=0;//替换前清空这个玩意儿
				// Each expansion gets a fresh prefix for "@label" (l0_, l1_ and so on), keeping
				// labels distinct within one call's output.
				string RealLabelName="l"+LabelAmount+"_";
				for(int Line=1;Line<Lib.Length;++Line)
				{															
					// Header tokens are "#", the name and then the parameters, so parameter k
					// pairs with line token k-1 and is replaced as plain text.
					for(int k=2;k<Para.Length;++k)//准备替换每个形参
					{
						//参数和父接受参数个数是一样的，替换时候也就很合理啦
						Lib[Line]=Lib[Line].Replace(Para[k],Split[k-1]);												
					}
					//_Lbel的处理方式
					Lib[Line]=Lib[Line].Replace(@"@label",RealLabelName);
					TempBuffer.Append(Lib[Line]);
					TempBuffer.Append("\n");	
				}
				++LabelAmount;									
				
				Result.Append(";------------------------- "+Cut[i]+"\n");
				//TempBuffer往里递送常量表达式
				Result.Append(ConstExpression.Expression(TempBuffer.ToString()));
			}						
			return Result.ToString();
		}
		
		
		//作用是解耦原来的 没有\n 结束
		static string[] LibStandard(string Lib)
		{				
			// The text must contain "\n<end>"; everything from there on is cut, and "//" comments
			// and blank lines are removed.
			Lib=Lib.Remove(Lib.IndexOf("\n<end>"));			
			Lib=Lib.Replace('\t',' ');			
			string[] Temp=Lib.Split('\n');
			string[] Buffer=new string[Temp.Length];
			int Count=0;
			for(int i=0;i<Temp.Length;++i)
			{
				int x=Temp[i].IndexOf("//");
				if(x!=-1)				
				{
					Temp[i]=Temp[i].Remove(x);					
				}
				if(Temp[i].Trim(' ')=="")
				{
					continue;
				}				
				Buffer[Count]=Temp[i];
				++Count;
			}
			string[] Parse=new string[Count];
			for(int i=0;i<Count;++i)
			{
				Parse[i]=Buffer[i];
			}
			return Parse;
						
		}
		
		
		static string GetRule(string Name)
		{
			//Search the macro in Library;
			for(int i=0;i<Lib.Length;++i)
			{				
				// A rule runs from its "# Name" header to the next line starting with "# ";
				// without such a following line it is not found and the error is reported.
				if(!(Lib[i].StartsWith("# ")&&Lib[i].Split(' ')[1]==Name))
				{
					continue;
				}
				for(int end=i+1;end<Lib.Length;++end)
				{
					if(Lib[end].StartsWith(@"# "))
					{
						string Result="";
						for(int j=i;j<end;++j)
						{
							Result+=Lib[j]+"\n"; 
						}
						return Result;
					}
				}
			}
			ET.WriteLineError(0,0,"未知的汇编运算定义:"+Name);
			return null;
		}
		
		
		
		static string[] SelectLib()
		{
			string Temp=Config.GetCPU();
			
			// "MEGA" and "MCS" match by prefix and other CPU names match exactly; an unknown name
			// reports an error and returns null.
			if(Temp.StartsWith("MEGA"))
			{
				return ATMEGA_Lib;
			}
			
			else if(Temp.StartsWith("MCS"))
			{
				return MCS51_Lib;
			}
			
			else
			{
				switch(Temp)
				{
				case("SPCE061A"):
					return SPCE061A_Lib;
				case("LPC1114"):
					return CORTEX_M0_Lib;
				case("PC80X86"):
					return PC80X86_Lib;
				case("VM"):
					return VM_Lib;
					
				}
			}
			ET.ShowError("未知的芯片类型: "+Config.GetCPU());
			return null;
		}
		
		
	}
}
