using System;
using System.Linq;
using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace RENBENEX.Common.Helpers
{
    /// <summary>
    /// Converts a SecureString to a string.
    /// Once marshalled, output must be protected, or memory pinned where string is stored.
    /// Memory pinning will prevent the garbage collector from moving the "marshaled" version of the secure string.
    /// </summary>
    public sealed class SecureStringToStringMarshaler : IDisposable
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SecureStringToStringMarshaler"/> class.
        /// </summary>
        public SecureStringToStringMarshaler() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureStringToStringMarshaler"/> class.
        /// </summary>
        /// <param name="secureString">The secure string.</param>
        public SecureStringToStringMarshaler(SecureString secureString)
        {
            // Setting the property marshals straight away, so the plain text exists as soon as
            // this constructor returns.
            SecureString = secureString;
        }
        #endregion

        #region SecureString
        /// <summary>
        /// Every set of SecureString wipes and unpins the earlier plain text before marshaling the
        /// new value.
        /// </summary>
        private SecureString _SecureString;
        /// <summary>
        /// Gets or sets the secure string to marshal.
        /// </summary>
        /// <value>The secure string.</value>
        public SecureString SecureString { get { return this._SecureString; } set { this._SecureString = value; this.Marshal(); } }
        #endregion

        #region String
        /// <summary>
        /// This string is overwritten in place through a pinned pointer, though strings are
        /// normally immutable, so its contents change on the next set or on Dispose.
        /// </summary>
        private string _String;
        /// <summary>
        /// Gets the string of the marshaled secure string.
        /// </summary>
        /// <value>The string.</value>
        public string String { get { return this._String; } }

        /// <summary>
        /// Sets the private _String field of the string.
        /// </summary>
        /// <param name="input">The input.</param>
        private void SetString(string input)
        {
            this._String = input;
        }
        #endregion

        #region GCHandle
        private GCHandle _GCHandle;
        #endregion

        #region Method(s)
        /// <summary>
        /// Converts the given <see cref="SecureString"/> into an <see cref="System.String"/> securely.
        /// </summary>
        private unsafe void Marshal()
        {
            // If GCHandle has been allocated, clean it before proceeding.
            this.CleanUp();

            // A null SecureString leaves String as it was after CleanUp, with its old characters
            // already zeroed.
            if (this.SecureString != null)
            {
                // Retrieve original secure string length.
                int length = this.SecureString.Length;

                // Create regular string with the same length as the SecureString's length.
                this.SetString(new string('\0', length));

                // Reset the GCHandle instance before pinning the string.
                this._GCHandle = default(GCHandle);

                // The allocation sits in a finally block of a constrained region so a thread abort
                // cannot fall between allocating the handle and storing it.
                RuntimeHelpers.PrepareConstrainedRegions();

                try
                {
                    // Executed within finally block to protect against unexpected termination
                }
                finally
                {
                    // Pin the GCHandle to the string
                    this._GCHandle = GCHandle.Alloc(this.String, GCHandleType.Pinned);
                }

                // Create intptr pointer instance and point to 0
                var bStrPointer = IntPtr.Zero;

                // Execute this block of code with guaranteed cleanup
                //  while copying the secure string data into the pinned string.
                try
                {
                    // The BSTR is produced in a finally block so the pointer is assigned before
                    // any abort, and the cleanup block can then free it.
                    RuntimeHelpers.PrepareConstrainedRegions();

                    try
                    {
                        // Executed within finally block to protect against unexpected termination
                    }
                    finally
                    {
                        bStrPointer = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(this.SecureString);
                    }

                    // Retrieve bStrPointer value 
                    var chars = (char*)bStrPointer.ToPointer();

                    // Retrieve GCHandle value
                    var pinnedChars = (char*)this._GCHandle.AddrOfPinnedObject().ToPointer();

                    // Copy Chars from secure string to marshaled string.
                    for (var i = 0; i < length; i++)
                    {
                        // Copying writes into the pinned string made with the same length, so the
                        // loop never goes past either buffer.
                        pinnedChars[i] = chars[i];
                    }
                }
                finally
                {
                    // If an unmanaged string was allocated, zero and free it.
                    if (bStrPointer != IntPtr.Zero)
                    {
                        // ZeroFreeBSTR clears the unmanaged copy before freeing it, so the plain
                        // text is left only in the pinned managed string.
                        System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(bStrPointer);
                    }
                }
            }
        }

        /// <summary>
        /// Cleans up any pinned memory locations.
        /// </summary>
        private unsafe void CleanUp()
        {
            // A default GCHandle is not allocated, so calling this before any marshal, or twice,
            // does nothing.
            if (this._GCHandle.IsAllocated)
            {
                // Length is read from the string, which is the same length that was pinned, so
                // zeroing covers the whole buffer.
                var length = this.String.Length;

                var pinnedChars = (char*)this._GCHandle.AddrOfPinnedObject().ToPointer();

                for (var i = 0; i < length; i++)
                    pinnedChars[i] = (char)0;

                // The handle is freed only after zeroing, since once unpinned the garbage
                // collector may move the string and leave a copy the wipe never reaches.
                this._GCHandle.Free();
            }
        }

        /// <summary>
        /// Disposes our unmanaged resource that we pinned into memory.
        /// </summary>
        public void Dispose()
        {
            // Dispose does not set SecureString to null, so setting it again after disposing pins
            // a fresh string.
            this.CleanUp();
        }
        #endregion
    }
}
