using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace RENBENEX.Common.Prototyping
{
    /// <summary>
    /// An activation request carries the certificate, hardware id, product code and signature from
    /// the shared licensing request, and adds the fields below.
    /// </summary>
    public interface IActivationRequest : RENBENEX.Common.Prototyping.ILicensingRequest
    {
        /// <summary>
        /// Gets or sets when the request was created.
        /// </summary>
        /// <value>The created at.</value>
        DateTimeOffset CreatedAt { get; set; }

        /// <summary>
        /// Gets or sets the name of the domain.
        /// </summary>
        /// <value>The name of the domain.</value>
        string DomainName { get; set; }

        /// <summary>
        /// Gets or sets the existing activation code.
        /// </summary>
        /// <value>The existing activation code.</value>
        Guid? ExistingActivationCode { get; set; }

        /// <summary>
        /// Gets or sets the existing activation start.
        /// </summary>
        /// <value>The existing activation start.</value>
        DateTimeOffset? ExistingActivationStart { get; set; }

        /// <summary>
        /// Gets or sets the installed version of the product.
        /// </summary>
        /// <value>The installed version of the product.</value>
        Version InstalledProductVersion { get; set; }

        /// <summary>
        /// Gets or sets the name of the machine.
        /// </summary>
        /// <value>The name of the machine.</value>
        string MachineName { get; set; }
    }

    /// <summary>
    /// The response holds activation data only in encrypted string form, which can be read with the
    /// decrypt helpers and the matching certificate.
    /// </summary>
    public interface IActivationResponse
    {
        /// <summary>
        /// Gets or sets the encrypted activation data.
        /// </summary>
        /// <value>The encrypted activation data.</value>
        string EncryptedActivationData { get; set; }
    }
}
