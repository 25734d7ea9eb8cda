// Stand-in for the publisher program, which is another program of the product: it reads the
// options the configurator passes, prints them and answers with an exit code.
using System;

namespace ElleLix.Historian.InTouchTagImport
{
    /// <summary>
    /// Runs as `-q [-f "file"] -d details[;ProxyServer="..."] [-P "folder"] [-a asset]`.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The exit code when -d carries no registration details.
        /// </summary>
        public const int MissingRegistrationDetails = 2;

        public static int Main(string[] args)
        {
            string importFile = null, details = null, applicationFolder = null, asset = null;
            for (var i = 0; i < args.Length; i++)
            {
                var value = i + 1 < args.Length && !args[i + 1].StartsWith("-", StringComparison.Ordinal) ? args[i + 1] : null;
                switch (args[i])
                {
                    case "-f":
                        importFile = value;
                        break;
                    case "-d":
                        details = value;
                        break;
                    case "-P":
                        applicationFolder = value;
                        break;
                    case "-a":
                        asset = value;
                        break;
                    default:
                        continue;
                }

                if (value != null)
                {
                    i++;
                }
            }

            var proxy = string.Empty;
            var proxyStart = details?.IndexOf(";ProxyServer=", StringComparison.Ordinal) ?? -1;
            if (proxyStart >= 0)
            {
                proxy = details.Substring(proxyStart + ";ProxyServer=".Length).Trim('"');
                details = details.Substring(0, proxyStart);
            }

            Console.WriteLine("Import file: " + importFile);
            Console.WriteLine("Registration details: " + details);
            Console.WriteLine("Proxy server: " + proxy);
            Console.WriteLine("InTouch application folder: " + applicationFolder);
            Console.WriteLine("Alarms and events asset: " + asset);

            return string.IsNullOrEmpty(details) ? MissingRegistrationDetails : 0;
        }
    }
}
