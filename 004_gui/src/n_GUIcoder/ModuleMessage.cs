namespace n_GUIcoder
{
	//模块说明信息 (由 GUIcoder.ParseExtendMes 从 extend_<语言>.txt 中解析)
	public class ModuleMessage
	{
		public string Language;
		public string InnerName;
		public string UserName;
		public string ModuleMes;
		public MemberMes[] MemberMesList;
	}
}
