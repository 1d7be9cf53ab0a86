namespace n_ParseNet_inside
{
	/// <summary>
	/// 操作返回的类。
	/// </summary>
	public class ReturnMessage
	{
		/// <summary>
		/// 表示是否成功
		/// </summary>
		public bool isRight;
		/// <summary>
		/// This is always null after construction; the code that fills in the message sets it.
		/// </summary>
		public string result;
		
		public ReturnMessage(bool isRight)
		{
			this.isRight=isRight;
			result=null;
		}
	}
}
