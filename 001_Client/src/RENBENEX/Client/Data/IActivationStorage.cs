/*
 * Asynchronous storage contract that loads, saves, removes and checks two items per persistance
 * kind: a certificate held as bytes and an activation held as text.
 */
namespace RENBENEX.Client.Data
{
    using System.Threading.Tasks;

    public interface IActivationStorage
    {
        Task<byte[]> LoadCertificateAsync(ActivationPersistance method);
        Task<string> LoadActivationAsync(ActivationPersistance method);
        /// <summary>
        /// Save, clean and has-stored calls each return a Task of bool that the caller must await.
        /// </summary>
        Task<bool> SaveCertificateAsync(ActivationPersistance method, byte[] certificateData);
        Task<bool> SaveActivationAsync(ActivationPersistance method, string activationData);
        Task<bool> CleanCertificateAsync(ActivationPersistance method);
        Task<bool> CleanActivationAsync(ActivationPersistance method);
        Task<bool> HasStoredCertificateAsync(ActivationPersistance method);
        Task<bool> HasStoredActivationAsync(ActivationPersistance method);
    }
}
