/*
 * Walks the parse tree once to register functions and static variables in FunctionList and
 * VarList, together with their parameters, interrupt slots and fixed addresses. Record clears the
 * function list and interrupt table. Parse.DealWith then calls 成员列表 for member lists, which
 * recurses into units, counts functions and packages, and applies compile switches. FunctionIndex
 * and ChipIndex are shared counters advanced in tree order, so each function's parameters and
 * interrupt entry carry the index of the function being defined. GetAddress turns static variable
 * addresses into prefixed strings ("&link ", "&unitoffset ", "@code "), which 单个变量 then checks
 * against the variable's type.
 */
using System;
using n_FunctionList;
using n_Config;
using n_ET;
using n_FunctionNode;
using n_UnitList;
using n_Parse;
using n_WordList;
using n_Interrupt;
using n_ParseNet;
using n_VarList;
using n_VarType;
using n_Param;
using n_VarNode;
using n_VdataList;
using n_ConstString;

namespace n_FunctionAndVar
{
	public static class FunctionAndVar
	{
		/// <summary>
		/// Passed by reference to Parse.DealWith and Parse.Unit, and used to qualify function and
		/// variable names.
		/// </summary>
		private static string UnitName;
		/// <summary>
		/// Counts functions in walk order and is incremented after each 函数 call, so it holds the
		/// position of the function being processed.
		/// </summary>
		private static int FunctionIndex;
		private static int ChipIndex;
		
		public static void Record()
		{
			FunctionList.Clear();
			// The interrupt table is reset with the configured chip count before any interrupt
			// function is added.
			Interrupt.Reset( Config.ChipNumber );
			FunctionIndex = 0;
			ChipIndex = 0;
			Config.SetChipIndex( ChipIndex );
			Parse.DealWith( ref UnitName,成员列表);			
		}
		
		private static void 成员列表( int Index )
		{
			int i;
			int member;
			for( i = 1; i < ParseNet.NodeSet[ Index ].Length; i++ )
			{
				member = int.Parse( ParseNet.NodeSet[ Index ][ i ] );
				if( ParseNet.NodeSet[ member ][ 0 ] == "@元件" ) 元件( member );
				else if( ParseNet.NodeSet[ member ][ 0 ] == "@函数" )
				{
					函数( member );
					// Incremented even when 函数 returns early on an unresolved parameter type.
					FunctionIndex++;
				}
				else if( ParseNet.NodeSet[ member ][ 0 ] == "@静态变量" ) 静态变量( member );
				else if( ParseNet.NodeSet[ member ][ 0 ] == "@设置当前包" )
				{
					ChipIndex++;
					Config.SetChipIndex( ChipIndex );
				}
				else if( ParseNet.NodeSet[ member ][ 0 ] == "@设置编译参数" )
				{
					// Slot 2 holds the word index of the switch name: "FUNCTION_USED" is accepted
					// and ignored, while userspace on/off sets Param.UserspaceOn for the members
					// that follow.
					string word;
					int word_line = int.Parse( ParseNet.NodeSet[ member ][ 2 ] );
					word = WordList.GetWord( word_line  );
					if( word == "FUNCTION_USED" )
					{
					}
					else if( word == "userspaceon" )
					{
						Param.UserspaceOn = true;
					}
					else if( word == "userspaceoff" )
					{
						Param.UserspaceOn = false;
					}
					else ET.WriteParseError( word_line, "未知的编译参数: " + word );
				}
			}
		}
		
		private static void 元件( int Index )
		{
			int dataa_line = int.Parse( ParseNet.NodeSet[ Index ][ 3 ] );
			Parse.Unit( ref UnitName , Index,成员列表);
		}
		
		private static void 函数( int Index )
		{
			bool isFast = false;
			string visittype = null;
			string HandleType = null;
			string interfaceValue = null;
			// Slot 1 points to a modifier node: its slot 1 gives the visit and handle types, and
			// its slot 2 selects the function kind.
			int visit = int.Parse( ParseNet.NodeSet[ Index ][ 1 ] );
			int visit_line = int.Parse( ParseNet.NodeSet[ visit ][ 1 ] );
			Parse.GetMemberType( visit_line, ref visittype, ref HandleType );
		
			string functype = null;
			int typetag = int.Parse( ParseNet.NodeSet[ visit ][ 2 ] );
			bool byInterrupt = false;
			
			int interruptSpaceNumber = -1;
			// The kind is "general" when no tag is given; when the tag is a plain word, the word
			// itself becomes the kind.
			if( typetag == -1 ) functype = "general";
			else if( ParseNet.NodeSet[ typetag ][ 0 ] == "@终结词" ) 
			{
				functype = WordList.GetWord( typetag );
			}
			else if( ParseNet.NodeSet[ typetag ][ 0 ] == "@中断" ) 
			{
				// Slot 2 serves both as the presence test and as the word index of the space size,
				// which must parse as an integer.
				int interruptNumberValue = int.Parse( ParseNet.NodeSet[ typetag ][ 2 ]);
				
				if( interruptNumberValue != -1 )
				{

					string space_value;
					int space_line = int.Parse( ParseNet.NodeSet[ typetag ][ 2 ]);
					space_value = WordList.GetWord( space_line );
					if( !int.TryParse( space_value, out interruptSpaceNumber ) ) 
						ET.WriteParseError(space_line, "中断函数指定空间尺寸需要为数字: "+space_value );
				}
				
				byInterrupt = true;

				functype = "interrupt";
				int interruptaddr = int.Parse( ParseNet.NodeSet[ typetag ][ 4 ]);
				string val = ConstExpression.GetExpressionValue( interruptaddr, UnitName ); 
				
				// A duplicate address is reported but still added; the entry holds the address
				// value, the function index and the expression's node index, separated by spaces.
				if( val != null )
				{
					int v = int.Parse( val );
					if( Interrupt.isUsed( v ) ) 
						ET.WriteParseError( interruptaddr, "这个中断地址已经被占用, 一个中断地址不能指向两个以上的函数: "+v );
					
					Interrupt.Add( val+" "+FunctionIndex+" "+interruptaddr ); 
				}
				// Any value other than -1 in slot 6 marks the interrupt as fast.
				int IsFast = int.Parse( ParseNet.NodeSet[ typetag ][ 6 ] );
				if( IsFast != -1 ) isFast = true;
			}
			else if( ParseNet.NodeSet[ typetag ][ 0 ] == "@接口调用" ) 
			{
				functype = "interface";
				int line_A = int.Parse( ParseNet.NodeSet[ typetag ][ 3 ] );
				interfaceValue = ConstExpression.GetExpressionValue( line_A, UnitName ); 
			}
			
			int function_index = int.Parse( ParseNet.NodeSet[ Index ][ 3 ] );
			string _UnitFunctionName = UnitName + "." + WordList.GetWord( function_index );

			//获取返回类型
			string ReturnType = null;
			int returntype = int.Parse(ParseNet.NodeSet[Index][2]);
			// A missing return type or the word "void" gives "void"; reference types are reported,
			// and any other non-base type gets the sys reference added.
			if(returntype==-1 || (ParseNet.NodeSet[returntype][0]=="@终结词" && WordList.GetWord(returntype)== "void") ) 
			{
				ReturnType = "void";
			}
			else
			{
				ReturnType = Parse.GetType( UnitName, returntype );
				
				//若为引用类型将报错: 不合法的返回类型
				if(VarType.isRefer(ReturnType)) 
						ET.WriteParseError(function_index, "函数的返回类型应为基本类型: "+ReturnType);
				//若为非基本类型时，会自动加 sys: 的引用类型
				if(!VarType.isBase( ReturnType ) ) 
						ReturnType = VarType.AddSysRefer(ReturnType);
			}
			
			//获取形参列表
			int para = int.Parse( ParseNet.NodeSet[ Index ][ 5 ] );
			string paraValues = null;
			
			if( para != -1 )
			{
				int i;
				
				// Parameters sit at odd child slots; each parameter node gives its type in slot 1,
				// its name word in slot 2 and a const marker in slot 3, where -1 means not const.
				for( i = 1; i < ParseNet.NodeSet[ para ].Length; i += 2 )
				{
					int line = int.Parse( ParseNet.NodeSet[ para ][ i ] );
					int var_index_line = int.Parse( ParseNet.NodeSet[ line ][2]);
					string var_name = WordList.GetWord( var_index_line );
					bool isconst = true;
					
					if( int.Parse( ParseNet.NodeSet[ line ][ 3 ] ) == -1 ) isconst = false;
	
					if( !VarList.CanDefineLocal( UnitName, FunctionIndex, var_name ) ) ET.WriteParseError( var_index_line , "已经定义了同名的变量: "+var_name);
					
					string ThisParaType = Parse.GetType( UnitName, int.Parse(ParseNet.NodeSet[line][1]) );
					
					// An unresolved parameter type stops the whole definition, so the function is
					// never added to FunctionList.
					if(ThisParaType==null) return;
					
					if(VarType.isRefer(ThisParaType))
						ET.WriteParseError( var_index_line, "形参不能为引用类型: "+ThisParaType);
					else
					{
						// Const or non-base parameters become sys references; each accepted
						// parameter's VarList.Add result is joined with spaces into paraValues,
						// which stays null when there are no parameters.
						if( ! VarType.isBase( ThisParaType ) || isconst )
							ThisParaType = VarType.AddSysRefer( ThisParaType );

						VarNode visit_NewVar = new VarNode();
						visit_NewVar.SetLocalValue( var_name, ThisParaType, 0, FunctionIndex, var_index_line, ChipIndex);

						// With userspace on, parameters get ActiveType "static".
						if( Param.UserspaceOn ) visit_NewVar.ActiveType = "static";
						paraValues += VarList.Add( visit_NewVar ) + " ";
					}
				}
				if( paraValues != null ) paraValues = paraValues.TrimEnd(' ');
			}

			if( functype == "interrupt" || functype == "task" )
			{
				if( ReturnType != "void" ) ET.WriteParseError( function_index , "中断函数和任务函数的返回类型必须是 void 类型: " + ReturnType );
			}

			int unit_index = UnitList.GetDirectIndex( UnitName );
			string _FunctionName = _UnitFunctionName.Remove( 0, _UnitFunctionName.LastIndexOf( "." ) + 1 );
							
			FunctionNode asd = new FunctionNode(visittype, HandleType, functype, ReturnType, _UnitFunctionName, paraValues, ChipIndex, function_index , interfaceValue );
			if( Param.UserspaceOn )asd.UserSpace = true;
			if( interruptSpaceNumber != -1 ) asd.InterruptSpaceNumber = interruptSpaceNumber;
			asd.isFast = isFast;
			// Interrupt functions are marked used here, at definition, rather than by a call.
			if( byInterrupt ) asd.isUsed = true;
				
			try
			{
				// Any exception from FunctionList.Add is reported as a duplicate function name.
				FunctionList.Add( asd );
			}
			catch
			{
				ET.WriteParseError( function_index, "已经定义了同名的函数: " + _UnitFunctionName );
			}
			
			
			// Slot 10 holds an optional connector; its target is recorded even after the
			// handle-type error is written.
			int line_JP = int.Parse( ParseNet.NodeSet[ Index ][ 10 ]);//读取连接器信息
			if( line_JP != -1 )
			{
				int targetMemberName_line = int.Parse( ParseNet.NodeSet[ line_JP ][ 2 ]);
				int _temp1 = 0;
				string _temp2 = null;
				Parse.GetMemberNames( UnitName, targetMemberName_line, ref _temp2, ref _temp1);
				if( HandleType != "link" ) ET.WriteParseError(int.Parse( ParseNet.NodeSet[ Index ][ 4 ] ), "连接器的左端必须为引用类型成员:"+UnitName );
				asd.TargetMemberName = _temp2;
			}
		}
		
		private static void 静态变量( int Index )
		{
			string visitType = null, RealRefType = null;
			
			int visit_line = int.Parse( ParseNet.NodeSet[ Index ][ 1 ] );
			
			Parse.GetMemberType( visit_line, ref visitType, ref RealRefType );
				
			int type_index = int.Parse(ParseNet.NodeSet[Index][2]);
			
			string Type = Parse.GetType( UnitName, type_index );
			// A null type skips the variable.
			if(Type==null) return;

			单个变量( Index, visitType, RealRefType , Type );
		}
		
		private static void 单个变量( int Index, string VisitType, string RealRefType, string Type )
		{
			VarNode var = new VarNode();
			int var_index = int.Parse(ParseNet.NodeSet[Index][3]);
			string _UnitVarName = UnitName + "." + WordList.GetWord( var_index );
			// The qualified name must not clash with a static variable, a function or a unit.
			if( !VarList.CanDefineStatic( _UnitVarName ) || FunctionList.GetIndex( _UnitVarName ) != -1 || UnitList.isExist( _UnitVarName ))
			{
				ET.WriteParseError( var_index, "变量名非法:已经定义了同名的成员:" + _UnitVarName );
				return;
			}
				
			int addr=int.Parse( ParseNet.NodeSet[ Index ][ 4 ] );
			string Address = null;
			string VdataType;
			
			// A failing GetStoreType is reported as an unknown storage type, and the variable is
			// dropped.
			try
			{
				VdataType = VarType.GetStoreType(Type);
			}
			catch
			{
				ET.WriteParseError( var_index, "<单个变量> 未知的存储类型 - 类型:" + Type + "  名称:" + _UnitVarName );
				return;
			}
			string DataTypePart = VarType.GetStoreType( Type );
			
			int VDindex = VdataList.GetIndex( DataTypePart );
			if( VDindex == -1 )
			{
				ET.WriteParseError( var_index, "函数和变量信息提取时发现未定义的虚拟数据类型:" + DataTypePart );
				return;
			}
			
			bool HaveAddrDefine = false;
			
			// An explicit address is resolved into a prefixed string; without one, a vdata type
			// that has an address type but no automatic allocation requires an address.
			if( addr != -1 )
			{
				string WaitAddrType = VdataList.Get( VDindex ).AddrType;
				Address = GetAddress( addr, WaitAddrType, Type );
				HaveAddrDefine = true;

			}
			else
			{
				HaveAddrDefine = false;
				if(!VdataList.Get( VDindex ).AutoAllot && VdataList.Get( VDindex ).AddrType!=null )
				{
					ET.WriteParseError(var_index,"此变量应指定地址: "+_UnitVarName);
					return;
				}
			}
			
			
			if( Address != null )
			{
				// "&link " is 6 characters long, so what remains is the target name; only
				// link-typed variables may use this form.
				if( Address.StartsWith( "&link " ) )
				{
					if( RealRefType != "link" )
					{
						ET.WriteParseError( var_index, "只有引用类型的变量才能指定链接目标");
						return;
					}
					
					string val = Address.Remove( 0, 6 ); 
					var.TargetMemberName = val;
				}
				else if( Address.StartsWith( "&unitoffset " ) )
				{
					if( RealRefType != "link" )
					{
						ET.WriteParseError( var_index, "只有引用类型的变量才能指定链接目标");
						return;
					}
					// A unit offset is accepted only on link variables, and the variable is then
					// stored with RealRefType "real".
					RealRefType = "real";
				}
				else if( Address.StartsWith( "@code " ) )
				{
					// For initial data, the text after the space is split on commas and the value
					// count is checked against the array size.
					string val = Address;
					string parameter = val.Split(' ')[1];
					string[] vals = parameter.Split(',');
					string arrange = Type.Remove(0,Type.LastIndexOf(' ')+1);
					
					// A size of -1 means the outer dimension was left open and is derived from the
					// value count; e.g. a member type with 4 elements and 12 values gives 12 / 4 =
					// 3 entries.
					if( VarType.GetSize(Type) == -1)
					{
						Type = VarType.GetArrayMemberType(Type);
						int num = VarType.GetArrayNumber(Type);
						if( num == -1 )
						{
							ET.WriteParseError( var_index , "常量数组只能第一项省略大小: " + Type);
							return;
						}
						if( vals.Length % num != 0 )
						{
							ET.WriteParseError( var_index, "数组的长度不是成员的整数倍: "+vals.Length+" "+num);
							return;
						}
						num = vals.Length / num;
						Type = VarType.CreatArray(num, Type);
						var.Type = Type;
					}
					else
					{
						// For a sized type, the count is the total size divided by the size of the
						// last type token; a mismatch is reported, but the variable is still
						// added.
						int num = VarType.GetSize( Type ) / VarType.GetSize( arrange );
						if( num != vals.Length ) ET.WriteParseError( var_index, "数组的定义长度不等于实际长度: "+num+ " "+vals.Length);
					}
				}
			}
			
			var.SetStaticValue( _UnitVarName, Type, VisitType, RealRefType, HaveAddrDefine, var_index, ChipIndex, var_index );
			var.Address = Address;
			
			VarList.Add( var );
		}
		
		
		/// <summary>
		/// Slot 2 of the address node selects one of four forms: a static variable reference, a
		/// constant-expression address, an array of constants, or a quoted string encoded by
		/// StringCoder; every form except the plain address carries a prefix.
		/// </summary>
		private static string GetAddress(int Index, string AddrType, string sVarType)
		{
			string address = null;
			int c = int.Parse(ParseNet.NodeSet[Index][2]);
			if(ParseNet.NodeSet[c][0]=="@静态变量引用")
			{
				address = 静态变量引用(c,sVarType);
			}
			else if(ParseNet.NodeSet[c][0]=="@立即数地址")
			{
				int expressionlineAddr = int.Parse(ParseNet.NodeSet[c][2]);
				address = ConstExpression.GetExpressionValue( expressionlineAddr, UnitName ); 
			}
			else if(ParseNet.NodeSet[c][0]=="@数组")
			{
				int vararr = int.Parse(ParseNet.NodeSet[c][2]);
				address = 数组元素( vararr );
			}
			else
			{
				// A word with neither a leading nor a trailing quote is reported and yields "0".
				string w = WordList.GetWord(c);
				if(!w.StartsWith("\"") && !w.EndsWith("\""))
				{//不是字符串
					ET.WriteParseError( c, "缺少字符串引号" );
					return "0";
				}
				
				int eachmemberlength = 0,offset=0; 
				
				address = "@code ";
				address += StringCoder.GetCode(w,ref eachmemberlength,ref offset, c);
				
			}
			return address;
		}
		
		
		private static string 数组元素(int Index)
		{
			string ret = "@code ";

			int i;
			string val;
			int data_index;
			for(i=1;i<ParseNet.NodeSet[Index].Length;i+=2)
			{
				data_index = int.Parse(ParseNet.NodeSet[Index][i]);
				val = ConstExpression.GetExpressionValue( data_index, UnitName ); 
				ret += val + ",";
			}
			return ret.TrimEnd(',');
		}
		
		private static string 静态变量引用(int Index, string VarTypes)
		{
			int name_index = int.Parse(ParseNet.NodeSet[Index][1]);
			int _temp = -1;
			string _name2 = null; 
			Parse.GetMemberNames( UnitName, name_index, ref _name2, ref _temp);
			
			int targetmembername_index = int.Parse(ParseNet.NodeSet[Index][2]);
			// With no target member (slot 2 is -1) the result is a plain link; otherwise the
			// target word is resolved through ConstString and paired with the name as a unit
			// offset.
			if(targetmembername_index==-1)
			{
				return "&link " + _name2;
			}
			else
			{
				int targetmembername_index_line = int.Parse(ParseNet.NodeSet[targetmembername_index][2]);
				string TargetMemberName = WordList.GetWord(targetmembername_index_line);
				string val = null;
				TargetMemberName = ConstString.GetValue( ref val, TargetMemberName ,targetmembername_index_line);
				//运算符部分为bit
				string OperatorType = "bit";
				int word_or_type = int.Parse(ParseNet.NodeSet[targetmembername_index][3]);
				if(word_or_type!=-1)
				{
					OperatorType = WordList.GetWord(int.Parse(ParseNet.NodeSet[word_or_type][2]));
				}
				if(VarTypes!=OperatorType)
				{
					ET.WriteParseError(_temp,"定义变量的类型和目标变量的类型不同: "+VarTypes+","+OperatorType);
				}
				
				return "&unitoffset " + _name2 + " " + TargetMemberName;
			}
		}
	}
}
