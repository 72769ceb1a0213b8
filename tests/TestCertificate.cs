using System;
using System.Security.Cryptography.X509Certificates;
using RENBENEX.Common.Encryption.X509;
using RENBENEX.Common.Extensions;

namespace Security.Tests
{
    /// <summary>
    /// One self-signed certificate for the whole run (key generation is slow), with its exports.
    /// </summary>
    internal static class TestCertificate
    {
        private static readonly Lazy<X509Certificate2> certificate = new Lazy<X509Certificate2>(() => X509CertificatesGenerator.GenerateSelfSigned("Security Tests"));

        public const string Password = "pfx-password";

        public static X509Certificate2 Value => certificate.Value;

        public static string PublicBase64 => Convert.ToBase64String(Value.Export(X509ContentType.Cert));

        public static string Pkcs12Base64
        {
            get
            {
                X509CertificatesGenerator.ExportToKeys(Value, Password.ToSecureString(), out _, out var privateKey);
                return Convert.ToBase64String(privateKey);
            }
        }
    }
}
