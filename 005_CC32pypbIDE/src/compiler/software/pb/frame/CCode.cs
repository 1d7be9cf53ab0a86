using System;

namespace n_CCode
{
	/// <summary>
	/// 文本编辑器用到的部分: 文件标签页通过它读写程序文本 (图形界面的部分在 004_gui 的 CCode.cs)
	/// </summary>
	public partial class CCode
	{
		public bool isSystemFile;	//系统文件 (只读)
		public bool isNew;			//新建的文件
		
		//保存之后通知标签页去掉修改标记 "*"
		public event EventHandler Saved;
		
		public string GetCode()
		{
			return UserText;
		}
		
		partial void OnSaved()
		{
			if(Saved!=null)
				Saved(this,EventArgs.Empty);
		}
		
		//编辑器中的文本写回, 保存时写入文件
		public void SetCode(string Code)
		{
			UserText = Code;
			isChanged = true;
		}
	}
}
