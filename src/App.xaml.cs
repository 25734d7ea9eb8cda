/*
 * Starts the configurator: it fills in default settings, lets command-line switches override them,
 * reads help and region addresses from the exe configuration, and then opens the main window with
 * its view model. Settings are shared through Application.Current.Properties, keyed by the string
 * constants below, and through static properties on this class. The order in OnStartup matters,
 * because each step can overwrite values stored by the one before it.
 */
using ElleLix.Historian.CloudConfigurator.Models;
using ElleLix.Historian.CloudConfigurator.ViewModels;
using ElleLix.Historian.InTouchTagImport;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Windows;

namespace ElleLix.Historian.CloudConfigurator
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region Constructor and Setup

        /// <summary>
        /// OnStartup
        /// </summary>
        /// <param name="e">StartupEventArgs</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Defaults come first so that switches can replace them, e.g. -F=C:\reg.txt replaces
            // the Personal-folder registration file path.
            InitializeDefaults();

            // With no arguments, or a null event argument, every default stays in place.
            if (e != null && e.Args.Length > 0)
            {
                // Arguments are applied in order, so with both -S and -P the last one decides
                // Mode.
                foreach (string command in e.Args)
                {
                    InitializeCommandProperties(command);
                }
            }

            // This must run before the next line, because it always stores a RegionApiUrl value,
            // either from configuration or the built-in address, unless reading the configuration
            // throws and leaves it unset.
            SetHelpUrl();   
             // If SetHelpUrl caught an exception before storing the region address, the key is
             // missing, the indexer gives null and this field becomes null rather than empty.
             DiagnosticsUrlValidation = Current.Properties[RegionApiUrl]?.ToString();
             var window = new MainWindow();
             // The view model is attached before Show, so bindings resolve as soon as the window
             // appears.
             window.DataContext = new MainWindowViewModel();
             window.Show();
        }

        /// <summary>
        /// OnExit
        /// </summary>
        /// <param name="e">ExitEventArgs</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = ".NET framework guarantees not null")]
        protected override void OnExit(ExitEventArgs e)
        {
            // The exit code is -2 however the application ends; it is set before base.OnExit
            // raises the Exit event, so handlers see -2 and can still change it.
            e.ApplicationExitCode = -2;
            base.OnExit(e);
        }

        /// <summary>
        /// Initialize Command Property values
        /// </summary>
        /// <param name="command">application commands -C, -F, -S, -O, -P</param>
        private static void InitializeCommandProperties(string command)
        {
            // Splitting on every '=' keeps only the text up to a second '=': "-F=a=b" gives parts
            // "-F", "a", "b", and only "a" is stored.
            var commandParts = command.Split('=');
            // Matching is case-insensitive, so "-f" works like "-F"; unknown switches are ignored.
            switch (commandParts[0].ToUpperInvariant())
            {
                case "-C":
                    Current.Properties["ForceClose"] = true;
                    break;
                case "-F":
                    // A bare "-F" with no value keeps the default registration file path.
                    if (commandParts.Length > 1)
                    {
                        Current.Properties["RegistrationFile"] = commandParts[1];
                    }
                    break;
                case "-S":
                    Mode = PublisherType.Historian;
                    break;
                case "-O":
                    if (commandParts.Length > 1)
                    {
                        Current.Properties[OverriddenContentServerUrl] = commandParts[1];
                    }
                    break;
                // -P switches to InTouch mode even without a path, and the path found by
                // InTouchHelper in InitializeDefaults is then kept.
                case "-P":
                    Mode = PublisherType.InTouch;
                    if (commandParts.Length > 1)
                    {
                        Current.Properties[InTouchAppPath] = commandParts[1];
                    }
                    break;
            }
        }

        /// <summary>
        /// Set default values for global properties
        /// </summary>
        private static void InitializeDefaults()
        {
            // Inital hard coded and commonly used values.
            SubscriptionType = SubscriptionType.None;
            ClientLicense = LicenseType.None;
            Current.Properties["RegistrationFile"] = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DataSourceReg.txt");
            // CodeBase is a file URI, so LocalPath turns it into a file system path, and its
            // directory is the install folder.
            Uri uri = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase);
            string installPath = Path.GetDirectoryName(uri.LocalPath);
            // On a 64-bit OS the schema is expected one folder above the install folder; otherwise
            // it is expected inside it.
            Current.Properties["XmlImportXsdPath"] = Path.Combine(installPath, Environment.Is64BitOperatingSystem ? @"..\IDASConfiguration.xsd" : "IDASConfiguration.xsd");

            if (string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[PublisherProcessName]))
            {
                // When the setting is missing or blank, the name built into the resources is used
                // instead. The app settings are read-only, so it is kept as an application property.
                Current.Properties[PublisherProcessName] = global::ElleLix.Historian.CloudConfigurator.Properties.Resources.PublisherProcessName;
            }

            // A -P=path switch later replaces this value.
            Current.Properties[InTouchAppPath] = InTouchHelper.GetIntouchApplicationPath();
        }

        /// <summary>
        /// Set help URL for online help
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Method not meant to throw exceptions")]
        private static void SetHelpUrl()
        {
            try
            {
                // Any exception from here on is shown in a message box, and the settings that come
                // after the failing step are not stored.
                var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                // The built-in help address is stored only when the setting is blank; a configured
                // value is not copied into the properties here.
                if (string.IsNullOrWhiteSpace(config.AppSettings.Settings[OnlineHelpUrl]?.Value))
                {
                    Current.Properties[OnlineHelpUrl] = "https://online.cloudhost.example/help/";
                }

                // The override file is stored only when it is configured, so the key can be
                // missing.
                if (!string.IsNullOrWhiteSpace(config.AppSettings.Settings[RegionApiFile]?.Value))
                {
                    Current.Properties[RegionApiFile] = config.AppSettings.Settings[RegionApiFile].Value;
                }

                if (!string.IsNullOrWhiteSpace(config.AppSettings.Settings[RegionApiUrl]?.Value))
                { 
                    Current.Properties[RegionApiUrl] = config.AppSettings.Settings[RegionApiUrl].Value;
                }
                else
                {
                    Current.Properties[RegionApiUrl] = "https://online.cloudhost.example/api/Settings/Regions";
                }

                if (!string.IsNullOrWhiteSpace(config.AppSettings.Settings[OnlineProxyConfigHelpUrl]?.Value))
                {
                    Current.Properties[OnlineProxyConfigHelpUrl] = config.AppSettings.Settings[OnlineProxyConfigHelpUrl].Value;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error handled reading configuration");
            }
        }
        #endregion

        #region internal properties

        /// <summary>
        /// These names are used both as app-setting keys and as application property keys.
        /// </summary>
        internal const string OnlineHelpUrl = "OnlineHelpUrl";

        internal const string OverriddenContentServerUrl = "OverriddenContentServerUrl";

        internal const string RegionApiFile = "ClientSettingsProvider.OverrideFile";

        internal const string RegionApiUrl = "ClientSettingsProvider.ServiceUri";

        internal const string OnlineProxyConfigHelpUrl = "OnlineProxyConfigHelpUrl";

        internal const string RegionAndType = "RegionAndType";

        internal const string DataSourceRegistrationUrl = "DataSourceRegistrationUrl";

        internal const string BaseUrl = "BaseUrl";

        internal const string ProxyAddress = "ProxyAddress";

        internal const string ImportFilePath = "ImportFilePath";

        internal const string ImportDirPath = "ImportDirPath";

        internal const string PublisherProcess = "PublisherProcess";

        internal const string InTouchAppPath = "InTouchAppPath";

        internal const string PublisherProcessName = "PublisherProcessName";

        internal const string PublisherThumbprint = "PublisherThumbprint";

        internal const string IncludeAlarmsAndEvents = "IncludeAlarmsAndEvents";

        /// <summary>
        /// Stays at the enum's default value unless -S or -P is given.
        /// </summary>
        internal static PublisherType Mode { get; set; }

        internal static LicensingResponse LicenseInfo { get; set; }

        internal static LicenseType ClientLicense { get; set; }

        internal static bool EssentialEnabled { get; set; }

        internal static bool AlarmsEnabled { get; set; }

        internal static SubscriptionType SubscriptionType { get; set; }

        internal static string DiagnosticsNextScreen = ViewModelNavigate.GoToRegionSelection;

        internal static string DiagnosticsUrlValidation = string.Empty;

        internal static Stack<string> NavigatePreviousViewModels = new Stack<string>();

        #endregion
    }
}
