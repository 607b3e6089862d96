using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace CalmeTo.Helpers
{
   public static class PasswordHashGenerate
    {
		/// <summary>
		/// A salted PBKDF2 (HMAC-SHA1, 100000 rounds) hash: the random salt's 16 bytes, then the
		/// hash's 32, as hex.
		/// </summary>
		public static string Hash(string input)
		{
			StringBuilder hash = new StringBuilder();
			// A fresh salt on every call means the same input never gives the same string twice.
			byte[] salt = new byte[16];
			using (var rng = RandomNumberGenerator.Create()) { rng.GetBytes(salt); }
			byte[] bytes = salt.Concat(new Rfc2898DeriveBytes(new UTF8Encoding().GetBytes(input), salt, 100000).GetBytes(32)).ToArray();

			for (int i = 0; i < bytes.Length; i++)
			{
				// "x2" writes two lowercase hex digits per byte and keeps leading zeros, so the
				// result is always 96 characters (48 bytes × 2).
				hash.Append(bytes[i].ToString("x2"));
			}
			return hash.ToString();


		}
	}
}
