namespace ElleLix.Historian.CloudConfigurator.ViewModels
{
    using ElleLix.Diagnostics;
    using ElleLix.Historian.CloudConfigurator.Commands;
    using ElleLix.Historian.CloudConfigurator.Models;
    using System.Configuration;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// View Model for Basic Onboarding.
    /// </summary>
    public class BasicOnboardingControlViewModel : BaseViewModel, IPageViewModel
    {
        private ICommand _goToPrevious;
        private ICommand _clickNewBasic;
        private ICommand _clickNewTrial;

        /// <summary>
        /// Gets Display Message.
        /// </summary>
        public string EssentialDisplayMessage
        {
            get
            {
                // PublisherProcessName fills the {0} placeholder: the name App stored when the
                // setting is missing or blank, else the one from the app settings.
                return string.Format(Properties.Resources.NewEssentialMessage, Application.Current.Properties["PublisherProcessName"] ?? ConfigurationManager.AppSettings["PublisherProcessName"]);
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
                    // Pop removes the entry the previous screen pushed before navigating here, so
                    // each Back uses up one pushed step.
                    Mediator.Notify(App.NavigatePreviousViewModels.Pop(), string.Empty);
                }));
            }
        }

        /// <summary>
        /// Gets Basic option selected for provisioning a basic tenant.
        /// </summary>
        public ICommand OnNewBasic
        {
            get
            {
                return _clickNewBasic ?? (_clickNewBasic = new RelayCommand(x =>
                {
                    NavigateToNextPage(SubscriptionType.Basic);
                }));
            }
        }

        /// <summary>
        /// Gets Basic option selected for provisioning a trial tenant.
        /// </summary>
        public ICommand OnNewTrial
        {
            get
            {
                return _clickNewTrial ?? (_clickNewTrial = new RelayCommand(x =>
                {
                    NavigateToNextPage(SubscriptionType.Trial);
                }));
            }
        }

        private static void NavigateToNextPage(SubscriptionType subscriptionType)
        {
            // The subscription type is stored before navigating so the next screen can read it.
            App.SubscriptionType = subscriptionType;
            Logger.LogTrace(string.Format("Subscription Type: {0}", App.SubscriptionType));

            // InTouch and InTouchMode both lead to picking an InTouch application; every other
            // mode goes straight to registration.
            if (App.Mode == PublisherType.InTouch || App.Mode == PublisherType.InTouchMode)
            {
                Mediator.Notify(ViewModelNavigate.GoToInTouchAppSelection, string.Empty);
            }
            else
            {
                Mediator.Notify(ViewModelNavigate.GoToRegistrationScreenSelection, string.Empty);
            }
        }
    }
}
