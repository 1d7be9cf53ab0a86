//[配置信息开始],
//[组件文件] UNO.M,
//[组件名称] UNO 主控板,
//[实物图片] pic.png,
//[模块型号] ATMEGA328,
//[仿真类型] 1,
//[语言列表] chinese,
//[元素子项] function_void OS_init OS_init OS_init,
//[元素子项] function_void OS_ClearWatchDog OS_ClearWatchDog OS_ClearWatchDog,
//[配置信息结束],
//主控板 (ATMEGA328, 16MHz): 端口 D2 D3 D13, 下载时是真实的引脚, 仿真时是虚拟机里的变量
unit UNO
{
	public unit driver
	{
		public link uint16 ID;
	}
	#include <module/UNO/pin_$run$.txt>

	public void OS_init()
	{
	}
	public void OS_ClearWatchDog()
	{
	}
}
