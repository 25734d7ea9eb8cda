/*
 * Shows a success page in an embedded browser, using a URL chosen by App.Mode. One special link
 * opens a file location in Explorer instead of loading a page.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

using ElleLix.Historian.CloudConfigurator.Helper;
using System;

namespace ElleLix.Historian.CloudConfigurator.Controls
{
    /// <summary>
    /// Interaction logic for registrationScreenSuccessControl.xaml
    /// </summary>
    public partial class RegistrationScreenSuccessControl : System.Windows.Controls.UserControl
    {
        [SuppressMessage("Microsoft.Usage", "CA2234:PassSystemUriObjectsInsteadOfStrings", Justification = "Could not figure a way to append a Uri that ends with /Success with one that ends with /DataSource, so using string")]
        public RegistrationScreenSuccessControl()
        {
            InitializeComponent();
            var registerUri = (string)System.Windows.Application.Current.Properties["DataSourceRegistrationUrl"];
            Uri url;
            // RegisterMode appends /SuccessMode?mode=register to the registration base URL, and
            // every other mode appends /Success. The Uri constructor throws if the combined string
            // is not an absolute URI.
            if (App.Mode == PublisherType.RegisterMode) {
                url = new Uri(registerUri + "/SuccessMode?mode=register");
            }
            else {
                url = new Uri(registerUri + "/Success");
            }

            this.Browser.Navigate(url.AbsoluteUri);
        }

        private void BrowserNavigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // Upper-casing with the invariant culture makes the match ignore case, and Contains
            // finds the marker anywhere in the URL. Cancelling stops the browser from trying to
            // load that address.
            if (e.Url.ToString().ToUpperInvariant().Contains("HTTP://OPENREGISTERFILE")) {
                e.Cancel = true;
                DialogHelper.OpenExplorerToLocation();
            }
        }
    }
}
