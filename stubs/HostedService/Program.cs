// Stand-in for the hosted service, which cannot be had here: it serves the region settings and
// plain sign-in, data source registration and success pages on a loopback port, answering from
// each request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace ElleLix.Historian.HostedService
{
    /// <summary>
    /// Runs as `HostedService.exe port`.
    /// </summary>
    public static class Program
    {
        private static readonly string[] RegistrationPaths = { "/DataSource", "/solution/CreateSolutionAndDataSource" };

        public static int Main(string[] args)
        {
            if (args.Length != 1 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("Usage: HostedService.exe port");
                return 1;
            }

            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://localhost:" + port + "/");
                listener.Start();
                Console.WriteLine("Hosted service stand-in on http://localhost:" + port + "/");
                while (true)
                {
                    var context = listener.GetContext();
                    try
                    {
                        Answer(context.Request, context.Response);
                    }
                    catch (ObjectDisposedException)
                    {
                        // The listener has already answered this request itself.
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine(ex);
                        context.Response.StatusCode = 500;
                    }
                    finally
                    {
                        context.Response.Close();
                    }
                }
            }
        }

        private static void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            var root = request.Url.GetLeftPart(UriPartial.Authority);
            var path = request.Url.AbsolutePath.TrimEnd('/');
            Console.WriteLine(request.HttpMethod + " " + request.Url);

            if (request.HttpMethod == "GET" && path.Equals("/api/Settings/Regions", StringComparison.OrdinalIgnoreCase))
            {
                var regions = new[] { "Production", "Development", "Quality Assurance", "Integration" }.Select(type => new Dictionary<string, object>
                {
                    ["Location"] = "Local",
                    ["Type"] = type,
                    ["DataSourceUrl"] = root + "/DataSource",
                    ["BaseUrl"] = root,
                    ["HelpUrl"] = root + "/Help/",
                    ["EssentialEnabled"] = true,
                    ["AlarmsEnabled"] = true
                });
                Write(response, "application/json", JsonConvert.SerializeObject(new { Regions = regions }));
                return;
            }

            foreach (var registrationPath in RegistrationPaths)
            {
                if (path.Equals(registrationPath, StringComparison.OrdinalIgnoreCase))
                {
                    if (request.HttpMethod == "POST")
                    {
                        Post(request, response, root, registrationPath);
                    }
                    else
                    {
                        SignInForm(response, registrationPath, request.Headers["X-SubscriptionType"], string.Empty);
                    }

                    return;
                }

                if (request.HttpMethod == "GET"
                    && (path.Equals(registrationPath + "/Success", StringComparison.OrdinalIgnoreCase)
                        || path.Equals(registrationPath + "/SuccessMode", StringComparison.OrdinalIgnoreCase)))
                {
                    Write(response, "text/html", Page(
                        "Registration done",
                        "<p>This system is registered.</p><p><a href=\"http://openregisterfile\">Open the registration file's folder</a></p>"));
                    return;
                }
            }

            response.StatusCode = 404;
            Write(response, "text/plain", "Not found");
        }

        /// <summary>
        /// The sign-in form; it carries the subscription type the configurator sent as a header,
        /// since the form's post does not repeat that header.
        /// </summary>
        private static void SignInForm(HttpListenerResponse response, string action, string subscriptionType, string note)
        {
            Write(response, "text/html", Page(
                "Sign in",
                note
                + "<form method=\"post\" action=\"" + action + "\">"
                + Hidden("name", "SubscriptionType", subscriptionType)
                + "<label>Account name <input type=\"text\" name=\"Account\" /></label> "
                + "<input type=\"submit\" value=\"Sign in\" />"
                + "</form>"));
        }

        /// <summary>
        /// The page after sign-in: it tells the account's subscription type and asks for the data
        /// source name, carrying the type and the account on. It holds no registration details.
        /// </summary>
        private static void DataSourceForm(HttpListenerResponse response, string action, string subscriptionType, string account, string note)
        {
            Write(response, "text/html", Page(
                "Signed in",
                Hidden("id", "SubscriptionType", subscriptionType)
                + "<p>Signed in as " + HttpUtility.HtmlEncode(account) + ".</p>"
                + note
                + "<form method=\"post\" action=\"" + action + "\">"
                + Hidden("name", "SubscriptionType", subscriptionType)
                + Hidden("name", "Account", account)
                + "<label>Data source name <input type=\"text\" name=\"DataSourceName\" /></label> "
                + "<input type=\"submit\" value=\"Register\" />"
                + "</form>"));
        }

        /// <summary>
        /// Answers the sign-in form's post with the signed-in page, and the data source form's post
        /// with the registered page.
        /// </summary>
        private static void Post(HttpListenerRequest request, HttpListenerResponse response, string root, string action)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                body = reader.ReadToEnd();
            }

            var form = HttpUtility.ParseQueryString(body);
            var subscriptionType = form["SubscriptionType"];
            var account = form["Account"];
            if (string.IsNullOrWhiteSpace(account))
            {
                SignInForm(response, action, subscriptionType, "<p>An account name is needed.</p>");
                return;
            }

            var dataSourceName = form["DataSourceName"];
            if (dataSourceName == null)
            {
                DataSourceForm(response, action, subscriptionType, account, string.Empty);
                return;
            }

            if (string.IsNullOrWhiteSpace(dataSourceName))
            {
                DataSourceForm(response, action, subscriptionType, account, "<p>A data source name is needed.</p>");
                return;
            }

            var details = new Dictionary<string, string>
            {
                ["DataSourceName"] = dataSourceName,
                ["DataSourceId"] = Guid.NewGuid().ToString(),
                ["EndPoint"] = root
            };

            Write(response, "text/html", Page(
                "Registered",
                Hidden("id", "SubscriptionType", subscriptionType)
                + Hidden("id", "SolutionAlias", dataSourceName)
                + "<p>Registering " + HttpUtility.HtmlEncode(dataSourceName) + "...</p>"
                + "<div id=\"registrationDetails\" style=\"display:none\">" + HttpUtility.HtmlEncode(JsonConvert.SerializeObject(details)) + "</div>"));
        }

        /// <summary>
        /// A hidden input: the configurator reads one by its id, and a form posts one by its name.
        /// </summary>
        private static string Hidden(string attribute, string key, string value)
        {
            return "<input type=\"hidden\" " + attribute + "=\"" + key + "\" value=\"" + HttpUtility.HtmlAttributeEncode(value ?? string.Empty) + "\" />";
        }

        private static string Page(string title, string body)
        {
            return "<!DOCTYPE html><html><head><title>" + title + "</title></head><body><h1>" + title + "</h1>" + body + "</body></html>";
        }

        private static void Write(HttpListenerResponse response, string contentType, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            response.ContentType = contentType + "; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
