namespace ElleLix.Historian.NetworkDiagnostics
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;

    /// <summary>
    /// Checks, from local to remote, what a connection to a web address needs.
    /// </summary>
    public static class NetworkDiagnosticService
    {
        /// <summary>
        /// How long a web check waits for an answer, in milliseconds.
        /// </summary>
        private const int WebTimeout = 15000;

        private static readonly NetworkDiagnosticResult Success = new NetworkDiagnosticResult(true, string.Empty);

        /// <summary>
        /// Sends a GET to the address; any answer of the server, whatever its status, succeeds.
        /// </summary>
        /// <param name="uri">The address.</param>
        /// <returns>The result.</returns>
        public static NetworkDiagnosticResult CheckWebAccessTo(Uri uri)
        {
            try
            {
                var request = WebRequest.Create(uri);
                request.Method = "GET";
                request.Timeout = WebTimeout;
                using (request.GetResponse())
                {
                    return Success;
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    ex.Response.Dispose();
                    return Success;
                }

                return new NetworkDiagnosticResult(false, "No answer from " + uri + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Looks for an active network adapter other than loopback and tunnel.
        /// </summary>
        /// <returns>The result.</returns>
        public static NetworkDiagnosticResult CheckNetworkAdapter()
        {
            return ActiveAdapters().Any()
                ? Success
                : new NetworkDiagnosticResult(false, "No active network adapter was found on this machine.");
        }

        /// <summary>
        /// Asks the system whether a network is available.
        /// </summary>
        /// <returns>The result.</returns>
        public static NetworkDiagnosticResult CheckNetworkConnectivity()
        {
            return NetworkInterface.GetIsNetworkAvailable()
                ? Success
                : new NetworkDiagnosticResult(false, "No network connection is available on this machine.");
        }

        /// <summary>
        /// Looks for a default gateway configured on an active adapter; nothing is sent to it.
        /// </summary>
        /// <returns>The result.</returns>
        public static NetworkDiagnosticResult CheckGateway()
        {
            return string.IsNullOrEmpty(GetGatewayIPAddress())
                ? new NetworkDiagnosticResult(false, "No default gateway is configured on an active network adapter.")
                : Success;
        }

        /// <summary>
        /// Resolves the host name.
        /// </summary>
        /// <param name="host">The host name.</param>
        /// <returns>The result.</returns>
        public static NetworkDiagnosticResult CheckDns(string host)
        {
            try
            {
                if (Dns.GetHostAddresses(host).Length > 0)
                {
                    return Success;
                }
            }
            catch (SocketException)
            {
            }
            catch (ArgumentException)
            {
            }

            return new NetworkDiagnosticResult(false, "The name " + host + " could not be resolved by DNS.");
        }

        public static string GetFullyQualifiedDomainName()
        {
            var properties = IPGlobalProperties.GetIPGlobalProperties();
            return string.IsNullOrEmpty(properties.DomainName)
                ? properties.HostName
                : properties.HostName + "." + properties.DomainName;
        }

        public static string GetLocalIPAddress()
        {
            var address = ActiveAdapters()
                .SelectMany(adapter => adapter.GetIPProperties().UnicastAddresses)
                .Select(unicast => unicast.Address)
                .FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
            return address?.ToString() ?? string.Empty;
        }

        public static string GetGatewayIPAddress()
        {
            var address = ActiveAdapters()
                .SelectMany(adapter => adapter.GetIPProperties().GatewayAddresses)
                .Select(gateway => gateway.Address)
                .FirstOrDefault(ip => ip != null && !ip.Equals(IPAddress.Any) && !ip.Equals(IPAddress.IPv6Any));
            return address?.ToString() ?? string.Empty;
        }

        private static System.Collections.Generic.IEnumerable<NetworkInterface> ActiveAdapters()
        {
            return NetworkInterface.GetAllNetworkInterfaces().Where(adapter =>
                adapter.OperationalStatus == OperationalStatus.Up
                && adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback
                && adapter.NetworkInterfaceType != NetworkInterfaceType.Tunnel);
        }
    }
}
