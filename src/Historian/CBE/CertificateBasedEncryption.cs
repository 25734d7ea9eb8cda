namespace Historian.CBE
{
    using System;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Pkcs;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;

    /// <summary>
    /// Encrypts text for the holder of a certificate.
    /// </summary>
    public static class CertificateBasedEncryption
    {
        /// <summary>
        /// Envelopes the text for the certificate with this thumbprint, taken from the local
        /// machine's personal store, else the current user's.
        /// </summary>
        /// <param name="thumbprint">The certificate's thumbprint.</param>
        /// <param name="text">The text.</param>
        /// <returns>The enveloped text, as Base64.</returns>
        public static string Encrypt(string thumbprint, string text)
        {
            var certificate = FindCertificate(StoreLocation.LocalMachine, thumbprint) ?? FindCertificate(StoreLocation.CurrentUser, thumbprint);
            if (certificate == null)
            {
                throw new CryptographicException("No certificate with thumbprint " + thumbprint + " was found in the personal store.");
            }

            var envelope = new EnvelopedCms(new ContentInfo(Encoding.UTF8.GetBytes(text)));
            envelope.Encrypt(new CmsRecipient(certificate));
            return Convert.ToBase64String(envelope.Encode());
        }

        private static X509Certificate2 FindCertificate(StoreLocation location, string thumbprint)
        {
            var store = new X509Store(StoreName.My, location);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                var found = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                return found.Count > 0 ? found[0] : null;
            }
            finally
            {
                store.Close();
            }
        }
    }
}
