/*
 * Finishes registration after the embedded browser has loaded a page. It reads the subscription
 * type and the registration details JSON from page elements, adds subscription fields, and
 * encrypts the result. The encrypted text is then either written to a file or passed to a
 * publisher process on its command line. The resulting exit code decides whether the mediator is
 * asked for the success screen or for an error page, which may offer a Retry that reruns the
 * import. State is shared through App.Mode, App.SubscriptionType and
 * Application.Current.Properties, which must already hold keys such as RegistrationFile and
 * ImportFilePath.
 */
namespace ElleLix.Historian.CloudConfigurator.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Security.Principal;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Input;
    using ElleLix.Diagnostics;
    using ElleLix.Historian.CloudConfigurator.Commands;
    using ElleLix.Historian.CloudConfigurator.Models;
    using ElleLix.Historian.CloudConfigurator.Services;
    using global::Newtonsoft.Json;
    using global::Newtonsoft.Json.Linq;
    using global::Historian.CBE;
    using global::Historian.DPAPI;
    using Application = System.Windows.Application;

    /// <summary>
    /// Starts with a progress message; DocumentCompleted hides it and shows the browser.
    /// </summary>
    public class RegistrationScreenControlViewModel : ProgressControlViewModel, IPageViewModel
    {
        /// <summary>
        /// Each command is created on first use and cached, so a binding always gets the same
        /// instance.
        /// </summary>
        private ICommand _goToNext;
        private ICommand _goToModeSelection;
        /// <summary>
        /// Backing field for IsBrowserVisible, set to true on every DocumentCompleted.
        /// </summary>
        private bool isBrowserVisible;

        public RegistrationScreenControlViewModel()
        {
            // The progress message shows while the first page loads.
            this.Show("Connecting to MELNOVO Insight...");
        }

        /// <summary>
        /// Raised only by ShowRegistrationPage, with null event args.
        /// </summary>
        public event EventHandler ShowRegistrationPageRequested;

        public ICommand OnSuccess
        {
            get
            {
                // Executing this command asks the mediator for the success screen with an empty
                // payload. CompleteImport runs it when the exit code is 0.
                return _goToNext ??= new RelayCommand(x => Mediator.Notify(ViewModelNavigate.GoToRegistrationSuccessScreenSelection, string.Empty));
            }
        }

        public ICommand NavigateToModeSelection
        {
            get
            {
                // HandleRegisterInEsssentialMode uses this command as its Retry action, which
                // sends the user back to mode selection.
                return _goToModeSelection ??= new RelayCommand(x => Mediator.Notify(ViewModelNavigate.GoToModeSelection, string.Empty));
            }
        }

        public bool IsBrowserVisible
        {
            get
            {
                return this.isBrowserVisible;
            }
            set
            {
                // PropertyChanged is raised on every set, even when the value is unchanged.
                this.isBrowserVisible = value;
                this.OnPropertyChanged(nameof(this.IsBrowserVisible));
            }
        }

        /// <summary>
        /// Returns the pair (exit code, text). The exit code starts at -1 and stays -1 if any step
        /// throws. It is 0 after a file is written, or else the publisher process's exit code. The
        /// text is the log summary of the details or, after an exception, the formatted error
        /// message, which HandleImportError may show to the user.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Don't want any error types to flow back to the user.")]
        public static Tuple<int, string> PassRegistrationDetailsToPublisher(string registrationDetails)
        {
            int registrationExitCode = -1;
            string registrationDetailToLog = string.Empty;
            try
            {
                //UpdateRegistrationDetails method adds the SubscriptionType and EnableEvent field in the registrationDetails. 
                UpdateRegistrationDetails(ref registrationDetails);
                // The summary is built from the updated plain JSON before encryption. Invalid JSON
                // makes it throw, which leaves the exit code at -1.
                registrationDetailToLog = ExtractRegistrationDetails(registrationDetails);

                var thumbprint = ConfigurationManager.AppSettings["PublisherThumbprint"];

                // With no thumbprint configured, the details are protected with
                // FingerprintedDataProtector; otherwise they are encrypted with the certificate
                // the thumbprint names. ExtractRegistrationDetails logs the same choice as DPAPI
                // or CBE.
                string encryptedRegistrationDetails = string.IsNullOrWhiteSpace(thumbprint) ?
                    FingerprintedDataProtector.Protect(registrationDetails) : CertificateBasedEncryption.Encrypt(thumbprint, registrationDetails);

                var proxyAddress = (string)Application.Current.Properties["ProxyAddress"];
                if (!string.IsNullOrEmpty(proxyAddress))
                {
                    // The proxy is appended in plain text after the encrypted data as
                    // ;ProxyServer="<proxy>", so it is not encrypted.
                    encryptedRegistrationDetails += string.Format(CultureInfo.InvariantCulture, ";ProxyServer=\"" + proxyAddress + "\"");
                }

                string publisherProcess = ConfigurationManager.AppSettings["PublisherProcess"];

                // Register mode, or no configured publisher process, writes the encrypted text to
                // the registration file instead of starting a process, and counts as success.
                if (string.IsNullOrWhiteSpace(publisherProcess) || App.Mode == PublisherType.RegisterMode)
                {
                    string registrationFile = WriteRegistrationFile(encryptedRegistrationDetails);
                    
                    Logger.LogTrace(string.Format(CultureInfo.InvariantCulture, 
                        Properties.Resources.PassRegistrationDetailsToPublisherWroteRegistrationDetails, registrationDetailToLog, registrationFile));
                    registrationExitCode = 0;
                }
                else
                {
                    string importFilePath = string.Empty;
                    string filePath = (string)Application.Current.Properties["ImportFilePath"];
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        // The -f option is added only when an import file path was given;
                        // otherwise the placeholder stays empty.
                        importFilePath = string.Format(CultureInfo.InvariantCulture, "-f \"{0}\"", filePath);
                    }

                    // Example: with import path p and encrypted text E, the arguments are -q -f
                    // "p" -d E. Without a path they become -q  -d E, with a double space.
                    var arguments = string.Format(
                        CultureInfo.InvariantCulture, "-q {0} -d {1}", importFilePath, encryptedRegistrationDetails);

                    // In case of InTouch add alarms and events Asset and inTouch application path
                    if (App.Mode == PublisherType.InTouch || App.Mode == PublisherType.InTouchMode || App.Mode == PublisherType.System)
                    {
                        // In these three modes, a non-empty application path is added, quoted,
                        // after -P.
                        if (Application.Current.Properties["InTouchAppPath"] != null && !string.IsNullOrEmpty(Application.Current.Properties["InTouchAppPath"].ToString()))
                        {
                            arguments += string.Format(CultureInfo.CurrentCulture, " -P \"{0}\"", (string)Application.Current.Properties["InTouchAppPath"]);
                        }

                        // A missing IncludeAlarmsAndEvents entry counts as false; when it is true,
                        // the -a argument names the alarms and events asset.
                        if ((Application.Current.Properties["IncludeAlarmsAndEvents"] != null) ? (bool)Application.Current.Properties["IncludeAlarmsAndEvents"] : false)
                        {
                            arguments += " -a \\InTouch!$System";
                        }
                    }

                    using Process importer = Process.Start(new ProcessStartInfo(publisherProcess)
                    {
                        UseShellExecute = false,
                        Arguments = arguments,
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true,
                    });

                    // Process.Start can return null. This turns that case into an exception, so
                    // the catch reports it and the exit code stays -1.
                    if (importer == null)
                    {
                        throw new Exception(string.Format(CultureInfo.InvariantCulture, "Unable to start {0} {1}", publisherProcess, arguments));
                    }

                    // Blocks the calling thread until the importer ends; its exit code becomes the
                    // result. Its input is closed and its output read first, so it can neither wait
                    // for input nor block on a full output pipe.
                    importer.StandardInput.Close();
                    importer.StandardOutput.ReadToEnd();
                    importer.WaitForExit();
                    registrationExitCode = importer.ExitCode;
                    Logger.LogTrace(string.Format(CultureInfo.InvariantCulture, 
                        Properties.Resources.PassRegistrationDetailsToPublisherExecutedTheImporter, registrationDetailToLog, publisherProcess, registrationExitCode));
                }
            }
            catch (Exception e)
            {
                // The error text replaces the log summary and is returned as Item2, where
                // HandleImportError may show it as the error message.
                registrationDetailToLog = string.Format(
                    CultureInfo.InvariantCulture, 
                    Properties.Resources.ExceptionDuringPassRegistrationDetailsToPublisher, 
                    e.Message, 
                    registrationDetailToLog);

                Logger.LogError(registrationDetailToLog);
            }

            return Tuple.Create(registrationExitCode, registrationDetailToLog);
        }


        /// <summary>
        /// The steps run in this order: hide the progress message, handle the subscription type
        /// (which may navigate or show an error), log the alias, show the browser, and then import.
        /// The import runs only when the page carries registration details, so pages without them
        /// just stay visible.
        /// </summary>
        public void DocumentCompleted(HtmlDocument htmlDocument)
        {
            this.Hide();

            this.LoginCompleted(htmlDocument);

            LogSolutionAlias(htmlDocument);

            this.IsBrowserVisible = true;

            var scrapedRegistrationDetails = ScrapeRegistrationDetails(htmlDocument);

            // If the registration details are not empty then the import can be completed.
            if (!string.IsNullOrEmpty(scrapedRegistrationDetails))
            {
                this.CompleteImport(scrapedRegistrationDetails);
            }
        }

        /// <summary>
        /// Extracts the registration details.
        /// </summary>
        /// <param name="registrationDetails">The registration details in json format.</param>
        /// <returns>The extracted registration details.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal static string ExtractRegistrationDetails(string registrationDetails)
        {
            // The JSON is parsed as dynamic so DataSourceName, DataSourceId and EndPoint can be
            // read by name; a missing field puts null into the log text.
            dynamic registrationDetailObject = JObject.Parse(registrationDetails);
            string proxyAddress = string.Empty;
            if (Application.Current.Properties.Contains("ProxyAddress"))
            {
                proxyAddress = Application.Current.Properties["ProxyAddress"] as string;
            }

            string thumbprint = string.Empty;
            try
            {
                // The empty catches here and below let the log summary fall back to empty values
                // instead of failing the registration.
                thumbprint = ConfigurationManager.AppSettings["PublisherThumbprint"];
            }
            catch (Exception)
            {
            }

            string registrationRegion = string.Empty;
            try
            {
                // The as cast gives null when the stored value is not a string.
                registrationRegion = Application.Current.Properties["RegionAndType"] as string;
            }
            catch (Exception)
            {
            }

            // Format arguments 0 to 6 are: the Windows user, the data source name, the data source
            // id, the region, the endpoint, DPAPI or CBE (DPAPI when no thumbprint is set), and
            // the proxy.
            return string.Format(
            Properties.Resources.RegistrationDeatilsToLog,
            WindowsIdentity.GetCurrent().Name,
            registrationDetailObject.DataSourceName,
            registrationDetailObject.DataSourceId,
            registrationRegion,
            registrationDetailObject.EndPoint,
            string.IsNullOrEmpty(thumbprint) ? "DPAPI" : "CBE",
            proxyAddress
            );
        }

        /// <summary>
        /// Writes the registration file.
        /// </summary>
        /// <param name="encryptedMessage">The encrypted message.</param>
        /// <returns>The Path of the File being written</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Reviewed")]
        internal static string WriteRegistrationFile(string encryptedMessage)
        {
            string filePath = string.Empty;
            // Without a running Application, nothing is written and an empty path is returned.
            if (Application.Current != null)
            {
                // Precondition: the RegistrationFile property must be set, because ToString on a
                // missing entry throws and the exception reaches the caller's catch.
                filePath = Application.Current.Properties["RegistrationFile"].ToString();
                try
                {
                    // Any earlier file is deleted first. A failed delete is ignored, since
                    // WriteAllText overwrites an existing file anyway.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
                catch (Exception)
                {
                }

                File.WriteAllText(filePath, encryptedMessage);
            }

            return filePath;
        }

        /// <summary>
        /// Scrape Registration Details from HTML Document
        /// </summary>
        /// <param name="registrationPage"> The html document from browser rendering page. </param>
        /// <returns> The registration details. </returns>
        internal static string ScrapeRegistrationDetails(HtmlDocument registrationPage)
        {
            if (registrationPage != null)
            {
                // The element's InnerText is the registration JSON that
                // PassRegistrationDetailsToPublisher expects. An empty result makes
                // DocumentCompleted skip the import for this page.
                HtmlElement registrationDetailsElement = registrationPage.GetElementById("registrationDetails");
                if (registrationDetailsElement != null)
                {
                    return registrationDetailsElement.InnerText;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Logs the  registered solution alias from the registration page element 
        /// with ID "SolutionAlias" via <see cref="Logger"/>.
        /// </summary>
        /// <param name="registrationPage"> The HTML Document.</param>
        internal static void LogSolutionAlias(HtmlDocument registrationPage)
        {
            if (registrationPage == null)
            {
                return;
            }

            HtmlElement registrationDetailsElement = registrationPage.GetElementById(
               "SolutionAlias");

            if (registrationDetailsElement == null)
            {
                return;
            }

            // The alias is read from the element's value attribute and is logged only when it is
            // non-empty.
            string registeredSolution = registrationDetailsElement.GetAttribute("value");

            if (!string.IsNullOrEmpty(registeredSolution))
            {
                Logger.LogInfo("Registered solution key: " + registeredSolution);
            }
        }

        /// <summary>
        /// Scrape Subscription Type from HTML Document
        /// </summary>
        /// <param name="registrationPage"> The html document from browser rendering page. </param>
        /// <returns> The subscription type. </returns>
        internal static string ScrapeSubscriptionType(HtmlDocument registrationPage)
        {
            if (registrationPage != null)
            {
                HtmlElement subscriptionTypeElement = registrationPage.GetElementById("SubscriptionType");
                if (subscriptionTypeElement != null)
                {
                    // An absent value attribute yields an empty string, which makes LoginCompleted
                    // wait for a later page.
                    return subscriptionTypeElement.GetAttribute("value");
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Closes the application.
        /// </summary>
        /// <param name="registrationExitCode">The registration exit code.</param>
        internal static void CloseApplication(int registrationExitCode)
        {
            // The registration functionality was executed so the application should exit
            if ((Application.Current != null) && Application.Current.Properties.Contains("ForceClose"))
            {
                // Exits the whole process with the registration exit code, but only when
                // ForceClose is set. In that case CompleteImport never reaches the success or
                // error screen.
                Environment.Exit(registrationExitCode);
            }
        }

        /// <summary>
        /// Completes the import.
        /// </summary>
        /// <param name="registrationDetails">The registration details.</param>
        internal void CompleteImport(string registrationDetails)
        {
            var publisherOpDetails = PassRegistrationDetailsToPublisher(registrationDetails);

            CloseApplication(publisherOpDetails.Item1);

            // Only 0 is success. Every other code, including -1 from an exception, goes to the
            // error page.
            switch (publisherOpDetails.Item1)
            {
                case 0:
                    this.OnSuccess.Execute(null);
                    break;
                default:
                    this.HandleImportError(registrationDetails, publisherOpDetails);
                    break;
            }
        }

        /// <summary>
        /// Invokes the request to show the registration page.
        /// </summary>
        internal void ShowRegistrationPage()
        {
            // At least one handler must be attached before this call, because the event is invoked
            // without a null check.
            this.ShowRegistrationPageRequested.Invoke(this, null);
        }

        /// <summary>
        /// Shows the error page and invokes the retry action passed by caller in case of exception during import.
        /// </summary>
        /// <param name="registrationDetails">
        /// The registration details.
        /// </param>
        /// <param name="publisherOpDetails">
        /// The publisher operation details.
        /// </param>
        private void HandleImportError(string registrationDetails, Tuple<int, string> publisherOpDetails)
        {
            // The plug-in is asked to describe the exit code first; null means no plug-in is
            // loaded.
            PublisherError viewModelDetail = PrerequisiteService.GetPublisherEror(publisherOpDetails.Item1);

            if (viewModelDetail == null)
            {
                // Without a plug-in, a generic internal error is shown with no Retry action.
                viewModelDetail = new PublisherError
                {
                    ErrorTitle = Resource.ApplicationRegistrationErrorTitle,
                    ErrorMessage = Resource.InternalClientError,
                    ErrorActions = null
                };
            }
            else
            {
                // An exit code of -1 comes from an exception in
                // PassRegistrationDetailsToPublisher, so its formatted message replaces the
                // plug-in's text.
                if (publisherOpDetails.Item1 == -1 && !string.IsNullOrEmpty(publisherOpDetails.Item2))
                {
                    viewModelDetail.ErrorMessage = publisherOpDetails.Item2;
                }

                // Retry reruns CompleteImport with the same plain details, so the whole update,
                // encrypt and send path repeats.
                viewModelDetail.ErrorActions = new List<KeyValuePair<string, ICommand>>
                 { new KeyValuePair<string, ICommand>(
                     "Retry",
                     new DelegateCommand<object>(o => { this.CompleteImport(registrationDetails); }))
                 };
            }

            Mediator.Notify(ViewModelNavigate.ShowPublisherError, viewModelDetail);
        }

        /// <summary>
        /// Will be triggered when the login redirects to After Login URL
        /// </summary>
        /// <param name="htmlDocument"> The html document from browser rendering page. </param>
        private void LoginCompleted(HtmlDocument htmlDocument)
        {
            // Only while the subscription type is Unknown does a page load set the type and
            // navigate. Once it is known, later loads only re-check the case of register mode with
            // a Basic subscription.
            if (App.SubscriptionType == SubscriptionType.Unknown)
            {
                string scrapeSubscriptionType = ScrapeSubscriptionType(htmlDocument);

                                                // Load all the subscription type only when App.SubscriptionType is Unknown
                if (string.IsNullOrEmpty(scrapeSubscriptionType))
                {
                    // This page has no subscription element, so nothing changes and a later page
                    // load tries again.
                    return;
                }

                // If the scraped value matches none of the known types, SubscriptionType stays
                // Unknown and the checks below fall through to the registration screen.
                this.InitializeSubscriptionType(scrapeSubscriptionType);

                // A Basic subscription can't be registered in register mode, so an error page is
                // shown instead.
                if (App.Mode == PublisherType.RegisterMode && App.SubscriptionType == SubscriptionType.Basic)
                {
                    this.HandleRegisterInEsssentialMode();
                    return;
                }

                // These three modes need an application path before registering, so they go to the
                // application selection screen.
                if (App.Mode == PublisherType.InTouch || App.Mode == PublisherType.InTouchMode || App.Mode == PublisherType.System)
                {
                    Mediator.Notify(ViewModelNavigate.GoToInTouchAppSelection, string.Empty);
                    return;
                }

                Mediator.Notify(ViewModelNavigate.GoToRegistrationScreenSelection, string.Empty);
            }
            else if (App.Mode == PublisherType.RegisterMode && App.SubscriptionType == SubscriptionType.Basic)
            {
                // If publisher mode is registered and subscription type is basic then throw an error.
                this.HandleRegisterInEsssentialMode();
            }
        }

        private void HandleRegisterInEsssentialMode()
        {
            // Unlike import errors, Retry here returns the user to mode selection.
            var viewmodeldetail = new PublisherError
            {
                ErrorTitle = Resource.ApplicationRegistrationErrorTitle,
                ErrorMessage = Properties.Resources.CannotRegisterEssential,
                ErrorActions = new List<KeyValuePair<string, ICommand>>
                { new KeyValuePair<string, ICommand>(
                    "Retry",
                    this.NavigateToModeSelection) }
            };

            Mediator.Notify(ViewModelNavigate.ShowPublisherError, viewmodeldetail);
        }

        private void InitializeSubscriptionType(string subscriptionType)
        {
            // The match ignores case. Any other value leaves the type unchanged, e.g. "Enterprise"
            // keeps Unknown.
            switch (subscriptionType.ToLower())
            {
                case "basic":
                    App.SubscriptionType = SubscriptionType.Basic;
                    break;
                case "trial":
                    App.SubscriptionType = SubscriptionType.Trial;
                    break;
                case "paid":
                    App.SubscriptionType = SubscriptionType.Paid;
                    break;
            }

            Logger.LogTrace(string.Format("Subscription Type: {0}", App.SubscriptionType));
        }

        private static void UpdateRegistrationDetails(ref string registrationDetails)
        {
            // The JSON must be a flat object with string values. Existing SubscriptionType or
            // EnableEvent keys are overwritten. Example: {"A":"x"} with a Trial subscription
            // becomes {"A":"x","SubscriptionType":"Trial","EnableEvent":"true"}.
            var registrationDetailsObj = JsonConvert.DeserializeObject<Dictionary<string, string>>(registrationDetails);
            registrationDetailsObj["SubscriptionType"] = App.SubscriptionType.ToString();
            registrationDetailsObj["EnableEvent"] = App.SubscriptionType == SubscriptionType.Basic ? "false" : "true";
            registrationDetails = JsonConvert.SerializeObject(registrationDetailsObj);

            // Register mode keeps only the two added fields.
            if (App.Mode == PublisherType.RegisterMode)
            {
                return;
            }

            // Publish statistics publisher id on server only when command line option -f(importFilePath) is not passed.
            if (!string.IsNullOrWhiteSpace((string)Application.Current.Properties["ImportFilePath"]))
            {
                return;
            }

            var statisticsAssembly = ConfigurationManager.AppSettings["StatisticsAssembly"];
            // A missing setting is sent as an empty string, so the key is present whenever this
            // point is reached.
            if (statisticsAssembly == null)
            {
                statisticsAssembly = string.Empty;
            }

            registrationDetailsObj["StatisticsAssembly"] = statisticsAssembly;
            // The JSON is serialized again, so the caller's string now also holds
            // StatisticsAssembly.
            registrationDetails = JsonConvert.SerializeObject(registrationDetailsObj);
        }
    }
}
