/// <summary>
///     How long the native credential store keeps a credential
/// </summary>
internal enum CredentialOptions
{
    Session = 1,
    LocalMachine = 2,
    Enterprise = 3
}
