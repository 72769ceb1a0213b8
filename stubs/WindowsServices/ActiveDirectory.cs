// Stand-in for Active Directory (System.DirectoryServices.ActiveDirectory), a sign-in service that
// is not rebuilt here. Domain.GetComputerDomain() names the domain that the environment variable
// ACTIVE_DIRECTORY_DOMAIN gives, and throws ActiveDirectoryObjectNotFoundException where none is
// set, as Windows does for a machine outside a domain.
namespace System.DirectoryServices.ActiveDirectory
{
    public class Domain : IDisposable
    {
        private Domain(string name)
        {
            Name = name;
        }

        public string Name { get; }

        // Holds no directory connection, so there is nothing to release.
        public void Dispose()
        {
        }

        public static Domain GetComputerDomain()
        {
            var name = Environment.GetEnvironmentVariable("ACTIVE_DIRECTORY_DOMAIN");
            if (string.IsNullOrEmpty(name))
                throw new ActiveDirectoryObjectNotFoundException("The computer is not joined to a domain.");
            return new Domain(name);
        }
    }

    public class ActiveDirectoryObjectNotFoundException : Exception
    {
        public ActiveDirectoryObjectNotFoundException(string message) : base(message)
        {
        }
    }
}
