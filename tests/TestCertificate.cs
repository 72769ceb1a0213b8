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
        private static readonly Lazy<X509Certificate2> certificate = new Lazy<X509Certificate2>(() => HoldingItsKey(() => X509CertificatesGenerator.GenerateSelfSigned("Security Tests")));

        /// <summary>
        /// Mono loses the private key of about one generated certificate in thirty (those whose
        /// private values start with a zero byte); .NET Framework keeps every one. A few tries stand
        /// in for one here.
        /// </summary>
        public static X509Certificate2 HoldingItsKey(Func<X509Certificate2> generate)
        {
            for (var tries = 1; ; tries++)
            {
                var generated = generate();
                if (generated.HasPrivateKey || tries == 5)
                    return generated;
            }
        }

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
