/*
 * Derives a 32-byte AES key and a 32-byte HMAC key from one PBKDF2 run over the password and a
 * random salt. Encryption writes payload, salt, IV, cipher text and tag into one buffer.
 * Decryption reads the salt at the caller-given payload offset, derives the same keys, and checks
 * the tag before any decrypting. Both directions rely on the same size constants, so changing one
 * makes text written earlier unreadable.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ZENVAREL.Security
{
	/// <summary>
	/// Password-based authenticated encryption of a string: keys are derived from the password
	/// (PBKDF2), the text is encrypted with AES-CBC, and an HMAC-SHA256 covers everything before
	/// it. The result is Base64 text: payload, salt, IV, cipher text, tag.
	/// </summary>
	public static class AESThenHMAC
	{
		/// <summary>
		/// The salt is fresh for every message, so the same password and text give different keys
		/// and output each time.
		/// </summary>
		private const int SaltBytes = 16;
		private const int BlockBytes = 16;
		private const int KeyBytes = 32;
		private const int TagBytes = 32;
		private const int Iterations = 10000;

		public static String SimpleEncryptWithPassword(String secretMessage, String password, byte[] nonSecretPayload = null)
		{
			if (secretMessage == null)
				throw new ArgumentNullException("secretMessage");
			if (String.IsNullOrEmpty(password))
				throw new ArgumentNullException("password");

			// The salt is stored in clear after the payload so that decryption can derive the same
			// keys.
			byte[] salt = new byte[SaltBytes];
			using (var rng = RandomNumberGenerator.Create())
				rng.GetBytes(salt);

			byte[] cryptKey, authKey;
			DeriveKeys(password, salt, out cryptKey, out authKey);

			using (var aes = CreateAes(cryptKey))
			using (var output = new MemoryStream())
			{
				aes.GenerateIV();
				// A null payload is written as nothing, so the reader must then pass a payload
				// length of 0.
				byte[] payload = nonSecretPayload ?? new byte[0];
				output.Write(payload, 0, payload.Length);
				output.Write(salt, 0, salt.Length);
				output.Write(aes.IV, 0, aes.IV.Length);

				byte[] plain = Encoding.UTF8.GetBytes(secretMessage);
				using (var encryptor = aes.CreateEncryptor())
				{
					byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
					output.Write(cipher, 0, cipher.Length);
				}

				using (var hmac = new HMACSHA256(authKey))
				{
					// The tag covers payload, salt, IV and cipher text, so a change to any of
					// them, including the non-secret payload, fails the check.
					byte[] tag = hmac.ComputeHash(output.ToArray());
					output.Write(tag, 0, tag.Length);
				}
				return Convert.ToBase64String(output.ToArray());
			}
		}

		/// <summary>
		/// Null when the text is not one this class made with this password, or was altered.
		/// </summary>
		public static String SimpleDecryptWithPassword(String encryptedMessage, String password, int nonSecretPayloadLength = 0)
		{
			if (String.IsNullOrEmpty(encryptedMessage) || String.IsNullOrEmpty(password))
				return null;

			byte[] data;
			try
			{
				data = Convert.FromBase64String(encryptedMessage);
			}
			catch (FormatException)
			{
				return null;
			}

			// With no payload and a 5-byte message, the layout is 16 salt + 16 IV + 16 cipher + 32
			// tag = 80 bytes, so the cipher text starts at 32 and is 80 - 32 - 32 = 16 bytes long.
			int nCipherStart = nonSecretPayloadLength + SaltBytes + BlockBytes;
			int nCipherLength = data.Length - nCipherStart - TagBytes;
			// PKCS7 always adds padding, so valid cipher text is at least one 16-byte block; this
			// also stops the copies below from reading out of range.
			if (nonSecretPayloadLength < 0 || nCipherLength < BlockBytes)
				return null;

			byte[] salt = new byte[SaltBytes];
			Array.Copy(data, nonSecretPayloadLength, salt, 0, SaltBytes);
			byte[] cryptKey, authKey;
			DeriveKeys(password, salt, out cryptKey, out authKey);

			using (var hmac = new HMACSHA256(authKey))
			{
				byte[] tag = hmac.ComputeHash(data, 0, data.Length - TagBytes);
				// All 32 bytes are XOR-folded without stopping early, so the time taken does not
				// depend on where the tags first differ.
				int nDiff = 0;
				for (int i = 0; i < TagBytes; i++)
					nDiff |= tag[i] ^ data[data.Length - TagBytes + i];
				if (nDiff != 0)
					return null;
			}

			using (var aes = CreateAes(cryptKey))
			{
				byte[] iv = new byte[BlockBytes];
				Array.Copy(data, nonSecretPayloadLength + SaltBytes, iv, 0, BlockBytes);
				aes.IV = iv;
				try
				{
					// Bad padding raises CryptographicException, which the catch below turns into
					// null.
					using (var decryptor = aes.CreateDecryptor())
						return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, nCipherStart, nCipherLength));
				}
				catch (CryptographicException)
				{
					return null;
				}
			}
		}

		private static Aes CreateAes(byte[] key)
		{
			var aes = Aes.Create();
			aes.KeySize = KeyBytes * 8;
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = key;
			return aes;
		}

		private static void DeriveKeys(String password, byte[] salt, out byte[] cryptKey, out byte[] authKey)
		{
			using (var kdf = new Rfc2898DeriveBytes(password, salt, Iterations))
			{
				// One 64-byte output is split so that the first 32 bytes are the AES key and the
				// last 32 bytes are the HMAC key.
				byte[] keys = kdf.GetBytes(KeyBytes * 2);
				cryptKey = keys.Take(KeyBytes).ToArray();
				authKey = keys.Skip(KeyBytes).ToArray();
			}
		}
	}
}
