using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Text;
using RENBENEX.Common.Helpers;
using static System.GC;


/// <summary>
///     A credential kept in the native credential store
/// </summary>
internal sealed class DownLevelCredentials : IDisposable
{
    #region Fields and Constants
    private static readonly object SecurityPermissionLock = new object();

    private static SecurityPermission SecurityPermission;

    /// <summary>
    ///     True if the class has been disposed.
    /// </summary>
    private bool disposed;

    private AuthenticationType authType;

    private string domain;

    private SecureString password;

    private string userName;

    private string server;

    private DateTime lastSet;

    private CredentialOptions options;
    #endregion

    #region Constructors
    /// <summary>
    /// Runs once for the type. The permission is shared by all instances and is demanded before any
    /// password read or native store call.
    /// </summary>
    static DownLevelCredentials()
    {
        lock (SecurityPermissionLock)
            SecurityPermission = new SecurityPermission(SecurityPermissionFlag.UnmanagedCode);
    }


    public DownLevelCredentials()
        : this(null)
    {
    }


    public DownLevelCredentials(string userName)
        : this(userName, null)
    {
    }


    public DownLevelCredentials(string userName, SecureString password)
        : this(userName, password, null)
    {
    }


    public DownLevelCredentials(string userName, SecureString password, string domain)
        : this(userName, password, domain, AuthenticationType.Generic)
    {
    }


    /// <summary>
    /// Defaults are Session persistence and a last-set time of DateTime.MinValue, which stays until
    /// a store or load succeeds.
    /// </summary>
    public DownLevelCredentials(string userName, SecureString password, string domain, AuthenticationType authType)
    {
        SetUserName(userName);
        SetPassword(password);
        SetDomain(domain);
        SetAuthType(authType);
        SetOptions(CredentialOptions.Session);
        SetEstablished(DateTime.MinValue);
    }
    #endregion

    #region Public Methods
    /// <summary>
    ///     Releases unmanaged resources
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        SuppressFinalize(this);
    }


    /// <summary>
    ///     Finalizer. Releases unmanaged resources
    /// </summary>
    ~DownLevelCredentials()
    {
        Dispose(false);
    }


    /// <summary>
    /// The password is cleared only on an explicit Dispose. The finalizer path leaves managed
    /// objects alone because they may already be finalized.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposed)
            return;

        if (disposing)
        {
            password?.Clear();
            password?.Dispose();
        }

        disposed = true;
    }


    /// <summary>
    ///     Verifies the state of this class
    /// </summary>
    private void EnsureNotDisposed()
    {
        // Every getter and setter that calls this throws once the object is disposed.
        if (disposed)
            throw new ObjectDisposedException("DownLevelCredentials");
    }


    /// <summary>
    ///     Gets the user name
    /// </summary>
    public string GetUserName()
    {
        EnsureNotDisposed();
        return userName;
    }


    /// <summary>
    ///     Sets the user name
    /// </summary>
    public void SetUserName(string userName)
    {
        EnsureNotDisposed();
        this.userName = userName;
    }


    /// <summary>
    ///     Gets a copy of the password
    /// </summary>
    public SecureString GetPassword()
    {
        EnsureNotDisposed();
        // Returns a copy, so the caller may dispose it without affecting the stored one. The
        // result is never null.
        SecurityPermission.Demand();

        if (password != null)
            return password.Copy();
        return new SecureString();
    }


    /// <summary>
    ///     Sets and copies the password
    /// </summary>
    public void SetPassword(SecureString password)
    {
        EnsureNotDisposed();
        if (this.password != null)
        {
            this.password.Clear();
            this.password.Dispose();
        }

        // Stores a copy, so the caller keeps ownership of the SecureString it passed in. Null
        // becomes an empty password.
        this.password = (password == null) ? new SecureString() : password.Copy();
    }


    /// <summary>
    ///     Gets the domain the credential is kept for
    /// </summary>
    public string GetDomain()
    {
        EnsureNotDisposed();
        return domain;
    }


    /// <summary>
    ///     Sets the domain the credential is kept for
    /// </summary>
    public void SetDomain(string domain)
    {
        EnsureNotDisposed();
        this.domain = domain;
    }


    /// <summary>
    ///     Gets the server's host name
    /// </summary>
    public string GetServer()
    {
        EnsureNotDisposed();
        return server;
    }


    /// <summary>
    ///     Sets the server's host name
    /// </summary>
    public void SetServer(string server)
    {
        EnsureNotDisposed();
        this.server = server;
    }


    /// <summary>
    ///     Gets the time the credential was last set, converted to local time
    /// </summary>
    public DateTime GetLastSetLocal()
    {
        return GetLastSetUtc()
            .ToLocalTime();
    }


    /// <summary>
    ///     Gets the time the credential was last set
    /// </summary>
    public DateTime GetLastSetUtc()
    {
        EnsureNotDisposed();
        return lastSet;
    }


    /// <summary>
    ///     Sets the time the credential was last set
    /// </summary>
    private void SetEstablished(DateTime lastSet)
    {
        this.lastSet = lastSet;
    }


    /// <summary>
    ///     Gets the type of the credential
    /// </summary>
    public AuthenticationType GetAuthType()
    {
        EnsureNotDisposed();
        return authType;
    }


    /// <summary>
    ///     Sets the type of the credential
    /// </summary>
    public void SetAuthType(AuthenticationType authType)
    {
        EnsureNotDisposed();
        this.authType = authType;
    }


    /// <summary>
    ///     Gets the options used when storing the credential
    /// </summary>
    public CredentialOptions GetOptions()
    {
        EnsureNotDisposed();
        return options;
    }


    /// <summary>
    ///     Sets the options used when storing the credential
    /// </summary>
    public void SetOptions(CredentialOptions options)
    {
        EnsureNotDisposed();
        this.options = options;
    }


    /// <summary>
    ///     Writes the credential to the native credential store
    /// </summary>
    public bool TryStore()
    {
        EnsureNotDisposed();
        SecurityPermission.Demand();

        // The length is checked before the password is decrypted into a plain string.
        if (GetPassword()
            .Length > 512)
            throw new ArgumentOutOfRangeException("Password is too long (512 characters)");

        SecureStringToStringMarshaler decryptedPassword = new SecureStringToStringMarshaler(GetPassword());

        try
        {
            // CredentialBlobSize is a byte count, and UTF-16 uses two bytes per character, so a
            // 10-character password gives 20.
            byte[] password = Encoding.Unicode.GetBytes(decryptedPassword.String);

            var record = new NativeCredentialApi.NativeCredentialRecord
            {
                TargetName = GetDomain(),
                UserName = GetUserName(),
                CredentialBlob = Marshal.StringToCoTaskMemUni(decryptedPassword.String),
                CredentialBlobSize = password.Length,
                TargetAlias = GetServer(),
                Type = (int) GetAuthType(),
                Persist = (int) GetOptions()
            };

            var requestSuccessful = NativeCredentialApi.CredWrite(ref record, 0);
            // The unmanaged copy is zeroed and freed whatever CredWrite returned, and before the
            // early false return.
            Marshal.ZeroFreeCoTaskMemUnicode(record.CredentialBlob);
            if (!requestSuccessful) return false;
        }
        finally
        {
            // This runs on every path, including the false return and exceptions.
            decryptedPassword.Dispose();
        }

        // The last-set time changes only after a successful write.
        SetEstablished(DateTime.UtcNow);
        return true;
    }


    /// <summary>
    ///     Removes the credential kept for the domain from the native credential store
    /// </summary>
    public bool TryValidate()
    {
        EnsureNotDisposed();
        SecurityPermission.Demand();

        // The domain is the target name used for deletion, so it must be set.
        if (string.IsNullOrEmpty(GetDomain()))
            throw new InvalidOperationException("UNC path is not set");


        StringBuilder cleanupAddrs =
            string.IsNullOrEmpty(GetDomain())
                ? new StringBuilder()
                : new StringBuilder(GetDomain());
        // Returns CredDelete's result, which is false when the call fails, for example when no
        // matching credential exists.
        bool dirsMightUsed = NativeCredentialApi.CredDelete(cleanupAddrs, GetAuthType(), 0);

        return dirsMightUsed;
    }


    /// <summary>
    ///     Reads the credential kept for the domain from the native credential store
    /// </summary>
    public bool TryLoad()
    {
        EnsureNotDisposed();
        SecurityPermission.Demand();

        IntPtr handle;
        // The lookup uses the domain as the target name together with the credential type.
        bool result = NativeCredentialApi.CredRead(GetDomain(), GetAuthType(), 0, out handle);

        if (!result)
            return false;

        // The handle owns native memory. The record is copied into this object before Dispose
        // frees that memory.
        NativeCredentialApi.NativeCredentialHandle credentialHandle = new NativeCredentialApi.NativeCredentialHandle(handle);
        try
        {
            LoadFromNative(credentialHandle.GetCredential());
        }

        finally
        {
            credentialHandle.Dispose();
        }

        return true;
    }


    /// <summary>
    ///     Checks whether a credential is kept for the domain
    /// </summary>
    public bool TryLoadFromDomain()
    {
        EnsureNotDisposed();
        SecurityPermission.Demand();

        if (string.IsNullOrEmpty(GetDomain()))
            throw new InvalidOperationException("UNC path is not set");

        DownLevelCredentials existingCredentials = null;
        try
        {
            // A separate instance does the lookup, so loading does not overwrite this object's
            // fields.
            existingCredentials = new DownLevelCredentials();
            existingCredentials.SetDomain(GetDomain());
            existingCredentials.SetAuthType(GetAuthType());

            bool exists = existingCredentials.TryLoad();
            return exists;
        }
        finally
        {
            existingCredentials?.Dispose();
        }
    }


    /// <summary>
    ///     Transfers credential information from the native structure
    /// </summary>
    internal void LoadFromNative(NativeCredentialApi.NativeCredentialRecord record)
    {
        SetUserName(record.UserName);

        // An empty blob leaves the current password unchanged.
        if (record.CredentialBlobSize > 0)
        {
            SecureString secStrPass = new SecureString();
            // The blob size is in bytes, so halving it gives UTF-16 characters; for example, 20
            // bytes gives 10 characters.
            foreach (char c in Marshal.PtrToStringUni(record.CredentialBlob, record.CredentialBlobSize/2))
                secStrPass.AppendChar(c);


            SetPassword(secStrPass.Copy());
        }

        SetDomain(record.TargetName);
        SetAuthType((AuthenticationType) record.Type);
        SetOptions((CredentialOptions) record.Persist);
        SetServer(record.TargetAlias);

        // LastWritten is a FILETIME, read as UTC.
        SetEstablished(DateTime.FromFileTimeUtc(record.LastWritten));
    }
    #endregion
}
