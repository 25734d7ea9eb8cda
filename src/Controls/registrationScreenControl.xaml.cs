/*
 * Hosts a WinForms WebBrowser that shows the registration page and passes its state to the view
 * model held in DataContext. When the host loads, the view subscribes to the view model's page
 * request, loads prerequisites and then asks the view model to show the page. A raised request
 * navigates to the registration URL stored in application properties and sends headers built from
 * the App subscription and license state. Navigating hides the browser behind a wait message,
 * Navigated reverses that, and DocumentCompleted hands the loaded document to the view model.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

using Newtonsoft.Json;

using ElleLix.Historian.CloudConfigurator.Helper;
using ElleLix.Historian.CloudConfigurator.Models;
using ElleLix.Historian.CloudConfigurator.Services;
using ElleLix.Historian.CloudConfigurator.ViewModels;

namespace ElleLix.Historian.CloudConfigurator.Controls
{
    /// <summary>
    /// Interaction logic for registrationScreenControl.xaml
    /// </summary>
    public partial class RegistrationScreenControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Every handler relies on DataContext being a RegistrationScreenControlViewModel, because
        /// the cast throws for any other object.
        /// </summary>
        public RegistrationScreenControlViewModel RegistrationVM => (RegistrationScreenControlViewModel)this.DataContext;

        public RegistrationScreenControl()
        {
            InitializeComponent();
        }

        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object,System.Object)")]
        private static string GetCustomHeader()
        {
            var headers = new StringBuilder();
            headers.AppendLine("X-WWO-ClientName: MELNOVO Insight Publisher");

            headers.AppendLine("X-IE-Version:" + IEHelper.GetInternetExplorerVersion());

            // Subscription has 2 aspects SubscriptionStatus
            // and SubscriptionType
            // Basic + Trial lic = trial
            // Basic = Basic
            // Trial = Trial
            if (App.SubscriptionType == SubscriptionType.Basic) {
                // A Basic subscription sends "basic" only when there is no client license, and
                // adds the license as JSON if license info exists. A Basic subscription with any
                // other license, or any non-Basic subscription, sends "trial".
                if (App.ClientLicense == LicenseType.None) {
                    headers.AppendLine("X-SubscriptionType:basic");
                    if (App.LicenseInfo != null) {
                        headers.AppendLine("X-License:" + JsonConvert.SerializeObject(App.LicenseInfo));
                    }
                }
                else {
                    headers.AppendLine("X-SubscriptionType:trial");
                }
            }
            else {
                headers.AppendLine("X-SubscriptionType:trial");
            }

            // AppendLine ends each header with a newline, which gives the one-header-per-line
            // string that the browser's additionalHeaders argument expects.
            return headers.ToString();
        }

        #region START Event Handlers

        private void BrowserDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            this.RegistrationVM.DocumentCompleted(Browser.Document);
        }

        private void WinFormHostLoaded(object sender, RoutedEventArgs e)
        {
            this.RegistrationVM.ShowRegistrationPageRequested += this.RegistrationVmShowRegistrationPageRequested;

            PublisherError error;
            PrerequisiteService.LoadPrerequisitesAssembly(out error);

            this.RegistrationVM.ShowRegistrationPage();
        }

        private void RegistrationScreenControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The view model stays while this view is made anew each time the page is shown, so
            // the handler comes off when the view leaves and loses its DataContext.
            if (e.OldValue is RegistrationScreenControlViewModel leftViewModel)
            {
                leftViewModel.ShowRegistrationPageRequested -= this.RegistrationVmShowRegistrationPageRequested;
            }
        }

        private void RegistrationVmShowRegistrationPageRequested(object sender, EventArgs e)
        {
            // A missing key gives null here, because the indexer returns null and the cast passes
            // it through.
            string regUrl = (string)System.Windows.Application.Current.Properties["DataSourceRegistrationUrl"];

            // Passing null post data makes this a GET navigation, with the custom headers added to
            // the request.
            Browser.Navigate(regUrl, string.Empty, null, GetCustomHeader());
        }

        private void BrowserNavigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            this.RegistrationVM.IsBrowserVisible = false;
            this.RegistrationVM.Show("Please wait...");  
        }

        private void BrowserNavigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            this.RegistrationVM.IsBrowserVisible = true;
            this.RegistrationVM.Hide();
        }
        #endregion END Event Handlers
    }
}
