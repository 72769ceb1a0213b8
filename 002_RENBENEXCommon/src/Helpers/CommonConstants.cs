using RENBENEX.Common.Extensions;

namespace RENBENEX.Common.Helpers
{
    public static class CommonConstants
    {
        /// <summary>
        /// Characters ':' and '&amp;' are used to split address match strings.
        /// </summary>
        public static readonly char[] IPAddressMatchStringDelimiters = ":&".ToCharArray();
    }
}
