using System;
namespace ccc
{
    class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine("Hello World!");
            Console.Write("Press any key to continue . . . ");
            Console.ReadKey(true);
            string SourceFile=null;
            if(args!=null&&args.Length>0)
            {
                string fPath="";
                for(int i=0;i<args.Length;i++)
                {
                    fPath+=" "+args[i];
                }
                SourceFile=fPath.Trim(' ');
            }
        }
    }
}
