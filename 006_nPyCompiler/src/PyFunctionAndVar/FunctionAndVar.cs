/*
 * Registers each function declaration with FunctionList, and its name and parameters with VarList.
 * Record resets FunctionList and the function counter, then walks the tree through Parse.DealWith;
 * nested '@元件' nodes recurse through Parse.Unit with the same callback. Each '@函数' node is handled
 * by 函数, and the counter advances afterwards. So during 函数 the counter holds the zero-based
 * position of that function in walk order.
 */
using System;
using System.Collections.Generic;

using n_PyET;
using n_PyExpression;
using n_PyParse;
using n_PyParseNet;
using n_PyFunctionList;
using n_PyFunctionNode;
using n_PyUnitList;
using n_PyVarList;
using n_PyVarNode;
using n_VarType;
using n_PyWordList;

//函数定义的记录
namespace n_PyFunctionAndVar
{
    public static class FunctionAndVar
    {
        private static string UnitName;

        /// <summary>
        /// Zero-based order of the function being recorded; its parameters carry this value as
        /// their owner index.
        /// </summary>
        private static int FunctionIndex;

        public static void Record()
        {
            //开始时对相关数据复位
            FunctionList.Clear();
            FunctionIndex = 0;

            Parse.DealWith(ref UnitName, 成员列表);
        }

        private static void 成员列表(int Index)
        {
            for (int i = 1; i < ParseNet.NodeSet[Index].Length; i++)
            {
                int Member = int.Parse(ParseNet.NodeSet[Index][i]);
                if (ParseNet.NodeSet[Member][0] == "@元件")
                {
                    元件(Member);
                }
                else if (ParseNet.NodeSet[Member][0] == "@函数")
                {
                    函数(Member);
                    // The counter advances after 函数 returns, so the first function's parameters
                    // get 0 and the second function's parameters get 1.
                    FunctionIndex += 1;
                }
            }
        }
        private static void 元件(int Index)
        {
            int UnitNameIndex = int.Parse(ParseNet.NodeSet[Index][3]);

            Parse.Unit(ref UnitName, Index, 成员列表);
        }
        private static void 函数(int Index)
        {
            //获取变量实际类型与虚拟类型
            string MemberPublic = null, MemberRealType = null, MemberVirtualType = null;
            // Every function is recorded with these fixed attributes and a 'void' return type;
            // nothing read from the node changes them.
            MemberPublic = "public";
            MemberRealType = "real";
            MemberVirtualType = "general";

            //函数的名称
            int MemberNameIndex = int.Parse(ParseNet.NodeSet[Index][2]);
            string Name = WordList.GetWord(MemberNameIndex);

            //函数的完整名称
            string CurrentUnitName = UnitName + "." + Name;
            // The function's own name is added to VarList with -1 in the owner slot, unlike its
            // parameters. It is added before the duplicate check below, so it stays even when the
            // function is rejected.
            VarNode NewVar = new VarNode(Name, -1, MemberNameIndex, true);
            VarList.Add(NewVar);

            //函数返回类型
            string MemberReturenType = "void";

            //函数参数类型与实参类型
            int MemberParamIndex = int.Parse(ParseNet.NodeSet[Index][4]);
            string FParam = null;
            if (MemberParamIndex != -1)
            {
                // Reads every other child from index 1 on as a parameter name.
                for (int i = 1; i < ParseNet.NodeSet[MemberParamIndex].Length; i += 2)
                {
                    //取出了函数定义的变量名
                    int MemberIndex = int.Parse(ParseNet.NodeSet[MemberParamIndex][i]);
                    string ParamName = WordList.GetWord(MemberIndex);

                    //在函数的实参中预先定义了一批'VarNode'对象,它们都是非全局区域的
                    VarNode TempVar = new VarNode(ParamName, FunctionIndex, MemberIndex, true);
                    // FParam collects the values returned by VarList.Add, each followed by a
                    // space; with returns 7, 8 and 9 it becomes '7 8 9' after the trim. Without a
                    // parameter node it stays null.
                    FParam = FParam + VarList.Add(TempVar) + " ";
                }

                //删除掉最后一名' '
                FParam = FParam.TrimEnd(' ');
            }

            //当前命名空间的索引与函数的短名称
            int UnitIndex = UnitList.GetDirectIndex(UnitName);
            string SN = CurrentUnitName.Remove(0, CurrentUnitName.LastIndexOf(".") + 1);

            //建立了函数
            FunctionNode Temp = new FunctionNode(MemberPublic, MemberRealType, MemberVirtualType, 
                                MemberReturenType, CurrentUnitName, FParam, MemberNameIndex, null);

            //添加函数,如果已存在同名函数则报错
            try
            {
                // Any exception from FunctionList.Add is reported as a duplicate function name.
                FunctionList.Add(Temp);
            }
            catch
            {
                ET.WriteParseError(MemberNameIndex, "已经定义了同名的函数: " + CurrentUnitName);
            }
        }
    }
}
