using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace RENBENEX.Common.Prototyping
{
    /// <summary>
    /// Both activation and validation requests share these members; EncryptionCertificate is a
    /// Base64 string of the kind the encryption helpers take.
    /// </summary>
    public interface ILicensingRequest
    {
        /// <summary>
        /// A base 64 encoded X.509 Certificate used to both encypt and decrypt data held with in this validation request.
        /// </summary>
        /// <value>The encryption certificate.</value>
        string EncryptionCertificate { get; set; }

        /// <summary>
        /// Gets or sets the hardware id.
        /// </summary>
        /// <value>The hardware id.</value>
        string HardwareId { get; set; }

        /// <summary>
        /// Gets or sets the product code.
        /// </summary>
        /// <value>The product code.</value>
        Guid ProductCode { get; set; }

        /// <summary>
        /// Gets or sets the signature that verifies this request came from the user.
        /// </summary>
        /// <value>The signature.</value>
        string Signature { get; set; }

        /// <summary>
        /// Determines whether the current instance is valid
        /// </summary>
        /// <param name="validationMessageCallback">The validation message callback.</param>
        /// <returns><c>true</c> if valid; otherwise, <c>false</c>.</returns>
        bool IsValid(Action<string> validationMessageCallback = null);
    }
}
