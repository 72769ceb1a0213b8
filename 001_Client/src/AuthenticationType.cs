/// <summary>
///     The types of credential the native credential store keeps
/// </summary>
internal enum AuthenticationType
{
    Generic = 1,
    DomainPassword = 2,
    DomainCertificate = 3,
    DomainVisiblePassword = 4,
    GenericCertificate = 5,
    DomainExtended = 6
}
