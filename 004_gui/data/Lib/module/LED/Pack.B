//[配置信息开始],
//[组件文件] LED.M,
//[组件名称] LED 指示灯,
//[实物图片] pic.png,
//[仿真类型] 1,
//[语言列表] chinese,
//[元素子项] function_void OS_init OS_init OS_init,
//[元素子项] function_void light 点亮 点亮,
//[元素子项] function_void dark 熄灭 熄灭,
//[配置信息结束],
//指示灯: PIN 端口输出高电平时点亮
unit LED
{
	public unit driver
	{
		public link unit PIN {}
		public link uint16 ID;
	}
	public void OS_init()
	{
		driver.PIN.DIR_OUT();
		PinOut( 0 );
	}
	public void 点亮()
	{
		PinOut( 1 );
	}
	public void 熄灭()
	{
		PinOut( 0 );
	}
	//写 PIN 端口: 下载时写控制板的引脚, 仿真时写仿真面板上指示灯的状态 (模块数据 0)
	#include <module/LED/io_$run$.txt>
}
