using System;
using RENBENEX.Common.Extensions;
using RENBENEX.Common.Helpers;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Runs DownLevelCredentials against the native credential store's stand-in, libadvapi32.so.
    /// </summary>
    public class CredentialTests
    {
        /// <summary>
        /// Builds a separate string from the marshaler's characters while it is still open, so the
        /// result does not share its buffer.
        /// </summary>
        private static string Text(System.Security.SecureString secure)
        {
            using (var marshaler = new SecureStringToStringMarshaler(secure))
                return new string(marshaler.String.ToCharArray());
        }

        /// <summary>
        /// A fresh GUID per call keeps each test's credential apart from any other in the store, so
        /// tests can run in any order. The "N" format gives 32 hex digits with no hyphens.
        /// </summary>
        private static string NewDomain() => @"\\server\" + Guid.NewGuid().ToString("N");

        [Fact]
        public void A_stored_credential_loads_into_a_new_instance()
        {
            var domain = NewDomain();
            // One second of slack below the start, and one above in the range check further down,
            // so clock granularity cannot fail the comparison.
            var before = DateTime.UtcNow.AddSeconds(-1);
            using (var stored = new DownLevelCredentials("alice", "pä55 wörd".ToSecureString(), domain))
            {
                stored.SetServer("files.example");
                stored.SetOptions(CredentialOptions.Enterprise);
                Assert.True(stored.TryStore());
                Assert.True(stored.GetLastSetUtc() >= before);
            }

            // User name and password are null, so everything asserted below must come back from
            // the store, looked up by domain alone.
            using (var loaded = new DownLevelCredentials(null, null, domain))
            {
                Assert.True(loaded.TryLoad());
                Assert.Equal("alice", loaded.GetUserName());
                Assert.Equal("pä55 wörd", Text(loaded.GetPassword()));
                Assert.Equal("files.example", loaded.GetServer());
                Assert.Equal(CredentialOptions.Enterprise, loaded.GetOptions());
                // Generic is expected although this test never sets a type.
                Assert.Equal(AuthenticationType.Generic, loaded.GetAuthType());
                Assert.Equal(domain, loaded.GetDomain());
                Assert.InRange(loaded.GetLastSetUtc(), before, DateTime.UtcNow.AddSeconds(1));
            }
        }

        [Fact]
        public void TryLoadFromDomain_tells_whether_a_credential_is_kept()
        {
            using (var credential = new DownLevelCredentials("bob", "pw".ToSecureString(), NewDomain()))
            {
                // Before storing, the lookup misses. After SetAuthType it misses again, so a kept
                // credential is matched on its authentication type as well as its domain.
                Assert.False(credential.TryLoadFromDomain());
                credential.TryStore();
                Assert.True(credential.TryLoadFromDomain());
                credential.SetAuthType(AuthenticationType.DomainPassword);
                Assert.False(credential.TryLoadFromDomain());
            }
            // Without a domain, the lookup throws rather than returning false.
            using (var noDomain = new DownLevelCredentials("bob"))
                Assert.Throws<InvalidOperationException>(() => noDomain.TryLoadFromDomain());
        }

        [Fact]
        public void TryValidate_removes_the_credential_once()
        {
            using (var credential = new DownLevelCredentials("carol", "pw".ToSecureString(), NewDomain()))
            {
                credential.TryStore();
                // The first validation succeeds and removes the entry. The second validation and
                // the load then find nothing.
                Assert.True(credential.TryValidate());
                Assert.False(credential.TryValidate());
                Assert.False(credential.TryLoad());
            }
            using (var noDomain = new DownLevelCredentials("carol"))
                Assert.Throws<InvalidOperationException>(() => noDomain.TryValidate());
        }

        [Fact]
        public void A_long_password_is_refused_before_writing_and_a_disposed_instance_throws()
        {
            var credential = new DownLevelCredentials("dave", new string('x', 513).ToSecureString(), NewDomain());
            Assert.Throws<ArgumentOutOfRangeException>(() => credential.TryStore());
            // The length check throws before any write, so nothing is kept under the domain and
            // the last-set time stays DateTime.MinValue.
            Assert.False(credential.TryLoadFromDomain());
            Assert.Equal(DateTime.MinValue, credential.GetLastSetUtc());

            // This is disposed by hand rather than by a using block, so the getters can be called
            // afterwards.
            credential.Dispose();
            Assert.Throws<ObjectDisposedException>(() => credential.GetUserName());
            Assert.Throws<ObjectDisposedException>(() => credential.GetPassword());
            Assert.Throws<ObjectDisposedException>(() => credential.GetDomain());
            Assert.Throws<ObjectDisposedException>(() => credential.GetServer());
            Assert.Throws<ObjectDisposedException>(() => credential.GetLastSetLocal());
            Assert.Throws<ObjectDisposedException>(() => credential.GetAuthType());
            Assert.Throws<ObjectDisposedException>(() => credential.GetOptions());
        }
    }
}
