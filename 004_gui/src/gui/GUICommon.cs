/*
 * Shared canvas helpers, plus message-level constants.
 */
using n_ImagePanel;
using n_MyObject;

namespace n_GUICommon
{
	//界面公用函数
	public static class GUICommon
	{
		//在画布上找一个未使用的组件名称
		public static string SearchName(ImagePanel GPanel)
		{
			// Tries I1, I2, I3 … in turn and returns the first name not in use; the loop has no
			// upper bound and ends only when a free name is found.
			for(int i = 1; ; i++) {
				string name = "I" + i;
				if(!GPanel.myModuleList.NameisUsed(name)) {
					return name;
				}
			}
		}
	}

	//AddMesPanel 的提示级别 (1:提示 2:注意 3:警告)
	public static class MesType
	{
		public const int TranslateUserButton = 1;
		public const int WhileButton = 1;
	}
}
