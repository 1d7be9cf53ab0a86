using System;
using n_OS;
using n_MainSystemData;
using n_ControlCenter;
using n_FlashForm;

//程序全局对象的文本编辑器部分 (另一部分在控制中心的 A.cs, A 就是 AppContext)
//放在全局命名空间, 以免被 System.AppContext 代替
public static partial class AppContext
{
	//启动: 初始化系统路径, 系统设置, 两个编译器和控制中心, 返回要打开的文件 (没有时为 null)
	public static string TInit(string[] args)
	{
		OS.Init();
		SystemData.Load();
		G.FlashBox=new FlashForm();
		
		n_Compiler.Compiler.FileLoadInit();
		n_PyCompiler.Compiler.FileLoadInit();
		
		ControlCenter.Init();
		
		if(args!=null && args.Length>0)
			return args[0];
		return null;
	}
	
	//退出: 结束控制中心 (编译线程), 保存修改过的设置
	public static void Close()
	{
		ControlCenter.Close();
		n_Compiler.Compiler.Close();
		n_PyCompiler.Compiler.Close();
		if(SystemData.isChanged)
			SystemData.Save();
	}
	
	//在编辑器中打开一个文件, 已经打开时切换到它
	public static void AddNewFile(string FilePath)
	{
		App.Program.MainForm.AddFile(FilePath);
	}
}
