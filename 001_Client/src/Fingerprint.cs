using System;
using System.DirectoryServices.ActiveDirectory;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;


/// <summary>
/// Builds a device identifier from firmware and mainboard data, and finds the machine's domain or
/// workgroup.
/// </summary>
internal static class Fingerprint
{
    /// <summary>
    ///     Gets an identifier unique to this device
    /// </summary>
    internal static string ComputeCompositeHash()
    {
        // Any failure, whether in the WMI reads or in hashing, returns null instead of throwing,
        // so callers must handle null.
        try
        {
            var bios = new BiosInfo();
            var bios2 = new BiosInfo2();
            var board = new BaseboardInfo();

            bios.PopulateFromWmi();
            bios2.PopulateFromWmi();
            board.PopulateFromWmi();

            SHA512Managed sha512 = null;
            try
            {
                sha512 = new SHA512Managed();

                // Each object is hashed separately, so a change in one leaves the other two parts
                // of the result unchanged.
                var biosHash = sha512.ComputeHash(Encoding.UTF8.GetBytes(bios.ToJson(false, false)));
                var bios2Hash = sha512.ComputeHash(Encoding.UTF8.GetBytes(bios2.ToJson(false, false)));
                var boardHash = sha512.ComputeHash(Encoding.UTF8.GetBytes(board.ToJson(false, false)));

                // A SHA-512 digest is 64 bytes, which gives 128 hex characters once the dashes are
                // removed. The joined result is 3 × 128 + 2 = 386 characters.
                var biosString = BitConverter.ToString(biosHash).Replace("-", string.Empty);
                var bios2String = BitConverter.ToString(bios2Hash).Replace("-", string.Empty);
                var boardString = BitConverter.ToString(boardHash).Replace("-", string.Empty);

                // The order is bios, bios2, board; reordering changes the result for the same
                // machine.
                return string.Join(";", biosString, bios2String, boardString);
            }
            finally
            {
                sha512?.Dispose();
            }
        }
        catch
        {
            return null;
        }
    }


    /// <summary>
    ///     Gets an identifier unique to this device
    /// </summary>
    internal static async Task<string> ComputeCompositeHashAsync()
    {
        try
        {
            var bios = new BiosInfo();
            var bios2 = new BiosInfo2();
            var board = new BaseboardInfo();

            // These reads are awaited one after another, not in parallel.
            await bios.PopulateFromWmiAsync();
            await bios2.PopulateFromWmiAsync();
            await board.PopulateFromWmiAsync();

            SHA512Managed sha512 = null;
            try
            {
                sha512 = new SHA512Managed();

                var biosHash = sha512.ComputeHash(Encoding.UTF8.GetBytes(bios.ToJson(false, false)));
                var bios2Hash = sha512.ComputeHash(Encoding.UTF8.GetBytes(bios2.ToJson(false, false)));
                var boardHash = sha512.ComputeHash(Encoding.UTF8.GetBytes(board.ToJson(false, false)));

                var biosString = BitConverter.ToString(biosHash).Replace("-", string.Empty);
                var bios2String = BitConverter.ToString(bios2Hash).Replace("-", string.Empty);
                var boardString = BitConverter.ToString(boardHash).Replace("-", string.Empty);

                return string.Join(";", biosString, bios2String, boardString);
            }
            finally
            {
                sha512?.Dispose();
            }
        }
        catch
        {
            return null;
        }
    }


    /// <summary>
    ///     Determines the location of this machine (Domain)
    /// </summary>
    internal static string GetDomainName()
    {
        try
        {
            // Throws ActiveDirectoryObjectNotFoundException when the machine is not in a domain.
            // Other exceptions from this call are not caught and reach the caller.
            using (var domain = Domain.GetComputerDomain())
            {
                return domain.Name;
            }
        }
        catch (ActiveDirectoryObjectNotFoundException)
        {
            // Machine is not connected to a domain
            try
            {
                // Outside a domain, Win32_ComputerSystem.Domain holds the workgroup name.
                var wmiObj = new ManagementObject($"Win32_ComputerSystem.Name='{Environment.MachineName}'");
                var propVal = wmiObj["Domain"];
                return propVal.ToString();
            }
            catch (Exception)
            {
                // Used when WMI cannot be read or the property is null.
                return "WORKGROUP";
            }
        }
    }
}
