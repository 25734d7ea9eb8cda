/*
 * Builds the list of cloud regions once from one of four sources, in priority order. These are a
 * command-line override URL, a local override file, a settings service URL, and a built-in default
 * list used when the others fail. The regions field is the master list; InsightRegions is the
 * visible copy that UpdateRegions rebuilds, filtered by Type against SelectedEnvironment. A region
 * click stores that region's URLs and flags in application properties and App fields, pushes this
 * page on the navigation stack and navigates. A detected proxy leads to the proxy page. IE
 * enhanced security leads to its own page. Otherwise diagnostics opens, after its target URL and
 * next screen are set. Until LoadRegionInfo is called both lists stay empty.
 */
namespace ElleLix.Historian.CloudConfigurator.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Windows;
    using System.Windows.Input;

    using ElleLix.Diagnostics;
    using ElleLix.Historian.CloudConfigurator.Commands;
    using ElleLix.Historian.CloudConfigurator.Models;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    internal class RegionSelectionControlViewModel : BaseViewModel, IPageViewModel
    {
        #region Declarations
        // Command to go to viewmodel
        private ICommand _goToPrevious;

        private ICommand _regionClick;

        /// <summary>
        /// These strings are compared exactly and case-sensitively against each region's Type, so
        /// JSON must use e.g. "Quality Assurance" with the space.
        /// </summary>
        private const string Development = "Development";
        private const string Integration = "Integration";
        private const string QualityAssurance = "Quality Assurance";
        private const string Production = "Production";

        private bool isEnvironmentVisible;

        private string _selectedEnvironment;

        private bool regionInfoLoaded;

        /// <summary>
        /// Readonly master list; it is cleared and refilled, never replaced, and InsightRegions is
        /// always rebuilt from it.
        /// </summary>
        private readonly List<Region> regions = new List<Region>();
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RegionSelectionControlViewModel"/> class.
        /// </summary>
        public RegionSelectionControlViewModel()
        {
            InsightRegions = new ObservableCollection<Region>();
            // Production comes first, matching the environment LoadRegionInfo selects by default.
            InsightEnvironments = new ObservableCollection<string> { Production, Development, QualityAssurance, Integration };
        }

        /// <summary>
        /// Gets or sets the <see cref=" regions "/> list.
        /// </summary>
        ///
        /// <value>
        /// The <see cref=" regions "/> list.
        /// </value>
        public ObservableCollection<Region> InsightRegions { get; set; }

        /// <summary>
        /// Gets or sets the <see cref=" environment "/> list.
        /// </summary>
        ///
        /// <value>
        /// The <see cref=" environment "/> list.
        /// </value>
        public ObservableCollection<string> InsightEnvironments { get; set; }

        /// <summary>
        /// Gets or sets the selected environment.
        /// </summary>
        ///
        /// <value>
        /// The selected environment.
        /// </value>
        public string SelectedEnvironment
        {
            get
            {
                return _selectedEnvironment;
            }

            set
            {
                _selectedEnvironment = value;

                // Selection filters immediately; a null or empty value shows every region
                // unfiltered.
                UpdateRegions(value);

                OnPropertyChanged("SelectedEnvironment");
            }

        }

        public bool IsEnvironmentVisible
        {
            get
            {
                return isEnvironmentVisible;
            }

            set
            {
                isEnvironmentVisible = value;
                OnPropertyChanged("IsEnvironmentVisible");
            }
        }

        public bool IsBackButtonVisible
        {
            get
            {
                // Computed on each read and never announced through PropertyChanged, so a binding
                // sees the stack count only when it re-reads.
                return App.NavigatePreviousViewModels.Count > 0;
            }
        }

        /// <summary>
        /// Gets the <see cref=" on Click Previous View "/>.
        /// </summary>
        ///
        /// <value>
        /// The <see cref=" on Click Previous View "/> ICommand.
        /// </value>
        public ICommand OnClickPreviousView
        {
            get
            {
                return _goToPrevious ?? (_goToPrevious = new RelayCommand(x => { Mediator.Notify(App.NavigatePreviousViewModels.Pop(), string.Empty); }));
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Gets the <see cref=" On Region Click "/>.
        /// </summary>
        ///
        /// <value>
        /// The <see cref=" On Region Click "/>.
        /// </value>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1300:SpecifyMessageBoxOptions")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "System.Windows.Forms.MessageBox.Show(System.String)")]
        public ICommand OnClickRegion
        {
            get
            {
                return _regionClick ?? (_regionClick = new RelayCommand(parameter =>
                  {
                      // A non-Region parameter throws InvalidCastException. A null one passes, and
                      // the null-conditionals then give the message "No URL found for /
                      // combination".
                      var region = (Region)parameter;
                      if (string.IsNullOrWhiteSpace(region?.DataSourceUrl))
                      {
                          System.Windows.Forms.MessageBox.Show("No URL found for " + region?.Location + "/" + region?.Type + " combination");
                          return;
                      }

                      // Later pages read these application properties (the app settings are
                      // read-only). For example, the diagnostics page shows RegionAndType, which
                      // looks like "Europe/Production".
                      Application.Current.Properties["RegionAndType"] = region.Location + "/" + region.Type;
                      // BaseUrl and the data source URL come straight from the region and may be
                      // null when JSON omitted BaseUrl.
                      Application.Current.Properties["DataSourceRegistrationUrl"] = region.DataSourceUrl;
                      Application.Current.Properties["BaseUrl"] = region.BaseUrl;
                      App.EssentialEnabled = region.EssentialEnabled;
                      App.AlarmsEnabled = region.AlarmsEnabled;

                      if (string.IsNullOrEmpty(Application.Current.Properties["OnlineProxyConfigHelpUrl"] as string))
                      {
                          Application.Current.Properties["OnlineProxyConfigHelpUrl"] = region.HelpUrl + "#Proxy.htm";
                      }

                      // Pushed before any of the three branches, so Back from each of them returns
                      // to this page.
                      App.NavigatePreviousViewModels.Push(ViewModelNavigate.GoToRegionSelection);

                      // In the proxy and IE branches this method leaves
                      // App.DiagnosticsUrlValidation and App.DiagnosticsNextScreen unchanged.
                      if (EltaRix.Historian.CloudConfigurator.Helper.ProxyHelper.HasProxy)
                      {
                          Mediator.Notify(ViewModelNavigate.GoToProxyConfigurationSelection, string.Empty);
                      }
                      else
                      {
                          if (Helper.IEHelper.IEEnhancedSecurityEnabled())
                          {
                              Mediator.Notify(ViewModelNavigate.GoToIEEnhancedSecuritySelection, string.Empty);
                          }
                          else
                          {
                              // The diagnostics page checks DiagnosticsUrlValidation and goes to
                              // DiagnosticsNextScreen when it succeeds, so both must be set
                              // before navigating there.
                              App.DiagnosticsUrlValidation = region.DataSourceUrl;
                              App.DiagnosticsNextScreen = ViewModelNavigate.GoToInsightAccountSelection;
                              Mediator.Notify(ViewModelNavigate.GoToDiagnosticScreenSelection, string.Empty);
                          }
                      }
                  }));
            }
        }
        /// <summary>
        /// Loads the <see cref=" region info "/> method.
        /// </summary>
        public void LoadRegionInfo()
        {
            // Later calls do nothing, so changed settings or overrides are not reread by this
            // instance.
            if (regionInfoLoaded) { return; }

            // A command-line override replaces all sources with one Development region whose URL
            // serves as both data source and base URL. UpdateRegions() without a filter shows it,
            // and SelectedEnvironment stays null.
            if (Application.Current != null && Application.Current.Properties.Contains("OverriddenContentServerUrl"))
            {
                regions.Clear();
                regions.Add(new Region
                {
                    Location = "Overridden From Cmd-Line",
                    Type = Development,
                    DataSourceUrl = Application.Current.Properties["OverriddenContentServerUrl"].ToString(),
                    BaseUrl = Application.Current.Properties["OverriddenContentServerUrl"].ToString(),
                    HelpUrl = "https://portal-na.example/Help/",
                    EssentialEnabled = true,
                    AlarmsEnabled = true
                });

                UpdateRegions();
                regionInfoLoaded = true;
                return;
            }

            DownloadRegionInfo();

            // The setter already filters to Production and announces the selection; the next call
            // rebuilds the same filtered list.
            SelectedEnvironment = Production;

            UpdateRegions(Production);
            regionInfoLoaded = true;
        }
        #endregion

        private void UpdateRegions(string value = null)
        {
            InsightRegions.Clear();
            // Filtering uses ordinal string Equals on Type, so a region with a null Type throws
            // NullReferenceException whenever a filter value is given.
            var availableRegions = !string.IsNullOrEmpty(value) ? regions.Where(region => region.Type.Equals(value)) : regions;

            if (null == availableRegions)
            {
                return;
            }

            foreach (var region in availableRegions)
            {
                InsightRegions.Add(region);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Method not meant to throw exceptions")]
        private void DownloadRegionInfo()
        {
            // Parsed regions are added only after the whole parse succeeds with at least one
            // entry. Any exception is logged and the defaults load instead; that includes a
            // missing service-URI key, IO, web, JSON or cast errors.
            regions.Clear();
            var uriString = string.Empty;
            try
            {
                string jsonString;

                // A local override file takes precedence over the service URI; uriString is kept
                // for the log line.
                if (Application.Current.Properties.Contains("ClientSettingsProvider.OverrideFile"))
                {
                    uriString = Application.Current.Properties["ClientSettingsProvider.OverrideFile"].ToString();
                    jsonString = File.ReadAllText(uriString);
                }
                else
                {
                    uriString = Application.Current.Properties["ClientSettingsProvider.ServiceUri"].ToString();
                    using (var client = new WebClient())
                    {
                        jsonString = client.DownloadString(uriString);
                    }
                }

                // Expects an object with a "Regions" array; if it is absent, Select receives null
                // and throws, so defaults load. Missing string fields become null. Missing
                // EssentialEnabled or AlarmsEnabled become false, e.g.
                // {"Location":"Europe","Type":"Production"} yields both flags false.
                dynamic jObject = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonString);
                var regionInfo = ((JArray)jObject.Regions).Select(x => new Region
                {
                    Location = (string)x["Location"],
                    Type = (string)x["Type"],
                    DataSourceUrl = (string)x["DataSourceUrl"],
                    BaseUrl = (string)x["BaseUrl"],
                    HelpUrl = (string)x["HelpUrl"],
                    EssentialEnabled = x["EssentialEnabled"] != null && (bool)x["EssentialEnabled"],
                    AlarmsEnabled = x["AlarmsEnabled"] != null && (bool)x["AlarmsEnabled"]
                }).ToList();

                if (regionInfo.Count == 0)
                {
                    // An empty array counts as failure, so the defaults load rather than an empty
                    // list.
                    throw new DataException("No Regions found");
                }

                regions.AddRange(regionInfo);
            }
            catch (Exception ex)
            {
                Logger.LogTrace(string.Format(CultureInfo.InvariantCulture, "Error loading Regions from: ({0}): {1}, will load defaults instead", uriString, ex.Message));
                LoadDefaultRegions();
            }
        }

        /// <summary>
        /// Load default regions in case of not able to get region information from content server.
        /// </summary>
        public void LoadDefaultRegions()
        {
            regions.Clear();
            regions.Add(new Region
            {
                Location = "North\u00A0America",
                Type = Production,
                DataSourceUrl = "https://portal-na.example/DataSource",
                BaseUrl = "https://portal-na.example",
                HelpUrl = "https://portal-na.example/Help/",
                EssentialEnabled = true,
                AlarmsEnabled = true
            });

            regions.Add(new Region
            {
                Location = "North\u00A0America",
                Type = QualityAssurance,
                DataSourceUrl = "https://qa-server.example/DataSource",
                BaseUrl = "https://qa-server.example",
                HelpUrl = "https://qa-server.example/Help/",
                EssentialEnabled = true,
                AlarmsEnabled = true
            });

            regions.Add(new Region
            {
                Location = "North\u00A0America",
                Type = Integration,
                DataSourceUrl = "https://int-server.example/DataSource",
                BaseUrl = "https://int-server.example",
                HelpUrl = "https://int-server.example/Help/",
                EssentialEnabled = true,
                AlarmsEnabled = true
            });

            regions.Add(new Region
            {
                Location = "North\u00A0America",
                Type = Development,
                DataSourceUrl = "https://dev-server.example/DataSource",
                BaseUrl = "https://dev-server.example",
                HelpUrl = "https://dev-server.example/Help/",
                EssentialEnabled = true,
                AlarmsEnabled = true
            });

            regions.Add(new Region
            {
                Location = "Europe",
                Type = Production,
                DataSourceUrl = "https://portal-eu.example/DataSource",
                BaseUrl = "https://portal-eu.example",
                HelpUrl = "https://portal-eu.example/Help/",
                EssentialEnabled = true,
                AlarmsEnabled = true
            });

            regions.Add(new Region
            {
                Location = "Australia",
                Type = Production,
                DataSourceUrl = "https://portal-au.example/DataSource",
                BaseUrl = "https://portal-au.example",
                HelpUrl = "https://portal-au.example/Help/",
                EssentialEnabled = true,
                AlarmsEnabled = true
            });

            // Filters to Production here as well; when reached from DownloadRegionInfo,
            // LoadRegionInfo then filters to Production again.
            UpdateRegions(Production);
        }
    }
}
