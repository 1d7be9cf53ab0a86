/*
 * Declares the data read from a module file: port direction flags, a plain record describing one
 * port or bus, and a static byte array shared as virtual-machine memory.
 */
namespace n_UserModule
{
	//端口方向, 可以用 & 组合判断
	[System.Flags]
	public enum E_DirType
	{
		NONE = 0,
		/// <summary>
		/// The values are powers of two, so directions combine: UP|LEFT is 5, and (d &amp; LEFT)!=0
		/// tests for one direction.
		/// </summary>
		UP = 1,
		DOWN = 2,
		LEFT = 4,
		RIGHT = 8,
	}

	//模块文件中读出的端口/总线描述, HardModule 据此生成 Port
	public class BasePort
	{
		public string Name;
		public string FuncType;
		public string FuncName;
		public string SubPortConfig;
		public string Style;
		public E_DirType DirType;
		public float X;
		public float Y;
		public string ExtValue;

		public BasePort(string vName, string vFuncType, string vFuncName, string vSubPortConfig, string vStyle, E_DirType vDirType, float vX, float vY, string vExtValue)
		{
			Name = vName;
			FuncType = vFuncType;
			FuncName = vFuncName;
			SubPortConfig = vSubPortConfig;
			Style = vStyle;
			DirType = vDirType;
			X = vX;
			Y = vY;
			ExtValue = vExtValue;
		}
	}

	//虚拟机内存 (仿真时与 VM.BASE 为同一个数组)
	public static class UserModule
	{
		public static byte[] BASE;
	}
}
