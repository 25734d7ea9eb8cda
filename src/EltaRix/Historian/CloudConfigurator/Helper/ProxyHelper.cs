using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net;

namespace EltaRix.Historian.CloudConfigurator.Helper
{
    public static class ProxyHelper
    {
        /// <summary>
        /// flag indicating if we found a proxy and need a proxy default is false.
        /// </summary>
        public static bool HasProxy { get; set; } = false;

        /// <summary>
        /// Gets or Sets the Proxy URL with port.
        /// </summary>
        public static Uri ProxyUri { get; set; } = new Uri("https://online.cloudhost.example");

        /// <summary>
        /// Gets or Sets the Proxy URL without port.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
        public static string ProxyUriWithoutPort { get; set; }  = "https://online.cloudhost.example";

        /// <summary>
        /// Gets Port.
        /// </summary>
        public static int Port { get; set; } = 0;

        /// <summary>
        /// Initializes static instance of <see cref="ProxyHelper"/>
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        static ProxyHelper()
        {
            // The static constructor runs the proxy check once, on first use of any member here,
            // so the defaults below hold only when no proxy is found.
            HasProxy = GetProxy();
        }

        /// <summary>
        /// Get a proxy
        /// </summary>
        /// <returns>If found a proxy return true else false</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static bool GetProxy()
        {
            var foundProxy = false;
            try
            {
                IWebProxy proxy = WebRequest.GetSystemWebProxy();
                // user may not have a proxy and we want the intial request to the online service to detect any. This will be our flag.
                var uriIn = new Uri("https://online.cloudhost.example");

                // When the system proxy settings do not send the address through a proxy, GetProxy
                // returns the same URI, and the comparison below reads that as no proxy.
                Uri uriOut = proxy.GetProxy(uriIn);

                // if the proxy return a different destination we found the proxy. OTherwise None was found.
                foundProxy = !uriOut.Equals(uriIn);

                if (foundProxy)
                {
                    ProxyUri = uriOut;
                    ProxyUriWithoutPort = uriOut.GetComponents(UriComponents.Scheme | UriComponents.UserInfo | UriComponents.Host | UriComponents.Path | UriComponents.Query | UriComponents.Fragment, UriFormat.UriEscaped);
                    Port =  uriOut.Port;
                }
            }
            catch (Exception e)
            {
                // On any failure the defaults stay in place and HasProxy ends up false.
                Trace.Write("Exception while checking for Web Proxy: " + e);
            }

            return foundProxy;
        }
    }
}
