/*
 * Holds a success flag and a result string that starts as null.
 */
namespace n_PyParseNet_inside
{
	public class ReturnMessage
	{
		public bool isRight;
		public string result;
		
		public ReturnMessage(bool isRight)
		{
			this.isRight = isRight;
			result = null;
		}
	}
}
