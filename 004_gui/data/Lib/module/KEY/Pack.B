//[配置信息开始],
//[组件文件] KEY.M,
//[组件名称] KEY 按键,
//[实物图片] pic.png,
//[仿真类型] 1,
//[语言列表] chinese,
//[元素子项] function_void OS_init OS_init OS_init,
//[元素子项] function_void OS_thread OS_thread OS_thread,
//[元素子项] var_uint8 OS_EventFlag OS_EventFlag OS_EventFlag,
//[元素子项] event pressed 按下时 按下时,
//[元素子项] event released 松开时 松开时,
//[元素子项] function_bool ispressed 按下 按下,
//[配置信息结束],
//按键: 按下时 PIN 端口为低电平 (使用内部上拉)
unit KEY
{
	public unit driver
	{
		public link unit PIN {}
		public link uint16 ID;
	}
	public uint8 OS_EventFlag;
	uint8 last;
	//读 PIN 端口: 下载时读控制板的引脚, 仿真时读仿真面板上按键的状态 (模块数据 0: 1 松开, 0 按下)
	#include <module/KEY/io_$run$.txt>

	public void OS_init()
	{
		driver.PIN.DIR_IN();
		driver.PIN.OUT_1();
		last = 1;
		OS_EventFlag = 0;
	}
	//每次调度时检查按键, 状态改变时设置事件标志: 0 按下时, 1 松开时
	public void OS_thread()
	{
		uint8 v = PinIn();
		if( v != last ) {
			last = v;
			if( v == 0 ) {
				OS_EventFlag = OS_EventFlag | 0x01;
			}
			else {
				OS_EventFlag = OS_EventFlag | 0x02;
			}
		}
	}
	public bool 按下()
	{
		return PinIn() == 0;
	}
}
