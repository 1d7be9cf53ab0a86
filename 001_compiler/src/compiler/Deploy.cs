/*
 * Walks the parse tree in ParseNet.NodeSet, where each node is a string array whose element 0 is a
 * tag and whose other elements are mostly child node or word indices stored as text, with "-1"
 * meaning absent. TurnToSupperASM resets the counters and lists, then hands 成员列表 to Parse.DealWith
 * as the member-list callback, and finally runs Opti.Run. 成员列表 routes units back through
 * Parse.Unit, sends functions to 函数, and applies chip and compile-parameter markers. 函数 emits a
 * prologue and epilogue around the body and dispatches each statement by tag through
 * Expression.AddIns. Static fields carry the current function, chip and unit between these calls,
 * and jump labels are built from FunctionIndex and ControlIndex.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using n_Parse;
using n_ParseNet;
using n_Param;
using n_Config;
using n_ET;
using n_Opti;
using n_Expression;

using n_VarList;
using n_LabelList;
using n_LabelNode;
using n_CallList;
using n_CallNode;
using n_FunctionList;
using n_FunctionNode;
using n_FunctionCodeList;
using n_WordList;
using n_WordNode;

using n_ControlSence;
using n_Operation;
using n_CDebug;

namespace n_Deploy
{
   public static class Deploy
   {
      /// <summary>
      /// Reset to 1 at the start of every member list and recorded in each LabelNode created by
      /// 标号语句.
      /// </summary>
      public static Int32 VarLevel;
      public static Int32 SenceNumber;
      /// <summary>
      /// Counts functions in visit order and is incremented only after 函数 returns, so
      /// FunctionList.Get(FunctionIndex) and the generated label names refer to the function
      /// currently being emitted.
      /// </summary>
      public static Int32 FunctionIndex;
      public static String UnitName;

      public static Int32 ChipIndex;
      /// <summary>
      /// Set to 1 when a function starts and to 0 before each expression statement is evaluated.
      /// </summary>
      public static Int32 ExpLevel;

      /// <summary>
      /// Resets the function, scope and chip counters and clears the label, code and call lists
      /// before parsing, so a second run numbers functions from 0 again; Opti.Run only happens
      /// after all code has been emitted.
      /// </summary>
      public static void TurnToSupperASM() 
      {    
         FunctionIndex = 0;
         SenceNumber   = 0;
         ChipIndex     = 0; 

         Config.SetChipIndex(ChipIndex);

         Param.UserspaceOn = false;
           
         LabelList.Clear();
         FunctionCodeList.Clear();
         CallList.Clear();

         // 成员列表 is passed as the callback that Parse invokes for each member list it finds.
         Parse.DealWith(ref UnitName,new Parse.MemberListHandle(成员列表));

         Opti.Run();
      }
      
      private static void 成员列表(Int32 Index)
      {    
         VarLevel = 1;

         // Starts at 1 because element 0 of a node is its tag.
         for (Int32 i = 1; i < ParseNet.NodeSet[Index].Length; i++)
         {
            Int32 Member = Int32.Parse(ParseNet.NodeSet[Index][i]);

            if (ParseNet.NodeSet[Member][0] == "@元件")
            {
               元件(Member);
            } 
            else 
            if (ParseNet.NodeSet[Member][0] == "@函数") 
            {
               // Tells FunctionCodeList the current index before any instructions for this
               // function are added.
               FunctionCodeList.SetFunctionIndex(FunctionIndex);
                
               函数(Member);
               
               FunctionIndex++;
            } 
            else 
            if (ParseNet.NodeSet[Member][0] == "@设置当前包") 
            {
               ChipIndex++;

               Config.SetChipIndex(ChipIndex);
            } 
            else 
            if (ParseNet.NodeSet[Member][0] == "@设置编译参数") 
            {
               // Element 2 of a compile-parameter node is the word index of the parameter name.
               Int32 Word = Int32.Parse(ParseNet.NodeSet[Member][2]);
               String ParamName = WordList.GetWord(Word);
               // The flag stays set until the next 函数 call, which marks that function as used and
               // then clears it.
               if (ParamName == "FUNCTION_USED") {
                  Param.function_used = true;
               } else 
               if (ParamName == "userspaceon") {
                  Param.UserspaceOn = true;
               } else 
               if (ParamName == "userspaceoff") {
                  Param.UserspaceOn = false;
               } else 
               {
                  // Unknown names are reported and the loop carries on with the next member.
                  ET.WriteParseError(Word,"未知的编译参数: " + ParamName);
               }
            }
         }
      }
      
      private static void 元件(Int32 Index)
      {      
         // The same callback is reused, so a nested unit's member list also resets VarLevel to 1.
         Parse.Unit(ref UnitName,Index,new Parse.MemberListHandle(成员列表));
      }   
      
      private static void 函数(Int32 Index)
      {
         // Consumes a FUNCTION_USED flag that was set just before this function.
         if (Param.function_used)
         {
            Param.function_used = false;
            FunctionList.Get(FunctionIndex).isUsed = true;
         }
           
         ExpLevel = 1;
           
         Expression.AddIns("#函数名称 " + FunctionIndex);
           
         // Element 5 is the parameter list node, or -1 when there are none; every second element
         // from 1 is a parameter node, and its element 2 is the name word index.
         Int32 ParaListIndex = Int32.Parse(ParseNet.NodeSet[Index][5]);
         if (ParaListIndex != -1) {
            for (Int32 i = 1; i < ParseNet.NodeSet[ParaListIndex].Length; i += 2) {
               Int32 ParaIndex = Int32.Parse(ParseNet.NodeSet[ParaListIndex][i]);
               Int32 NameIndex = Int32.Parse(ParseNet.NodeSet[ParaIndex][2]);    
               String VarName = WordList.GetWord(NameIndex);
               // A parameter whose name matches a global "Unit.name" is an error, but processing
               // continues.
               if (VarList.GetDirectStaticIndex(UnitName + "." + VarName) != -1) {
                  ET.WriteParseError(NameIndex,"函数形参名称无效, 已经定义了同名的全局变量: " + VarName);
               }
            }
         }

         // Element 8 of the function node is its statement list.
         Int32 SmNodeIndex = Int32.Parse(ParseNet.NodeSet[Index][8]);

         // Interrupt and callback functions get a special frame; fast ones skip saving context and
         // setting the stack, but still transfer parameters.
         if (FunctionList.Get(FunctionIndex).InterType == "interrupt" || FunctionList.Get(FunctionIndex).InterType == "callback")
         {
            if (!FunctionList.Get(FunctionIndex).isFast) {
               Expression.AddIns("#保护现场");

               if (Config.isProtectBaseCodeVarAtInt()) {
                  Expression.AddIns("#保护接口实参");
               }

               Expression.AddIns("设置堆栈 #" + FunctionIndex);
            }

            Expression.AddIns("转移形参 #" + FunctionIndex);

            语句列表(SmNodeIndex,-1);

            // A return inside the body jumps to this label, so the epilogue still runs; the
            // restores mirror the saves in reverse order.
            Expression.AddIns("#标号 interrupt_" + FunctionIndex);

            if (!FunctionList.Get(FunctionIndex).isFast) {
               if (Config.isProtectBaseCodeVarAtInt()) {
                  Expression.AddIns("#恢复接口实参");
               }

               Expression.AddIns("#恢复现场");
            }  

            Expression.AddIns("#中断返回");
         }
         else 
         {
            // Ordinary functions just emit the body followed by a plain return.
            语句列表(SmNodeIndex,-1);
            Expression.AddIns("#返回");
         }
           
         // A null entry is appended after each function's instructions.
         FunctionCodeList.AddCode(null);
      }
      
      /// <summary>
      /// A ControlIndex of -1 means there is no enclosing control statement, which break, continue
      /// and start treat as an error.
      /// </summary>
      public static void 语句列表(Int32 Index, Int32 ControlIndex)
      {
         for (Int32 i = 1; i < ParseNet.NodeSet[Index].Length; i++)
         {
            语句(Int32.Parse(ParseNet.NodeSet[Index][i]),ControlIndex);
         }
      }
      
      public static void 复合语句(Int32 Index, Int32 ControlIndex)
      {
         // Element 2 is the inner statement list, and -1 means the braces are empty.
         Int32 Member = Int32.Parse(ParseNet.NodeSet[Index][2]);
         
         if (Member != -1) 
         {
            语句列表(Member,ControlIndex);
         }
      }
      
      public static void 语句(Int32 Index, Int32 ControlIndex)
      {
         switch (ParseNet.NodeSet[Index][0])
         {
            case "@标号语句": 标号语句(Index);break;
            case "@表达式语句": 表达式语句(Index);break;
            case "@复合语句": 复合语句(Index,ControlIndex);break;
            case "@流程语句": 流程语句(Index,ControlIndex);break;
            case "@内嵌汇编": 内嵌汇编(Index);break;
            case "@系统标志": 系统标志(Index);break;
            case "@设置编译参数": 设置编译参数(Index);break;
            // Any other tag goes to ControlSence, which receives the enclosing ControlIndex.
            default: 控制语句(Index,ControlIndex);break;
         }
      }
      
      public static void 流程语句(Int32 Index, Int32 ControlIndex)
      {
         // Element 1 holds the actual flow node.
         Int32 Member = Int32.Parse(ParseNet.NodeSet[Index][1]);
         
         switch (ParseNet.NodeSet[Member][0])
         {
            case "@跳至控制": goto语句(Member);break;
            case "@跳至开始控制": start语句(Member,ControlIndex);break;
            case "@跳至结尾控制": continue语句(Member,ControlIndex);break;
            case "@中断控制": break语句(Member,ControlIndex);break;
            case "@返回控制": return语句(Member);break;
            default: 无值表达式(Member);break;
         }         
      }

      private static void continue语句(Int32 Index, Int32 ControlIndex)
      {
         if (ControlIndex == -1) 
         {   
            ET.WriteParseError(Int32.Parse(ParseNet.NodeSet[Index][1]),"continue语句不能独立出现");
         }

         // Loop labels are built as prefix plus ControlIndex; for example, continue inside control
         // 3 emits "#跳转 continue_3".
         跳转("continue_" + ControlIndex);
      }

      private static void start语句(Int32 Index, Int32 ControlIndex)
      {
         if (ControlIndex == -1) 
         {   
            ET.WriteParseError(Int32.Parse(ParseNet.NodeSet[Index][1]),"start语句不能独立出现");
         }

         跳转("head_" + ControlIndex);
      }

      private static void break语句(Int32 Index, Int32 ControlIndex)
      {
         if (ControlIndex == -1) 
         {   
            ET.WriteParseError(Int32.Parse(ParseNet.NodeSet[Index][1]),"break语句不能独立出现");
         }

         跳转("end_" + ControlIndex);
      }
      
      private static void goto语句(Int32 Index)
      {      
         // Element 2 is the label's word index, and 跳转 turns "label_<index>" into the per-function
         // name that 标号语句 defines.
         跳转("label_" + ParseNet.NodeSet[Index][2]);
      }
      
      private static void return语句(Int32 Index)
      {
         // Element 2 is the return expression node, or "-1" for a bare return.
         if (ParseNet.NodeSet[Index][2] == "-1") 
         {  
            if (FunctionList.Get(FunctionIndex).ReturnType != "void") 
            {
               ET.WriteParseError(Int32.Parse(ParseNet.NodeSet[Index][1]),"return 语句缺少返回值");
            }
         }
         else
         {
            String FunctionReturnType = FunctionList.Get(FunctionIndex).ReturnType;

            if (FunctionReturnType == "void") 
            {
               ET.WriteParseError(Int32.Parse(ParseNet.NodeSet[Index][1]),"return 语句所在的函数未定义返回值");
            }   
            
            Int32 Exp1 = Expression.表达式(Int32.Parse(ParseNet.NodeSet[Index][2]));
            if (Exp1 == -1) return;
            Exp1 = Expression.读取宏变量(Exp1);
           
            // The value is converted to the function's return type and stored before control
            // leaves.
            写系统量(FunctionIndex,Exp1);
         }
            
         // Interrupt and callback functions jump to their epilogue label instead of returning
         // directly.
         if (FunctionList.Get(FunctionIndex).InterType == "interrupt" || FunctionList.Get(FunctionIndex).InterType == "callback")
         {
            跳转("interrupt_" + FunctionIndex);
         }
         else
         {
            Expression.AddIns("#返回");
         }
      }      
      
      private static void 标号语句(Int32 Index)
      {
         String Name  = WordList.GetWord(Int32.Parse(ParseNet.NodeSet[Index][1]));
         
         // Labels are scoped per function; for example, label "loop" in function 2 becomes
         // f_goto_2_loop.
         String Label = "f_goto_" + FunctionIndex + "_" + Name;           
         
         //标号不允许重复定义
         if (LabelList.isExist(Name,FunctionIndex))
         {
            ET.WriteParseError(Int32.Parse(ParseNet.NodeSet[Index][1]),"标号已经定义: " + Name);
         }
         else
         {
            LabelNode node = new LabelNode(Name,Label,VarLevel,FunctionIndex);           
            LabelList.Add(node);            
            Expression.AddIns("#标号 " + Label);
         }
      }
      
      private static void 表达式语句(Int32 Index)
      {
         Int32 Member = Int32.Parse(ParseNet.NodeSet[Index][1]);

         ExpLevel = 0;

         // An expression used as a statement must have type void; any other type is reported as an
         // unused value.
         Int32 Exp1 = Expression.表达式(Member);
         
         if (Exp1 == -1) return;
         
         String Type1 = VarList.Get(Exp1).Type;   
         
         String Name  = VarList.Get(Exp1).Name;
             
         if (Type1 == "void") return;
            
         ET.WriteParseError(VarList.Get(Exp1).Location,"表达式的值未被使用,类型: " + Type1);           
      }
      
      /// <summary>
      /// Used when a flow statement is a plain expression; it applies the same void check.
      /// </summary>
      public static void 无值表达式(Int32 Index)
      {
         ExpLevel = 0;
         Int32 Exp1 = Expression.表达式(Index);
         
         if (Exp1 == -1) return;
               
         if (VarList.Get(Exp1).Type != "void")
         {
            ET.WriteParseError(VarList.Get(Exp1).Location,"表达式返回类型: " + VarList.Get(Exp1).Type);
         }
      }     
      
      private static void 内嵌汇编(Int32 Index)
      {
         Int32 Node = Int32.Parse(ParseNet.NodeSet[Index][2]);
         
         // The inline assembly is passed on as its node index, not as text.
         Expression.AddIns("#内嵌汇编 " + Node);
      }
      
      private static void 系统标志(Int32 Index)
      {
         Int32 Node = Int32.Parse(ParseNet.NodeSet[Index][2]);
         String FlagName = WordList.GetWord(Node);

         Expression.AddIns("#系统标志 " + FlagName);

         // The flag name is also passed to Debug.Deal after its instruction is emitted.
         Debug.Deal(FlagName);
      } 

      /// <summary>
      /// Inside a function body only FUNCTION_USED, teston and testoff are accepted; the userspace
      /// switches are only handled at member level.
      /// </summary>
      private static void 设置编译参数(Int32 Index)
      {    
         Int32 Word = Int32.Parse(ParseNet.NodeSet[Index][2]);
         String ParamName = WordList.GetWord(Word);

         if (ParamName == "FUNCTION_USED") {
            Param.function_used = true;
         } else         
         if (ParamName == "teston") {
            Param.TestOn = true;
         } else         
         if (ParamName == "testoff") {
            Param.TestOn = false;
         } else {
            ET.WriteParseError(Word,"未知的编译参数: " + ParamName);
         }
      }
      
      private static void 控制语句(Int32 Index, Int32 ControlIndex)
      {
         ControlSence.控制语句(Index,ControlIndex);
      }
      
      private static void 写系统量(Int32 FunctionIndex, Int32 VarIndex)
      {
         String FunctionReturnType = FunctionList.Get(FunctionIndex).ReturnType;
            
         // The value is resolved through 读取方法 first, and -1 aborts without emitting anything.
         VarIndex = Expression.读取方法(VarIndex);
         if (VarIndex == -1) return;         
         
         String Type1 = VarList.Get(VarIndex).Type;
         
         // A type containing a comma is resolved against the return type, and the resolved type is
         // written back to the variable.
         if (Type1.IndexOf(',') != -1)
         {
            Type1 = Operation.GetDoubleVarType(Type1,FunctionReturnType);
            VarList.Get(VarIndex).Type = Type1;
         }
         
         // When the types still differ, an implicit conversion produces a new variable, and -1
         // aborts.
         if (FunctionReturnType != Type1)
         {
            VarIndex = Expression.隐式转换(FunctionReturnType,VarIndex,Type1);
            if (VarIndex == -1) {return;}
         }
         
         Expression.AddIns("写系统量 # " + VarIndex);
      }
      
      public static void 跳转(String Label)
      {
         // Labels without the "label_" prefix are emitted as they are.
         if (!Label.StartsWith("label_")) {
            Expression.AddIns("#跳转 " + Label);
         } else 
         {
            // For example, "label_17" has everything up to and including the first underscore
            // removed, leaving "17"; word 17 is then looked up and the jump goes to
            // f_goto_<FunctionIndex>_<name>.
            Int32 NameIndex = Int32.Parse(Label.Remove(0,Label.IndexOf("_") + 1));
            String Name = WordList.GetWord(NameIndex);          
            Expression.AddIns("#跳转 f_goto_" + FunctionIndex + "_" + Name);
         }
      }
   }
}
