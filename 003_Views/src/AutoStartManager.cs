using System;
using System.Linq;
using Microsoft.Win32;
using System.Reflection;
using FilePort.Core.Helpers;

static class AutoStartManager
{
    /// <summary>
    /// Enables or disables running the application on startup.
    /// </summary>
    /// <param name="enable"><c>true</c> to enable, <c>false</c> to disable</param>
    /// <returns><c>true</c> if all went well, else <c>false</c>.</returns>
    public static bool SetAutoStart(bool enable)
    {
        try
        {
            // CreateSubKey opens the per-user Run key, creating it if absent, so no admin rights
            // are needed.
            using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(
                "Software\\Microsoft\\Windows\\CurrentVersion\\Run"))
            {
                if (enable)
                {
                    registryKey.SetValue("FilePort", Assembly.GetExecutingAssembly().Location);
                }
                else
                {
                    // Checking first avoids the exception DeleteValue throws when the value does
                    // not exist.
                    if (registryKey.GetValueNames().Contains("FilePort")) 
                    { 
                        registryKey.DeleteValue("FilePort"); 
                    }
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            // Any registry failure is reported and turned into a false result instead of
            // propagating.
            ErrorHandler.HandleException(ex, true, false);
            return false;
        }
    }
}
