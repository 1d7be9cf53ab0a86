using System;
using n_ControlSetForm;

namespace n_ImagePanelSetForm
{
	/// <summary>
	/// 图片框设置窗体: 选择显示的图片文件, 与控制面板的背景图片设置相同
	/// </summary>
	public class ImagePanelSetForm : ControlSetForm
	{
		public ImagePanelSetForm() : base("图片框图片")
		{
		}
	}
}
