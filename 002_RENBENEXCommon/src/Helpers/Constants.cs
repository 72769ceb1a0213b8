using RENBENEX.Common.Extensions;

namespace RENBENEX.Common.Helpers
{
    public static class Constants
    {
        /// <summary>
        /// Characters ':' and '&amp;' are used to split address match strings.
        /// </summary>
        public static readonly char[] IPAddressMatchStringDelimiters = ":&".ToCharArray();

        /// <summary>
        /// Separates the password from the Base64 key in a sealed envelope key. '|' is neither a
        /// hex digit nor a Base64 character, so neither piece can contain it.
        /// </summary>
        public const string STRING_DELIMITER = "|";

        /// <summary>
        /// Message of the CryptographicException thrown when an envelope can't be opened.
        /// </summary>
        public const string ERROR_DECRYPT = "The encrypted data could not be decrypted.";
    }
}
