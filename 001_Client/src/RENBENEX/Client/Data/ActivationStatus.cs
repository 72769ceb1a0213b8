/*
 * Three states an activation can be in: trial, licensed or revoked.
 */
namespace RENBENEX.Client.Data
{
    public enum ActivationStatus
    {
        Trial,
        Licensed,
        Revoked
    }
}
