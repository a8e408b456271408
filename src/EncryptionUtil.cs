using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts the request and reply text exchanged with the backend: AES with the game's own fixed
/// key and IV, UTF-8 text in, Base64 text out. The backend uses the same key, so Decrypt(Encrypt(x))
/// gives x back on either side.
/// </summary>
public class EncryptionUtil
{
	private static readonly byte[] KEY = new byte[]
	{
		0x74, 0x0F, 0x19, 0x61, 0xA3, 0x6A, 0xBC, 0xC7,
		0x29, 0xE8, 0x55, 0x73, 0xCB, 0x60, 0xE0, 0xAC,
		0x7A, 0xA8, 0xCF, 0x31, 0xD5, 0x9D, 0xBB, 0x2A,
		0xB0, 0x3A, 0xC0, 0xA1, 0x17, 0xC4, 0xCF, 0xBA
	};

	private static readonly byte[] IV = new byte[]
	{
		0xE4, 0x8C, 0x09, 0x51, 0x04, 0xB1, 0x0E, 0x74,
		0x14, 0x7B, 0xD5, 0x57, 0x82, 0xA1, 0x2D, 0x53
	};

	private Aes aes;

	public EncryptionUtil()
	{
		aes = Aes.Create();
		aes.Key = KEY;
	}

	public string Encrypt(string plain)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(plain);
		return Convert.ToBase64String(aes.EncryptCbc(bytes, IV));
	}

	/// <summary>
	/// Throws on text that is not Base64 or was not made with this key.
	/// </summary>
	public string Decrypt(string cipher)
	{
		byte[] bytes = Convert.FromBase64String(cipher);
		return Encoding.UTF8.GetString(aes.DecryptCbc(bytes, IV));
	}
}
