/*
 * AES in CBC mode with PKCS7 padding. GetIV makes a random IV, and Encrypt and Decrypt build a
 * configured Aes from a string key and that IV and transform the whole buffer in one call; the
 * same key and IV must be given to both.
 */
using System.Security.Cryptography;

namespace VELBEVEX
{
	/// <summary>
	/// AES(CBC, PKCS7)による暗号化・復号
	/// </summary>
	public static class Encrypter
	{
		/// <summary>ブロックサイズ分のランダムなIVを生成</summary>
		public static byte[] GetIV(int blockSize = 128)
		{
			// The IV is one block long: 128 bits give 16 bytes.
			byte[] iv = new byte[blockSize / 8];
			using (var random = RandomNumberGenerator.Create())
			{
				random.GetBytes(iv);
			}
			return iv;
		}

		public static byte[] Encrypt(byte[] data, string key, byte[] iv, int blockSize = 128)
		{
			using (var aes = Create(key, iv, blockSize))
			using (var encryptor = aes.CreateEncryptor())
			{
				// PKCS7 pads to whole blocks, so 20 bytes of input give 32 bytes of output, and an
				// exact 16 gives 32.
				return encryptor.TransformFinalBlock(data, 0, data.Length);
			}
		}

		public static byte[] Decrypt(byte[] data, string key, byte[] iv, int blockSize = 128)
		{
			using (var aes = Create(key, iv, blockSize))
			using (var decryptor = aes.CreateDecryptor())
			{
				// A wrong key or IV or damaged data usually fails the padding check and throws
				// CryptographicException.
				return decryptor.TransformFinalBlock(data, 0, data.Length);
			}
		}

		private static Aes Create(string key, byte[] iv, int blockSize)
		{
			var aes = Aes.Create();
			// AES allows only a 128-bit block, so other values throw here.
			aes.BlockSize = blockSize;
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			// The key's UTF-8 byte count must be 16, 24 or 32, or the setter throws; 16 ASCII
			// characters give 16 bytes, and non-ASCII characters take more than one byte each.
			aes.Key = System.Text.Encoding.UTF8.GetBytes(key);
			// The IV length must equal one block, 16 bytes for 128 bits.
			aes.IV = iv;
			return aes;
		}
	}
}
