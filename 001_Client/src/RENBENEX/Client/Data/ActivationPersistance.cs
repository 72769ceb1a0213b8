/*
 * Selects which of two storage kinds each activation storage call targets.
 */
namespace RENBENEX.Client.Data
{
    public enum ActivationPersistance
    {
        Normal,
        Temporary
    }
}
