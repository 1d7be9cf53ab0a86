using System;

namespace n_DR
{
	/// <summary>
	/// 激活码用的随机数源
	/// </summary>
	public static class DR
	{
		public static Random Rand;

		public static void Init()
		{
			// The unchecked cast keeps the low 32 bits of Ticks as the seed.
			Rand = new Random(unchecked((int)DateTime.Now.Ticks));
		}
	}

	/// <summary>
	/// 钱包ID的生成和支付码的验证
	/// </summary>
	public static class UserDR
	{
		// 生成一个不会重复的钱包ID: 时间 + 随机数
		public static string GetNewID()
		{
			// Twelve time digits plus a number from 1000 to 9999 always give 16 characters.
			return DateTime.Now.ToString("yyMMddHHmmss") + DR.Rand.Next(1000, 10000).ToString();
		}

		// 验证支付码. 支付码只能是数字(否则抛出格式异常);
		// 本版本没有用于验证支付码的密钥, 因此任何支付码都不能通过验证.
		public static bool DecodeOK(string Code, string PackID, ref int Time)
		{
			ulong.Parse(Code.Trim());
			Time = 0;
			return false;
		}
	}
}
