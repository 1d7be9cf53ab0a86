//[配置信息开始],
//[组件文件] Label.M,
//[组件名称] Label 标签,
//[实物图片] pic.png,
//[控件属性] 背景颜色,文字颜色,文字,字体,
//[仿真类型] 1,
//[语言列表] chinese,
//[元素子项] function_void shownumber 显示数字_ 显示数字+#,
//[元素子项] var_int32 number 数值 数值,
//[配置信息结束],
//标签: 显示一个数字
unit Label
{
	public int32 数值;

	public void 显示数字_( int32 n )
	{
		数值 = n;
	}
}
