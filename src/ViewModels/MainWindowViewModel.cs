using ElleLix.Historian.CloudConfigurator.Commands;
using ElleLix.Historian.CloudConfigurator.Models;
using System.Linq;

namespace ElleLix.Historian.CloudConfigurator.ViewModels
{
    /// <summary>
    /// Main Window View Model
    /// </summary>
    public class MainWindowViewModel : BaseViewModel
    {
        /// <summary>
        /// Current page view model
        /// </summary>
        private IPageViewModel _currentPageViewModel;

        /// <summary>
        /// Collection of pages viewModel
        /// </summary>
        private System.Collections.ObjectModel.Collection<IPageViewModel> _pageViewModels;

        /// <summary>
        /// Collection of pages viewModel
        /// </summary>
        public System.Collections.ObjectModel.Collection<IPageViewModel> PageViewModels
        {
            get
            {
                // The list is created on first access, so the constructor's Add calls and every
                // navigation handler share this one instance.
                if (_pageViewModels == null)
                {
                    _pageViewModels = new System.Collections.ObjectModel.Collection<IPageViewModel>();
                }

                return _pageViewModels;
            }
        }

        /// <summary>
        /// Gets or sets Current Page View Model
        /// </summary>
        public IPageViewModel CurrentPageViewModel
        {
            get
            {
                return _currentPageViewModel;
            }

            set
            {
                _currentPageViewModel = value;
                OnPropertyChanged("CurrentPageViewModel");
            }
        }

        /// <summary>
        /// Change View Model
        /// </summary>
        /// <param name="viewModel">View Model</param>
        private void ChangeViewModel(IPageViewModel viewModel)
        {
            // Reference equality keeps navigation from adding a second copy of a page; all
            // navigation handlers pass pages already in the list, so this branch only adds for a
            // page from elsewhere.
            if (!PageViewModels.Contains(viewModel))
            {
                PageViewModels.Add(viewModel);
            }

            // The lookup returns the same instance just added or found, so the current page is
            // always a member of PageViewModels.
            CurrentPageViewModel = PageViewModels.FirstOrDefault(vm => vm == viewModel);
        }

        /// <summary>
        /// Go to Mode Selection screen
        /// </summary>
        /// <param name="obj">Command parameter</param>
        private void GoToModeSelection(object obj) => ChangeViewModel(PageViewModels[0]);

        /// <summary>
        /// Go to Region Selection screen
        /// </summary>
        /// <param name="obj">Command parameter</param>
        private void GoToRegionSelection(object obj) => ChangeViewModel(PageViewModels[1]);

        /// <summary>
        /// Go to Proxy Configuration screen
        /// </summary>
        /// <param name="obj">Command parameter</param>
        private void GoToProxyConfigurationSelection(object obj) => ChangeViewModel(PageViewModels[2]);

        /// <summary>
        /// Each navigation handler depends on the page order built in the constructor; index 3 is
        /// the IESecurityControlViewModel.
        /// </summary>
        private void GoToIEEnhancedSecuritySelection(object obj) => ChangeViewModel(PageViewModels[3]);

        /// <summary>
        /// Go to Diagnostic screen
        /// </summary>
        /// <param name="obj">Command parameter</param>
        private void GoToDiagnosticScreenSelection(object obj) => ChangeViewModel(PageViewModels[4]);

        /// <summary>
        /// Go to InSight Account selection screen
        /// </summary>
        /// <param name="obj">Command parameter</param>
        private void GoToInsightAccountSelection(object obj) => ChangeViewModel(PageViewModels[5]);

        /// <summary>
        /// Go to Basic Configuration selection screen
        /// </summary>
        /// <param name="obj">Command parameter</param>
        private void GoToBasicOnboardingSelection(object obj) => ChangeViewModel(PageViewModels[6]);

        /// <summary>
        /// Go to InTouch App Selection
        /// </summary>
        /// <param name="obj"> Command parameter</param>
        private void GoToInTouchAppSelection(object obj) => ChangeViewModel(PageViewModels[7]);

        /// <summary>
        /// Go to Prerequisite Selection
        /// </summary>
        /// <param name="obj">Command parameter</param>
        private void GoToPrerequisiteSelection(object obj) => ChangeViewModel(PageViewModels[8]);

        /// <summary>
        /// Go to Registration screen Selection
        /// </summary>
        /// <param name="obj">Command parameter</param>
        private void GoToRegistrationScreenSelection(object obj) => ChangeViewModel(PageViewModels[9]);

        /// <summary>
        /// Go to Registration success screen Selection
        /// </summary>
        /// <param name="obj">Command parameter</param>
        private void GoToRegistrationSuccessScreenSelection(object obj) => ChangeViewModel(PageViewModels[10]);
        /// <summary>
        ///  Go to Error Screen
        /// </summary>
        /// <param name="obj">Publisher error to display</param>
        private void ShowPublisherError(object obj)
        {
            ((PublisherErrorControlViewModel)PageViewModels[11]).ErrorObject = (PublisherError)obj;
            // ErrorObject is set before the page is shown so the error page already holds the
            // error and its button state when it becomes current.
            ChangeViewModel(PageViewModels[11]);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindowViewModel" /> class
        /// </summary>
        public MainWindowViewModel()
        {
            // Navigation View Models
            PageViewModels.Add(new ModeSelectionControlViewModel());
            // The order of these Add calls fixes the indices 0 to 11 used by the navigation
            // handlers and SetInitialViewModel; inserting or reordering a page shifts every index
            // after it.
            PageViewModels.Add(new RegionSelectionControlViewModel());
            PageViewModels.Add(new ProxyConfigurationControlViewModel());
            PageViewModels.Add(new IESecurityControlViewModel());
            PageViewModels.Add(new DiagnosticsScreenControlViewModel());
            PageViewModels.Add(new InSightAccountControlViewModel());
            PageViewModels.Add(new BasicOnboardingControlViewModel());
            PageViewModels.Add(new InTouchAppControlViewModel());
            PageViewModels.Add(new PrerequisiteControlViewModel());
            PageViewModels.Add(new RegistrationScreenControlViewModel());
            PageViewModels.Add(new RegistrationScreenSuccessControlViewModel());
            PageViewModels.Add(new PublisherErrorControlViewModel());
            // Set Initial View Model
            SetInitialViewModel();

            //Register the commands to mediator
            Mediator.Subscribe(ViewModelNavigate.GoToModeSelection, GoToModeSelection);
            // Subscriptions come after the pages are added, so a handler can only index into the
            // full list of twelve pages.
            Mediator.Subscribe(ViewModelNavigate.GoToRegionSelection, GoToRegionSelection);
            Mediator.Subscribe(ViewModelNavigate.GoToProxyConfigurationSelection, GoToProxyConfigurationSelection);
            Mediator.Subscribe(ViewModelNavigate.GoToIEEnhancedSecuritySelection, GoToIEEnhancedSecuritySelection);
            Mediator.Subscribe(ViewModelNavigate.GoToDiagnosticScreenSelection, GoToDiagnosticScreenSelection);
            Mediator.Subscribe(ViewModelNavigate.GoToInsightAccountSelection, GoToInsightAccountSelection);
            Mediator.Subscribe(ViewModelNavigate.GoToBasicOnboardingSelection, GoToBasicOnboardingSelection);
            Mediator.Subscribe(ViewModelNavigate.GoToInTouchAppSelection, GoToInTouchAppSelection);
            Mediator.Subscribe(ViewModelNavigate.GoToPrerequisiteSelection, GoToPrerequisiteSelection);
            Mediator.Subscribe(ViewModelNavigate.GoToRegistrationScreenSelection, GoToRegistrationScreenSelection);
            Mediator.Subscribe(ViewModelNavigate.GoToRegistrationSuccessScreenSelection, GoToRegistrationSuccessScreenSelection);
            Mediator.Subscribe(ViewModelNavigate.ShowPublisherError, ShowPublisherError);
        }

        /// <summary>
        /// Set Initial View Model
        /// </summary>
        private void SetInitialViewModel()
        {
            // Stand-alone Azure or AWS modes start at the diagnostics page (index 4) and skip
            // mode, region and proxy selection; every other mode starts at mode selection (index
            // 0).
            switch (App.Mode)
            {
                case PublisherType.AzureStandAlone:
                case PublisherType.AwsStandAlone:
                    CurrentPageViewModel = PageViewModels[4];
                    break;
                default:
                    CurrentPageViewModel = PageViewModels[0];
                    break;
            }
        }
    }
}
