/*
 * Flat table of every variable, with static, local and temp variables in one array of 20000 slots.
 * Add returns the slot, which serves as the variable's index everywhere else. Lookups are linear
 * scans, and local and static lookups scan backwards, so the most recently added match wins.
 * Scopes are tracked by level: ClearUselessVar hides deeper variables and ResetAllVar shows them
 * all again. GetAddr turns the symbolic "&index" and "&unitoffset" addresses into "#macro" strings
 * that refer to variable indexes.
 */
using System;
using System.Collections.Generic;
using n_VarNode;
using n_ET;
namespace n_VarList
{
    static public class VarList
    { 
        static VarNode[] NodeSet;
        static public int length;
        static public void Init()
        {
            NodeSet = new VarNode[20000];
        }
        /// <summary>
        /// Only length is reset, so earlier nodes stay in the array until Add overwrites them.
        /// </summary>
        static public void Clear()
        {
            length = 0;
        }
        static public string Show()
        {
            string s="";
            for (int i = 0; i < length; i++)
                s += i+": "+NodeSet[i].ToString() + "\n";
            return s;
        }
        //------------
        static public int Add(VarNode v)
        {
            NodeSet[length] = v;
            length++;
            return length - 1;
        }
        /////-------------------
        static public bool CanDefineStatic(string Name)
        {
            int i;
            for (i = 0; i < length; i++)
            {
                if (NodeSet[i].Name == Name)//静态变量不允许重名！
                    return false;        
            }            
            return true;
        }
        /// <summary>
        /// Refuses a local when the same function already has a visible variable of that name, or
        /// when a static named UnitName.Name exists. Hidden locals from closed scopes do not block
        /// reuse.
        /// </summary>
        static public bool CanDefineLocal(string UnitName,int FunctionIndex,string Name)
        {
            int i;
            for (i = 0; i < length; i++)
            {
                if (NodeSet[i].FunctionIndex == FunctionIndex
                    && NodeSet[i].Name == Name
                    && NodeSet[i].IsExist)
                    return false;
                if (NodeSet[i].ActiveType == "static" &&
                     NodeSet[i].Name == UnitName + "." + Name)
                    return false;                       
            }            
            return true;
        }
        /////---------------
        static public int GetLocalIndex(int FunctionIndex , string Name)
        {
            for (int i = length - 1; i >= 0; i--)//倒序查找
            {
                if(NodeSet[i].Name == Name 
                    && NodeSet[i].FunctionIndex == FunctionIndex)
                    return i;
            }            
            return -1;
        }
        static public int GetDirectStaticIndex(string Name )
        {
            for (int i = length - 1; i >= 0; i--)//倒序查找
            {
                if (NodeSet[i].Name == Name && NodeSet[i].ActiveType == "static")
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Example with "A.B.v": the direct lookup fails, so Name1 is "A.B" and Name2 is ".v",
        /// keeping the dot. If UnitList resolves "A.B" to a unit named "P.Q", the lookup retries
        /// "P.Q.v". A result that is not "real" is followed through TargetMemberName recursively.
        /// </summary>
        static public int GetStaticIndex(string Name)
        {
            if(Name==null) return -1;

            int RetIndex = GetDirectStaticIndex(Name);
            if (RetIndex == -1)
            {
                int z = Name.LastIndexOf(".");
                string Name1 = Name.Remove(z);
                string Name2 = Name.Remove(0, z);
                int Index = n_UnitList.UnitList.GetIndex(Name1);
                if (Index == -1) return -1;
                string Name3 = n_UnitList.UnitList.Get(Index).UnitName + Name2;
                RetIndex = GetDirectStaticIndex(Name3);
                //这是为了 link、public(常用于成员变量)、(开放)定义
                //所以如果不接收，下次无法定位到link、定义
            }
            if (RetIndex == -1)
                return -1;
            if(NodeSet[RetIndex].RealRefType == "real")
                return RetIndex;
            else
                return GetStaticIndex(NodeSet[RetIndex].TargetMemberName);
        }        
        //////--------------
        static public VarNode Get(int Index)
        {
            return NodeSet[Index];
        }

        /// <summary>
        /// Returns null for index -1 or a missing address. Addresses starting with the two symbolic
        /// prefixes are rewritten, and any other address is returned as stored.
        /// </summary>
        static public string GetAddr(int Index)
        {
            if (Index == -1||NodeSet[Index].Address==null)
                return null;

            if (NodeSet[Index].Address.StartsWith("&index "))
                return GetIndexAddr(Index);
            else if (NodeSet[Index].Address.StartsWith("&unitoffset "))
                return GetOffsetAddr(Index);
                
            return NodeSet[Index].Address;

        }
        /// <summary>
        /// Example: "&amp;index 5 2" splits into ["&amp;index","5","2"] and gives "#macro 5 2". A
        /// variable that names its own index is reported as an error and yields null.
        /// </summary>
        static string GetIndexAddr(int Index)
        {
            string[] ss;
            int RefIndex,MacroIndex;
            string NodeAddr = NodeSet[Index].Address;
            ss = NodeAddr.Split(new char[] { ' ' });
            RefIndex = int.Parse(ss[1]);//注意，第一个单词是起始数字
            if (RefIndex == Index)
            {
                ET.WriteParseError(NodeSet[Index].Location, "不能引用自身地址: " + ss[1] + "." + ss[2]);
                return null;
            }
            MacroIndex = int.Parse(ss[2]);
            return "#macro " + RefIndex + " " + MacroIndex;
        }
        /// <summary>
        /// Example: "&amp;unitoffset A.x 4" resolves "A.x" through GetStaticIndex. If that gives 7,
        /// the result is "#macro 7 4". The offset word is copied unparsed.
        /// </summary>
        static string GetOffsetAddr(int Index)
        {
            string[] ss;
            int RefIndex ;
            string NodeAddr = NodeSet[Index].Address;
            ss = NodeAddr.Split(new char[] { ' ' });
            RefIndex = GetStaticIndex(ss[1]);//注意，第一个单词是起始数字
            if (RefIndex == -1)
            {
                ET.WriteParseError(NodeSet[Index].Location, "变量引用出错:" + ss[1]);
                return null;
            }            
            string A = "#macro " + RefIndex + " " + ss[2] ;
            return A;
        }

        //--------------------------
        static public void ClearUselessVar(int CurrentLevel)
        {
            for (int i = length - 1; i >= 0; i--)
            {
                if (NodeSet[i].Level > CurrentLevel)
                    NodeSet[i].IsExist = false;
            }
        }
        //----------------查询所有成员名(含开放权限)
        static public string GetVarNames(string UnitName)
        {
            VarNode v = null;
            string s = null;
            for (int i = 0; i < length; i++)
            {
                v = NodeSet[i];
                if (NodeSet[i].ActiveType == "static"
                 && NodeSet[i].Name.IndexOf(".") != -1//只要成员变量
                 && NodeSet[i].UnitName == UnitName)
                {
                    string s1 = NodeSet[i].Name;
                    s1 = s1.Remove(0, s1.LastIndexOf(".") + 1);
                    if (!s1.StartsWith("OS_"))
                        s += s1 + ";";
                }
            }
            return s;
        }
        static public void ResetAllVar()
        {
            for (int i = 0; i < length; i++)
                NodeSet[i].IsExist = true;
        }
    }//class
}//namespace
