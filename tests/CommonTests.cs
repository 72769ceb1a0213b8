using System;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using RENBENEX.Common.Encryption.AES;
using RENBENEX.Common.Encryption.Combined;
using RENBENEX.Common.Encryption.X509;
using RENBENEX.Common.Extensions;
using RENBENEX.Common.Helpers;
using Xunit;

namespace Security.Tests
{
    public class CommonTests
    {
        /// <summary>
        /// 17 bytes; the round trips only open because both sides share the same salt.
        /// </summary>
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("a salt of sixteen");

        [Fact]
        public async Task Rijndael_round_trips_bytes_and_text_and_a_wrong_password_does_not()
        {
            using (var rijndael = new RijndaelEncryption("passw0rd".ToSecureString(), Salt))
            {
                // Includes 0 and 255 to cover both byte extremes.
                var data = new byte[] { 0, 1, 2, 250, 255 };
                Assert.Equal(data, rijndael.DecryptData(rijndael.EncryptData(data)));
                Assert.Equal(data, await rijndael.DecryptDataAsync(await rijndael.EncryptDataAsync(data)));
                // Non-ASCII text checks that the string path keeps every character through its
                // encoding.
                var encrypted = rijndael.EncryptString("Grüße aus Köln");
                Assert.Equal("Grüße aus Köln", rijndael.DecryptString(encrypted));
                Assert.Equal("async text", await rijndael.DecryptStringAsync(await rijndael.EncryptStringAsync("async text")));

                // Differs from the right password only in the case of one letter.
                using (var wrong = new RijndaelEncryption("passw0rD".ToSecureString(), Salt))
                {
                    string result = null;
                    // A wrong key may throw on padding or may give garbage; either counts as
                    // failure.
                    try { result = wrong.DecryptString(encrypted); } catch (CryptographicException) { }
                    Assert.NotEqual("Grüße aus Köln", result);
                }
            }
        }

        [Fact]
        public void Rijndael_rejects_null_password_and_salt()
        {
            Assert.Throws<ArgumentNullException>(() => new RijndaelEncryption(null, Salt));
            Assert.Throws<ArgumentNullException>(() => new RijndaelEncryption("p".ToSecureString(), null));
        }

        [Fact]
        public void X509_encrypts_decrypts_signs_and_verifies()
        {
            var x509 = new X509Encryption(TestCertificate.Value);
            Assert.Equal("to the key holder", x509.DecryptString(x509.EncryptString("to the key holder")));

            var signature = x509.CalculateStringSignature("signed text");
            Assert.True(x509.ValidateStringSignature("signed text", signature));
            Assert.False(x509.ValidateStringSignature("other text", signature));

            var data = new byte[] { 1, 2, 3 };
            var dataSignature = x509.CalculateDataSignature(data);
            Assert.True(x509.ValidateDataSignature(data, dataSignature));
            Assert.False(x509.ValidateDataSignature(new byte[] { 3, 2, 1 }, dataSignature));
        }

        [Fact]
        public void X509_without_a_private_key_encrypts_and_verifies_but_cannot_decrypt_or_sign()
        {
            var publicOnly = new X509Encryption(new X509Certificate2(Convert.FromBase64String(TestCertificate.PublicBase64)));
            var signature = new X509Encryption(TestCertificate.Value).CalculateStringSignature("text");

            Assert.False(publicOnly.CanDecryptOrSign);
            Assert.True(publicOnly.ValidateStringSignature("text", signature));
            var encrypted = publicOnly.EncryptString("text");
            Assert.Throws<CryptographicException>(() => publicOnly.DecryptString(encrypted));
            Assert.Throws<CryptographicException>(() => publicOnly.CalculateStringSignature("text"));
            Assert.Throws<CryptographicException>(() => publicOnly.CalculateDataSignature(new byte[] { 1 }));
            // Empty input gives empty output without using the key, so even a public-only
            // certificate manages it.
            Assert.Equal(string.Empty, publicOnly.DecryptString(string.Empty));
        }

        [Fact]
        public async Task Generator_makes_self_signed_certificates_that_hold_their_private_key()
        {
            // As in TestCertificate.HoldingItsKey: a few tries for Mono's sake.
            X509Certificate2 certificate = null;
            // certificate?.HasPrivateKey != true holds while certificate is still null, so the
            // first pass always runs.
            for (var tries = 0; tries < 5 && certificate?.HasPrivateKey != true; tries++)
                certificate = await X509CertificatesGenerator.GenerateSelfSignedAsync("Async Issuer", 1);
            Assert.True(certificate.HasPrivateKey);
            Assert.Equal("CN=Async Issuer", certificate.Subject);
            Assert.Equal(certificate.Subject, certificate.Issuer);
            Assert.True(TestCertificate.Value.HasPrivateKey);

            // Without a password the PFX is written unprotected (Mono writes it without the key and
            // can't import it, so here it is only read as PKCS#12).
            X509CertificatesGenerator.ExportToKeys(certificate, null, out var publicKey, out var privateKey);
            Assert.False(new X509Certificate2(publicKey).HasPrivateKey);
            Assert.NotNull(new Org.BouncyCastle.Pkcs.Pkcs12Store(new System.IO.MemoryStream(privateKey), null));

            X509CertificatesGenerator.ExportToKeys(certificate, "secret".ToSecureString(), out _, out var protectedKey);
            Assert.True(new X509Certificate2(protectedKey, "secret", X509KeyStorageFlags.Exportable).HasPrivateKey);
            // ThrowsAny accepts any CryptographicException subtype, not just the base type.
            Assert.ThrowsAny<CryptographicException>(() => new X509Certificate2(protectedKey, "not the password"));
        }

        [Fact]
        public void Generator_rejects_an_empty_issuer_and_a_non_positive_lifetime()
        {
            Assert.Throws<ArgumentException>(() => X509CertificatesGenerator.GenerateSelfSigned(" "));
            Assert.Throws<ArgumentOutOfRangeException>(() => X509CertificatesGenerator.GenerateSelfSigned("x", 0));
            Assert.Throws<ArgumentNullException>(() => X509CertificatesGenerator.ExportToKeys(null, null, out _, out _));
        }

        [Fact]
        public async Task Combined_envelopes_of_bytes_and_text_open_again()
        {
            var combined = new CombinedEncryption(TestCertificate.Value);
            // 1000 bytes: (byte)i wraps past 255, so every byte value appears and the data spans
            // 63 AES blocks.
            var data = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();
            Assert.Equal(data, combined.DecryptData(combined.EncryptData(data)));
            Assert.Equal(data, await combined.DecryptDataAsync(await combined.EncryptDataAsync(data)));
            Assert.Equal("sealed text", combined.DecryptString(combined.EncryptString("sealed text")));
            var unicode = await combined.EncryptStringAsync("ünïcødé ✓", Encoding.Unicode);
            Assert.Equal("ünïcødé ✓", await combined.DecryptStringAsync(unicode, Encoding.Unicode));
            Assert.Equal("ünïcødé ✓", combined.DecryptString(combined.EncryptString("ünïcødé ✓", Encoding.Unicode), Encoding.Unicode));
        }

        /// <summary>
        /// Opens a string envelope by its layout: Base64 of JSON {Data, Key}, the key sealed by RSA
        /// as "password|Base64 key", the data Base64 of the AES ciphertext.
        /// </summary>
        private static byte[] SealedBytes(string envelope)
        {
            var payload = Newtonsoft.Json.Linq.JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(envelope)));
            // key[0] is the password; the Base64 piece goes into RijndaelEncryption as its salt.
            var key = new X509Encryption(TestCertificate.Value).DecryptString((string)payload["Key"]).Split(Constants.STRING_DELIMITER.ToCharArray());
            using (var rijndael = new RijndaelEncryption(key[0].ToSecureString(), Convert.FromBase64String(key[1])))
                return rijndael.DecryptData(Convert.FromBase64String((string)payload["Data"]));
        }

        [Fact]
        public async Task Combined_seals_text_in_the_encoding_it_is_given()
        {
            var combined = new CombinedEncryption(TestCertificate.Value);
            // Encoding.Unicode's preamble is the UTF-16 LE byte-order mark FF FE, so "text" seals
            // as 2 + 8 = 10 bytes.
            var expected = Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes("text")).ToArray();
            Assert.Equal(expected, SealedBytes(await combined.EncryptStringAsync("text", Encoding.Unicode)));
            Assert.Equal(expected, SealedBytes(combined.EncryptString("text", Encoding.Unicode)));
        }

        [Fact]
        public async Task Combined_rejects_damaged_envelopes()
        {
            var combined = new CombinedEncryption(TestCertificate.Value);
            // EncryptData gives the JSON itself as UTF-8 bytes, not Base64 as the string envelopes
            // do.
            var envelope = Encoding.UTF8.GetString(combined.EncryptData(new byte[] { 1, 2, 3 }));
            // +7 skips the 7 characters of "Key":" to reach the first character of the sealed key.
            var keyStart = envelope.IndexOf("\"Key\":\"") + 7;
            // Swapping 'A' and 'B' always changes that character and keeps it valid Base64.
            var damagedKey = envelope.Substring(0, keyStart) + (envelope[keyStart] == 'A' ? 'B' : 'A') + envelope.Substring(keyStart + 1);

            // ThrowsAny, since a damaged RSA block may throw a CryptographicException subtype.
            Assert.ThrowsAny<CryptographicException>(() => combined.DecryptData(Encoding.UTF8.GetBytes(damagedKey)));
            // Malformed JSON comes out as CryptographicException as well, not as a JSON exception.
            Assert.Throws<CryptographicException>(() => combined.DecryptData(Encoding.UTF8.GetBytes("not json")));
            await Assert.ThrowsAsync<CryptographicException>(() => combined.DecryptDataAsync(Encoding.UTF8.GetBytes("{\"Data\":")));
            // The string path decodes the Base64 first, so "[1," reaches the JSON parser.
            await Assert.ThrowsAsync<CryptographicException>(() => combined.DecryptStringAsync(Convert.ToBase64String(Encoding.UTF8.GetBytes("[1,"))));

            // A sealed key that does not split into password and key is refused.
            var x509 = new X509Encryption(TestCertificate.Value);
            var oneLessPiece = "{\"Data\":\"AAAA\",\"Key\":\"" + x509.EncryptString("onlyonepiece", false) + "\"}";
            Assert.Equal(Constants.ERROR_DECRYPT, Assert.Throws<CryptographicException>(() => combined.DecryptData(Encoding.UTF8.GetBytes(oneLessPiece))).Message);
        }

        [Fact]
        public void Combined_passes_empty_input_through_and_rejects_null()
        {
            var combined = new CombinedEncryption(TestCertificate.Value);
            // Empty data comes back empty, and nothing is sealed.
            Assert.Empty(combined.EncryptData(new byte[0]));
            // A null encoding is allowed for empty text but throws for any other text, so the
            // empty check comes first.
            Assert.Equal(string.Empty, combined.EncryptString(string.Empty, null));
            Assert.Throws<ArgumentNullException>(() => combined.EncryptString("x", null));
            Assert.Throws<ArgumentNullException>(() => combined.DecryptData(null));
            Assert.Throws<ArgumentNullException>(() => new CombinedEncryption(null));
        }

        [Fact]
        public async Task EncryptionHelper_encrypts_with_the_certificate_string_and_decrypts_with_the_pkcs12()
        {
            // Sealing needs only the public certificate; opening needs the PKCS#12 and its
            // password.
            var encrypted = await EncryptionHelper.EncryptStringDataAsync(TestCertificate.PublicBase64, "licence data");
            var password = TestCertificate.Password.ToSecureString();
            Assert.Equal("licence data", await EncryptionHelper.DecryptStringDataAsync(TestCertificate.Pkcs12Base64, password, encrypted));

            var sealedObject = await EncryptionHelper.SerializeAndEncryptObjectAsync(TestCertificate.PublicBase64, new Sample { Name = "seat", Count = 3 });
            var opened = await EncryptionHelper.DecryptAndDeserializeEncryptedObjectAsync<Sample>(TestCertificate.Pkcs12Base64, password, sealedObject);
            Assert.Equal("seat", opened.Name);
            Assert.Equal(3, opened.Count);
            // A value equal to its default seals to an empty string, which reads back as that value.
            Assert.Equal(0, await EncryptionHelper.DecryptAndDeserializeEncryptedObjectAsync<int>(TestCertificate.Pkcs12Base64, password, await EncryptionHelper.SerializeAndEncryptObjectAsync(TestCertificate.PublicBase64, 0)));

            var signature = Convert.ToBase64String(new X509Encryption(TestCertificate.Value).CalculateStringSignature("signed"));
            // The helper takes the signature as Base64 text, where X509Encryption takes bytes.
            Assert.True(EncryptionHelper.CheckStringDataSignature(TestCertificate.PublicBase64, signature, "signed"));
            Assert.False(EncryptionHelper.CheckStringDataSignature(TestCertificate.PublicBase64, signature, "tampered"));
        }

        [Fact]
        public async Task EncryptionHelper_gives_null_or_default_without_a_private_key_and_empty_for_a_default_object()
        {
            var publicOnly = new X509Certificate2(Convert.FromBase64String(TestCertificate.PublicBase64));
            var encrypted = await EncryptionHelper.EncryptStringDataAsync(publicOnly, "x");
            // Without a private key, decryption gives null instead of throwing, unlike
            // X509Encryption.DecryptString.
            Assert.Null(await EncryptionHelper.DecryptStringDataAsync(publicOnly, encrypted));
            Assert.Null(await EncryptionHelper.DecryptAndDeserializeEncryptedObjectAsync<Sample>(publicOnly, encrypted));
            // A default value seals to empty before the certificate is read, so invalid Base64
            // doesn't throw.
            Assert.Equal(string.Empty, await EncryptionHelper.SerializeAndEncryptObjectAsync("not even base64", 0));
            await Assert.ThrowsAsync<ArgumentNullException>(() => EncryptionHelper.EncryptStringDataAsync((string)null, "x"));
            await Assert.ThrowsAsync<ArgumentNullException>(() => EncryptionHelper.DecryptStringDataAsync(TestCertificate.Pkcs12Base64, null, encrypted));
        }

        [Fact]
        public void StringExtensions_convert_splice_and_test_text()
        {
            // 5 bytes give 8 Base64 characters, with one '=' of padding.
            Assert.Equal("aGVsbG8=", "hello".ToBase64());
            Assert.Equal("hello", "aGVsbG8=".FromBase64());
            Assert.Equal("ü", "ü".ToBase64(Encoding.Unicode).FromBase64(Encoding.Unicode));
            // "abcdefg" in pieces of 3 gives "abc", "def" and the remaining "g", joined by '|'
            // with no trailing one.
            Assert.Equal("abc|def|g", "abcdefg".Splice("|", 3));
            // SpliceWithNewLine instead ends every piece, the last included, with
            // Environment.NewLine.
            Assert.Equal("ab" + Environment.NewLine + "cd" + Environment.NewLine, "abcd".SpliceWithNewLine(2));
            Assert.True(" \t".IsEmptyOrWhiteSpace());
            Assert.False(" a ".IsEmptyOrWhiteSpace());
            Assert.Equal(3, "abc".ToSecureString().Length);

            Assert.Throws<ArgumentNullException>(() => "x".ToBase64(null));
            Assert.Throws<ArgumentOutOfRangeException>(() => "x".Splice("|", 0));
            Assert.Throws<ArgumentNullException>(() => ((string)null).IsEmptyOrWhiteSpace());
        }

        [Fact]
        public async Task AsyncLazy_runs_its_factory_once_when_first_awaited()
        {
            var calls = 0;
            // ++calls * 10: the first run gives 10, so a second run would show as 20 with calls at
            // 2.
            var lazy = new AsyncLazy<int>(() => ++calls * 10);
            Assert.Equal(0, calls);
            Assert.Equal(10, await lazy);
            Assert.Equal(10, await lazy);
            Assert.Equal(1, calls);

            // Built through the implicit conversion from a task factory.
            AsyncLazy<string> fromTask = new Func<Task<string>>(() => Task.FromResult("task"));
            Assert.Equal("task", await fromTask);
        }

        [Fact]
        public void Marshaler_holds_the_text_until_dispose_then_nuls()
        {
            var marshaler = new SecureStringToStringMarshaler("s3cret".ToSecureString());
            // text is the very string the marshaler later overwrites in place, which is how the
            // test sees the nuls.
            var text = marshaler.String;
            Assert.Equal("s3cret", text);

            // Setting a new SecureString first blanks the old text: 6 nuls for "s3cret".
            marshaler.SecureString = "next".ToSecureString();
            Assert.Equal("\0\0\0\0\0\0", text);
            Assert.Equal("next", marshaler.String);

            marshaler.Dispose();
            // Dispose blanks the current text: 4 nuls for "next".
            Assert.Equal("\0\0\0\0", marshaler.String);
        }

        public class Sample
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }
    }
}
