/*
 * Creates self-signed RSA certificates with the BouncyCastle library, turns them into .NET
 * X509Certificate2 objects that carry their private key, and exports such a certificate to byte
 * arrays. Both public generators follow the same path. They check the inputs, make a 2048-bit key
 * pair, fill a version 3 certificate generator whose issuer and subject are the same CN name, and
 * sign it with SHA-512/RSA. They then convert the result to a .NET certificate and attach the
 * private key built by GeneratePrivateKey. The async variant differs only in running key
 * generation and signing on the thread pool, and no state is shared between calls.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using RENBENEX.Common.Extensions;
using System.Threading.Tasks;
using RENBENEX.Common.Helpers;

namespace RENBENEX.Common.Encryption.X509
{
    public static class X509CertificatesGenerator
    {
        /// <summary>
        /// Generate a self-signed certificate (for development and debug use only).
        /// </summary>
        public static X509Certificate2 GenerateSelfSigned(string issuer, double expireAfterYears = 10)
        {
            // Null, empty and whitespace-only names are all rejected here, before any key work is
            // done.
            if (string.IsNullOrWhiteSpace(issuer))
                throw new ArgumentException("Certificate issuer(subject) cannot be null or empty.", nameof(issuer));

            // Zero and negative lifetimes are rejected, but fractional years are allowed: 0.5
            // gives 182.5 days. NaN is not caught by this check and fails later in
            // TimeSpan.FromDays.
            if (expireAfterYears <= 0)
                throw new ArgumentOutOfRangeException(nameof(expireAfterYears), "Expiration time must be greater than 0.");

            // Only the UTC form of this moment is used below, so the local offset does not change
            // the validity window.
            var now = DateTimeOffset.Now;
            // The arguments are, in order, public exponent 0x10001, random source, key size 2048
            // bits and prime-test certainty 12; generating the key is the slowest step of the
            // method.
            var keyParams = new Org.BouncyCastle.Crypto.Parameters.RsaKeyGenerationParameters(Org.BouncyCastle.Math.BigInteger.ValueOf(0x10001), new Org.BouncyCastle.Security.SecureRandom(), 2048, 12);
            var keyPairGenerator = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
            keyPairGenerator.Init(keyParams);
            var keyPair = keyPairGenerator.GenerateKeyPair();
            // The same name is set as both issuer and subject, which makes the certificate
            // self-signed. A comma or equals sign inside issuer is parsed as part of the
            // distinguished name.
            var dnName = new Org.BouncyCastle.Asn1.X509.X509Name(string.Format("CN={0}", issuer));
            var certGen = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
            // The serial is the current UTC tick count, a positive 64-bit value that grows with
            // time.
            certGen.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.ValueOf(DateTime.UtcNow.Ticks));
            certGen.SetIssuerDN(dnName);

            // The lifetime counts 365 days per year with no leap days, so the default of 10 gives
            // 3650 days. Very large values overflow TimeSpan or DateTime and throw.
            certGen.SetNotAfter(now.UtcDateTime.Add(TimeSpan.FromDays(expireAfterYears * 365)));
            // Back-dating by one day keeps the certificate valid for a checker whose clock runs up
            // to a day behind.
            certGen.SetNotBefore(now.UtcDateTime.AddDays(-1));
            certGen.SetSubjectDN(dnName);
            certGen.SetSignatureAlgorithm("SHA512WithRSA");
            certGen.SetPublicKey(keyPair.Public);

            // This extension is marked critical and states that the certificate is not a
            // certification authority, so it cannot sign other certificates.
            certGen.AddExtension(Org.BouncyCastle.Asn1.X509.X509Extensions.BasicConstraints.Id,
                                    true, new Org.BouncyCastle.Asn1.X509.BasicConstraints(false));
            // Key usage is also marked critical; its flag set is passed as the raw value 129.
            certGen.AddExtension(Org.BouncyCastle.Asn1.X509.X509Extensions.KeyUsage.Id,
                                    true, new Org.BouncyCastle.Asn1.X509.KeyUsage(129));

            // Signs with the private half of the same pair, using the algorithm set above.
            var newCert = certGen.Generate(keyPair.Private);

            // The converted certificate holds only the public part; the private key is attached
            // below.
            var certificate = new X509Certificate2(Org.BouncyCastle.Security.DotNetUtilities.ToX509Certificate(newCert));
            // The BouncyCastle key cannot be attached directly, so it is copied into a CSP key
            // and joined to a copy of the certificate with CopyWithPrivateKey.
            certificate = certificate.CopyWithPrivateKey((RSA)GeneratePrivateKey(keyPair.Private as Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters));

            return certificate;
        }


        /// <summary>
        /// Asynchronous form of GenerateSelfSigned with the same checks and certificate contents;
        /// key generation and signing run on thread-pool tasks so the caller's thread is not
        /// blocked.
        /// </summary>
        public static async Task<X509Certificate2> GenerateSelfSignedAsync(string issuer, double expireAfterYears = 10)
        {
            if (string.IsNullOrWhiteSpace(issuer))
                throw new ArgumentException("Certificate issuer (subject) cannot be null or empty.", nameof(issuer));

            if (expireAfterYears <= 0)
                throw new ArgumentOutOfRangeException(nameof(expireAfterYears), "Expiration time must be greater than 0.");

            var now = DateTimeOffset.Now;
            var keyParams = new Org.BouncyCastle.Crypto.Parameters.RsaKeyGenerationParameters(Org.BouncyCastle.Math.BigInteger.ValueOf(0x10001), new Org.BouncyCastle.Security.SecureRandom(), 2048, 12);
            var keyPairGenerator = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
            keyPairGenerator.Init(keyParams);
            // Key generation takes the longest, so it is awaited on a thread-pool task.
            Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair keyPair = await Task.Run(() => keyPairGenerator.GenerateKeyPair());
            var dnName = new Org.BouncyCastle.Asn1.X509.X509Name(string.Format("CN={0}", issuer));
            var certGen = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
            certGen.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.ValueOf(DateTime.UtcNow.Ticks));
            certGen.SetIssuerDN(dnName);
            certGen.SetNotAfter(now.UtcDateTime.Add(TimeSpan.FromDays(expireAfterYears * 365)));
            certGen.SetNotBefore(now.UtcDateTime.AddDays(-1));
            certGen.SetSubjectDN(dnName);
            certGen.SetSignatureAlgorithm("SHA512WithRSA");
            certGen.SetPublicKey(keyPair.Public);
            certGen.AddExtension(Org.BouncyCastle.Asn1.X509.X509Extensions.BasicConstraints.Id,
                                    true, new Org.BouncyCastle.Asn1.X509.BasicConstraints(false));
            certGen.AddExtension(Org.BouncyCastle.Asn1.X509.X509Extensions.KeyUsage.Id,
                                    true, new Org.BouncyCastle.Asn1.X509.KeyUsage(129));

            // Unlike the synchronous path, the signing call here is given its own fresh
            // SecureRandom.
            Org.BouncyCastle.X509.X509Certificate newCert = await Task.Run(() => certGen.Generate(keyPair.Private, new Org.BouncyCastle.Security.SecureRandom()));

            var certificate = new X509Certificate2(Org.BouncyCastle.Security.DotNetUtilities.ToX509Certificate(newCert));
            certificate = certificate.CopyWithPrivateKey((RSA)GeneratePrivateKey(keyPair.Private as Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters));

            return certificate;
        }

        /// <summary>
        /// Generate private key.
        /// </summary>
        private static AsymmetricAlgorithm GeneratePrivateKey(Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters privateKeyValue)
        {
            // No container name: each call gets a new key that is held in memory only, so nothing
            // is left in the machine key store. CopyWithPrivateKey gives the certificate its own
            // in-memory copy of it.
            var cspParams = new CspParameters
            {
                KeyNumber = 1,
                Flags = CspProviderFlags.UseMachineKeyStore
            };

            var cryptoServiceProvider = new RSACryptoServiceProvider(cspParams);

            // Modulus and private exponent are read through the base RsaKeyParameters type, whose
            // Exponent holds D for a private key; the CRT values come from the derived type.
            var bcKeyParameters = (privateKeyValue as Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters);

            // ToByteArrayUnsigned gives big-endian bytes without a sign byte, the layout
            // RSAParameters expects; the public exponent 65537, for example, becomes the three
            // bytes 01 00 01.
            var parameters =
                    new RSAParameters
                    {
                        Modulus = bcKeyParameters.Modulus.ToByteArrayUnsigned(),
                        P = privateKeyValue.P.ToByteArrayUnsigned(),
                        Q = privateKeyValue.Q.ToByteArrayUnsigned(),
                        DP = privateKeyValue.DP.ToByteArrayUnsigned(),
                        DQ = privateKeyValue.DQ.ToByteArrayUnsigned(),
                        InverseQ = privateKeyValue.QInv.ToByteArrayUnsigned(),
                        D = bcKeyParameters.Exponent.ToByteArrayUnsigned(),
                        Exponent = privateKeyValue.PublicExponent.ToByteArrayUnsigned()
                    };

            // The full private key is imported, so the returned provider can both sign and
            // decrypt.
            cryptoServiceProvider.ImportParameters(parameters);

            return cryptoServiceProvider;
        }

        /// <summary>
        /// Splits a certificate into a public export and a private export for storage or transfer.
        /// </summary>
        public static void ExportToKeys(X509Certificate2 x509certificate, SecureString password, out byte[] publicKey, out byte[] privateKey)
        {
            if (x509certificate == null)
                throw new ArgumentNullException(nameof(x509certificate));

            // DER-encoded certificate alone, without any private key.
            publicKey = x509certificate.Export(X509ContentType.Cert);
            // A PKCS#12 blob that holds the certificate and its private key. It is
            // password-protected only when a non-empty password is given; otherwise it is exported
            // without one.
            privateKey = password == null || password.Length == 0
                            ? x509certificate.Export(X509ContentType.Pfx)
                            : x509certificate.Export(X509ContentType.Pfx, password);
        }
    }
}
