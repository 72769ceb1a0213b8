using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;


/// <summary>
///     The credential functions of advapi32 and the CREDENTIALW record they take and give
/// </summary>
internal static class NativeCredentialApi
{
    #region Native Methods
    /// <summary>
    /// SetLastError lets a false return be explained through Marshal.GetLastWin32Error.
    /// </summary>
    [DllImport("advapi32.dll", EntryPoint = "CredWriteW", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern bool CredWrite([In] ref NativeCredentialRecord credential, [In] int flags);


    /// <summary>
    /// On success, credential points at a native record that only CredFree may release;
    /// NativeCredentialHandle does that.
    /// </summary>
    [DllImport("advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern bool CredRead(string target, AuthenticationType type, int reservedFlag, out IntPtr credential);


    [DllImport("advapi32.dll", EntryPoint = "CredDeleteW", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern bool CredDelete(StringBuilder target, AuthenticationType type, int flags);


    [DllImport("advapi32.dll", EntryPoint = "CredFree", SetLastError = true)]
    internal static extern void CredFree([In] IntPtr buffer);
    #endregion

    #region Types
    /// <summary>
    ///     The native CREDENTIALW layout; LastWritten is its FILETIME as one 64-bit value
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct NativeCredentialRecord
    {
        /// <summary>
        /// Field order and types mirror CREDENTIALW; moving or retyping one breaks both
        /// PtrToStructure and CredWrite.
        /// </summary>
        public int Flags;
        public int Type;
        public string TargetName;
        public string Comment;
        /// <summary>
        /// A long keeps the 8-byte FILETIME at its place in the layout.
        /// </summary>
        public long LastWritten;
        public int CredentialBlobSize;
        public IntPtr CredentialBlob;
        public int Persist;
        public int AttributeCount;
        public IntPtr Attributes;
        public string TargetAlias;
        public string UserName;
    }


    /// <summary>
    ///     Owns a credential that CredRead returned, and frees it with CredFree
    /// </summary>
    internal sealed class NativeCredentialHandle : CriticalHandleZeroOrMinusOneIsInvalid
    {
        internal NativeCredentialHandle(IntPtr handle)
        {
            SetHandle(handle);
        }


        internal NativeCredentialRecord GetCredential()
        {
            // The strings are copied out, but CredentialBlob still points into native memory that
            // is freed with this handle.
            return (NativeCredentialRecord) Marshal.PtrToStructure(handle, typeof(NativeCredentialRecord));
        }


        protected override bool ReleaseHandle()
        {
            CredFree(handle);
            return true;
        }
    }
    #endregion
}
