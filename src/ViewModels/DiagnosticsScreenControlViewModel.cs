/*
 * Runs a web reachability check against App.DiagnosticsUrlValidation on a BackgroundWorker while a
 * progress message is shown. On success it notifies the mediator with App.DiagnosticsNextScreen.
 * On failure DiagnoseConnectivityIssue runs ordered checks: adapter, connectivity, gateway, DNS,
 * then two web probes. The first step that explains the failure supplies the message for an error
 * page whose Retry action is the OnConnectivityCheck command, so retrying calls Execute again.
 * Both App fields must be set before Execute runs. An exception thrown during the check also ends
 * on that error page.
 */
namespace ElleLix.Historian.CloudConfigurator.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Threading;
    using System.Windows.Input;

    using ElleLix.Historian.CloudConfigurator.Commands;
    using ElleLix.Historian.CloudConfigurator.Models;
    using ElleLix.Historian.CloudConfigurator.Properties;
    using ElleLix.Historian.NetworkDiagnostics;

    /// <summary>
    /// Diagnostics View Model.
    /// </summary>
    public class DiagnosticsScreenControlViewModel : ProgressControlViewModel, IPageViewModel
    {
        #region Declarations

        /// <summary>
        /// The on click continue.
        /// </summary>
        private ICommand _goToNext;

        /// <summary>
        /// The on connectivity check.
        /// </summary>
        private ICommand _connectivityCheck;
        #endregion

        #region Commands

        /// <summary>
        /// Gets the <see cref=" on Connectivity Check "/>.
        /// </summary>
        /// <value>The <see cref=" on Connectivity Check "/> ICommand.</value>
        public ICommand OnConnectivityCheck
        {
            get
            {
                // Created once and reused, so the Retry action on the error page is this same
                // command instance and reruns Execute.
                return this._connectivityCheck ?? (this._connectivityCheck = new RelayCommand(x => { Execute(); }));
            }
        }
        /// <summary>
        /// Gets the <see cref=" on Click Continue "/>.
        /// </summary>
        /// <value>The <see cref=" on Click Continue "/> ICommand.</value>
        public ICommand OnClickContinue
        {
            get
            {
                // Goes straight to account selection without running the check, and ignores
                // App.DiagnosticsNextScreen.
                return _goToNext ?? (_goToNext = new RelayCommand(x => { Mediator.Notify(ViewModelNavigate.GoToInsightAccountSelection, string.Empty); }));
            }
        }

        #endregion

        #region Helpers
        /// <summary>
        /// The execute.
        /// </summary>
        public void Execute()
        {
            using (var worker = new BackgroundWorker())
            {
                worker.DoWork += this.DoConnectivityCheck;
                // A check that throws hides the progress and shows its error with Retry, as a
                // failed check does.
                worker.RunWorkerCompleted += (sender, e) =>
                {
                    if (e.Error != null)
                    {
                        this.Hide();
                        this.ShowDiagnosticError(e.Error.Message);
                    }
                };
                // Returns at once; DoConnectivityCheck, with its property updates and navigation,
                // runs on a worker thread.
                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// The do connectivity check.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "ElleLix.Historian.CloudConfigurator.ViewModels.ProgressControlViewModel.set_Message(System.String)", Justification = "This is not required since Localization is not planned.")]
        public void DoConnectivityCheck(object sender, DoWorkEventArgs e)
        {
            string errorMessage = string.Empty;
            // A null or malformed setting throws here; inside the worker that reaches e.Error, so
            // the error page shows the exception message.
            var uri = new Uri(App.DiagnosticsUrlValidation);

            // RegionAndType is set by region selection, e.g. "Europe/Production", which is
            // appended in parentheses; a missing or empty value gives the message without the
            // suffix.
            if (!string.IsNullOrEmpty(System.Windows.Application.Current.Properties["RegionAndType"] as string))
            {
                this.Show("Connecting to MELNOVO Insight (" + System.Windows.Application.Current.Properties["RegionAndType"] + ")...");
            }
            else
            {
                this.Show("Connecting to MELNOVO Insight ...");
            }

            // Timed span covers the web check and any diagnosis, so the minimum display time below
            // counts both.
            var connectivity = Stopwatch.StartNew();
            var connectivityStatus = NetworkDiagnosticService.CheckWebAccessTo(uri);
            var isError = !connectivityStatus.Succeeded;
            if (isError)
            {
                this.Message =
                    string.Format(
                        "Unable to connect to MELNOVO Insight ( {0} ). Diagnosing issue...",
                        uri);

                    // Determine cause of connecivity issue
                errorMessage = this.DiagnoseConnectivityIssue();
            }

            connectivity.Stop();
            // If everything took under a second it sleeps the rest; e.g. 250 ms elapsed sleeps 750
            // ms. The cast is safe because the value is below 1000 here.
            if (connectivity.ElapsedMilliseconds < 1000L)
            {
                Thread.Sleep(1000 - (int)connectivity.ElapsedMilliseconds);
            }

            this.Hide();

            if (isError)
            {
                this.ShowDiagnosticError(errorMessage);
            }
            else
            {
                // Region selection sets this to account selection before opening this page.
                Mediator.Notify(App.DiagnosticsNextScreen, string.Empty);
            }
        }

        /// <summary>
        /// Shows the diagnostics error page with this message and a Retry action that reruns the
        /// check.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        private void ShowDiagnosticError(string errorMessage)
        {
            // Error payload carries one action, labelled "Retry", bound to OnConnectivityCheck.
            var publisherError = new PublisherError
            {
                ErrorTitle = Resource.DiagnosticErrorTitle,
                ErrorMessage = errorMessage,
                AdditionalErrorMessage = Resource.DiagnosticAdditionalErrorMessage,
                ErrorActions = new List<KeyValuePair<string, ICommand>> { new KeyValuePair<string, ICommand>("Retry", this.OnConnectivityCheck) }
            };

            Mediator.Notify(ViewModelNavigate.ShowPublisherError, publisherError);
        }

        /// <summary>
        /// The diagnose connectivity issues.
        /// </summary>
        /// <returns>Error Message.</returns>
        internal string DiagnoseConnectivityIssue()
        {
            // Parsed from the same setting as in DoConnectivityCheck, so uri.Host names the host
            // that failed.
            var uri = new Uri(App.DiagnosticsUrlValidation);

            // Each step sets MessageDetail before it runs, and the first failing step returns its
            // ErrorMessage, so later steps are skipped.
            this.MessageDetail = "Checking Network adapter...";

            var networkAdapterStatus = NetworkDiagnosticService.CheckNetworkAdapter();
            if (!networkAdapterStatus.Succeeded)
            {
                return networkAdapterStatus.ErrorMessage;
            }

            this.MessageDetail = "Checking Network connectivity...";
            var networkStatus = NetworkDiagnosticService.CheckNetworkConnectivity();
            if (!networkStatus.Succeeded)
            {
                return networkStatus.ErrorMessage;
            }

            this.MessageDetail = "Checking gateway configuration...";

            var gatewayStatus = NetworkDiagnosticService.CheckGateway();
            if (!gatewayStatus.Succeeded)
            {
                return gatewayStatus.ErrorMessage;
            }

            this.MessageDetail = "Checking DNS...";

            var dnsStatus = NetworkDiagnosticService.CheckDns(uri.Host);
            if (!dnsStatus.Succeeded)
            {
                return dnsStatus.ErrorMessage;
            }

            this.MessageDetail = "Checking firewall...";

            // Reached only when the earlier checks pass. If this fixed HTTPS endpoint answers
            // while the target did not, the firewall message is returned. Placeholders are
            // newline, target host, local FQDN, local IP and gateway IP.
            if (NetworkDiagnosticService.CheckWebAccessTo(new Uri("https://login.microsoftonline.com/")).Succeeded)
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    Resource.ErrorMessagePeldaLiaFirewallIssue,
                    Environment.NewLine,
                    uri.Host,
                    NetworkDiagnosticService.GetFullyQualifiedDomainName(),
                    NetworkDiagnosticService.GetLocalIPAddress(),
                    NetworkDiagnosticService.GetGatewayIPAddress());
            }

            // Reached only when the HTTPS probe failed; if this plain HTTP URL answers, the
            // Port443Blocked resource message is returned with the same arguments.
            if (NetworkDiagnosticService.CheckWebAccessTo(new Uri("http://crl.verisign.com")).Succeeded)
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    Resource.ErrorMessagePeldaLiaFirewallIssuePort443Blocked,
                    Environment.NewLine,
                    uri.Host,
                    NetworkDiagnosticService.GetFullyQualifiedDomainName(),
                    NetworkDiagnosticService.GetLocalIPAddress(),
                    NetworkDiagnosticService.GetGatewayIPAddress());
            }

            // Neither probe answered. This message has no target host, so its placeholders are
            // newline, FQDN, local IP and gateway IP.
            return string.Format(
                CultureInfo.InvariantCulture,
                Resource.ErrorMessageNoInternet,
                Environment.NewLine,
                NetworkDiagnosticService.GetFullyQualifiedDomainName(),
                NetworkDiagnosticService.GetLocalIPAddress(),
                NetworkDiagnosticService.GetGatewayIPAddress());
        }
        #endregion
    }
}
