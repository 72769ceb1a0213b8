using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using LicenceServer;
using RENBENEX.Client.Data;
using RENBENEX.Client.WebService;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Starts the refusing licence server's stand-in on a free loopback port for the class.
    /// </summary>
    public sealed class LicenceServerFixture : IDisposable
    {
        private readonly RefusingLicenceServer server;

        public LicenceServerFixture()
        {
            Address = "http://127.0.0.1:" + FreePort() + "/";
            server = new RefusingLicenceServer(Address);
            server.Start();
        }

        public string Address { get; }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 lets the system pick a free port, which is read back and then released for
            // the server.
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            server.Dispose();
        }
    }

    public class ActivationTests : IClassFixture<LicenceServerFixture>
    {
        private readonly ActivationServiceClient client;

        public ActivationTests(LicenceServerFixture server)
        {
            // BasicHttpBinding speaks the SOAP 1.1 that the server reads.
            client = new ActivationServiceClient(new BasicHttpBinding(), new EndpointAddress(server.Address));
        }

        private static void AssertRefused(ActivationResponse response)
        {
            // A refusal comes as a normal reply, not a fault: a nonzero code, a message and no
            // activation data.
            Assert.NotEqual(0, response.ErrorCode);
            Assert.Contains("refused", response.ErrorMessage);
            Assert.Null(response.ActivationData);
            Assert.Null(response.EncryptedActivationData);
        }

        [Fact]
        public void Activation_by_serial_number_is_refused()
        {
            AssertRefused(client.RequestLicenseActivationBySerial(new SerialNumberActivationRequest
            {
                SerialNumber = "SN-0001-0002",
                HardwareId = Fingerprint.ComputeCompositeHash(),
                ProductCode = Guid.NewGuid(),
                MachineName = Environment.MachineName,
                DomainName = Fingerprint.GetDomainName(),
                CreatedAt = DateTimeOffset.Now
            }));
        }

        [Fact]
        public void Activation_by_address_and_revocation_are_refused()
        {
            // These requests are nearly empty because the server refuses without reading their
            // fields.
            AssertRefused(client.RequestLicenseActivationByIP(new IPAddressActivationRequest { HardwareId = "hw", MachineName = "m" }));
            AssertRefused(client.RevokeActivation(new RevokeActivationRequest { ExistingActivationCode = Guid.NewGuid() }));
        }

        [Fact]
        public void A_server_that_is_not_there_throws_a_communication_exception()
        {
            // A port that was just freed and has no listener, so the connection is refused.
            var nowhere = new ActivationServiceClient(new BasicHttpBinding(), new EndpointAddress("http://127.0.0.1:" + LicenceServerFixture.FreePort() + "/"));
            // The outer check pins that EndpointNotFoundException is a CommunicationException.
            Assert.IsAssignableFrom<CommunicationException>(Assert.Throws<EndpointNotFoundException>(() => nowhere.RevokeActivation(new RevokeActivationRequest())));
        }

        [Fact]
        public void Activation_expires_at_its_end_date_and_never_without_one()
        {
            var activation = new Activation(new RENBENEX.Client.Data.Feature[0]);
            Assert.False(activation.IsExpired);
            // An end date a minute past expires it at once; a later end date undoes that.
            activation.SetRenewablePeriodEndsAt(DateTimeOffset.Now.AddMinutes(-1));
            Assert.True(activation.IsExpired);
            activation.SetRenewablePeriodEndsAt(DateTimeOffset.Now.AddDays(1));
            Assert.False(activation.IsExpired);
            Assert.Throws<ArgumentNullException>(() => new Activation(null));
        }

        [Fact]
        public void Product_info_is_valid_only_when_complete_and_a_feature_clones()
        {
            var product = new ProductInfo { ProductCode = Guid.NewGuid(), ProductCopyright = "(c)", ProductName = "Security", ProductPublisherName = "Publisher", ProductVersion = new Version(1, 0) };
            Assert.True(product.IsValid);
            // A whitespace-only field counts as missing.
            product.ProductPublisherName = " ";
            Assert.False(product.IsValid);

            var feature = new RENBENEX.Client.Data.Feature { FeatureCode = Guid.NewGuid(), Name = "Export", Description = "Exports" };
            var clone = (RENBENEX.Client.Data.Feature)feature.Clone();
            Assert.NotSame(feature, clone);
            Assert.Equal((feature.FeatureCode, feature.Name, feature.Description), (clone.FeatureCode, clone.Name, clone.Description));
        }
    }
}
