/*
 * Encrypts and decrypts with Rijndael set up as AES-128 (128-bit key and block, CBC, PKCS7
 * padding). The key is the secret's UTF-8 bytes, cut or zero-padded to 16, and the same bytes
 * serve as the IV; the string overloads UTF-8 encode the text and carry the ciphertext as Base64.
 */
using System;
using System.Text;
using System.Security.Cryptography;

public class Encryptor
{
	
	public RijndaelManaged GetRijndaelManaged (String secretKey)
	{
		var keyBytes = new byte[16];
		var secretKeyBytes = Encoding.UTF8.GetBytes (secretKey);
		// Example: a 5-byte secret fills bytes 0 to 4 and leaves 11 zero bytes, while a 20-byte
		// secret keeps only its first 16.
		Array.Copy (secretKeyBytes, keyBytes, Math.Min(keyBytes.Length, secretKeyBytes.Length));
		
		return new RijndaelManaged () {
			Mode = CipherMode.CBC,
			Padding = PaddingMode.PKCS7,
			KeySize = 128,
			BlockSize = 128,
			Key = keyBytes,
			IV = keyBytes
		};
	}
	
	
	public byte[] Encrypt (byte[] plainBytes, RijndaelManaged rijndaelManaged)
	{
		return rijndaelManaged.CreateEncryptor ()
            .TransformFinalBlock (plainBytes, 0, plainBytes.Length);
	}
	
	public byte[] Decrypt (byte[] encryptedData, RijndaelManaged rijndaelManaged)
	{
		return rijndaelManaged.CreateDecryptor ()
            .TransformFinalBlock (encryptedData, 0, encryptedData.Length);
	}
	
	public String Encrypt (String plainText, String key)
	{
		var plainBytes = Encoding.UTF8.GetBytes (plainText);
		return Convert.ToBase64String (Encrypt (plainBytes, GetRijndaelManaged (key)));
	}
	
	public String Decrypt (String encryptedText, String key)
	{
		var encryptedBytes = Convert.FromBase64String (encryptedText);
		return Encoding.UTF8.GetString (Decrypt (encryptedBytes, GetRijndaelManaged (key)));
	}
}
