namespace n_PyGramma
{
    //语法树节点中各个域的位置(与ParseNet生成的节点一致)
    public static class Gramma
    {
        //@函数 ::= def 名称 ( 参数列表 ) : { 语句列表 }
        public enum FunctionType { Tindex = 4, Bindex = 8 }
        //@复合语句 ::= { 语句列表 }
        public enum MultiExpressionType { ListIndex = 2 }
        //@流程语句 ::= 控制 ;
        public enum FlowType { NIndex = 1 }
        //@跳至开始控制 ::= start
        public enum StartExpType { TypeIndex = 1 }
        //@中断控制 ::= break
        public enum BreakExpType { TypeIndex = 1 }
        //@跳至控制 ::= goto 标号
        public enum GotoExpType { LabelIndex = 2 }
        //@返回控制 ::= return 表达式
        public enum ReturnExpType { ExpIndex = 2 }
        //@表达式语句 ::= 表达式 ;
        public enum ExpressionType { ExpressionIndex = 1 }
        //@括号运算 ::= ( 表达式 )
        public enum ParenthesesType { ExpIndex = 2 }
        //@双目运算符 ::= 左 运算符 右
        public enum OperateType { LeftIndex = 1, PriceIndex = 2, RightIndex = 3 }
        //@前括号运算 ::= ( 类型 )
        public enum FrontType { CIndex = 2 }
        //@变量 ::= #. 名称 成员列表
        public enum VarType { GlobalIndex = 1, WordIndex = 2, MemberIndex = 3 }
        //@数组分量 ::= [ 表达式 ]
        public enum LineType { LineIndex = 2 }
    }
}
