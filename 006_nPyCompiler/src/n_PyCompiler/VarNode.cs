/*
 * Describes one declared variable: its name, defining function index, location and static flag.
 * Addr starts at -1, and VarList assigns it only to static variables.
 */
using System;

namespace n_PyVarNode
{
    public class VarNode
    { //注意结构类型不会被定义成变量的,
        public string Name; //变量名
        public int Addr;//地址用于STATIC，
        public int FunctionIndex;//程序索引，源代码定义位置
        public int Location;
        public Boolean Static;//是否是静态变量

        public VarNode(string name, int funcindex, int location, bool mstatic)
        {
            Name = name;
            FunctionIndex = funcindex;
            Location = location;
            Static = mstatic;
            Addr = -1;
        }
    }

}
