using System;

namespace PeldeLix.API
{
	public static class Encryption
	{
		public static string Encrypt(int score, double timestamp)
		{
			throw new NotImplementedException();
		}
	}
}
