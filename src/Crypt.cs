/*
 * Encrypts a string to bytes and decrypts it back with Rijndael in CBC mode, using PKCS7 padding
 * and a 128-bit block. The fixed key and IV are taken from the UTF-8 bytes of two constants.
 * Encrypt and Decrypt turn the constants into key and IV arrays, then pass them to the worker
 * methods, which build their own instance and apply those arrays.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;


public class Crypt
{
	private const string AesIV  = @"IV_PLACEHOLDER00";
	private const string AesKey = @"KEY_PLACEHOLDER0";

	// 暗号化
	public static byte[] Encrypt( string text ) {
		byte[] cryptArray;
		using ( RijndaelManaged rijndael = new RijndaelManaged( ) ) {
			// These settings shape only the Key and IV arrays handed on; the worker builds a
			// second instance with its own defaults. The IV constant must therefore encode to 16
			// bytes to match the 128-bit block.
			rijndael.BlockSize = 128;
			rijndael.KeySize = 128;
			rijndael.Padding = PaddingMode.PKCS7;
			rijndael.Mode = CipherMode.CBC;
			rijndael.Key = System.Text.Encoding.UTF8.GetBytes( AesKey );
			rijndael.IV = System.Text.Encoding.UTF8.GetBytes( AesIV );
			cryptArray = EncryptStringToBytes( text, rijndael.Key, rijndael.IV );
		}
		return cryptArray;
	}
	// 復号化
	public static string Decrypt( byte[] crypt ) {
		string text;
		using ( RijndaelManaged rijndael = new RijndaelManaged( ) ) {
			rijndael.BlockSize = 128;
			rijndael.KeySize = 128;
			rijndael.Padding = PaddingMode.PKCS7;
			rijndael.Mode = CipherMode.CBC;
			rijndael.Key = System.Text.Encoding.UTF8.GetBytes( AesKey );
			rijndael.IV = System.Text.Encoding.UTF8.GetBytes( AesIV );
			text = DecryptStringFromBytes( crypt, rijndael.Key, rijndael.IV );
		}
		return text;
	}
	public static byte[] EncryptStringToBytes( string plainText, byte[] Key, byte[] IV ) {
		// 引数チェック
		if ( plainText == null || plainText.Length <= 0 ) {
			throw new ArgumentNullException( "plainText" );
		}
		if ( Key == null || Key.Length <= 0 ) {
			throw new ArgumentNullException( "Key" );
		}
		if ( IV == null || IV.Length <= 0 ) {
			throw new ArgumentNullException( "Key" );
		}

		byte[] encrypted;

		//※　Blockサイズ・キー・パディングモードなどは、お互い同じものを使うように
		using ( RijndaelManaged rijndael = new RijndaelManaged( ) ) {
			//Rijndaelインスタンスに、キーとIVを設定
			rijndael.Key = Key;
			rijndael.IV = IV;
			//encryptorインスタンスを作成
			ICryptoTransform encryptor = rijndael.CreateEncryptor( rijndael.Key, rijndael.IV );
			// memoryStreamを作った後、CryptoStreamで暗号化を行う
			using ( MemoryStream memoryStream = new MemoryStream( ) ) {
				using ( CryptoStream cryptoStream = new CryptoStream( memoryStream, encryptor, CryptoStreamMode.Write ) ) {
					// The writer is disposed before ToArray, which closes the crypto stream and
					// writes the final padded block; reading the buffer earlier would miss that
					// block.
					using ( StreamWriter streamWriter = new StreamWriter( cryptoStream ) ) {
						streamWriter.Write( plainText );
					}
					encrypted = memoryStream.ToArray( );
				}
			}
		}

		// 暗号化された文字列が入った配列を返す
		return encrypted;
	}
	private static string DecryptStringFromBytes( byte[] cipherText, byte[] Key, byte[] IV ) {
		if ( cipherText == null || cipherText.Length <= 0 ) {
			throw new ArgumentNullException( "cipherText" );
		}
		if ( Key == null || Key.Length <= 0 ) {
			throw new ArgumentNullException( "Key" );
		}
		if ( IV == null || IV.Length <= 0 ) {
			throw new ArgumentNullException("Key");
		}
		string plaintext = null;

		using ( RijndaelManaged rijndael = new RijndaelManaged( ) ) {
			rijndael.Key = Key;
			rijndael.IV = IV;
			ICryptoTransform decryptor = rijndael.CreateDecryptor( rijndael.Key, rijndael.IV );
			using ( MemoryStream memoryStream = new MemoryStream( cipherText ) ) {
				using ( CryptoStream cryptoStream = new CryptoStream( memoryStream, decryptor, CryptoStreamMode.Read ) ) {
					// Reading to the end drives the decryptor through the final block, where the
					// PKCS7 padding is removed before the bytes are decoded as text.
					using ( StreamReader streamReader = new StreamReader( cryptoStream ) ) {
						plaintext = streamReader.ReadToEnd( );
					}
				}
			}
		}
		return plaintext;
	}
}
