/*
 * Lets the user publish to an existing online account or onboard a new tenant. It picks the next
 * page and the registration endpoint from the run mode and any detected licence. The constructor
 * tries once to load a licensing implementation from the first assembly named in the
 * StatisticsAssembly setting, and the new-tenant path uses it to choose between trial and basic
 * onboarding. Both forward commands push this page onto App.NavigatePreviousViewModels before
 * notifying the Mediator, and each path writes the DataSourceRegistrationUrl application property.
 */
namespace ElleLix.Historian.CloudConfigurator.ViewModels
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;
    using ElleLix.Historian.CloudConfigurator.Commands;
    using ElleLix.Historian.CloudConfigurator.Models;

    /// <summary>
    /// View Model for InSight Account.
    /// </summary>
    internal class InSightAccountControlViewModel : BaseViewModel, IPageViewModel
    {
        private ICommand _goToPrevious;
        private ICommand _clickExisting;
        private ICommand _clickNew;
        /// <summary>
        /// Stays null when no licensing assembly is configured, when loading fails, or when the
        /// created object does not implement IPublisherLicensing; NewTenantOnboarding then always
        /// takes the trial path.
        /// </summary>
        private IPublisherLicensing _pubLicenseInstance;

        /// <summary>
        /// Initializes a new instance of the <see cref="InSightAccountControlViewModel"/> class.
        /// </summary>
        public InSightAccountControlViewModel()
        {
            var licensingType = GetLicensingType();

            if (licensingType != null)
            {
                // The as cast leaves the field null, rather than throwing, when the created object
                // does not implement this IPublisherLicensing.
                _pubLicenseInstance = Activator.CreateInstance(licensingType) as IPublisherLicensing;
            }
        }

        /// <summary>
        /// Gets click option to navigate to previous view.
        /// </summary>
        public ICommand OnClickPreviousView
        {
            get
            {
                return _goToPrevious ?? (_goToPrevious = new RelayCommand(x =>
                {
                    // Pops the target pushed by the page that navigated here and navigates to it.
                    Mediator.Notify(App.NavigatePreviousViewModels.Pop(), string.Empty);
                }));
            }
        }

        /// <summary>
        /// Gets Existing option is selected to add additional devices to the existing Galleto Online account of the user.
        /// </summary>
        public ICommand OnClickExisting
        {
            get
            {
                return _clickExisting ?? (_clickExisting = new RelayCommand(x =>
                {
                    App.NavigatePreviousViewModels.Push(ViewModelNavigate.GoToInsightAccountSelection);
                    // Changes only the in-memory property. An existing account registers through
                    // BaseUrl plus "/DataSource", e.g. ".../api" becomes ".../api/DataSource".
                    Application.Current.Properties["DataSourceRegistrationUrl"] = Application.Current.Properties["BaseUrl"] + "/DataSource";
                    // No type is chosen for an existing account, so the registration page reads it.
                    App.SubscriptionType = SubscriptionType.Unknown;
                    Mediator.Notify(ViewModelNavigate.GoToRegistrationScreenSelection, string.Empty);
                }));
            }
        }

        /// <summary>
        /// Gets New option selected for publishing to new Galleto Online account.
        /// </summary>
        public ICommand OnClickNew
        {
            get
            {
                return _clickNew ?? (_clickNew = new RelayCommand(x =>
                {
                    NewTenantOnboarding();
                }));
            }
        }

        private void NewTenantOnboarding()
        {
            App.NavigatePreviousViewModels.Push(ViewModelNavigate.GoToInsightAccountSelection);
            // Import and register modes, a missing licensing implementation, or Essential being
            // disabled skip the licence query and go straight to trial.
            if (App.Mode == PublisherType.ImportMode || App.Mode == PublisherType.RegisterMode || _pubLicenseInstance == null || App.EssentialEnabled == false)
            {
                NavigateToTrial();
            }
            else
            {
                // The licence info and its type are both stored on the shared App state.
                App.LicenseInfo = _pubLicenseInstance.GetLicensingInfo();
                App.ClientLicense = App.LicenseInfo.LicenseType;
                // NoLicense goes to trial; a detected licence offers the basic/trial choice.
                if (App.LicenseInfo.LicenseType == LicenseType.NoLicense)
                {
                    NavigateToTrial();
                }
                else
                {
                    NavigateToBasic();
                }
            }
        }

        private static void NavigateToBasic()
        {
            // Subscription type is left unset here; the basic onboarding page sets Basic or Trial
            // when the user chooses. New tenants register through BaseUrl plus
            // "/solution/CreateSolutionAndDataSource".
            Application.Current.Properties["DataSourceRegistrationUrl"] = Application.Current.Properties["BaseUrl"] + "/solution/CreateSolutionAndDataSource";
            Mediator.Notify(ViewModelNavigate.GoToBasicOnboardingSelection, string.Empty);
        }

        private static void NavigateToTrial()
        {
            App.SubscriptionType = SubscriptionType.Trial;
            Application.Current.Properties["DataSourceRegistrationUrl"] = Application.Current.Properties["BaseUrl"] + "/solution/CreateSolutionAndDataSource";
            // InTouch sources first pick an InTouch application; other modes go straight to
            // registration.
            if (App.Mode == PublisherType.InTouch || App.Mode == PublisherType.InTouchMode)
            {
                Mediator.Notify(ViewModelNavigate.GoToInTouchAppSelection, string.Empty);
            }
            else
            {
                Mediator.Notify(ViewModelNavigate.GoToRegistrationScreenSelection, string.Empty);
            }
        }

        private static Type GetLicensingType()
        {
            try
            {
                // A semicolon-separated list, of which only the first entry is used, loaded as
                // "<entry>.dll" from the folder holding this assembly. A missing or empty setting
                // means no licensing.
                var statisticsAssembliesList = ConfigurationManager.AppSettings["StatisticsAssembly"];
                if (string.IsNullOrEmpty(statisticsAssembliesList))
                {
                    return null;
                }

                var assemblySplit = statisticsAssembliesList.Split(';');
                // CodeBase is a file URI, so Uri.LocalPath turns its directory back into a plain
                // file-system path.
                var path = new Uri(Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase)).LocalPath;

                var licensingAssembly = Assembly.LoadFile(Path.Combine(path, assemblySplit[0] + ".dll"));
                // The interface is matched by name, ignoring case, and the first public concrete
                // type found is used.
                return licensingAssembly.GetTypes()
                    .FirstOrDefault(t => t.IsPublic && !t.IsAbstract && t.GetInterface("IPublisherLicensing", true) != null);
            }
            catch (Exception)
            {
                // Any failure while loading the file or reading its types, such as a missing DLL,
                // counts as no licensing, so new tenants fall back to trial onboarding.
                return null;
            }
        }
    }
}
