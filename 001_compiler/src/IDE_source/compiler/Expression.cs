/*
 * Translates parse-tree expression nodes into a linear list of intermediate instructions for the
 * function currently being compiled. Each node is a string array in ParseNet.NodeSet: element 0 is
 * a tag, and the other elements are indices into that same table or into WordList. The recursive
 * methods add VarNode entries, mostly temporaries, to VarList and return their index, or -1 after
 * an error has been written, which callers pass upward. Instructions are emitted in evaluation
 * order through AddIns. In reentrant mode AddIns wraps each one with load and save codes and keeps
 * the latest result in LastOperVarIndex, so an instruction that consumes it right away can skip a
 * store and reload; WriteBack flushes that pending result. Deploy.ExpLevel is raised on every
 * nested entry and decides when the outermost operation of a statement writes its result back.
 */
using System;
using System.Collections.Generic;

using n_Config;
using n_Deploy;
using n_CallList;
using n_ET;
using n_OS;
using n_FunctionCodeList;
using n_FunctionList;
using n_Parse;
using n_Operation;
using n_ConstString;
using n_ParseNet;
using n_Param;
using n_VarList;
using n_VarNode;
using n_VarType;
using n_VdataList;
using n_UnitList;
using n_WordList;
using n_StructList;

namespace n_Expression
{
	public static class Expression
	{
		//<表达式>  ->  <括号运算> 
		//              <双目运算符> : <操作数> <双目运算符> <操作数>
		//              <单目运算符> : <单目运算符> <操作数>
		//				<函数地址> : <函数标记>
		//              <函数调用> : <函数标记> (<实参列表>)
		//				<变量> : [元件名.]变量名
		//				<新变量> : 基本变量类型 变量名
		//              <表达式> : <表达式>
		//              
		//<操作数>  -> <表达式>


		//参数   Index：Node数组的索引
		public static int 表达式(int Index)
		{
			// The counter is raised before dispatch and is only ever increased in this class. The
			// value a nested handler sees therefore counts every handler entered since the counter
			// was last reset. 双目运算, 单目运算 and 新变量 compare it against fixed values to recognise the
			// outermost operation of a statement.
			Deploy.ExpLevel ++;
			int Result = -1;
			string tString = ParseNet.NodeSet[Index][0];
			// Dispatches on the node tag in element 0. An unknown tag is passed to ET.ShowError
			// and leaves Result at -1.
			switch (tString)
			{
				case "@括号运算":
					Result = 括号运算(Index);
					break;				
				case "@双目运算符":
					Result = 双目运算(Index);
					break;
				case "@单目运算":
					Result = 单目运算(Index);
					break;		
				case "@函数地址":
					Result = 函数地址(Index);
					break;
				case "@函数变量尺寸":
					Result = 函数变量尺寸(Index);
					break;
				case "@函数调用":
					Result = 函数调用(Index);
					break;
				case "@变量":
					Result = 变量(Index);
					break;
				case "@新变量":
					Result = 新变量(Index);
					break;	
				case "@表达式":
					// A wrapper node holds only the inner expression's node index in element 1, so
					// it recurses and adds one more level.
					Result = 表达式(int.Parse(ParseNet.NodeSet[Index][1]));
					break;
				default:
					ET.ShowError("<常量表达式> 未定义的运算项: " + tString);
					break;
			}
			return Result;
		}
		
		private static int 括号运算(int Index)
		{
			// Parentheses add a level of their own before re-entering 表达式, which pushes any
			// operation inside them past the levels that trigger write-back. Starting from 0, `(a
			// + b)` reaches 双目运算 with the counter at 4, not 2.
			Deploy.ExpLevel ++;
			return 表达式(int.Parse(ParseNet.NodeSet[Index][2]));
		}
		
		//<双目运算符> : <表达式> 运算符 <表达式>
		private static int 双目运算(int Index)
		{
			Deploy.ExpLevel ++;
			
			// Binary node layout: element 1 is the left operand node, element 2 the operator's
			// word index and element 3 the right operand node.
			int OperIndex = int.Parse(ParseNet.NodeSet[Index][2]);
			string Oper = WordList.GetWord(OperIndex);
			
			bool NeedWriteBack = false;	//是否需要回写 如果是复合表达式的一层 则需要回写
			// Starting from 0, a statement that is only `x + 1` arrives here with the counter at
			// 2, so its result is stored back into x just as with `x += 1`. Deeper binary
			// operations see larger values and return their result instead.
			if(Deploy.ExpLevel == 2)	//只有第二层需要回写(回写只是主表达式的最右边)//第零层是表达式 第二层是运算
			{
				NeedWriteBack = true;
			}
			// Compound operators lose their trailing '=' and always write back, so `+=` becomes
			// `+`. The comparison operators and plain `=` keep their text.
			if(Oper.EndsWith("="))
			{
				switch(Oper)
				{
					case "==":
					case "!=":
					case "<=":
					case ">=":
					case "=":
						break;
					default:
						Oper = Oper.Remove(Oper.Length-1);
						NeedWriteBack = true;
						break;
				}
			}			
			// Both operands are evaluated, left then right, before either result is checked.
			// Instructions for the left side are therefore already emitted even when the right
			// side then fails.
			int Var1 = 表达式(int.Parse(ParseNet.NodeSet[Index][1]));	
			int Var2 = 表达式(int.Parse(ParseNet.NodeSet[Index][3]));
			
			if((Var1 == -1) || (Var2 == -1))
			{
				return -1;
			}
			// Only the right operand is read out of a macro variable here. The left one is kept
			// unread because it may be the target of `=` or `->`.
			Var2 = 读取宏变量(Var2);
			if(Var2 == -1)
			{
				return -1;
			}
			if(Oper == "=")
			{
				赋值运算(Var1,Var2);
				
				// An assignment yields a void temporary, so it gives an enclosing expression no
				// usable value.
				VarNode Temp = new VarNode();
				Temp.SetTempValue("void",Deploy.VarLevel,OperIndex); 
				int VarIndex = VarList.Add(Temp);

				return VarIndex;
				
			}
			else if(Oper == "->")
			{
				引用运算(Var1,Var2);
				VarNode Temp = new VarNode();
				Temp.SetTempValue("void",Deploy.VarLevel,OperIndex); 
				int VarIndex = VarList.Add(Temp);
				return VarIndex;
			}
			
			// WriteVar1 keeps the original left operand, which may be a macro variable, as the
			// write-back target, while Var1 becomes its readable value.
			int WriteVar1 = Var1;
			Var1 = 读取宏变量(Var1);
			if(Var1 == -1)
			{
				return -1;
			}
			
			int VarIndex4 = 双目解析运算(Oper,Var1,Var2);
			if(VarIndex4 == -1)
			{
				return -1;
			}
			else //如果可以写回返回写回位置 
			if( NeedWriteBack )
			{
				// The target is marked IsComp, then the computed result is stored into it through
				// 赋值运算. The caller receives a void temporary instead of the result.
				VarList.Get(WriteVar1).IsComp = true;
				赋值运算(WriteVar1,VarIndex4);
				VarNode Temp = new VarNode();
				Temp.SetTempValue("void",Deploy.VarLevel,OperIndex); 
				int VarIndex = VarList.Add(Temp);
				return VarIndex;
			}			
			return VarIndex4;
		}
		
		/// <summary>
		/// Emits `Oper dest left right` once the operand types agree, and returns the new
		/// temporary. Its type is whatever Operation.GetDoubleReturnType gives for the final pair.
		/// </summary>
		public static int 双目解析运算(string Oper, int Var1, int Var2)
		{
			if(Var1 == -1 || Var2 == -1) return -1;

			// Both operands first go through 读取方法, so any interface-backed reference has already
			// been read into a plain value.
			Var1 = 读取方法(Var1);
			Var2 = 读取方法(Var2);
			if(Var1 == -1 || Var2 == -1)
			{
				return -1;
			}			
			string VarType1 = VarList.Get(Var1).Type;
			string VarType2 = VarList.Get(Var2).Type;
			// A type string containing a comma is narrowed against the other operand's type. The
			// narrowed type is stored back on the node, so later uses see the single type.
			if(VarType1.IndexOf(',') != -1)
			{
				VarType1 = Operation.GetDoubleVarType(VarType1,VarType2);
				VarList.Get(Var1).Type = VarType1;
			}
			if(VarType2.IndexOf(',') != -1)
			{			
				// For the shift operators the right operand is narrowed to uint8 instead of being
				// matched to the left side.
				if(Oper == "<<" || Oper == ">>")
				{
					VarType2 = "uint8";
				}
				else
				{
					VarType2 = Operation.GetDoubleVarType(VarType2,VarType1);
				}
				VarList.Get(Var2).Type = VarType2;
			}
			// "left" converts the right operand to the left type, and "right" converts the left
			// operand to the right type. Any other answer keeps both operands as they are.
			string tSwitchType = Operation.GetSwitchType(Oper,VarType1,VarType2);			
			switch(tSwitchType)
			{
				case "left":
					Var2 = 隐式转换(VarType1,Var2,VarType2);
					if(Var2 == -1)
					{
						return -1;
					}
					VarType2 = VarType1;
					break;
				case "right":
					Var1 = 隐式转换(VarType2,Var1,VarType1);
					if(Var1 == -1)
					{
						return -1;
					}
					VarType1 = VarType2;
					break;
				default:
					break;
			}
			string tReturnType = Operation.GetDoubleReturnType(Oper,VarType1,VarType2);

			// A null return type means the operator has no result for this pair of types. The
			// error is placed at the right operand's location.
			if(tReturnType == null)
			{
				
				ET.WriteParseError(VarList.Get(Var2).Location,
					"<双目解析运算> 运算的操作数类型不合适: " + VarType1 + " " + Oper + " " + VarType2);
				
				return -1;
			}
			
			VarNode Temp = new VarNode();
			Temp.SetTempValue(tReturnType,Deploy.VarLevel,VarList.Get(Var2).Location);
			int tVarIndex = VarList.Add(Temp); 
			AddIns(Oper + " " + tVarIndex + " " + Var1 + " " + Var2);
			
			return tVarIndex;
		}
		
		/// <summary>
		/// Picks how to store Var2 into Var1 by the kind of target: a macro variable, a base type
		/// with implicit conversion, a pointer-to-pointer copy, or an interface write through 写入方法.
		/// It returns nothing, so a failure shows only as the error already written.
		/// </summary>
		public static void 赋值运算(int Var1,int Var2)
		{
			if(Var1 == -1 || Var2 == -1)
			{
				return;
			}
			Var2 = 读取方法(Var2);
			if(Var2 == -1)
			{
				return;
			}
			string VarType1 = VarList.Get(Var1).Type;
			string VarType2 = VarList.Get(Var2).Type;
			string strAddr = VarList.GetAddr(Var1);
			// A `#macro ` address splits on spaces into the keyword, a base variable index and a
			// selector, so `#macro 12 3` gives 12 and 3.
			if(strAddr != null && strAddr.StartsWith("#macro "))
			{
				if(VarType2.IndexOf(',') != -1)
				{
					VarType2 = Operation.GetDoubleVarType(VarType2,VarType1);
					VarList.Get(Var2).Type = VarType2;
				}	
				if(VarType1 != VarType2)
				{
					ET.WriteParseError(VarList.Get(Var1).Location,
						"<赋值运算> 无法写入虚拟变量,类型不同 " + VarType1 + " <- " + VarType2);
				}
				else
				{
					string[] strAddrs = strAddr.Split(' ');
					// While this flag is set, AddIns in reentrant mode brackets the load and the
					// store of the base variable with interrupt disable and enable codes. It is
					// cleared right after this instruction, so no other instruction gets the
					// bracket.
					NeedDisableInt = true;
					// The base variable is both the destination and the first source, so the
					// component update reads, changes and stores that variable.
					AddIns("写入分量 " + strAddrs[1] + " " + strAddrs[1] + " " + Var2 + " #" + strAddrs[2]);
					NeedDisableInt = false;
				}
				
			}
			else if(VarType.isBase(VarType1))//基本变量类型需要转换
			{
				if(VarType2.IndexOf(',') != -1)
				{
					VarType2 = Operation.GetDoubleVarType(VarType2,VarType1);
					VarList.Get(Var2).Type = VarType2;
				}	
				if(VarType1 != VarType2)
				{
					// Var2 is replaced by the converted temporary. A failed conversion returns
					// before the copy is emitted.
					Var2 = 隐式转换(VarType1,Var2,VarType2);
					if(Var2 == -1) return;
				}	
				AddIns("= " + Var1 + " " + Var2);
			}
			else if(VarType.isPointer(VarType1) && VarType.isPointer(VarType2))
			{
				AddIns("= " + Var1 + " " + Var2);
				
			}
			else
			{
				写入方法(Var1,Var2);
			}
		}
		
		
		/// <summary>
		/// Makes Var1 refer to Var2. A base-typed Var2 has its address taken into a new
		/// system-reference temporary. System references to Vdata, structs or arrays are used
		/// directly. A reference to a reference is first read once through its get interface.
		/// </summary>
		public static void 引用运算(int Var1,int Var2)
		{
			
			if(Var1 == -1 || Var2 == -1)
			{
				return;
			}

			int tVarIndex = -1;
			// 如果 Var2 指向的是基本类型，表达式的类型 Var2 是 基本类型
			// 如果 Var2 指向的是复合类型，表达式的类型 Var2 是 引用
			string VarType1 = VarList.Get(Var2).Type;
			
			if(VarType.isBase(VarType1))
			{
				VarNode Temp = new VarNode();
				Temp.SetTempValue(VarType.AddSysRefer(VarType1),Deploy.VarLevel,VarList.Get(Var2).Location);
				tVarIndex = VarList.Add(Temp);
				AddIns("读取地址 " + tVarIndex + " #" + Var2);
			}
			else if(VarType.isSysReferForVdata(VarType1))
			{
				tVarIndex = Var2;
			}
			else if(VarType.isSysReferForStruct(VarType1) || VarType.isSysReferForArray(VarType1))
			{
				tVarIndex = Var2;
			}
			else if(VarType.isSysReferForRefer(VarType1))
			{
				tVarIndex = 读接口(Var2);
				//又得到了引用类型，所以可以继续判断可以做什么赋值运算
			}
			else
			{
				ET.ShowError("<引用指向> 遇到未处理的引用类型赋值:" + VarType1);
			}
			
			
			string VarType2 = VarList.Get(Var1).Type;
			
			// A temporary target of reference-to-reference type is written through its set
			// interface. Every other target gets a plain copy.
			if(VarList.Get(Var1).ActiveType == "temp" && VarType.isSysReferForRefer(VarType2))
			{

				写接口(Var1,tVarIndex);

			}
			else
			{
				AddIns("= " + Var1 + " " + tVarIndex);
			}
		}
		
		/// <summary>
		/// Handles casts and prefix operators. Element 1 is the operator node and element 2 the
		/// operand node.
		/// </summary>
		private static int 单目运算(int Index)
		{
			Deploy.ExpLevel ++;
			
			//最后一级时 同表达式返回
			bool isComp = false;
			// A counter reading of 3 marks the operation as a whole statement. Its result is then
			// assigned back to the operand, and a void temporary is returned.
			if(Deploy.ExpLevel == 3)
			{
				isComp = true;
			}
			
			
			int VarIndex1 = int.Parse(ParseNet.NodeSet[Index][1]);//获得操作符
			string Oper;
			//强制类型转换
			bool isCompl = false;
			// A parenthesised operator is a cast. A base-type name yields `(type)` resolved
			// through Parse.GetType, and any other word yields `(word)` and sets isCompl.
			if(ParseNet.NodeSet[VarIndex1][0] == "@前括号运算")
			{
				int WordIndex = int.Parse(ParseNet.NodeSet[VarIndex1][2]);
				if(ParseNet.NodeSet[WordIndex][0] == "@基本变量类型")
				{
					string tOperType = Parse.GetType(Deploy.UnitName,WordIndex);
					if(tOperType == null)
					{
						return -1;
					}
					Oper = "(" + tOperType + ")";
				}
				else
				{
					Oper = "(" + WordList.GetWord(WordIndex) + ")";  
					isCompl = true;
				}
			}
			else
			{
				Oper = WordList.GetWord(VarIndex1);	//获得操作符
			}
			int Var = 表达式(int.Parse(ParseNet.NodeSet[Index][2]));//获得变量对象
			
			if(Var == -1)
			{
				return -1;
			}
			// WriteVar keeps the unread operand as the write-back target used when isComp is set.
			int WriteVar = Var;
			Var = 读取宏变量(Var);
			if(Var == -1)
			{
				return -1;
			}
			Var = 读取方法(Var);
			if(Var == -1)
			{
				return -1;
			}
			
			string VarType1 = VarList.Get(Var).Type;
			


			string VarType2;
			if(VarType1.IndexOf(',') != -1)
			{
				VarType1 = Operation.GetSingleVarType(Oper,VarType1);			
				VarList.Get(Var).Type = VarType1;
				
				// For a non-base cast of a comma type, the cast only retypes the operand node and
				// returns it. It emits no instruction and creates no temporary.
				if(isCompl)
				{
					VarType2 = Operation.GetSingleReturnType(Oper,VarType1);
					if(VarType2 == null)
					{
						ET.WriteParseError(VarList.Get(Var).Location,"<单目运算> 运算的操作数类型不合适: " + Oper + " " + VarType1);
						return -1;
					}
					VarList.Get(Var).Type = VarType2;
					return Var;
				}
			}
			VarType2 = Operation.GetSingleReturnType(Oper,VarType1);
			if(VarType2 == null)
			{
				ET.WriteParseError(VarList.Get(Var).Location,"<单目运算> 运算的操作数类型不合适: " + Oper + " " + VarType1);
				return -1;
			}
			
			// The result temporary has IgnoreWriteError set, and its location is the operator's
			// word index.
			VarNode Temp = new VarNode();
			Temp.SetTempValue(VarType2,Deploy.VarLevel,VarIndex1);
			Temp.IgnoreWriteError = true;
			int VarIndex2 = VarList.Add(Temp);
			
			
			
			// `*` copies the operand into the result, and `&` takes a reference through 引用运算.
			// Every other operator is emitted as `Oper dest src`.
			if(Oper == "*")
			{
				AddIns("= " + VarIndex2 + " " + Var);
			}
			else if(Oper == "&")
			{
				引用运算(VarIndex2,Var);
			}
			else
			{
				AddIns(Oper + " " + VarIndex2 + " " + Var);
			}
			
			//最后一级时 同表达式返回
			if(isComp)
			{
				赋值运算(WriteVar,VarIndex2);
				VarList.Get(WriteVar).IsComp = true;
				VarNode Temp2 = new VarNode();
				Temp2.SetTempValue("void",Deploy.VarLevel,VarIndex1); 
				int VarIndex = VarList.Add(Temp2);
				return VarIndex;
			}
			
			return VarIndex2;
			

		}
		
		//<新变量>  -> <基本变量类型> <标识符>	
		private static int 新变量(int Index)
		{
			Deploy.ExpLevel ++;
			// Element 1 is the type node and element 2 the name's word index. When the type is
			// null, Parse.GetType has already produced the error.
			string VariableType = Parse.GetType(Deploy.UnitName,int.Parse(ParseNet.NodeSet[Index][1]));	//VariableType
			if(VariableType == null)		//可能未知类型,ET已写错误
			{
				return -1;
			}
			string StoreType = VarType.GetStoreType(VariableType);
			int VdataIndex = VdataList.GetIndex(StoreType);
			if(VdataIndex == -1)
			{
				ET.WriteParseError(0,"处理变量定义语句时发现未定义的虚拟数据类型:" + StoreType);
				return -1;
			}
			
			
			int Index2 = int.Parse(ParseNet.NodeSet[Index][2]);
			string Variable = WordList.GetWord(Index2);	//Variable Name
			// A name that cannot be defined as a local here is rejected before any VarNode is
			// added.
			if(!VarList.CanDefineLocal(Deploy.UnitName,Deploy.FunctionIndex,Variable))	//无法重复命名
			{
				ET.WriteParseError(Index2,"已经定义了同名的变量: " + Variable);
				return -1;
			}
			

			VarNode Temp = new VarNode();
			Temp.SetLocalValue(Variable,VariableType,Deploy.VarLevel,Deploy.FunctionIndex,Index2,Deploy.ChipIndex);
			
			int VarIndex = VarList.Add(Temp);
			
			// At level 3 the declaration stands alone as a statement: it emits a marker naming the
			// variable and returns a void temporary. Inside a larger expression the new local is
			// returned through 创建引用, so it can be used as an operand.
			if(Deploy.ExpLevel == 3)	//声明变量时，如果是最后一层，需要在编译生成代码中注释一下名字
			{
				AddIns("#定义变量 # " + VarIndex);
				//获得一个空值返回吧
				VarNode Temp2 = new VarNode();
				Temp2.SetTempValue("void",Deploy.VarLevel,Index2);
				return VarList.Add(Temp2);
				
			}
			
			return 创建引用(VarIndex);
			
			
		}
		
		//<变量>    -> [元件名.]变量名
		private static int 变量(int Index)
		{
			Deploy.ExpLevel ++;
			
			// Element 1 is the prefix word index (-1 when absent), element 2 the first name's word
			// index and element 3 a chain node. The chain node's entries from index 1 on are the
			// dot and index suffixes that follow.
			int AIndex = int.Parse(ParseNet.NodeSet[Index][1]);	//前缀 //A名称 
			int Position = int.Parse(ParseNet.NodeSet[Index][2]);
			
			int ChainIndex = int.Parse(ParseNet.NodeSet[Index][3]);
			string[] Name = ParseNet.NodeSet[ChainIndex];
		
			int i = 1;							//跳过名称

			int VarIndex = 0;	//用于索引的变量
			
			string IndexName = null;
			
			string Result = WordList.GetWord(Position);//第一个名称
			// With a prefix the name is qualified by `#.`; otherwise it is qualified by the
			// current unit name.
			if(AIndex != -1)
			{
				Result = "#." + Result;
			}
			else
			{
				Result = Deploy.UnitName + "." + Result;
			}
			//              2.1 检验普通整型分量(包括bit组分量)和数组分量
			//              2.2 检验点运算
			//              2.2.1 如果一个名称在数据结构中找不到对应扩展名结点，必然终止这样的扩展，必然是分量运算
			//              2.2.2 否则如果名称在其中找到了，把扩展名暂时保留在数据结构中作为完整名称保存，然后再继续寻找能否有
			//              2.2.3 最终的名称是能够扩展到的最长名称
			if(UnitList.GetIndex(Result) != -1)
			{
				// The first name is a unit, so the dotted names are appended for as long as
				// UnitList still finds the result, and IndexName keeps the longest unit path. With
				// units `U.A` and `U.A.B`, `A.B.x.y` stops at x, 元件引用 gets `U.A.B` and x, and `.y`
				// is left for the suffix loop below.
				IndexName = Result;
				for(i = 1; i < Name.Length; i++)
				{
					int NameIndex = int.Parse(Name[i]);
					// Each step inside a unit path must be a plain dot node. Element 3 other than
					// -1 means a suffix modifier, which is rejected.
					if(ParseNet.NodeSet[NameIndex][0] != "@点运算" || ParseNet.NodeSet[NameIndex][3] != "-1")
					{
						ET.WriteParseError(Position,"<变量> 元件类型名进行点运算不允许有后缀修饰");
						return -1;
					}			
					string tString = 获取表达式中的单名称(int.Parse(ParseNet.NodeSet[NameIndex][2]));
					
					Result = Result + "." + tString;
					if(UnitList.GetIndex(Result) == -1)
					{
						break;
					}
					IndexName = Result;
				}	
				// If every name was a unit, the chain ends on a unit instead of a member, which is
				// an error.
				if(i >= Name.Length)
				{
					ET.WriteParseError(Position,"<变量> 变量名和元件名相同,引用错误");
					return -1;
				}	
				int NameIndex2 = int.Parse(Name[i]);
				NameIndex2 = int.Parse(ParseNet.NodeSet[NameIndex2][2]);
				// i moves past the member just consumed, so the suffix loop starts at the next
				// chain element.
				i++;
				VarIndex = 元件引用(IndexName,NameIndex2);	
				if(VarIndex == -1)
				{
					return -1;
				}
			}
			else
			{
				VarIndex = 终结词(Position,AIndex);
				if(VarIndex == -1)
				{
					return -1;
				}
			}
			
			// The remaining suffixes are applied left to right, each turning the current reference
			// into a new one. Dot nodes go to 分量运算, and all others are handled as array indexing.
			for(int k=i; k<Name.Length;k++)
			{
				if(VarIndex == -1 )
				{
					return -1;
				}
					
				int NameIndex = int.Parse(Name[k]);
				if(ParseNet.NodeSet[NameIndex][0] == "@点运算")
				{
					VarIndex = 分量运算(VarIndex,NameIndex);
				}
				else
				{
					VarIndex = 数组分量运算(VarIndex,NameIndex);
				}
				if(VarIndex == -1 )
				{
					return -1;
				}
			}
			return VarIndex;
		}
	
		//接口调用解析器部分
		private static int 元件引用(string BaseUnitName,int VarIndex)
		{
			Deploy.ExpLevel ++;
			// The member is looked up as a static named `unit.member`. A constant member is
			// replaced by a fresh temporary loaded with its value. If the value is out of range
			// the error is written, but the temporary is still returned.
			string ReferName = BaseUnitName + "." + 获取表达式中的单名称(VarIndex);		
			int Ref = VarList.GetStaticIndex(ReferName);
			

			if(Ref != -1)
			{
				

				// 这种情况下返回{ 这种情况下返回整型 参数是常量} 这种情况下返回引用 参数是变量
				if(VarList.Get(Ref).isConst)
				{
					string VarType = VarList.Get(Ref).Type;
					
					VarNode Temp = new VarNode();
					Temp.SetTempValue(VarType,Deploy.VarLevel,VarIndex);
					int VarIndex2 = VarList.Add(Temp);
					
					
					
					string ConstValue = ConstExpression.GetRealValue(VarList.Get(Ref).Value,VarList.Get(Ref).Type);
					if(ConstValue == null)
					{
						ET.WriteParseError(VarList.Get(Ref).Location,"常量数值超出范围: " + VarList.Get(Ref).Value);
					}
					else
					{
						AddIns("常量赋值 " + VarIndex2 + " #" + ConstValue);
					}
					
					return VarIndex2;
				}
				else
				{
					// The static's Location is overwritten with this use, so later errors point
					// here.
					VarList.Get(Ref).Location = VarIndex;
					return 创建引用(Ref);
				}
			}
			else	//如果有名称却找不到
			{
				ET.WriteParseError(VarIndex,"<元件引用> 未知操作数: " + BaseUnitName + " : " + ReferName);
				return -1;
			}
			
		}
		
		//<函数地址>  -> & <函数标记>
		private static int 函数地址(int Index)
		{
			Deploy.ExpLevel ++;
			int Position = int.Parse(ParseNet.NodeSet[Index][2]);
			string ErrorInformation = null;
			int ErrorPosition = -1;
			Parse.GetMemberNames(Deploy.UnitName,Position,ref ErrorInformation,ref ErrorPosition);

			// GetMemberNames fills ErrorInformation with the dotted name. A known function is
			// marked used and its index is emitted.
			int Findex = FunctionList.GetIndex(ErrorInformation);
			if(Findex != -1)
			{
				//设置标记为已使用
				FunctionList.Get(Findex).isUsed = true;
				string ReturnType = Config.GetFunctionPointType();
				
				VarNode Temp = new VarNode();
				Temp.SetTempValue(ReturnType,Deploy.VarLevel,ErrorPosition); 
				int VarIndex = VarList.Add(Temp);
				
				AddIns("函数地址 " + VarIndex + " #" + Findex);

				return VarIndex;
			}
			else
			{
				// An unknown name is taken as a label in the current function. Only the part after
				// the last '.' is kept, so `Main.loop` becomes `loop`, and the label symbol also
				// carries the function index.
				string ReturnType = Config.GetFunctionPointType();
				
				VarNode Temp = new VarNode();
				Temp.SetTempValue(ReturnType,Deploy.VarLevel,ErrorPosition); 
				int VarIndex = VarList.Add(Temp);
				string tFunName = ErrorInformation.Remove(0,1+ErrorInformation.LastIndexOf("."));

				AddIns("标签地址 " + VarIndex + " #f_goto_" + Deploy.FunctionIndex + "_" + tFunName);
				return VarIndex;
			}
			

		}
		
		private static int 函数变量尺寸(int Index)
		{
			Deploy.ExpLevel ++;
			int Position = int.Parse(ParseNet.NodeSet[Index][2]);
			string ErrorInformation = null;
			int ErrorPosition = -1;
			Parse.GetMemberNames(Deploy.UnitName,Position,ref ErrorInformation,ref ErrorPosition);
			int FunctionIndex = FunctionList.GetIndex(ErrorInformation);
			if(FunctionIndex != -1)
			{
				// Emits the size of a known function into a temporary of the configured size type.
				// An unknown name is an error.
				string ReturnType = Config.GetFunctionSizeType();
				
				VarNode Temp = new VarNode();
				Temp.SetTempValue(ReturnType,Deploy.VarLevel,ErrorPosition); 
				int VarIndex = VarList.Add(Temp);
				
				AddIns("函数尺寸 " + VarIndex + " #" + FunctionIndex);

				return VarIndex;
			}
			else
			{
				ET.WriteParseError(ErrorPosition,"<函数变量尺寸> 未定义的函数: " + ErrorInformation);
				return -1;
			}
			

		}
		
		//<函数调用> -> <函数地址> [<实参列表>]
		private static int 函数调用(int Index)
		{
			Deploy.ExpLevel ++;
			// Call node layout: element 1 is the function name node, and element 3 is the argument
			// list node or -1 when there are no arguments.
			int Position = int.Parse(ParseNet.NodeSet[Index][1]);
			string ErrorInformation = null;
			int ErrorPosition = -1;
			Parse.GetMemberNames(Deploy.UnitName,Position,ref ErrorInformation,ref ErrorPosition);

			int Findex = FunctionList.GetIndex(ErrorInformation);
			if(Findex == -1)
			{
				ET.WriteParseError(ErrorPosition,"<函数调用> 未定义的函数: " + ErrorInformation);
				return -1;

			}
			
			string VarList2 = FunctionList.Get(Findex).VarIndexList;
			int NodeIndex = int.Parse(ParseNet.NodeSet[Index][3]);
			int Size = 0;
			// The callee's VarIndexList holds the space-separated indices of its parameter
			// VarNodes. It must be null exactly when no arguments were given.
			if(NodeIndex == -1)
			{
				if(VarList2 != null)
				{
					ET.WriteParseError(ErrorPosition,"<函数调用> 此函数需要实参: " + ErrorInformation);
					return -1;
				}
				else
				{
					AddIns("堆栈递增 #" + Deploy.FunctionIndex);
				}
			}
			else
			{
				if(VarList2 == null)
				{
					ET.WriteParseError(ErrorPosition,"<FunctionCall> 此函数未定义实参: " + ErrorInformation);
					return -1;
				}
				string[] Nodes = ParseNet.NodeSet[NodeIndex];
				string[] VarIndexs = VarList2.Split(' ');
				// Argument expressions sit at odd positions 1, 3, 5… of the list node, so
				// Nodes.Length / 2 is the argument count; a list of length 6 or 7 holds 3.
				if((Nodes.Length / 2) != VarIndexs.Length)
				{
					
					ET.WriteParseError(ErrorPosition,"<函数调用> 函数实参数目不合适: " 
					                   + ((Nodes.Length / 2)) + " " + VarIndexs.Length);
					return -1;
				}
				string VarStructIndexsString = "";
				
				int j=0;
				// Each argument is evaluated, rejected if it is void, and matched against the
				// formal's type. Size adds up the formal sizes for use in a cross-chip call.
				for(int i=1; i<Nodes.Length;i+=2)
				{
					int NumIndex = int.Parse(Nodes[i]);
											
					int Var1 = 表达式(NumIndex);
					if(Var1 == -1)
					{
						return -1;
					}
					Var1 = 读取宏变量(Var1);
					if(Var1 == -1)
					{
						return -1;
					}
					
					if(VarList.Get(Var1).Type == "void")
					{
						ET.WriteParseError(VarList.Get(Var1).Location,"<函数调用> 函数实参不能是 void 类型");
						return -1;
					}
							
					
					int VarSize = int.Parse(VarIndexs[j]);
					string StoreType = VarList.Get(VarSize).Type;
					
					Size += VarType.GetSize(StoreType);
					
					//比较类型
					if(VarType.isBase(StoreType))
					{
						// A base-type formal receives the read value of the argument, converted
						// implicitly when the two types differ.
						Var1 = 读取方法(Var1);
						if(Var1 == -1)
						{
							return -1;
						}
						string VarType1 = VarList.Get(Var1).Type;
						if(VarType1.IndexOf(',') != -1)
						{
							VarType1 = Operation.GetDoubleVarType(VarType1,StoreType);
							VarList.Get(Var1).Type = VarType1;
						}	
						if(VarType1 != StoreType)
						{
							Var1 = 隐式转换(StoreType,Var1,VarType1);
							if(Var1 == -1)
							{
								return -1;
							}
							VarType1 = StoreType;
						}						
					}
					else
					{
						string VarType1 = VarList.Get(Var1).Type;
						// A non-base formal receives an address. A base-typed argument gets its
						// address taken, a reference to a reference is read once, and anything
						// else is passed as it is.
						if(VarType.isBase(VarType1))
						{
							VarNode TempRefer = new VarNode();
							TempRefer.SetTempValue(VarType.AddSysRefer(VarType1),Deploy.VarLevel,VarList.Get(Var1).Location);
							int VarSize2 = VarList.Add(TempRefer);
							
							
							AddIns("读取地址 " + VarSize2 + " #" + Var1);
							Var1 = VarSize2;
						}
						else if(VarType.isSysReferForRefer(VarType1))
						{
							Var1 = 读接口(Var1);
						}
					}
					
					VarStructIndexsString += Var1 + " ";
					j++;
				}
				
				//注意临时变量是已经预留过的堆栈空间

				AddIns("堆栈递增 #" + Deploy.FunctionIndex);
				string[] StructIndexS = VarStructIndexsString.TrimEnd(' ').Split(' ');
				
				//分理出来的形参是形参对象的FunctionCode地址
				//在输入时有可能是关键字,也可以是RAM地址中间码
				//首先判断指针

				string FunInterType = FunctionList.Get(Findex).InterType;
				// For interface or callback functions on PC80X86 the arguments are pushed last to
				// first. Otherwise they are passed first to last, in a form that depends on the
				// CPU string.
				if((FunInterType == "interface" || FunInterType == "callback") 
				   && Config.GetCPU() == "PC80X86")
				{
					j=StructIndexS.Length-1;
					while(j>=0)
					{
						AddIns("压栈 # " + StructIndexS[j]);
						j--;
					}
				}
				else
				{
					for(j=0;j<StructIndexS.Length;j++)
					{
						if(Config.GetCPU().StartsWith("MCS"))
						{
							string[] FunArguments = FunctionList.Get(Findex).VarIndexList.Split(' ');
							AddIns("传递形参 " + FunArguments[j] + " " + StructIndexS[j]);
						}
						else if(Config.GetCPU().StartsWith("MEGA") || Config.GetCPU() == "VM")
						{
							//栈 STACK 用户区 USER
							if(FunctionList.Get(Findex).UserSpace)
							{
								// With UserSpace set, each argument is copied straight into the
								// callee's parameter variable instead of being passed.
								string[] FunArguments = FunctionList.Get(Findex).VarIndexList.Split(' ');
								AddIns("= " + FunArguments[j] + " " + StructIndexS[j]);
							}
							else
							{
								AddIns("传递形参 # " + StructIndexS[j]);
							}
						}
						else
						{
							ET.WriteLineError(0,0,"传递形参遇到未知的芯片类型");
						}
					}
				}
			}
			

			string strRT = FunctionList.Get(Findex).ReturnType;
			
			VarNode Temp = new VarNode();
			Temp.SetTempValue(strRT,Deploy.VarLevel,ErrorPosition); 
			int tVarIndex = VarList.Add(Temp);
				
			// A callee on another chip is reached through this chip's `#.linka<chip>.test`
			// function. Before that call, a parameter instruction is emitted carrying the target
			// chip, the callee index, the return size (0 for void) and the total argument size.
			if(FunctionList.Get(Findex).ChipIndex != Deploy.ChipIndex)
			{
				int tIndex = FunctionList.Get(Findex).ChipIndex;
				int FunSendIndex = FunctionList.GetIndex("#.linka" + Deploy.ChipIndex + ".test");
				
				int SendSize = 0;
				
				if(strRT != "void")
				{
					SendSize = VarType.GetSize(strRT);
				}

				AddIns("设置云参数 #" + tIndex + " #" + Findex + " #" + SendSize + " #" + Size);
				AddIns("#函数调用 " + FunSendIndex );	
			}
			else
			{
				AddIns("#函数调用 " + Findex );
			}
			// Records the call edge from the current function to the callee.
			CallList.AddSubFunction(Deploy.FunctionIndex,Findex.ToString());
			
			AddIns("堆栈递减 #" + Deploy.FunctionIndex);
			// A non-void result is fetched into the temporary with 读系统量. A void call returns the
			// temporary without reading anything into it.
			if(strRT == "void")
			{
				return tVarIndex;
			}
			else
			{
				AddIns("读系统量 " + tVarIndex);
				return tVarIndex;
			}

		}
		
		//<终结词>    -> <字符串>
		private static int 字符串(string Strings,int Index)
		{
			// Encodes a string literal as a static code-array VarNode whose Address holds the
			// `@code ` text from StringCoder, and returns a system reference to it.
			string codes = "@code ";
			
			int buflen = 0;
			int endflag  = 0;
			
			codes += StringCoder.GetCode(Strings,ref  buflen, ref  endflag, Index);
			
			VarNode Temp = new VarNode();	//"@code ...."
			
			string tStore = null;
			// endflag 0 or 1 gives uint8 elements, and any other value gives uint16. buflen sets
			// the array length.
			if(endflag == 0)
			{
				tStore = VarType.CreatVdataType(VarType.VCode,"uint8");
			}
			else if(endflag == 1)
			{
				tStore = VarType.CreatVdataType(VarType.VCode,"uint8");
			}
			else
			{									
				tStore = VarType.CreatVdataType(VarType.VCode,"uint16");
			}
			
			string tArray = VarType.CreatArray(buflen,tStore);
			Temp.SetStaticValue("",tArray,"Private","real",false,Index,Deploy.ChipIndex,0);
			Temp.Address = codes;
			int VarIndex = VarList.Add(Temp);
			
			//添加类型
			VarNode Temp2 = new VarNode();
			Temp2.SetTempValue(VarType.AddSysRefer(tArray),Deploy.VarLevel,Index);
			int VarIndex2 = VarList.Add(Temp2);

			AddIns("读取地址 " + VarIndex2 + " #" + VarIndex);
			
			return VarIndex2;
			
		}
		
		//<变量> -> <终结词>
		private static int 终结词(int Index,int AIndex)
		{
			Deploy.ExpLevel ++;
			string TermString = WordList.GetWord(Index);//Term String

			
			//常量指数与常量数值
			if(ConstString.isValue(TermString))
			{
				//处理常量数值
				string Type = null;
				// A literal becomes a temporary of the type ConstString reports, loaded with 常量赋值.
				// A null type means the literal was not recognised.
				string Value = ConstString.GetValue(ref Type,TermString,Index);
				if(Type == null)
				{
					return -1;//发现未识别的常量
				}
				VarNode Temp = new VarNode();
				Temp.SetTempValue(Type,Deploy.VarLevel,Index);
				int VarIndex = VarList.Add(Temp);
				AddIns("常量赋值 " + VarIndex + " #" + Value);
				return VarIndex;	
			}
			//处理字符串 终结词 -> "终结词"
			else if(TermString.StartsWith("\""))
			{
				return 字符串(TermString,Index);
			}
			
			//否则是变量 
			int VarIndex2 = VarList.GetLocalIndex(Deploy.FunctionIndex,TermString);
			
			// Locals of the current function are tried first. Only when none matches is the name
			// looked up as a static, qualified the same way as in 变量.
			if(VarIndex2 == -1)
			{				
				string FullName = "";
				if(AIndex != -1)					
				{
					FullName = "#." + TermString;
				}
				else
				{
					FullName = Deploy.UnitName + "." + TermString;
				}
				VarIndex2 = VarList.GetStaticIndex(FullName);
				if(VarIndex2 == -1)
				{
					ET.WriteParseError(Index,"<终结词> 未知操作数: " + FullName);
					return -1;
				}
				// A static constant is folded into a value temporary instead of being referenced.
				if(VarList.Get(VarIndex2).isConst)
				{
					string ReturnType = VarList.Get(VarIndex2).Type;
					VarNode Temp = new VarNode();
					Temp.SetTempValue(ReturnType,Deploy.VarLevel,Index);
					int VarIndex = VarList.Add(Temp);
					
					string ConstValue = ConstExpression.GetRealValue(VarList.Get(VarIndex2).Value,VarList.Get(VarIndex2).Type);
					if(ConstValue == null)
					{
						ET.WriteParseError(VarList.Get(VarIndex2).Location,"<终结词> 常量数值超出范围: " + VarList.Get(VarIndex2).Value);
					}
					else
					{
						AddIns("常量赋值 " + VarIndex + " #" + ConstValue);
					}

					return VarIndex;

				}
			}
			
			// The variable's Location is set to this use before the IsExist check.
			VarList.Get(VarIndex2).Location = Index;
			
			if(VarList.Get(VarIndex2).IsExist == false)
			{
				ET.WriteParseError(Index,"<终结词> 使用了无效的变量: " + TermString);
				return -1;
			}

			return 创建引用(VarIndex2);



		}
		
		//<点运算> 整型分量 或 结构体分量
		private static int 分量运算(int VarIndex,int Index)
		{
			if(VarIndex == -1)
			{
				return -1;
			}
			string VarType1 = VarList.Get(VarIndex).Type;
			// A base-typed value takes an integer component, and a struct reference takes a struct
			// member. A reference to a reference is read once and dispatched again.
			if(VarType.isBase(VarType1))
			{
				return 整型分量运算(VarIndex,Index);
			}
			else if(VarType.isSysReferForStruct(VarType1))
			{
				return 组合分量运算(VarIndex,Index);
			}
			else if(VarType.isSysReferForRefer(VarType1))
			{
				int ReadIndex = 读接口(VarIndex);
				return 分量运算(ReadIndex,Index);
			}
			else
			{
				ET.WriteParseError(VarList.Get(VarIndex).Location,"<分量运算> 未定义的类型: " + VarType1);
				return -1;
			}
		}
		
		private static int 数组分量运算(int Var1,int Index)
		{
			if(Var1 == -1)
			{
				return -1;
			}
			int Var2 = 表达式(int.Parse(ParseNet.NodeSet[Index][2]));
			if(Var2 == -1)
			{
				return -1;
			}
			Var2 = 读取宏变量(Var2);
			if(Var2 == -1)
			{
				return -1;
			}
			Var1 = 读取方法(Var1);
			if(Var1 == -1)
			{
				return -1;
			}
			Var2 = 读取方法(Var2);
			if(Var2 == -1)
			{
				return -1;
			}
			string VarType1 = VarList.Get(Var1).Type;
			string VarType2 = VarList.Get(Var2).Type;
			// The index is brought to the reference's address type. A comma type is narrowed to
			// it, a signed index goes through `(uint)` into its interface type, and any remaining
			// difference is handled by an implicit conversion.
			string AddrType = VarType.GetReferAddressType(VarType1);
			if(VarType2.IndexOf(',') != -1)
			{
				VarType2 = Operation.GetDoubleVarType(VarType2,AddrType);
				VarList.Get(Var2).Type = VarType2;
			}
			//有符号的下标先转换为无符号
			if(VarType.BaseType.isSint(VarType2))
			{
				VarType2 = VarType.BaseType.GetInterfaceType(VarType2);
				VarNode TempIndex = new VarNode();
				TempIndex.SetTempValue(VarType2,Deploy.VarLevel,VarList.Get(Var2).Location);
				int UintIndex = VarList.Add(TempIndex);
				AddIns("(uint) " + UintIndex + " " + Var2);
				Var2 = UintIndex;
			}
			if(AddrType != VarType2)
			{
				Var2 = 隐式转换(AddrType,Var2,VarType2);
				if(Var2 == -1)
				{
					return -1;
				}
			}
			// The result is a system reference to the element type. 地址偏移 takes the base, the index
			// and the element size as its last operand.
			string MemberType = VarType.GetArrayMemberTypeFromRefer(VarType1);
			int MemberSize = VarType.GetSize(MemberType);
			VarNode Temp = new VarNode();
			Temp.SetTempValue(VarType.AddSysRefer(MemberType),Deploy.VarLevel,VarList.Get(Var1).Location);
			int VarIndex = VarList.Add(Temp);
			AddIns("地址偏移 " + VarIndex + " " + Var1 + " " + Var2 + " #" + MemberSize);
			return VarIndex;
		}
		
		private static int 整型分量运算(int VarIndex,int Index)
		{
			if(VarIndex == -1)
			{
				return -1;
			}
			// The component number is the constant after the dot, and the member type comes from
			// the suffix node in element 3. Without a suffix the access is rejected.
			int WordIndex = int.Parse(ParseNet.NodeSet[Index][2]);
			string tString = 获取表达式中的单名称(WordIndex);
			string tType = null;
			tString = ConstString.GetValue(ref tType,tString,WordIndex);
			int Offset = int.Parse(tString);
			int TypeIndex = int.Parse(ParseNet.NodeSet[Index][3]);
			if(TypeIndex == -1)
			{
				ET.WriteParseError(WordIndex,"需要指定整型变量分量的类型");
				return -1;
			}
			string MemberType = WordList.GetWord(int.Parse(ParseNet.NodeSet[TypeIndex][2]));
			VarNode Temp = new VarNode();
			Temp.SetTempValue(MemberType,Deploy.VarLevel,WordIndex);
			// No instruction is emitted here. The temporary records the base variable and the
			// offset in its Address, for example `&index 9 4`, and is flagged IsOut.
			Temp.Address = "&index " + VarIndex + " " + Offset;
			Temp.IsOut = true;
			return VarList.Add(Temp);
		}
		
		private static int 组合分量运算(int VarIndex,int Index)
		{
			if(VarIndex == -1)
			{
				return -1;
			}
			string VarType1 = VarList.Get(VarIndex).Type;
			// The member type and offset come from StructList. The result is a system reference to
			// the member, computed by 结构偏移.
			string StructName = VarType.GetStructNameFromRefer(VarType1);
			int StructIndex = StructList.GetIndex(StructName);
			string MemberName = 获取表达式中的单名称(int.Parse(ParseNet.NodeSet[Index][2]));
			string MemberType = StructList.Get(StructIndex).GetSubType(MemberName);
			if(MemberType == null)
			{
				ET.WriteParseError(VarList.Get(VarIndex).Location,"<组合分量运算> 未定义的结构体分量: " + StructName + "." + MemberName);
				return -1;
			}
			MemberType = VarType.AddSysRefer(MemberType);
			VarNode Temp = new VarNode();
			Temp.SetTempValue(MemberType,Deploy.VarLevel,VarList.Get(VarIndex).Location);
			int VarIndex2 = VarList.Add(Temp);
			int Offset = StructList.Get(StructIndex).GetOffset(MemberName);
			AddIns("结构偏移 " + VarIndex2 + " " + VarIndex + " #" + Offset);
			return VarIndex2;
		}
		
		private static string 获取表达式中的单名称(int Index)
		{
			string Str = ParseNet.NodeSet[Index][0];
			// Only a terminal node carries a single word. Any other node goes to ET.ShowError and
			// yields null.
			if(Str == "@终结词")
			{
				return WordList.GetWord(Index);
			}
			ET.ShowError("<获取表达式中的单名称> 发现非终结词");
			return null;
		}
		
		/// <summary>
		/// Turns a variable into something an expression can use. Macro, base, system-reference and
		/// pointer values are returned unchanged. Refer, array and struct values get a
		/// system-reference temporary holding their address.
		/// </summary>
		private static int 创建引用(int VarIndex)
		{
			if(VarIndex == -1)
			{
				return -1;
			}

			string tVarType = VarList.Get(VarIndex).Type;
			string strAddr = VarList.GetAddr(VarIndex);
			
			if(strAddr != null && strAddr.StartsWith("#macro "))
			{
				//虚拟变量不需要建立引用 只有在表达式中读取值时需要转换
				return VarIndex;
			}
			
			//基本变量不需要建立引用
			if(VarType.isBase(tVarType))
			{
				return VarIndex;	
			}
			//对于系统引用类型,已经是引用
			if(VarType.isSysRefer(tVarType))
			{
				return VarIndex;
			}
			if(VarType.isPointer(tVarType))
			{
				return VarIndex;
			}
			//只有复合类型
			if(VarType.isRefer(tVarType) 
			|| VarType.isArray(tVarType)
			|| VarType.isStruct(tVarType))

			{
				tVarType = VarType.AddSysRefer(tVarType);
				VarNode Temp = new VarNode();
				Temp.SetTempValue(tVarType,Deploy.VarLevel,VarList.Get(VarIndex).Location);
				
				int VarIndex2 = VarList.Add(Temp);
				AddIns("读取地址 " + VarIndex2 + " #" + VarIndex);
				return VarIndex2;
			}		

			// Any other type becomes a read-only system-reference temporary. Its address is loaded
			// only when the type's Vdata entry has an AddrType.
			VarNode Temp2 = new VarNode();
			Temp2.EnableWrite = false;

			Temp2.SetTempValue(VarType.AddSysRefer(tVarType),Deploy.VarLevel,VarList.Get(VarIndex).Location);
			int VarIndex3 = VarList.Add(Temp2);
			string tStore = VarType.GetStoreType(tVarType);
			int tSynIndex = VdataList.GetIndex(tStore);
			//如果是寻址对象，则读取编程对象地址
			if(VdataList.Get(tSynIndex).AddrType != null)
			{
				AddIns("读取地址 " + VarIndex3 + " #" + VarIndex);
			}

			return VarIndex3;
		}
		
		/// <summary>
		/// Reads a macro variable's component into a temporary of the same type, using 读取分量 with
		/// the base index and selector from its address. Any other variable is returned unchanged.
		/// </summary>
		public static int 读取宏变量(int VarIndex)
		{
			if(VarIndex == -1)
			{
				return -1;
			}
			string strAddr = VarList.GetAddr(VarIndex);
			if(strAddr != null && strAddr.StartsWith("#macro "))
			{
				string[] frags = strAddr.Split(' ');
				
				VarNode Temp = new VarNode();
				Temp.SetTempValue(VarList.Get(VarIndex).Type,Deploy.VarLevel,VarList.Get(VarIndex).Location);
				int VarIndex2 = VarList.Add(Temp);
				
				AddIns("读取分量 " + VarIndex2 + " " + frags[1] + " #" + frags[2]);
				return VarIndex2;
			}
			return VarIndex;
		}
		
		//该函数可以实现自身类型之间的隐式转换，但禁止非本类型的一切转换
		public static int 隐式转换(string TargetType,int VarIndex,string myVarType)
		{
			// Two system references need no conversion. Otherwise Operation.CanSwitch decides, and
			// an allowed conversion emits 隐式转换 into a new temporary of TargetType.
			if(VarType.isSysRefer(TargetType) && VarType.isSysRefer(myVarType))
			{
				return VarIndex;
			}
			if(!Operation.CanSwitch(myVarType,TargetType))
			{
				ET.WriteParseError(VarList.Get(VarIndex).Location,
					"<Expression 隐式转换> 类型不兼容: " + TargetType + " <- " + myVarType);
				return -1;
			}
			
			VarNode Temp = new VarNode();
			
			Temp.SetTempValue(TargetType,Deploy.VarLevel,VarList.Get(VarIndex).Location);
			int VarIndex2 = VarList.Add(Temp);			

			AddIns("隐式转换 " + VarIndex2 + " " + VarIndex);
			return VarIndex2;
		}
		
		private static void 写入方法(int Var1,int Var2)
		{
			if(Var1 == -1 || Var2 == -1)
			{
				return;
			}

			string VarType1 = VarList.Get(Var1).Type;
			// Structs and arrays cannot be assigned through a reference. The same check runs again
			// after a reference to a reference has been read once.
			if(VarType.isSysReferForStruct(VarType1) || VarType.isSysReferForArray(VarType1))//是复合类型，不能这样赋值
			{
				ET.WriteParseError(VarList.Get(Var2).Location,"<写入方法> 不可以向复合类型的引用赋值运算: " + VarType1);
				return;
			}
			
			if(VarType.isSysReferForRefer(VarType1))
			{
				Var1 = 读接口(Var1);

			}
			VarType1 = VarList.Get(Var1).Type;
			if(VarType.isSysReferForStruct(VarType1) || VarType.isSysReferForArray(VarType1))
			{
				ET.WriteParseError(VarList.Get(Var2).Location,"<写入方法> 不可以向复合类型的引用赋值运算: " + VarType1);
				return;
			}
			写接口(Var1,Var2);
		}
		
		
		private static void 写接口(int Var1,int Var2)//INTERFACE
		{
			string VarType1 = VarList.Get(Var1).Type;
			// GetInterface also rewrites VarType1 to the value type the set function takes.
			int FindIndex = GetInterface(VarList.Get(Var1).Location,"set_",ref VarType1);

			if(FindIndex == -1)
			{
				return;
			}
			string FunctionVarIndexList = FunctionList.Get(FindIndex).VarIndexList;
			
			string[] FunctionVarIndexs = FunctionVarIndexList.Split(' ');
			
			// The value is narrowed or converted to that type. A value of non-base type is passed
			// without conversion.
			if(VarList.Get(Var2).Type.IndexOf(',') != -1)
			{
				VarList.Get(Var2).Type = Operation.GetDoubleVarType(VarList.Get(Var2).Type,VarType1);
			}
			if(VarType1 != VarList.Get(Var2).Type)
			{
				//判断是否是基本类型
				if(VarType.isBase(VarType1))
				{
					Var2 = 隐式转换(VarType1,Var2,VarList.Get(Var2).Type);
					if(Var2 == -1)
					{
						return;
					}
				}				
			}
			
			// A two-parameter set function receives the reference and the value; a one-parameter
			// set function receives only the value.
			if(FunctionVarIndexs.Length == 2)
			{

				AddIns("堆栈递增 #" + Deploy.FunctionIndex);
				if(Config.GetCPU().StartsWith("MCS"))
				{
					string[] FunArguments = FunctionVarIndexList.Split(' ');
					
					AddIns("传递形参 " + FunArguments[0] + " " + Var1);
					AddIns("传递形参 " + FunArguments[1] + " " + Var2 );
				}
				else if(Config.GetCPU().StartsWith("MEGA") || Config.GetCPU() == "VM")
				{
					//栈 STACK 用户区 USER
					AddIns("传递形参 # " + Var1);
					AddIns("传递形参 # " + Var2 );
				}
				else
				{
					ET.WriteLineError(0,0,"传递形参遇到未知的芯片类型");
				}
			}
			else if(FunctionVarIndexs.Length == 1)
			{
				AddIns("堆栈递增 #" + Deploy.FunctionIndex);
				if(Config.GetCPU().StartsWith("MCS"))
				{
					string[] FunArguments = FunctionVarIndexList.Split(' ');

					AddIns("传递形参 " + FunArguments[0] + " " + Var2 );
				}
				else if(Config.GetCPU().StartsWith("MEGA") || Config.GetCPU() == "VM")
				{
					//栈 STACK 用户区 USER

					AddIns("传递形参 # " + Var2 );
				}
				else
				{
					ET.WriteLineError(0,0,"传递形参遇到未知的芯片类型");
				}
			}
			else
			{
				ET.ShowError("<写接口> 写接口函数形参数目不对");
				return;
			}
			

			// The full call sequence is stack increment, parameters, call and stack decrement,
			// after which the call edge is recorded.
			AddIns("#函数调用 " + FindIndex);
			AddIns("堆栈递减 #" + Deploy.FunctionIndex);
			CallList.AddSubFunction(Deploy.FunctionIndex,FindIndex.ToString());
		}
		
		/// <summary>
		/// Resolves a reference until it is directly usable. Base, pointer and system references to
		/// struct, array or pointer are returned as they are. Other system references are read
		/// through their get interface, and the result is resolved again.
		/// </summary>
		public static int 读取方法(int VarIndex)//METHOD
		{
			if(VarIndex == -1)
			{
				return -1;
			}

			// A variable from another chip is passed to ET.ShowError, but resolution continues.
			if(VarList.Get(VarIndex).ChipIndex != Deploy.ChipIndex)
			{
				ET.ShowError(VarList.Get(VarIndex).Name + "(" + VarList.Get(VarIndex).Type + ")");
			}
			
			string StringVarType = VarList.Get(VarIndex).Type;
			if(VarType.isBase(StringVarType))
			{
				return VarIndex;
			}
			//指针是不能转换为系统引用的，在赋值与转换时禁止即可 
			if(VarType.isPointer(StringVarType))
			{
				return VarIndex;
			}
			if(VarType.isSysReferForStruct(StringVarType))
			{
				return VarIndex;
			}
			if(VarType.isSysReferForArray(StringVarType))
			{
				return VarIndex;
			}
			if(VarType.isSysReferForPointer(StringVarType))
			{
				return VarIndex;
			}
			
			if(!VarType.isSysRefer(StringVarType))
			{
				ET.ShowError("<读取方法> 未定义的引用类型读取: " + StringVarType);
				return -1;
			}
			

			int ReadIndex = 读接口(VarIndex);
			if(ReadIndex != -1)
			{
				//解除检查之后，还得检查是否需要再次调用方法
				return 读取方法(ReadIndex);
			}
			return -1;
		}
		
		
		private static int 读接口(int VarIndex)//INTERFACE
		{
			string VarType = VarList.Get(VarIndex).Type;
			// GetInterface rewrites vType to the type the get function returns, and that type
			// becomes the result temporary's type.
			int FindIndex = GetInterface(VarList.Get(VarIndex).Location,"get_",ref VarType);			
			if(FindIndex == -1)
			{
				return -1;
			}
			
			string FunctionVarIndexList = FunctionList.Get(FindIndex).VarIndexList;
			// When the get function declares parameters, the reference itself is passed as the
			// single argument.
			if(FunctionVarIndexList != null)
			{
				AddIns("堆栈递增 #" + Deploy.FunctionIndex);
				if(Config.GetCPU().StartsWith("MCS"))
				{
					string[] FunctionVarIndexs = FunctionVarIndexList.Split(' ');
					AddIns("传递形参 " + FunctionVarIndexs[0] + " " + VarIndex);
				}
				else if(Config.GetCPU().StartsWith("MEGA") || Config.GetCPU() == "VM")
				{
					//栈 STACK 用户区 USER
					
					AddIns("传递形参 # " + VarIndex);
				}
				else
				{
					ET.WriteLineError(0,0,"传递形参遇到未知的芯片类型");
				}
			}
			else
			{
				AddIns("堆栈递增 #" + Deploy.FunctionIndex);
			}

			AddIns("#函数调用 " + FindIndex);
			AddIns("堆栈递减 #" + Deploy.FunctionIndex);
			
			
			
			VarNode Temp = new VarNode();
			Temp.SetTempValue(VarType,Deploy.VarLevel,VarList.Get(VarIndex).Location);
			int VarIndex2 = VarList.Add(Temp);
			
			AddIns("读系统量 " + VarIndex2);
			
			CallList.AddSubFunction(Deploy.FunctionIndex,FindIndex.ToString());
			return VarIndex2;
		}
		
		/// <summary>
		/// Finds the target unit's get_ or set_ function for a reference type and checks its
		/// signature. The name is the Vdata entry's target unit, a dot, GetOrSet and the value
		/// type. With target T, value uint8 and AddrType uint16, it requires `uint8
		/// T.get_uint8(uint16)` and `void T.set_uint8(uint16,uint8)`; without an AddrType the set
		/// parameters are just the value type.
		/// </summary>
		private static int GetInterface(int ErrorLocation,string GetOrSet,ref string vType)		//READ&WRITE
		{
			//寻址类头
			vType = VarType.GetSourceTypeFromRefer(vType);
			string StoreType = VarType.GetStoreType(vType);
			int VdataIndex = VdataList.GetIndex(StoreType);
			if(VarType.isVdata(vType))
			{
				vType = VarType.GetTypeFromVdata(vType);
			}
			else
			{
				vType = VarType.SwitchToSysRefer(vType);
			}

			string VarType1 = VarType.GetReferAddressType(vType);
			string VarType2 = VdataList.Get(VdataIndex).DataType;
			// When the address type has no more bits than DataType, DataType becomes the value
			// type.
			if(VarType.GetBitSize(VarType1) <= VarType.GetBitSize(VarType2))
			{
				VarType1 = VarType2;
			}
			string TargetName = VdataList.Get(VdataIndex).TargetUnitName;
			int UnitIndex = UnitList.GetIndex(TargetName);
			

			if(UnitIndex == -1)
			{
				ET.WriteParseError(ErrorLocation,"<GetInterface> 此类型变量未定义目标元件接口: " + StoreType + "->" + TargetName);
				return -1;
			}
			
			//IndexS是读写函数的索引
			int IndexS = FunctionList.GetIndex(TargetName + "." + GetOrSet + VarType1);
			if(IndexS == -1)
			{
				ET.WriteParseError(ErrorLocation,"<GetInterface> 此类型变量的读写接口函数未定义: " 
					+ TargetName + "." + GetOrSet + VarType1 + " <" + StoreType + ">");
				return -1;
			}
			//检查返回类型及参数是否合法
			string InterType = FunctionList.Get(IndexS).VarTypeList;
			string InterReturn = FunctionList.Get(IndexS).ReturnType;
			if(GetOrSet == "get_")
			{	
				string VarType3 = VdataList.Get(VdataIndex).AddrType;
				string tString = VarType1 + ":" + VarType3;
				if(tString != (InterReturn + ":" + InterType))
				{
					ET.WriteParseError(ErrorLocation,"<GetInterface> 此类型的get接口函数定义不符合规则,应为: " + VarType1 + " get_" + VarType1 + "(" + VarType3 + ")");
					return -1;
				}
			}
			else
			{
				string VarType3 = VdataList.Get(VdataIndex).AddrType;
				if(VarType3 != null)
				{
					VarType3 = VarType3 + "," + VarType1;
				}
				else
				{//这种情况是基于指针类型没有寻址，所以一定要在set里面加寻址 
					VarType3 = VarType1;
				}
				string tString = "void:" + VarType3;
				if(tString != (InterReturn + ":" + InterType))
				{
					ET.WriteParseError(ErrorLocation,"<GetInterface> 此类型的set接口函数定义不符合规则,应为: void set_" + VarType1 + "(" + VarType3 + ") 实际为 " + InterType);
					return -1;
				}
			}
			return IndexS;
		}
		
		
		
		/// <summary>
		/// Emits a save for the pending result left by AddIns and clears it. Without this call, the
		/// last temporary of a reentrant sequence would never get a save code.
		/// </summary>
		public static void WriteBack()
		{
			if(LastOperVarIndex == -1)
			{
				return;
			}
			
			FunctionCodeList.AddCode("保存_0_" + 读写方式(LastOperVarIndex) 
				+ " " + LastOperVarIndex);
			
			LastOperVarIndex = -1;
		}
		

		/// <summary>
		/// Appends one instruction of the form `op dest src1 src2`, where an operand starting with
		/// '#' is a literal. In non-reentrant mode, and for any instruction starting with '#', the
		/// text goes out unchanged. In that case a pending result is dropped, with VIO.Show called
		/// if one existed, except around the two interrupt markers.
		/// </summary>
		public static void AddIns(string instruction)
		{
			if(!Config.isReentrant() || instruction.StartsWith("#"))
			{
				//只要做“临时保存”就不能输入需要用到结果的指令
				if(instruction != "#启用中断" && instruction != "#禁用中断")
				{
					if(LastOperVarIndex != -1)
					{
						VIO.Show("<AddIns> 临时变量尚未保存: " + instruction + " " + LastOperVarIndex);
					}
					LastOperVarIndex = -1;
				}
				
				
				FunctionCodeList.AddCode(instruction);
				return;
				
			}		
			
			string[] FunName = instruction.Split(' ');
			
			// An instruction with no source operands first saves the pending result.
			if(FunName.Length <= 2)
			{
				if(LastOperVarIndex != -1)
				{
					FunctionCodeList.AddCode("保存_0_" + 读写方式(LastOperVarIndex) 
						+ " " + LastOperVarIndex);
				}
			}
			
			TempDisableInt = false;
			bool HasTransed = false;
			//添加到op0
			if(FunName.Length > 2)
			{
				// If src1 is the pending result, it is already loaded as operand 0, so no save and
				// no load are needed. With 7 pending, `= 3 7` emits only the instruction and then,
				// because local 3 is not a temp, a save of 3.
				if(!FunName[2].StartsWith("#"))
				{
					if(LastOperVarIndex != int.Parse(FunName[2]))//如果有位运算控制要求或因为转移参数而转参数ReTransferTW
					{
						//如果有转移参数
						if(FunName.Length > 3)
						{
							// When src2 is the pending result instead, a 转移参数 code is emitted
							// (unless Param.TestOn is set). That code replaces both the save of
							// the pending result and the later load of src2.
							if(!FunName[3].StartsWith("#"))
							{
								if(LastOperVarIndex == int.Parse(FunName[3]))
								{
									if(!Param.TestOn)
									{
										HasTransed = true;
										FunctionCodeList.AddCode("#转移参数 " + LastOperVarIndex);
									}
								}
							}
						}
						
						if(LastOperVarIndex != -1)
						{
							if(!HasTransed)
							{
								FunctionCodeList.AddCode("保存_0_" + 读写方式(LastOperVarIndex) 
									+ " " + LastOperVarIndex);
							}
						}
						
						// With NeedDisableInt set, interrupts are disabled before src1 is loaded,
						// and TempDisableInt records that the disable code was emitted.
						if(NeedDisableInt)
						{
							FunctionCodeList.AddCode("#禁用中断");
							TempDisableInt = true;
						}
						
						FunctionCodeList.AddCode("加载_0_" + 读写方式(int.Parse(FunName[2])) 
							+ " " + FunName[2]);
						
					}
				
				}
				else
				{
					// A literal src1 still forces the pending result to be saved.
					if(LastOperVarIndex != -1)
					{
						FunctionCodeList.AddCode("保存_0_" + 读写方式(LastOperVarIndex) 
							+ " " + LastOperVarIndex);
					}
				}
			}
			//添加到op1
			if(FunName.Length > 3 )
			{
				if(!FunName[3].StartsWith("#"))
				{
					if(!HasTransed)
					{
						FunctionCodeList.AddCode("加载_1_" + 读写方式(int.Parse(FunName[3])) 
							+ " " + FunName[3]);
					}
				}
			}
			
			
			
			FunctionCodeList.AddCode(instruction);
			
			// The destination becomes the new pending result. A non-temp destination is saved at
			// once and, under NeedDisableInt, followed by the enable code; VIO.Show is called if
			// no disable was emitted for this instruction.
			LastOperVarIndex = -1;
			//属性数量代表VarIndex值
			if(!FunName[1].StartsWith("#"))
			{
				LastOperVarIndex = int.Parse(FunName[1]);
				if(VarList.Get(LastOperVarIndex).ActiveType != "temp")
				{
					FunctionCodeList.AddCode("保存_0_" + 读写方式(LastOperVarIndex) 
						+ " " + LastOperVarIndex);
					
					if(NeedDisableInt)
					{
						FunctionCodeList.AddCode("#启用中断");
						if(!TempDisableInt)
						{
							VIO.Show("禁用中断和启用中断不匹配!");
						}
					}
					
					LastOperVarIndex = -1;
				}
			}
		}
		
		/// <summary>
		/// Maps a variable's ActiveType to the suffix of the load and save codes: static stays
		/// static, and local and temp both use local. Anything else goes to ET.ShowError and
		/// returns null.
		/// </summary>
		private static string 读写方式(int VarIndex)
		{
			string Result = VarList.Get(VarIndex).ActiveType;
			if(Result == "static")
			{
				return "static";
			}
			else if(Result == "local" || Result == "temp")
			{
				return "local";
			}

			ET.ShowError("<读写方式> 未知的存储类型: " + Result);
			return null;
		}
		
		/// <summary>
		/// Index of the temporary produced by the last reentrant instruction and not yet saved, or
		/// -1 when nothing is pending.
		/// </summary>
		private static int LastOperVarIndex = -1;	//用于记录运算结果中的最后一个结果数据，比算符放在后面的情况，把它放在运算最后。用于如果直接运算就不用直接保存指令放到已有的指令最后，加快速度。
	
		/// <summary>
		/// Set only around the macro component write in 赋值运算.
		/// </summary>
		private static bool NeedDisableInt = false;
		
		/// <summary>
		/// True when the current AddIns call has emitted #禁用中断; it is checked when the matching
		/// enable code is written.
		/// </summary>
		private static bool TempDisableInt = false;
	}
}
