/*
 * Encrypts bytes and strings with a certificate plus a fresh symmetric key per call. Each
 * encryption draws a random 32-byte key and a 64-character hex password, encrypts the payload with
 * RijndaelEncryption, then joins the password and the Base64 key with a delimiter and encrypts
 * that string through X509Encryption. The two results go into a small JSON envelope. Byte methods
 * return the envelope's UTF-8 bytes, and string methods return those bytes as Base64. Decryption
 * reverses the steps, and the only state shared between calls is the certificate wrapper set in
 * the constructor.
 */
using System;
using System.IO;
using System.Security;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using RENBENEX.Common.Encryption.AES;
using RENBENEX.Common.Encryption.X509;
using RENBENEX.Common.Extensions;
using RENBENEX.Common.Helpers;
using Newtonsoft.Json;

namespace RENBENEX.Common.Encryption.Combined
{
    /// <summary>
    /// This class allows for using X509 and AES together to obtain the advantages of both along with an 
    /// easy to use interface. RSA is used to encrypt the AES key and initialization vector and AES is used
    /// to encrypt the actual data.
    /// </summary>
    public class CombinedEncryption
    {
        #region Private Fields
        /// <summary>
        /// Built once in the constructor and never replaced. Every encrypt call uses it on the
        /// password/key string, and every decrypt call uses it to recover that string.
        /// </summary>
        private readonly X509Encryption x509Encryption;
        #endregion
        #region Constructors
        /// <summary>
        /// The null check runs before the wrapper is built, so every other member can rely on a
        /// usable X509Encryption instance.
        /// </summary>
        public CombinedEncryption(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }
            this.x509Encryption = new X509Encryption(certificate);
        }
        #endregion
        #region Public Properties and Methods
        /// <summary>
        /// Returns the wrapper's certificate, so callers see the same object that was passed in.
        /// </summary>
        public X509Certificate2 Certificate
        {
            get
            {
                return this.x509Encryption.Certificate;
            }
        }
        /// <summary>
        /// Reports the wrapper's CanDecryptOrSign flag. Check it before calling any Decrypt method,
        /// because each one needs the wrapper to decrypt the envelope's Key string.
        /// </summary>
        public Boolean CanDecrypt
        {
            get
            {
                return this.x509Encryption.CanDecryptOrSign;
            }
        }
        /// <summary>
        /// Null input throws, but empty input returns an empty array without any crypto.
        /// DecryptData maps empty back to empty, so the round trip holds.
        /// </summary>
        public Byte[] EncryptData(Byte[] sourceData)
        {
            if (sourceData == null)
            {
                throw new ArgumentNullException("sourceData");
            }
            else if (sourceData.Length == 0)
            {
                return new Byte[0];
            }
            // Create the AES key and IV
            Byte[] encryptionKey = this.GetRandomBytes();
            // First generate a random value.
            // Second convert it to a hex string.
            // Third remove all of the "-" characters.
            SecureString encryptionPassword = System.BitConverter.ToString(this.GetRandomBytes()).Replace("-", string.Empty).ToSecureString();
            // Declared outside the using block so the ciphertext is still available after the
            // Rijndael instance is disposed.
            Byte[] encryptedData = null;
            // The key is 32 random bytes. The password comes from another 32 random bytes:
            // BitConverter gives a 95-character "AB-CD-..." string, and removing the dashes leaves
            // 64 hex digits. Both values must reach the envelope, or the data cannot be decrypted.
            using (RijndaelEncryption rijndael = new RijndaelEncryption(encryptionPassword, encryptionKey))
            {
                encryptedData = rijndael.EncryptData(sourceData);
            }
            // Encrypt the data into a JSON formatted string, then convert that string into a byte array.
            // Once complete, the byte array is returned as the encrypted data.
            EncryptedPayload encryptionReturn = null;
            // The marshaler exposes the SecureString as an ordinary string only inside this block,
            // and disposing it ends that access.
            using (SecureStringToStringMarshaler marshaler = new SecureStringToStringMarshaler(encryptionPassword))
            {
                // A 32-byte key becomes 44 Base64 characters, ending in "=".
                String key = Convert.ToBase64String(encryptionKey);
                // Produces "hexpassword" + delimiter + "base64key". Decryption splits on the
                // delimiter's characters and requires exactly two pieces back, so those characters
                // must not occur in hex digits or Base64 text.
                String keyUnencrypted = String.Format("{0}{1}{2}", marshaler.String, Constants.STRING_DELIMITER, key);
                // The data side stays symmetric and only this short string goes through the
                // certificate, so the certificate step costs the same whatever the payload size.
                encryptionReturn = new EncryptedPayload
                {
                    Data = Convert.ToBase64String(encryptedData),
                    Key = this.x509Encryption.EncryptString(keyUnencrypted, true)
                };
            }
            // Serializes to an object with Data and Key properties. Those property names are the
            // stored format, and the decrypt methods deserialize by them.
            String jsonEncryptedData = JsonConvert.SerializeObject(encryptionReturn);
            // Always UTF-8, matching the UTF-8 decoding in DecryptData and DecryptDataAsync.
            return Encoding.UTF8.GetBytes(jsonEncryptedData);
        }
        /// <summary>
        /// Same envelope as EncryptData. Only the Rijndael step is awaited; key generation and the
        /// certificate encryption run synchronously on the calling thread.
        /// </summary>
        public async Task<byte[]> EncryptDataAsync(byte[] sourceData)
        {
			Byte[] encryptionKey;
			SecureString encryptionPassword;
			String encryptedData;
			String encryptedKey;
            if (sourceData == null)
            {
                throw new ArgumentNullException("sourceData");
            }
            else if (sourceData.Length == 0)
            {
                return new Byte[0];
            }
            // Create the AES key and IV
            encryptionKey = this.GetRandomBytes();
            // First generate a random value.
            // Second convert it to a hex string.
            // Third remove all of the "-" characters.
            encryptionPassword = System.BitConverter.ToString(this.GetRandomBytes())
                .Replace("-", string.Empty).ToSecureString();
            // Kept outside the using block so the ciphertext survives the Rijndael instance's
            // disposal.
            Byte[] encryptedDataAsBytes = null;
            using (RijndaelEncryption rijndael = new RijndaelEncryption(encryptionPassword, encryptionKey))
            {
                // The Rijndael instance is disposed only after the awaited encryption completes,
                // because the await sits inside the using block.
                encryptedDataAsBytes = await rijndael.EncryptDataAsync(sourceData);
            }
            // Base64 here, exactly as EncryptData does, so DecryptData and DecryptDataAsync can
            // read output from either byte encrypt method.
            encryptedData = Convert.ToBase64String(encryptedDataAsBytes);
            // Encrypt the data into a JSON formatted string, then convert that string into a byte array.
            // Once complete, the byte array is returned as the encrypted data.
            EncryptedPayload encryptionReturn = null;
            using (SecureStringToStringMarshaler marshaler = new SecureStringToStringMarshaler(encryptionPassword))
            {
                String key = Convert.ToBase64String(encryptionKey);
                String keyUnencrypted = String.Format("{0}{1}{2}", marshaler.String, Constants.STRING_DELIMITER, key);
                // The same password/key string layout as the synchronous path, encrypted with the
                // certificate.
                encryptedKey = this.x509Encryption.EncryptString(keyUnencrypted, true);
                encryptionReturn = new EncryptedPayload
                {
                    Data = encryptedData,
                    Key = encryptedKey
                };
            }
            // Produces the same JSON shape and UTF-8 encoding as EncryptData.
            String jsonEncryptedData = JsonConvert.SerializeObject(encryptionReturn);
            return Encoding.UTF8.GetBytes(jsonEncryptedData);
        }
        /// <summary>
        /// Reverses EncryptData: UTF-8 JSON, then the certificate-decrypted key string, then the
        /// Rijndael decryption of Data. Empty input returns an empty array.
        /// </summary>
        public Byte[] DecryptData(Byte[] encryptedData)
        {
            if (encryptedData == null)
            {
                throw new ArgumentNullException("encryptedData");
            }
            else if (encryptedData.Length == 0)
            {
                return new Byte[0];
            }
            // Must match the UTF-8 encoding used when the envelope was built.
            String jsonEncryptedData = Encoding.UTF8.GetString(encryptedData);
            EncryptedPayload encryptionReturn = null;
            try
            {
                // JSON parse failures are rethrown as CryptographicException, so callers see the
                // same exception type as for a bad key string.
                encryptionReturn = JsonConvert.DeserializeObject<EncryptedPayload>(jsonEncryptedData);
            }
            catch (JsonException)
            {
                throw new CryptographicException(Constants.ERROR_DECRYPT);
            }
            SecureString decryptedPassword = null;
            Byte[] decryptedKey = null;
            // Should yield "hexpassword" + delimiter + "base64key" as built by the encrypt
            // methods.
            String decryptedEncryptedData = this.x509Encryption.DecryptString(encryptionReturn.Key);
            // Splits on each character of the delimiter and drops empty entries.
            String[] decryptedEncryptedDataPieces = decryptedEncryptedData.Split(Constants.STRING_DELIMITER.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            // A result other than exactly two pieces means the string is not in the expected
            // layout, for example a different certificate or altered input, and it is reported as
            // CryptographicException.
            if (decryptedEncryptedDataPieces.Length != 2)
            {
                throw new CryptographicException(Constants.ERROR_DECRYPT);
            }
            decryptedPassword = decryptedEncryptedDataPieces[0].ToSecureString();
            // Turns the Base64 key back into its 32 bytes. Text that is not valid Base64 throws
            // FormatException here, not CryptographicException.
            decryptedKey = Convert.FromBase64String(decryptedEncryptedDataPieces[1]);
            // Rebuilds Rijndael from the same password and key pair used at encryption. Any
            // mismatch makes the data decryption fail.
            using (RijndaelEncryption rijndael = new RijndaelEncryption(decryptedPassword, decryptedKey))
            {
                // Data was stored as Base64 by the byte encrypt methods, so it is decoded before
                // decryption.
                Byte[] encryptedDataAsBytes = Convert.FromBase64String(encryptionReturn.Data);
                Byte[] decryptedData = rijndael.DecryptData(encryptedDataAsBytes);
                return decryptedData;
            }
        }
        /// <summary>
        /// Async twin of DecryptData. The JSON and certificate steps are synchronous, and only the
        /// Rijndael decryption is awaited.
        /// </summary>
        public async Task<byte[]> DecryptDataAsync(byte[] encryptedData)
        {
			Byte[] encryptedDataAsBytes;
			Byte[] decryptedData;
            if (encryptedData == null)
            {
                throw new ArgumentNullException("encryptedData");
            }
            else if (encryptedData.Length == 0)
            {
                return new Byte[0];
            }
            String jsonEncryptedData = Encoding.UTF8.GetString(encryptedData);
            EncryptedPayload encryptionReturn = null;
            try
            {
            	encryptionReturn = JsonConvert.DeserializeObject<EncryptedPayload>(jsonEncryptedData);
            }
            catch (JsonException)
            {
                throw new CryptographicException(Constants.ERROR_DECRYPT);
            }
            SecureString decryptedPassword = null;
            Byte[] decryptedKey = null;
            String decryptedEncryptedData = this.x509Encryption.DecryptString(encryptionReturn.Key);
            String[] decryptedEncryptedDataPieces = decryptedEncryptedData.Split(Constants.STRING_DELIMITER.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if (decryptedEncryptedDataPieces.Length != 2)
            {
                throw new CryptographicException(Constants.ERROR_DECRYPT);
            }
            decryptedPassword = decryptedEncryptedDataPieces[0].ToSecureString();
            decryptedKey = Convert.FromBase64String(decryptedEncryptedDataPieces[1]);
            // The using block stays open across the await, so the Rijndael instance is disposed
            // only after decryption finishes.
            using (RijndaelEncryption rijndael = new RijndaelEncryption(decryptedPassword, decryptedKey))
            {
                encryptedDataAsBytes = Convert.FromBase64String(encryptionReturn.Data);
                // Awaited inside the using block, so the Rijndael instance stays alive until the
                // result arrives.
                decryptedData = await rijndael.DecryptDataAsync(encryptedDataAsBytes);
                return decryptedData;
            }
        }
        /// <summary>
        /// Defaults to UTF-8 for the plaintext.
        /// </summary>
        public String EncryptString(String sourceString)
        {
            return this.EncryptString(sourceString, Encoding.UTF8);
        }
        /// <summary>
        /// The checks run in order, so an empty source returns String.Empty before the encoding is
        /// checked; a null encoding does not throw for empty input. The encoding applies only to
        /// the plaintext, while the JSON envelope is always UTF-8.
        /// </summary>
        public String EncryptString(String sourceString, Encoding encoding)
        {
            if (sourceString == null)
            {
                throw new ArgumentNullException("sourceString");
            }
            else if (sourceString.Length == 0)
            {
                return String.Empty;
            }
            else if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }
            // Create the AES key and IV
            Byte[] encryptionKey = this.GetRandomBytes();
            // First generate a random value.
            // Second convert it to a hex string.
            // Third remove all of the "-" characters.
            SecureString encryptionPassword = System.BitConverter.ToString(this.GetRandomBytes()).Replace("-", string.Empty).ToSecureString();
            String encryptedData = null;
            using (RijndaelEncryption rijndael = new RijndaelEncryption(encryptionPassword, encryptionKey))
            {
                // The string returned by Rijndael goes into Data as is, unlike the byte methods,
                // which Base64 the ciphertext here.
                encryptedData = rijndael.EncryptString(sourceString, encoding);
            }
            // Encrypt the data into a JSON formatted string, then convert that string into a byte array.
            // Once complete, the byte array is returned as the encrypted data.
            EncryptedPayload encryptionReturn = null;
            // The marshaler exposes the password as an ordinary string only inside this block.
            using (SecureStringToStringMarshaler marshaler = new SecureStringToStringMarshaler(encryptionPassword))
            {
                String key = Convert.ToBase64String(encryptionKey);
                // Same password + delimiter + Base64 key layout as the byte methods, so the shared
                // split logic applies.
                String keyUnencrypted = String.Format("{0}{1}{2}", marshaler.String, Constants.STRING_DELIMITER, key);
                encryptionReturn = new EncryptedPayload
                {
                    Data = encryptedData,
                    Key = this.x509Encryption.EncryptString(keyUnencrypted, true)
                };
            }
            String jsonEncryptedData = JsonConvert.SerializeObject(encryptionReturn);
            Byte[] encryptedBytes = Encoding.UTF8.GetBytes(jsonEncryptedData);
            // Base64 of the UTF-8 JSON, so the result is a single printable string. DecryptString
            // undoes both layers in the reverse order.
            return Convert.ToBase64String(encryptedBytes);
        }
        /// <summary>
        /// Defaults to UTF-8 for the plaintext.
        /// </summary>
        public async Task<String> EncryptStringAsync(String sourceString)
        {
            return await this.EncryptStringAsync(sourceString, Encoding.UTF8);
        }
        /// <summary>
        /// Same checks in the same order as EncryptString, including returning String.Empty for
        /// empty input before the encoding is checked.
        /// </summary>
        public async Task<String> EncryptStringAsync(String sourceString, Encoding encoding)
        {
			Byte[] encryptionKey;
			SecureString encryptionPassword;
			String encryptedData;
			String encryptedKey;
			Byte[] encryptedBytes;
            if (sourceString == null)
            {
                throw new ArgumentNullException("sourceString");
            }
            else if (sourceString.Length == 0)
            {
                return String.Empty;
            }
            else if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }
            // Create the AES key and IV
            encryptionKey = this.GetRandomBytes();
            // First generate a random value.
            // Second convert it to a hex string.
            // Third remove all of the "-" characters.
            encryptionPassword = System.BitConverter.ToString(this.GetRandomBytes())
                .Replace("-", string.Empty).ToSecureString();
            encryptedData = null;
            using (RijndaelEncryption rijndael = new RijndaelEncryption(encryptionPassword, encryptionKey))
            {
                // Awaited inside the using block, so the Rijndael instance outlives the
                // encryption.
                encryptedData = await rijndael.EncryptStringAsync(sourceString, encoding);
            }
            // Encrypt the data into a JSON formatted string, then convert that string into a byte array.
            // Once complete, the byte array is returned as the encrypted data.
            EncryptedPayload encryptionReturn = null;
            using (SecureStringToStringMarshaler marshaler = new SecureStringToStringMarshaler(encryptionPassword))
            {
                String key = Convert.ToBase64String(encryptionKey);
                String keyUnencrypted = String.Format("{0}{1}{2}", marshaler.String, Constants.STRING_DELIMITER, key);
                encryptedKey = this.x509Encryption.EncryptString(keyUnencrypted, true);
                encryptionReturn = new EncryptedPayload
                {
                    Data = encryptedData,
                    Key = encryptedKey
                };
            }
            String jsonEncryptedData = JsonConvert.SerializeObject(encryptionReturn);
            encryptedBytes = Encoding.UTF8.GetBytes(jsonEncryptedData);
            // Same wrapping as EncryptString: the UTF-8 JSON bytes encoded as Base64.
            return Convert.ToBase64String(encryptedBytes);
        }
        /// <summary>
        /// Expects UTF-8 plaintext, matching the one-argument EncryptString.
        /// </summary>
        public String DecryptString(String encryptedString)
        {
            return this.DecryptString(encryptedString, Encoding.UTF8);
        }
        /// <summary>
        /// Pass the same encoding that was used to encrypt, or the decrypted text will be garbled.
        /// An empty input returns String.Empty without checking the encoding.
        /// </summary>
        public String DecryptString(String encryptedString, Encoding encoding)
        {
            if (encryptedString == null)
            {
                throw new ArgumentNullException("encryptedString");
            }
            else if (encryptedString.Length == 0)
            {
                return String.Empty;
            }
            else if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }
            // This decode sits outside the try block, so non-Base64 input surfaces as
            // FormatException, not CryptographicException.
            Byte[] encryptedBytes = Convert.FromBase64String(encryptedString);
            // The envelope is always UTF-8, whatever plaintext encoding the caller passed.
            String jsonEncryptedData = Encoding.UTF8.GetString(encryptedBytes);
            EncryptedPayload encryptionReturn = null;
            try
            {
                encryptionReturn = JsonConvert.DeserializeObject<EncryptedPayload>(jsonEncryptedData);
            }
            catch (JsonException)
            {
                throw new CryptographicException(Constants.ERROR_DECRYPT);
            }
            SecureString decryptedPassword = null;
            Byte[] decryptedKey = null;
            // Recovers the password and key string through the certificate.
            String decryptedEncryptedData = this.x509Encryption.DecryptString(encryptionReturn.Key);
            String[] decryptedEncryptedDataPieces = decryptedEncryptedData.Split(Constants.STRING_DELIMITER.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if (decryptedEncryptedDataPieces.Length != 2)
            {
                throw new CryptographicException(Constants.ERROR_DECRYPT);
            }
            decryptedPassword = decryptedEncryptedDataPieces[0].ToSecureString();
            decryptedKey = Convert.FromBase64String(decryptedEncryptedDataPieces[1]);
            using (RijndaelEncryption rijndael = new RijndaelEncryption(decryptedPassword, decryptedKey))
            {
                // Hands the stored Data string to Rijndael along with the caller's encoding.
                String decryptedData = rijndael.DecryptString(encryptionReturn.Data, encoding);
                return decryptedData;
            }
        }
        /// <summary>
        /// Expects UTF-8 plaintext, matching the one-argument EncryptStringAsync.
        /// </summary>
        public async Task<String> DecryptStringAsync(String encryptedString)
        {
            return await this.DecryptStringAsync(encryptedString, Encoding.UTF8);
        }
        /// <summary>
        /// Async twin of DecryptString, with the same check order and the same mapping of JSON
        /// errors to CryptographicException.
        /// </summary>
        public async Task<String> DecryptStringAsync(String encryptedString, Encoding encoding)
        {
			Byte[] encryptedBytes;
			String encryptedStringAsString;
			Byte[] decryptedKey;
			String decryptedEncryptedData;
			SecureString decryptedPassword;
			String decryptedData;
			String[] decryptedEncryptedDataPieces;
            if (encryptedString == null)
            {
                throw new ArgumentNullException("encryptedString");
            }
            else if (encryptedString.Length == 0)
            {
                return String.Empty;
            }
            else if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }
            // Non-Base64 input throws FormatException here, before the try block.
            encryptedBytes = Convert.FromBase64String(encryptedString);
            encryptedStringAsString = Encoding.UTF8.GetString(encryptedBytes);
            EncryptedPayload encryptionReturn = null;
            try
            {
                encryptionReturn = JsonConvert.DeserializeObject<EncryptedPayload>(encryptedStringAsString);
            }
            catch (JsonException)
            {
                throw new CryptographicException(Constants.ERROR_DECRYPT);
            }
            decryptedPassword = null;
            decryptedKey = null;
            decryptedEncryptedData = this.x509Encryption.DecryptString(encryptionReturn.Key);
            // Needs exactly two pieces, as in the synchronous path.
            decryptedEncryptedDataPieces = decryptedEncryptedData.Split(Constants.STRING_DELIMITER.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if (decryptedEncryptedDataPieces.Length != 2)
            {
                throw new CryptographicException(Constants.ERROR_DECRYPT);
            }
            decryptedPassword = decryptedEncryptedDataPieces[0].ToSecureString();
            decryptedKey = Convert.FromBase64String(decryptedEncryptedDataPieces[1]);
            using (RijndaelEncryption rijndael = new RijndaelEncryption(decryptedPassword, decryptedKey))
            {
                // Awaited inside the using block, so the Rijndael instance is disposed only after
                // the text is returned.
                decryptedData = await rijndael.DecryptStringAsync(encryptionReturn.Data, encoding);
                return decryptedData;
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Returns 32 bytes (256 bits) from a cryptographic random generator, creating and
        /// disposing a new generator on each call. Each encryption calls it twice, once for the key
        /// and once for the password source.
        /// </summary>
        private Byte[] GetRandomBytes()
        {
            Byte[] randomValue = new Byte[32];
            using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(randomValue);
            }
            return randomValue;
        }
        #endregion
        #region Private Classes
        /// <summary>
        /// The JSON envelope. Private, so only this class writes and reads it, and its property
        /// names define the stored format.
        /// </summary>
        private sealed class EncryptedPayload
        {
            /// <summary>
            /// Holds the symmetric ciphertext: Base64 for the byte methods, or Rijndael's own
            /// string output for the string methods.
            /// </summary>
            public String Data { get; set; }
            /// <summary>
            /// Holds the certificate-encrypted password + delimiter + key string.
            /// </summary>
            public String Key { get; set; }
        }
        #endregion
    }
}
