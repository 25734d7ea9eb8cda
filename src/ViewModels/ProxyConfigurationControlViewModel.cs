using ElleLix.Historian.CloudConfigurator.Commands;
using ElleLix.Historian.CloudConfigurator.Helper;
using ElleLix.Historian.CloudConfigurator.Models;
using System;
using System.Windows;
using System.Windows.Input;

namespace ElleLix.Historian.CloudConfigurator.ViewModels
{
    /// <summary>
    /// Proxy Configuration View Model
    /// </summary>
    public class ProxyConfigurationControlViewModel : BaseViewModel, IPageViewModel
    {
        /// <summary>
        /// Command Button to go to previous
        /// </summary>
        private ICommand _goToPrevious;

        private ICommand _goToNext;

        // Default the port to 80
        private int configuredPort = 80;

        /// <summary>
        /// Flag to indicate flag DoNotUseProxy control
        /// </summary>
        private bool doNotUseProxyEnabled;

        /// <summary>
        ///  Flag to indocate flag of UseconfigProxyenabled
        /// </summary>
        private bool useConfigProxyEnabled = true;

        /// <summary>
        /// ConfiguredProxy value variabled
        /// </summary>
        private string configuredProxy;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProxyConfigurationControlViewModel" /> class
        /// </summary>
        public ProxyConfigurationControlViewModel()
        {
            // Reading the detected proxy in the constructor fills the fields before the page is
            // first displayed; with no proxy the port stays 80 and ConfiguredProxy stays null.
            GetProxy();
        }

        /// <summary>
        /// Gets or sets flag to specify if NoProxyEnable control is enabled
        /// </summary>
        public bool DoNotUseProxyEnabled
        {
            get
            {
                return this.doNotUseProxyEnabled;
            }

            set
            {
                this.doNotUseProxyEnabled = value;
                this.OnPropertyChanged("DoNotUseProxyEnabled");
            }
        }

        /// <summary>
        /// Gets or sets flag to specify if the UseConfigProxy control is enabled
        /// </summary>
        public bool UseConfigProxyEnabled
        {
            get
            {
                return this.useConfigProxyEnabled;
            }

            set
            {
                this.useConfigProxyEnabled = value;
                this.OnPropertyChanged("UseConfigProxyEnabled");
            }
        }

        /// <summary>
        /// Hold the configured value
        /// </summary>
        public string ConfiguredProxy
        {
            get
            {
                return this.configuredProxy;
            }
            set
            {
                this.configuredProxy = value;
                this.OnPropertyChanged("ConfiguredProxy");
                // Any change to the host updates the global proxy address straight away, so other
                // screens read the latest value without a separate save step.
                SetupProxyInGlobalProperties();

            }
        }

        /// <summary>
        /// Hold the configured proxy port value
        /// </summary>
        public int ConfiguredPort
        {
            get
            {
                return this.configuredPort;
            }
            set
            {
                this.configuredPort = value;
                this.OnPropertyChanged("ConfiguredPort");
                SetupProxyInGlobalProperties();
            }
        }

        /// <summary>
        /// Gets Command that is called when the user moves back to the previous screen
        /// </summary>
        public ICommand OnClickPreviousView => _goToPrevious ?? (_goToPrevious = new RelayCommand(x =>
                                                   {
                                                       // Pops the navigation entry that the screen before
                                                       // this one pushed; back navigation needs each
                                                       // Continue to have pushed exactly one entry.
                                                       Mediator.Notify(App.NavigatePreviousViewModels.Pop(), string.Empty);
                                                   }));

        /// <summary>
        /// Gets Command that is called when the user moves to the next screen
        /// </summary>
        public ICommand OnClickContinue => _goToNext ?? (_goToNext = new RelayCommand(x =>
                                               {
                                                   // Pushed before branching so Back from either
                                                   // following screen returns here.
                                                   App.NavigatePreviousViewModels.Push(ViewModelNavigate.GoToProxyConfigurationSelection);
                                                   if (IEHelper.IEEnhancedSecurityEnabled())
                                                   {
                                                       Mediator.Notify(ViewModelNavigate.GoToIEEnhancedSecuritySelection, string.Empty);
                                                   }
                                                   else
                                                   {
                                                       // Diagnostics runs against the registration URL the
                                                       // region page stored and then goes on to account
                                                       // selection; both are set before notifying because
                                                       // the diagnostics screen reads them from App.
                                                       App.DiagnosticsUrlValidation = (string)Application.Current.Properties["DataSourceRegistrationUrl"];
                                                       App.DiagnosticsNextScreen = ViewModelNavigate.GoToInsightAccountSelection;
                                                       Mediator.Notify(ViewModelNavigate.GoToDiagnosticScreenSelection, string.Empty);
                                                   }
                                               }));

        /// <summary>
        /// Check if a proxy is configured and get the address if true
        /// </summary>
        private void GetProxy()
        {
             if (!EltaRix.Historian.CloudConfigurator.Helper.ProxyHelper.HasProxy)
                return;

            // The full URI including port is saved first; the two setter calls below then
            // overwrite it with the address rebuilt from host and port.
            var proxyUri = EltaRix.Historian.CloudConfigurator.Helper.ProxyHelper.ProxyUri.ToString();
            // Save the proxy url
            Application.Current.Properties["ProxyAddress"] = proxyUri;

            // Host is set before port, so the first rebuild uses the default port 80 and the
            // second uses the detected port.
            this.ConfiguredProxy = EltaRix.Historian.CloudConfigurator.Helper.ProxyHelper.ProxyUriWithoutPort;
            this.ConfiguredPort = EltaRix.Historian.CloudConfigurator.Helper.ProxyHelper.Port;
         }

        /// <summary>
        /// Updates the global properties for the proxy setttings
        /// </summary>
        private void SetupProxyInGlobalProperties()
        {
            try
            {
                // Only the host of ConfiguredProxy is kept, so any scheme, path or port typed by
                // the user is dropped and replaced by ConfiguredPort. A host typed without a scheme
                // is read as http.
                var proxyHost = new UriBuilder(ConfiguredProxy).Host;
                // A null, empty or unreadable value makes the UriBuilder throw, which is caught
                // below and removes the previous ProxyAddress, so a cleared field means no proxy.
                Application.Current.Properties["ProxyAddress"] = $"http://{proxyHost}:{ConfiguredPort}";
            }
            catch (Exception)
            {
                Application.Current.Properties.Remove("ProxyAddress");
            }
        }
    }
}
