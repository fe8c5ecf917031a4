using System;
using System.Security.Cryptography;
using System.Text;

public static class CryptoUtils
{
	/// <summary>
	/// The UTF-8 bytes of the text mixed (XOR) with the key's bytes, written as Base64. The same
	/// text and key always give the same result, so encrypted keys can be looked up.
	/// </summary>
	public static string ToBase64(string plain, string key)
	{
		return Convert.ToBase64String(Mix(Encoding.UTF8.GetBytes(plain), key));
	}

	/// <summary>
	/// The inverse of ToBase64; an empty string stays empty.
	/// </summary>
	public static string FromBase64(string encrypted, string key)
	{
		return Encoding.UTF8.GetString(Mix(Convert.FromBase64String(encrypted), key));
	}

	/// <summary>
	/// The MD5 digest of the UTF-8 text as 32 lowercase hex digits.
	/// </summary>
	public static string CalcMD5Hash(string text)
	{
		byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
		StringBuilder sb = new StringBuilder(32);
		foreach (byte b in hash)
		{
			sb.Append(b.ToString("x2"));
		}
		return sb.ToString();
	}

	private static byte[] Mix(byte[] data, string key)
	{
		byte[] keyBytes = Encoding.UTF8.GetBytes(key);
		if (keyBytes.Length == 0)
		{
			return data;
		}
		for (int i = 0; i < data.Length; ++i)
		{
			data[i] ^= keyBytes[i % keyBytes.Length];
		}
		return data;
	}
}
