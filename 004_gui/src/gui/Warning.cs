/*
 * Clear resets all four Warning slots to null; Debug.Message is separate and is not touched by it.
 */
namespace n_Debug
{
	//提示和错误信息, 由画布显示在顶部信息栏, 点击后清除
	public static class Warning
	{
		public static string WarningMessage;
		public static string ErrorMessage;
		public static string ErrorLoadMessage;
		public static string DebugMessage;

		//清除所有信息
		public static void Clear()
		{
			WarningMessage = null;
			ErrorMessage = null;
			ErrorLoadMessage = null;
			DebugMessage = null;
		}
	}

	//调试输出信息
	public static class Debug
	{
		public static string Message;
	}
}
