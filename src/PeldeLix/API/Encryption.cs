using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace PeldeLix.API
{
	public static class Encryption
	{
		/// <summary>
		/// Shared with the game's server, which derives the key again and refuses a wrong one.
		/// </summary>
		const string Salt = "peldelix-score";

		/// <summary>
		/// The score key: SHA-256 (lowercase hex) of the salt, the score and the timestamp, written
		/// invariantly and joined with ':'.
		/// </summary>
		public static string Encrypt(int score, double timestamp)
		{
			string text = Salt + ":" + score.ToString(CultureInfo.InvariantCulture) + ":" + timestamp.ToString("R", CultureInfo.InvariantCulture);
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
		}
	}
}
