/*
 * Encrypts, decrypts, signs and verifies data with the RSA key of one X509 certificate fixed at
 * construction. Encryption and signature checks use the public key and work with any certificate.
 * Decryption and signing need the private key, and each of those methods checks CanDecryptOrSign
 * first, throwing CryptographicException when the key is absent. The string methods encode text to
 * bytes (UTF-8 unless another encoding is given), call the byte methods and carry ciphertext as
 * Base64, so both sides must use the same encoding. Every key is cast to RSACryptoServiceProvider,
 * so any other key type gives null and a NullReferenceException.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;


namespace RENBENEX.Common.Encryption.X509
{
    public class X509Encryption
    {
        private readonly X509Certificate2 certificate;


        public X509Encryption(X509Certificate2 certificate)
        {
            if (certificate == null)
                throw new ArgumentNullException(nameof(certificate));

            this.certificate = certificate;
        }

        public X509Certificate2 Certificate
        {
            get
            { return certificate; }
        }

        public bool CanDecryptOrSign
        {
            get
            { return Certificate.HasPrivateKey; }
        }

        public byte[] EncryptData(byte[] sourceData)
        {
            if (sourceData == null)
                throw new ArgumentNullException(nameof(sourceData));

            // Empty input returns an empty array without touching the key.
            if (sourceData.Length == 0)
                return new byte[] { };

            var publicKeyEncryptor = Certificate.PublicKey.Key as RSACryptoServiceProvider;

            // Passing true selects OAEP padding with SHA-1, which limits input to the key size in
            // bytes minus 42: 214 bytes for a 2048-bit key. Longer data throws
            // CryptographicException, and the output is always the key size, for example 256
            // bytes.
            var encryptedData = publicKeyEncryptor.Encrypt(sourceData, true);

            return encryptedData;
        }

        public byte[] DecryptData(byte[] encryptedData)
        {
            if (encryptedData == null)
                throw new ArgumentNullException(nameof(encryptedData));

            // Empty input returns before the private-key check, so even a certificate without a
            // private key accepts it.
            if (encryptedData.Length == 0)
                return new byte[] { };

            if (CanDecryptOrSign == false)
                throw new CryptographicException("This instance of certificate has no private key");

            var privateKeyDecryptor = Certificate.PrivateKey as RSACryptoServiceProvider;

            // The padding flag must match the OAEP flag used in EncryptData, or decryption throws
            // CryptographicException.
            var decryptedData = privateKeyDecryptor.Decrypt(encryptedData, true);

            return decryptedData;
        }

        public string EncryptString(string sourceString, bool breakLines = true)
        { return EncryptString(sourceString, Encoding.UTF8, breakLines); }

        public string EncryptString(string sourceString, Encoding inputEncoding, bool breakLines = true)
        {
            if (sourceString == null)
                throw new ArgumentNullException(nameof(sourceString));

            if (inputEncoding == null)
                throw new ArgumentNullException(nameof(inputEncoding));

            if (sourceString.Length == 0)
                return string.Empty;

            var inputData = inputEncoding.GetBytes(sourceString);
            var encryptedData = EncryptData(inputData);
            // With line breaks on, Base64 is wrapped every 76 characters: a 256-byte ciphertext
            // gives 344 characters on five lines.
            var encryptedString = Convert.ToBase64String(encryptedData, breakLines == true ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None);

            return encryptedString;
        }

        public string DecryptString(string encryptedString)
        { return DecryptString(encryptedString, Encoding.UTF8); }

        public string DecryptString(string encryptedString, Encoding outputEncoding)
        {
            if (encryptedString == null)
                throw new ArgumentNullException(nameof(encryptedString));

            // Empty input returns here, before the encoding and private-key checks, so an empty
            // string with a null encoding still yields an empty string.
            if (encryptedString.Length == 0)
                return String.Empty;

            if (outputEncoding == null)
                throw new ArgumentNullException(nameof(outputEncoding));

            if (CanDecryptOrSign == false)
                throw new CryptographicException("This instance of certificate has no private key");

            // FromBase64String skips whitespace, so the line breaks that EncryptString may add are
            // accepted.
            var inputData = Convert.FromBase64String(encryptedString);
            var outputData = DecryptData(inputData);
            var outputString = outputEncoding.GetString(outputData);

            return outputString;
        }

        /// <summary>
        /// Calculates SHA256 hash value and than sign it with private key of certificate.
        /// </summary>
        public byte[] CalculateDataSignature(byte[] sourceData)
        {
            if (sourceData == null)
                throw new ArgumentNullException(nameof(sourceData));

            if (CanDecryptOrSign == false)
                throw new CryptographicException("This instance of certificate has no private key");

            var privateKeySigner = Certificate.PrivateKey as RSACryptoServiceProvider;

            // SignData hashes the whole input with SHA-256 and signs that hash with PKCS#1 v1.5
            // padding; empty input is allowed and still gets a signature.
            return privateKeySigner.SignData(sourceData, new SHA256Managed());
        }

        /// <summary>
        /// Calculates source data SHA256 hash value and than compares it with signature object (in essence its SHA256 hash encrypted with certificate private key).
        /// </summary>
        public bool ValidateDataSignature(byte[] sourceData, byte[] signature)
        {
            if (sourceData == null)
                throw new ArgumentNullException(nameof(sourceData));

            if (signature == null)
                throw new ArgumentNullException(nameof(signature));

            var publicKeySignatureValidator = Certificate.PublicKey.Key as RSACryptoServiceProvider;

            // A mismatch between data and signature returns false rather than throwing, and no
            // private key is needed.
            return publicKeySignatureValidator.VerifyData(sourceData, new SHA256Managed(), signature);
        }

        public byte[] CalculateStringSignature(string sourceString)
        { return CalculateStringSignature(sourceString, Encoding.UTF8); }

        public byte[] CalculateStringSignature(string sourceString, Encoding encoding)
        {
            if (sourceString == null)
                throw new ArgumentNullException(nameof(sourceString));

            if (encoding == null)
                throw new ArgumentNullException(nameof(encoding));

            if (CanDecryptOrSign == false)
                throw new CryptographicException("This instance of certificate has no private key");

            var privateKeySigner = Certificate.PrivateKey as RSACryptoServiceProvider;

            // The signed bytes depend on the encoding, so validation only returns true when it
            // uses the same encoding.
            var sourceData = encoding.GetBytes(sourceString);

            return privateKeySigner.SignData(sourceData, new SHA256Managed());
        }

        public bool ValidateStringSignature(string sourceString, byte[] signature)
        { return ValidateStringSignature(sourceString, signature, Encoding.UTF8); }

        public bool ValidateStringSignature(string sourceString, byte[] signature, Encoding encoding)
        {
            if (sourceString == null)
                throw new ArgumentNullException(nameof(sourceString));

            if (signature == null)
                throw new ArgumentNullException(nameof(signature));


            if (encoding == null)
                throw new ArgumentNullException(nameof(encoding));

            var publicKeySignatureValidator = Certificate.PublicKey.Key as RSACryptoServiceProvider;

            var sourceData = encoding.GetBytes(sourceString);

            return publicKeySignatureValidator.VerifyData(sourceData, new SHA256Managed(), signature);
        }
    }
}
