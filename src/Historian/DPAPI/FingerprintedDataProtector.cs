namespace Historian.DPAPI
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Protects text with DPAPI for this machine.
    /// </summary>
    public static class FingerprintedDataProtector
    {
        /// <summary>
        /// Protects the text with the local machine's scope.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The protected text, as Base64.</returns>
        public static string Protect(string text)
        {
            var protectedBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.LocalMachine);
            return Convert.ToBase64String(protectedBytes);
        }
    }
}
