/*
 * Runs the network diagnostics against a real local HTTP listener. It also round-trips the data
 * protector through machine-scope DPAPI. LocalHttpServer binds either a FreePort for ad-hoc URLs
 * or the fixed RegistrationPort, which DiagnosticsService reads from config. Each server is
 * disposed at the end of its using block, so a later server can bind the same port again.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using ElleLix.Historian.CloudConfigurator.Services;
using ElleLix.Historian.NetworkDiagnostics;
using Historian.DPAPI;
using Xunit;

namespace ElleLix.Historian.CloudConfigurator.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// The port of DataSourceRegistrationUrl in the test project's app.config.
        /// </summary>
        private const int RegistrationPort = 47813;

        [Theory]
        [InlineData(HttpStatusCode.OK)]
        [InlineData(HttpStatusCode.InternalServerError)]
        public void WebAccessSucceedsWhenTheServerAnswers(HttpStatusCode status)
        {
            using (var server = new LocalHttpServer(LocalHttpServer.FreePort(), status))
            {
                // Any HTTP answer counts as reachable, even a 500; only a failure to connect fails
                // the check.
                Assert.True(NetworkDiagnosticService.CheckWebAccessTo(new Uri(server.Url)).Succeeded);
            }
        }

        [Fact]
        public void WebAccessFailsWhenNothingAnswers()
        {
            // A free port with no listener refuses the connection, and the error message must name
            // the host.
            var result = NetworkDiagnosticService.CheckWebAccessTo(new Uri("http://127.0.0.1:" + LocalHttpServer.FreePort() + "/"));

            Assert.False(result.Succeeded);
            Assert.Contains("127.0.0.1", result.ErrorMessage);
        }

        [Fact]
        public void DnsResolvesLocalhostAndNotAnInvalidName()
        {
            Assert.True(NetworkDiagnosticService.CheckDns("localhost").Succeeded);
            // The .invalid top-level domain is reserved and never resolves, and the failure
            // message must echo the name.
            var result = NetworkDiagnosticService.CheckDns("no such host.invalid");
            Assert.False(result.Succeeded);
            Assert.Contains("no such host.invalid", result.ErrorMessage);
        }

        [Fact]
        public void GalletoOnlineIsAccessibleOnlyOnOk()
        {
            // Must use RegistrationPort because this check takes no URL and reads it from config.
            using (new LocalHttpServer(RegistrationPort, HttpStatusCode.OK))
            {
                // Checks in a row each give their connection back, so none waits for a free one.
                for (var check = 0; check < 3; check++)
                {
                    Assert.True(DiagnosticsService.CanAccessGalletoOnline());
                }
            }

            // This binds only because the first server was disposed. Unlike CheckWebAccessTo, a
            // 500 answer makes access false here.
            using (new LocalHttpServer(RegistrationPort, HttpStatusCode.InternalServerError))
            {
                Assert.False(DiagnosticsService.CanAccessGalletoOnline());
            }
        }

        [Fact]
        public void ProtectedDetailsUnprotectToTheSameText()
        {
            const string details = "{\"DataSourceName\":\"Plant\"}";

            var protectedDetails = FingerprintedDataProtector.Protect(details);

            Assert.NotEqual(details, protectedDetails);
            // The output is Base64 of machine-scope DPAPI data with no extra entropy. Decoding it
            // as UTF-8 must give back the original JSON.
            var bytes = ProtectedData.Unprotect(Convert.FromBase64String(protectedDetails), null, DataProtectionScope.LocalMachine);
            Assert.Equal(details, Encoding.UTF8.GetString(bytes));
        }
    }
}
