/*
 * Turns a virtual-instruction text listing into VM code by resolving labels to line numbers and
 * passing the result to Decode.SetInsList. Assemble works in two passes: the first drops comment,
 * blank, includelib and label lines while recording each label's position among the kept lines,
 * and the second rewrites jump, call and address instructions to carry that position in place of
 * the label name. LoadFile separately reads the opcode table file into HEXList. VLabelList is
 * reset at the start of each Assemble call, so labels never carry over between listings.
 */
using System;

using n_Compiler;
using n_OS;
using n_ET;

namespace n_VM_Assembler
{
    public static class  VM_Assembler
    {
        //汇编器文件结构:HEX码<\>助记符<\>实际数据长度
        //<$>HEX码<$>字节数用来描述代码块
        private static string[][] HEXList=null;
        
        public static void LoadFile()
        {
            string fHEXFile = "compiler"+OS.PATH_S+"CPU"+OS.PATH_S+"VM"+OS.PATH_S+"hexcode.lst";  //读取码表
            string fContent=i_Compiler.Compiler.OpenCompileFile(fHEXFile);
            
            // Everything from the "\n<end>" marker on is dropped; the marker must be present,
            // since Remove(-1) throws.
            fContent=fContent.Remove(fContent.IndexOf("\n<end>"));
            
            string[] fHEXListString=fContent.Split('\n');
            HEXList=new string[fHEXListString.Length][];
            for(int i=0;i<fHEXListString.Length;i++){
                // Each table line must contain "<<<<"; the text before it is split on backslashes
                // into the row's fields.
                HEXList[i]=(fHEXListString[i].Remove(fHEXListString[i].IndexOf("<<<<"))).Split('\\');
            }
        }

        public static string Assemble(string Source,int Index)
        {
            Compiler.CompilingStep(9);

            VLabelList.Reset();

            string fText=Source;

            string[] fInsList=fText.Split('\n'); //解析虚指令
            
            Compiler.CompilingStep(10);
	
            int fLabelNumber=0,fBeg=-1;
            string fTrimLine;
            for(int i=0;i<fInsList.Length;i++)
            {
                fTrimLine=fInsList[i].Trim(' ');
                if(fTrimLine=="指令区")
                {
                    fBeg=i+1;
                }
                // Trimmed text is used only for these checks; kept lines stay as written.
                if(fTrimLine.StartsWith(";")||fTrimLine==""||fTrimLine.StartsWith("includelib "))
                {
                    fInsList[i]=null;
                    fLabelNumber++;
                    continue;
                }
                if(fTrimLine.StartsWith("标号 "))
                {
                    string fLineTemp=fTrimLine.Remove(0,fTrimLine.IndexOf(' ')+1);
                    // Position counts only kept lines: in the listing ";c", "标号 L", "a", "跳转 L"
                    // the label is added at i=1 with one line already dropped, so L maps to 0, the
                    // index "a" will have in the output.
                    VLabelList.Add(fLineTemp,i-fLabelNumber);
                    fLabelNumber++;
                    fInsList[i]=null;
                    continue;
                }
            }
            System.Text.StringBuilder fBuilder=new System.Text.StringBuilder("");
            
            for(int i=0;i<fInsList.Length;i++)//解决标号设置
            {
                if(fInsList[i]==null)continue;
                fTrimLine=fInsList[i];
                // Lines are split on single spaces, so the mnemonic must be the first token and
                // the operand the second; these instructions throw if no operand follows.
                string[] fArgLine=fTrimLine.Split(' ');
                int LineNumber=-1;
                if(fArgLine[0]=="跳转")
                {
                    LineNumber=VLabelList.GetLineNumber(fArgLine[1]);
                }
                else if(fArgLine[0].StartsWith("肯定跳转_"))
                {
                    LineNumber=VLabelList.GetLineNumber(fArgLine[1]);
                }
                else if(fArgLine[0].StartsWith("否定跳转_"))
                {
                    LineNumber=VLabelList.GetLineNumber(fArgLine[1]);
                }
                else if(fArgLine[0].StartsWith("跳转递减_"))
                {
                    LineNumber=VLabelList.GetLineNumber(fArgLine[1]);
                }
                else if(fArgLine[0]=="函数调用")
                {
                    LineNumber=VLabelList.GetLineNumber(fArgLine[1]);
                }
                else if(fArgLine[0]=="函数地址_uint16")
                {
                    // Function addresses are looked up under the label name with an "f" prefix.
                    LineNumber=VLabelList.GetLineNumber("f"+fArgLine[1]);
                }
                else if(fArgLine[0]=="标签地址_uint16")
                {
                    LineNumber=VLabelList.GetLineNumber(fArgLine[1]);
                }
                else if(fArgLine[0]=="函数地址_uint24")
                {
                    LineNumber=VLabelList.GetLineNumber("f"+fArgLine[1]);
                }
                else if(fArgLine[0]=="标签地址_uint24")
                {
                    LineNumber=VLabelList.GetLineNumber(fArgLine[1]);
                }
                else if(fArgLine[0]=="函数地址_uint32")
                {
                    LineNumber=VLabelList.GetLineNumber("f"+fArgLine[1]);
                }
                else if(fArgLine[0]=="标签地址_uint32")
                {
                    LineNumber=VLabelList.GetLineNumber(fArgLine[1]);
                }
                else
                {
                    fBuilder.Append(fTrimLine+"\n");
                    continue;//这里继续
                }
                if(LineNumber==-1)
                {
                    // The error is reported but the line is still emitted with -1 as its operand.
                    ET.ShowError("<VM_Assemble> 未定义的标号: "+fArgLine[1]+" 位于指令: "+fArgLine[0]);
                }
                // Anything after the operand is dropped; the line becomes mnemonic and line number
                // only.
                fTrimLine=fArgLine[0]+" "+LineNumber;
                fBuilder.Append(fTrimLine+"\n");
            }
	return n_Decode.Decode.SetInsList(fBuilder.ToString());
        }
    }
    
    internal static class VLabelList
    {
        private static int Length;
        private static VLabelNode[] LabelSet;

        public static void Reset()
        {
            // Capacity of 10000 labels per listing; lookups scan linearly and return the first
            // match, or -1.
            LabelSet=new VLabelNode[10000];
            Length=0;
        }

        public static void Add(string Name,int LineNumber)
        {
            LabelSet[Length]=new VLabelNode(Name,LineNumber);
            Length++;
        }

        public static int GetLineNumber(string Name)
        {
            for(int i=0;i<Length;i++)
            {
                if(LabelSet[i].Name==Name)
                {
                    return LabelSet[i].LineNumber;
                }
            }
            return -1;
        }
    }

    internal class VLabelNode
    {
        public string Name;

        public int LineNumber;

        public VLabelNode(string vName,int vLineNumber)
        {
            Name=vName;
            LineNumber=vLineNumber;
        }
    }
}
