using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace NordeVex.Encryption
{
	/// <summary>
	/// Keeps values in PlayerPrefs encrypted with AES-GCM under a key made from the game's token.
	/// A stored string is base64 of nonce, tag and ciphertext; the PlayerPrefs key is bound in as
	/// associated data, so a value copied over from another key reads as tampered.
	/// </summary>
	public static class Encryption
	{
		private const int NONCE_SIZE = 12;
		private const int TAG_SIZE = 16;

		private static byte[] m_key = makeKey(string.Empty);

		/// <summary>
		/// Sets the token the encryption key is made from. Call it before any read or write.
		/// </summary>
		public static void SetToken(string token)
		{
			m_key = makeKey(token ?? string.Empty);
		}

		/// <summary>
		/// Reads the value saved under key, or default_value when it is missing, cannot be
		/// decrypted, has been tampered with or does not convert to T.
		/// </summary>
		public static T ReadEncrypted<T>(string key, T default_value)
		{
			if(!PlayerPrefs.HasKey(key))
			{
				return default_value;
			}

			string text;
			if(!tryDecrypt(key, PlayerPrefs.GetString(key), out text))
			{
				return default_value;
			}

			try
			{
				return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
			}
			catch(Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
			{
				return default_value;
			}
		}

		/// <summary>
		/// Encrypts the value and saves it under key.
		/// </summary>
		public static void WriteEncrypted<T>(string key, T value)
		{
			string text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
			byte[] plain = Encoding.UTF8.GetBytes(text);
			byte[] data = new byte[NONCE_SIZE + TAG_SIZE + plain.Length];
			Span<byte> nonce = data.AsSpan(0, NONCE_SIZE);
			RandomNumberGenerator.Fill(nonce);

			using(AesGcm aes = new AesGcm(m_key, TAG_SIZE))
			{
				aes.Encrypt(nonce, plain, data.AsSpan(NONCE_SIZE + TAG_SIZE), data.AsSpan(NONCE_SIZE, TAG_SIZE),
				            Encoding.UTF8.GetBytes(key));
			}

			PlayerPrefs.SetString(key, Convert.ToBase64String(data));
			PlayerPrefs.Save();
		}

		private static bool tryDecrypt(string key, string stored, out string text)
		{
			text = null;
			byte[] data;
			try
			{
				data = Convert.FromBase64String(stored ?? string.Empty);
			}
			catch(FormatException)
			{
				return false;
			}
			if(data.Length < NONCE_SIZE + TAG_SIZE)
			{
				return false;
			}

			byte[] plain = new byte[data.Length - NONCE_SIZE - TAG_SIZE];
			try
			{
				using(AesGcm aes = new AesGcm(m_key, TAG_SIZE))
				{
					aes.Decrypt(data.AsSpan(0, NONCE_SIZE), data.AsSpan(NONCE_SIZE + TAG_SIZE),
					            data.AsSpan(NONCE_SIZE, TAG_SIZE), plain, Encoding.UTF8.GetBytes(key));
				}
			}
			catch(CryptographicException)
			{
				return false;
			}

			text = Encoding.UTF8.GetString(plain);
			return true;
		}

		private static byte[] makeKey(string token)
		{
			return SHA256.HashData(Encoding.UTF8.GetBytes(token));
		}
	}
}
