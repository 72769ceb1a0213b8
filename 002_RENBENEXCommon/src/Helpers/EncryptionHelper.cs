using System;
using System.Threading.Tasks;
using RENBENEX.Common.Encryption.Combined;
using RENBENEX.Common.Encryption.X509;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using System.Security;

namespace RENBENEX.Common.Helpers
{
    /// <summary>
    /// Helps with using the encryption classes built into the library.
    /// </summary>
    public static class EncryptionHelper
    {
        #region Envelope Public, Convenience Methods

        /// <summary>
        /// Asynchronously encrypts the string data and returns a string of the encrypted data.
        /// </summary>
        /// <param name="certificateString">The certificate string.</param>
        /// <param name="stringData">The string data.</param>
        /// <returns>A string of the encrypted data.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="certificateString"/>
        /// or
        /// <paramref name="stringData"/>
        /// </exception>
        public async static Task<string> EncryptStringDataAsync(string certificateString, string stringData)
        {
            if (certificateString == null)
                throw new ArgumentNullException("certificateString");

            if (stringData == null)
                throw new ArgumentNullException("stringData");

            // The string is Base64 of the certificate bytes and is loaded without a password, so
            // only data that needs no password can be read here.
            var certificate = ConvertCertificateStringToX509Certificate2(certificateString);

            // Null checks have already run, so the certificate overload repeats them without
            // effect.
            return await EncryptionHelper.EncryptStringDataAsync(certificate, stringData);
        }

        /// <summary>
        /// Asynchronously encrypts the string data and returns a string of the encrypted data.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="stringData">The string data.</param>
        /// <returns>A string of the encrypted data.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="certificate"/>
        /// or
        /// <paramref name="stringData"/>
        /// </exception>
        public async static Task<string> EncryptStringDataAsync(X509Certificate2 certificate, string stringData)
        {
            if (certificate == null)
                throw new ArgumentNullException("certificate");

            if (stringData == null)
                throw new ArgumentNullException("stringData");

            // Encryption needs only the public key, so a certificate loaded without its private
            // key is enough here.
            var encryption = new CombinedEncryption(certificate);

            var encryptedStringData = await encryption.EncryptStringAsync(stringData);

            return encryptedStringData;
        }

        /// <summary>
        /// Asynchronously decrypts the encrypted string data and returns a string of the decrypted data.
        /// </summary>
        /// <param name="pkcs12DataBase64">The Base64 encoded data of the certificate.</param>
        /// <param name="pkcs12Password">The password for the certificate.</param>
        /// <param name="encryptedStringData">The encrypted string data.</param>
        /// <returns>A string of the decrypted data.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="pkcs12DataBase64"/>
        /// or
        /// <paramref name="pkcs12Password"/>
        /// or
        /// <paramref name="encryptedStringData"/>
        /// </exception>
        public async static Task<string> DecryptStringDataAsync(string pkcs12DataBase64, SecureString pkcs12Password, string encryptedStringData)
        {
            if (pkcs12DataBase64 == null)
                throw new ArgumentNullException("pkcs12DataBase64");

            if (pkcs12Password == null)
                throw new ArgumentNullException("pkcs12Password");

            if (encryptedStringData == null)
                throw new ArgumentNullException("encryptedStringData");

            // The password opens the PKCS#12 data, which must hold a private key for decryption to
            // work.
            var certificate = ConvertCertificateStringToX509Certificate2(pkcs12DataBase64, pkcs12Password);

            return await EncryptionHelper.DecryptStringDataAsync(certificate, encryptedStringData);
        }

        /// <summary>
        /// Asynchronously decrypts the encrypted string data and returns a string of the decrypted data.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="encryptedStringData">The encrypted string data.</param>
        /// <returns>A string of the decrypted data, or null if the certificate cannot decrypt.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="certificate"/>
        /// or
        /// <paramref name="encryptedStringData"/>
        /// </exception>
        public async static Task<string> DecryptStringDataAsync(X509Certificate2 certificate, string encryptedStringData)
        {
            if (certificate == null)
                throw new ArgumentNullException("certificate");

            if (encryptedStringData == null)
                throw new ArgumentNullException("encryptedStringData");

            var encryption = new CombinedEncryption(certificate);

            // A certificate without a usable private key gives null rather than an exception, so
            // callers must check for null as well as catch.
            if (!encryption.CanDecrypt)
                return null;

            var decryptedObjectJsonString = await encryption.DecryptStringAsync(encryptedStringData);

            return decryptedObjectJsonString;
        }

        /// <summary>
        /// Asynchronously serializes an object to JSON, then encrypts it.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="certificateString">The certificate string.</param>
        /// <param name="objectToEncrypt">The object to encrypt.</param>
        /// <returns>A Task&lt;System.String&gt; with encrypted data as a string.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="certificateString"/>
        /// or
        /// <paramref name="objectToEncrypt"/>
        /// </exception>
        public async static Task<string> SerializeAndEncryptObjectAsync<T>(string certificateString, T objectToEncrypt)
        {
            if (certificateString == null)
                throw new ArgumentNullException("certificateString");

            if (objectToEncrypt == null)
                throw new ArgumentNullException("objectToEncrypt");

            // For value types a null check never fires, so this catches the default value, such as
            // 0 or false, and yields an empty string instead of ciphertext.
            if (objectToEncrypt.Equals(default(T)))
                return string.Empty;

            // The certificate is built only after the default check, so a default object never
            // touches the certificate string.
            var certificate = ConvertCertificateStringToX509Certificate2(certificateString);

            return await SerializeAndEncryptObjectAsync(certificate, objectToEncrypt);
        }

        /// <summary>
        /// Asynchronously serializes an object to JSON, then encrypts it.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="certificate">The certificate.</param>
        /// <param name="objectToEncrypt">The object to encrypt.</param>
        /// <returns>A Task&lt;System.String&gt; with encrypted data as a string.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="certificate"/>
        /// or
        /// <paramref name="objectToEncrypt"/>
        /// </exception>
        public async static Task<string> SerializeAndEncryptObjectAsync<T>(X509Certificate2 certificate, T objectToEncrypt)
        {
            if (certificate == null)
                throw new ArgumentNullException("certificate");

            if (objectToEncrypt == null)
                throw new ArgumentNullException("objectToEncrypt");

            // This check is repeated here because callers can reach this overload directly with a
            // certificate.
            if (objectToEncrypt.Equals(default(T)))
                return string.Empty;

            // The JSON text is what gets encrypted, so the decrypting side must deserialize it
            // into a type with matching members.
            var objectJsonString = JsonConvert.SerializeObject(objectToEncrypt);

            var encypted = await EncryptStringDataAsync(certificate, objectJsonString);

            return encypted;
        }

        /// <summary>
        /// Asynchronously decrypts then deserializes an encrypted JSON object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="pkcs12DataBase64">The Base64 encoded data of the certificate.</param>
        /// <param name="pkcs12Password">The password for the certificate.</param>
        /// <param name="encryptedObjectJsonString">The encrypted object JSON.</param>
        /// <returns>An object of type T</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="pkcs12DataBase64"/>
        /// or
        /// <paramref name="pkcs12Password"/>
        /// or
        /// <paramref name="encryptedObjectJsonString"/>
        /// </exception>
        public async static Task<T> DecryptAndDeserializeEncryptedObjectAsync<T>(string pkcs12DataBase64, SecureString pkcs12Password, string encryptedObjectJsonString)
        {
            if (pkcs12DataBase64 == null)
                throw new ArgumentNullException("pkcs12DataBase64");

            if (pkcs12Password == null)
                throw new ArgumentNullException("pkcs12Password");

            if (encryptedObjectJsonString == null)
                throw new ArgumentNullException("encryptedObjectJsonString");

            var certificate = ConvertCertificateStringToX509Certificate2(pkcs12DataBase64, pkcs12Password);

            return await EncryptionHelper.DecryptAndDeserializeEncryptedObjectAsync<T>(certificate, encryptedObjectJsonString);
        }

        /// <summary>
        /// Asynchronously decrypts then deserializes an encrypted JSON object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="certificate">The certificate.</param>
        /// <param name="encryptedObjectJsonString">The encrypted object JSON.</param>
        /// <returns>
        /// An object of type T, or the default of T if the certificate cannot decrypt.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="certificate"/>
        /// or
        /// <paramref name="encryptedObjectJsonString"/>
        /// </exception>
        public async static Task<T> DecryptAndDeserializeEncryptedObjectAsync<T>(X509Certificate2 certificate, string encryptedObjectJsonString)
        {
            if (certificate == null)
                throw new ArgumentNullException("certificate");

            if (encryptedObjectJsonString == null)
                throw new ArgumentNullException("encryptedObjectJsonString");

            var encryption = new CombinedEncryption(certificate);

            // When the certificate cannot decrypt, the result is default(T), which for a reference
            // type is null and for a value type cannot be told apart from a real default value.
            if (!encryption.CanDecrypt)
                return default(T);

            var decryptedObjectJsonString = await encryption.DecryptStringAsync(encryptedObjectJsonString);

            // An empty string is what SerializeAndEncryptObjectAsync gives for a value type equal
            // to its default, so it reads back as that default.
            if (decryptedObjectJsonString.Length == 0)
                return default(T);

            // A JSON document that is just null deserializes to default(T) as well.
            var obj = JsonConvert.DeserializeObject<T>(decryptedObjectJsonString);

            return obj;
        }

        /// <summary>
        /// Checks the string data signature, verifying a signing dataset was created with the associated public key.
        /// </summary>
        /// <param name="certificateString">The certificate string.</param>
        /// <param name="signatureString">The string data signature.</param>
        /// <param name="signedDataString">The signed string data.</param>
        /// <returns>A value indicating whether the signature verified successfully.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="certificateString"/>
        /// or
        /// <paramref name="signatureString"/>
        /// or
        /// <paramref name="signedDataString"/>
        /// </exception>
        public static bool CheckStringDataSignature(string certificateString, string signatureString, string signedDataString)
        {
            if (certificateString == null)
                throw new ArgumentNullException("certificateString");

            if (signatureString == null)
                throw new ArgumentNullException("signatureString");

            if (signedDataString == null)
                throw new ArgumentNullException("signedDataString");

            // Convert the certificate string into a certificate:
            var certificateByteArray = Convert.FromBase64String(certificateString);
            // This is loaded without a password, so the certificate holds the public key that
            // checks the signature.
            var certificate = new X509Certificate2(certificateByteArray);

            // Create Encryption Instance:
            var encryption = new X509Encryption(certificate);

            // Convert our signature string into a byte array:
            var signatureByteArray = Convert.FromBase64String(signatureString);

            // Validate and return result:
            var result = encryption.ValidateStringSignature(signedDataString, signatureByteArray);

            // A false result means the signature did not match the data; bad Base64 in either
            // string throws FormatException instead.
            return result;
        }

        #endregion

        #region Envelope Private, Helper Methods
        /// <summary>
        /// Converts the certificate string to X509Certificate2.
        /// </summary>
        /// <param name="pkcs12DataBase64">The Base64 encoded data of the certificate.</param>
        /// <returns>A X509Certificate2 of the certificate.</returns>
        /// <exception cref="ArgumentNullException">pkcs12DataBase64</exception>
        private static X509Certificate2 ConvertCertificateStringToX509Certificate2(string pkcs12DataBase64)
        {
            if (pkcs12DataBase64 == null)
                throw new ArgumentNullException("pkcs12DataBase64");

            // Bad Base64 throws FormatException before any certificate is built.
            var certificateByteArray = Convert.FromBase64String(pkcs12DataBase64);

            var certificate = new X509Certificate2(certificateByteArray);

            return certificate;
        }

        /// <summary>
        /// Converts the certificate string to X509Certificate2.
        /// </summary>
        /// <param name="pkcs12DataBase64">The Base64 encoded data of the certificate.</param>
        /// <param name="pkcs12Password">The password for the certificate.</param>
        /// <returns>A X509Certificate2 of the certificate.</returns>
        /// <exception cref="ArgumentNullException">
        /// pkcs12DataBase64
        /// or
        /// pkcs12Password
        /// </exception>
        private static X509Certificate2 ConvertCertificateStringToX509Certificate2(string pkcs12DataBase64, SecureString pkcs12Password)
        {
            if (pkcs12DataBase64 == null)
                throw new ArgumentNullException("pkcs12DataBase64");

            if (pkcs12Password == null)
                throw new ArgumentNullException("pkcs12Password");

            var certificateByteArray = Convert.FromBase64String(pkcs12DataBase64);

            // Exportable lets the private key be read back out of this certificate after loading.
            var certificate = new X509Certificate2(certificateByteArray, pkcs12Password, X509KeyStorageFlags.Exportable);

            return certificate;
        }
        #endregion
    }
}
