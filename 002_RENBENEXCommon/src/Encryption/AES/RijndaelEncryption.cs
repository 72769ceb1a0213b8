/*
 * Wraps a Rijndael cipher whose key and IV are derived once, in the constructor, from a password
 * and salt, and uses it to encrypt and decrypt byte arrays and strings. Each call builds a fresh
 * encryptor or decryptor from the shared cipher. It then streams data through a CryptoStream into
 * or out of a MemoryStream, so calls share no state beyond the cipher. String methods encode text
 * (UTF-8 by default) before encryption and carry the ciphertext as Base64. A string therefore only
 * decrypts when the same password, salt and encoding are used.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Security;
using System.Security.Cryptography;
using RENBENEX.Common.Extensions;
using RENBENEX.Common.Helpers;

namespace RENBENEX.Common.Encryption.AES
{
	public class RijndaelEncryption : IDisposable
	{
		/// <summary>
		/// Sizes in bits accepted for both block and key; CreateRijndaelManaged rejects any other
		/// value with an ArgumentException that lists these sizes.
		/// </summary>
		private static readonly Int32[] KEY_AND_BLOCK_SIZES = new[] { 128, 160, 192, 224, 256 };

		private readonly SecureString _Password;
		private readonly byte[] _Salt;
		private readonly RijndaelManaged _Rijndael;

		public SecureString Password => _Password;

		public byte[] Salt => _Salt;

		private bool _IsDisposed;

		public bool IsDisposed => _IsDisposed;

		private void SetIsDisposed(bool value)
		{
			_IsDisposed = value;
		}

		public RijndaelEncryption(SecureString password, byte[] salt)
		{
			if (password == null)
			{
				throw new ArgumentNullException(nameof(password));
			}

			if (salt == null)
			{
				throw new ArgumentNullException(nameof(salt));
			}

			// The copy lets the caller dispose its own SecureString without affecting this
			// instance.
			_Password = password.Copy();
			// Stored by reference; the key and IV are derived on the next line, so later changes
			// to the caller's array show through Salt but do not change the cipher.
			_Salt = salt;
			_Rijndael = CreateRijndaelManaged(Password, salt, 256, 256); // 32 bytes keys (256 bits) and 32 bytes(256 bits) IV
		}

		~RijndaelEncryption()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Makes repeated Dispose calls a no-op.
			if (IsDisposed)
			{
				return;
			}

			_Rijndael.Clear();
			_Rijndael.Dispose();

			SetIsDisposed(true);
		}

		private static SecureString CreateSalt(byte[] value)
		{
			if (value == null)
			{
				throw new ArgumentNullException(nameof(value));
			}

			var base64String = Convert.ToBase64String(value);

			return base64String.ToSecureString();
		}

		private static RijndaelManaged CreateRijndaelManaged(SecureString password, byte[] salt, Int32 blockSize, Int32 keySize)
		{
			if (password == null)
			{
				throw new ArgumentNullException(nameof(password));
			}

			if (salt == null)
			{
				throw new ArgumentNullException(nameof(salt));
			}

			if (!KEY_AND_BLOCK_SIZES.Contains(blockSize))
			{
				throw new ArgumentException($"Invalid block size, {blockSize}. Use one of the following key sizes: {String.Join(", ", KEY_AND_BLOCK_SIZES)}", nameof(blockSize));
			}

			if (!KEY_AND_BLOCK_SIZES.Contains(keySize))
			{
				throw new ArgumentException($"Invalid key size, {keySize}. Use one of the following key sizes: {String.Join(", ", KEY_AND_BLOCK_SIZES)}", nameof(keySize));
			}

			using (var marshaler = new SecureStringToStringMarshaler(password))
			{
				using (var rfc2898DeriveBytes = new Rfc2898DeriveBytes(marshaler.String, salt))
				{
					var byteSize = blockSize >> 3; // 256 bits blockSize => 32 bytes vectorBytes, 128 bits blockSize => 16 bytes vectorBytes
					var keyByteSize = keySize >> 3; // 256 bits keySize => 32 bytes keyBytes, 128 bits keySize => 16 bytes keyBytes

					// IV and key come from one PBKDF2 byte stream and the initializer assigns them
					// in order, so the first 32 bytes become the IV and the next 32 the key;
					// swapping them would leave existing ciphertext undecryptable.
					var rijndaelManaged = new RijndaelManaged
					{
						BlockSize = blockSize,
						KeySize = keySize,
						IV = rfc2898DeriveBytes.GetBytes(byteSize),
						Key = rfc2898DeriveBytes.GetBytes(keyByteSize)
					};

					return rijndaelManaged;
				}
			}
		}

		public Byte[] EncryptData(Byte[] sourceData)
		{
			using (var outputStream = new MemoryStream())
			{
				using (var encryptor = _Rijndael.CreateEncryptor())
				{
					using (var cryptoStream = new CryptoStream(outputStream, encryptor, CryptoStreamMode.Write))
					{
						cryptoStream.Write(sourceData, 0, sourceData.Length);
						// Closing the CryptoStream writes the final padded block, so reading the
						// buffer before this would lose it; ToArray still works on the closed
						// MemoryStream. With the 32-byte block, a 10-byte input yields 32 bytes
						// and a 32-byte input yields 64, as padding always adds at least one byte.
						cryptoStream.Close();

						return outputStream.ToArray();
					}
				}
			}
		}

		public async Task<Byte[]> EncryptDataAsync(Byte[] sourceData)
		{
			using (var outputStream = new MemoryStream())
			{
				using (var encryptor = _Rijndael.CreateEncryptor())
				{
					using (var cryptoStream = new CryptoStream(outputStream, encryptor, CryptoStreamMode.Write))
					{
						await cryptoStream.WriteAsync(sourceData, 0, sourceData.Length);
						// Same order as EncryptData: the last block is written before the buffer
						// is read.
						cryptoStream.Close();

						return outputStream.ToArray();
					}
				}
			}
		}

		public String EncryptString(String sourceString)
		{
			return EncryptString(sourceString, Encoding.UTF8);
		}

		public String EncryptString(String sourceString, Encoding encoding)
		{
			using (var outputStream = new MemoryStream())
			{
				using (var encryptor = _Rijndael.CreateEncryptor())
				{
					using (var cryptoStream = new CryptoStream(outputStream, encryptor, CryptoStreamMode.Write))
					{
						using (var streamWriter = new StreamWriter(cryptoStream, encoding))
						{
							streamWriter.Write(sourceString);
							// Flush moves the writer's buffered characters into the CryptoStream
							// before Close finalizes the padded last block.
							streamWriter.Flush();
							cryptoStream.Close();

							// Base64 turns the ciphertext into text; for example 32 bytes become
							// 44 characters.
							return Convert.ToBase64String(outputStream.ToArray());
						}
					}
				}
			}
		}

		public async Task<String> EncryptStringAsync(String sourceString)
		{
			return await EncryptStringAsync(sourceString, Encoding.UTF8);
		}

		public async Task<String> EncryptStringAsync(String sourceString, Encoding encoding)
		{
			using (var outputStream = new MemoryStream())
			{
				using (var encryptor = _Rijndael.CreateEncryptor())
				{
					using (var cryptoStream = new CryptoStream(outputStream, encryptor, CryptoStreamMode.Write))
					{
						using (var streamWriter = new StreamWriter(cryptoStream, encoding))
						{
							await streamWriter.WriteAsync(sourceString);
							await streamWriter.FlushAsync();
							cryptoStream.Close();

							// The stream is already complete here, so the thread-pool task only
							// converts the finished buffer.
							return await Task.Run(() =>
							{
								return Convert.ToBase64String(outputStream.ToArray());
							});
						}
					}
				}
			}
		}

		public Byte[] DecryptData(Byte[] encryptedData)
		{
			using (var ms = new MemoryStream(encryptedData))
			{
				using (var decryptor = _Rijndael.CreateDecryptor())
				{
					using (var cryptoStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
					{
						using (var outBuffer = new MemoryStream())
						{
							// Padding is checked and removed as the stream ends, so a wrong
							// password or salt, or altered data, usually ends in a
							// CryptographicException rather than wrong output.
							cryptoStream.CopyTo(outBuffer);
							return outBuffer.ToArray();
						}
					}
				}
			}
		}

		public async Task<Byte[]> DecryptDataAsync(Byte[] encryptedData)
		{
			using (var ms = new MemoryStream(encryptedData))
			{
				using (var decryptor = _Rijndael.CreateDecryptor())
				{
					using (var cryptoStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
					{
						using (var outBuffer = new MemoryStream())
						{
							// Same flow as DecryptData, with the copy awaited.
							await cryptoStream.CopyToAsync(outBuffer);
							return outBuffer.ToArray();
						}
					}
				}
			}
		}

		public String DecryptString(String encryptedString)
		{
			return DecryptString(encryptedString, Encoding.UTF8);
		}

		public String DecryptString(String encryptedString, Encoding encoding)
		{
			// Input must be Base64 as produced by EncryptString; any other text throws
			// FormatException before decryption starts.
			var encryptedBytes = Convert.FromBase64String(encryptedString);

			using (var ms = new MemoryStream(encryptedBytes))
			{
				using (var decryptor = _Rijndael.CreateDecryptor())
				{
					using (var cryptoStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
					{
						using (var streamReader = new StreamReader(cryptoStream, encoding))
						{
							// Decoding only gives back the original text when the encoding matches
							// the one used by EncryptString.
							return streamReader.ReadToEnd();
						}
					}
				}
			}
		}

		public async Task<String> DecryptStringAsync(String encryptedString)
		{
			return await DecryptStringAsync(encryptedString, Encoding.UTF8);
		}

		public async Task<String> DecryptStringAsync(String encryptedString, Encoding encoding)
		{
			// A FormatException from invalid Base64 is rethrown at this await.
			var encryptedBytes = await Task.Run(() =>
			{
				return Convert.FromBase64String(encryptedString);
			});

			using (var ms = new MemoryStream(encryptedBytes))
			{
				using (var decryptor = _Rijndael.CreateDecryptor())
				{
					using (var cryptoStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
					{
						using (var streamReader = new StreamReader(cryptoStream, encoding))
						{
							return await streamReader.ReadToEndAsync();
						}
					}
				}
			}
		}
	}
}
