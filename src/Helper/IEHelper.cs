/*
 * Reads Internet Explorer settings from the local machine registry: whether Enhanced Security
 * Configuration is switched on, and which version is installed. Both methods only read keys and
 * fall back to a default result when keys are missing.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;

namespace ElleLix.Historian.CloudConfigurator.Helper
{
    /// <summary>
    /// Provides helper for internet explorer.
    /// </summary>
    class IEHelper
    {
        /// <summary>
        /// Method to check whether the IE Enhanced Security Configuration is enabled on this machine.
        /// </summary>
        /// <returns>true if the ESC config is enabled</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static bool IEEnhancedSecurityEnabled()
        {
            try
            {
                using var adminKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Active Setup\\Installed Components\\{A509B1A7-37EF-4b3f-8CFC-4F3A74704073}");
                using var userKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Active Setup\\Installed Components\\{A509B1A8-37EF-4b3f-8CFC-4F3A74704073}");

                // If either key is absent, the method reports the feature as off instead of
                // failing.
                if (adminKey == null || userKey == null)
                {
                    Trace.Write("Didn't find the registry keys for IE ESC, therefore disabling warning");
                    return false;
                }

                // A missing or non-integer IsInstalled value makes this cast throw, and the catch
                // below turns that into false.
                var adminValue = (int)adminKey.GetValue("IsInstalled");
                var userValue = (int)userKey.GetValue("IsInstalled");
                Trace.Write("Found IE ESC value of Admin:" + adminValue + ", User:" + userValue);
                // The feature counts as enabled if either the admin or the user entry is on; for
                // example, Admin:1 and User:0 gives true.
                return adminValue == 1 || userValue == 1;
            }
            catch (Exception ex)
            {
                Trace.Write("Exception while checking for IE ESC: " + ex);
                return false;
            }
        }

        /// <summary>
        /// Gets Internet Explorer version from registry.
        /// </summary>
        /// <returns>Internet Explorer version.</returns>
        public static string GetInternetExplorerVersion()
        {
            var internetExplorerVersion = string.Empty;
            // Opened with read-only rights; a missing key leaves the result as an empty string.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(
                @"Software\Microsoft\Internet Explorer",
                RegistryKeyPermissionCheck.ReadSubTree,
                System.Security.AccessControl.RegistryRights.ExecuteKey))
            {
                if (key != null)
                {
                    internetExplorerVersion = (string)key.GetValue("svcVersion");
                    if (string.IsNullOrEmpty(internetExplorerVersion))
                    {
                        // Falls back to Version only when svcVersion is absent or empty; if
                        // neither exists, the cast yields null.
                        internetExplorerVersion = (string)key.GetValue("Version");
                    }
                }
            }

            return internetExplorerVersion;
        }
    }
}
