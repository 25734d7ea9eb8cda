/*
 * Holds the InTouch application path page. It reads the path from
 * Application.Current.Properties["InTouchAppPath"] on construction and writes it back, with the
 * alarms flag, on continue. Setters raise PropertyChanged with literal names, so a renamed
 * property needs its string changed too. Back clears App.SubscriptionType to None and pops the
 * shared navigation stack. Continue pushes this page so the next page can return here.
 */
namespace ElleLix.Historian.CloudConfigurator.ViewModels
{
    using System.Windows;
    using System.Windows.Input;

    using ElleLix.Historian.CloudConfigurator.Commands;
    using ElleLix.Historian.CloudConfigurator.Models;

    public class InTouchAppControlViewModel : BaseViewModel, IPageViewModel
    {
        #region Declarations

        // Command to go to viewmodel
        private ICommand _goToPrevious;

        private ICommand _goToNext;

        private string applicationPath;

        private bool isApplicationPathValid = true;

        private bool isPublishAlarmsVisible;

        private bool includeAlarmsAndEvents;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InTouchAppControlViewModel"/> class.
        /// </summary>
        public InTouchAppControlViewModel()
        {
            // A missing key yields null, which leaves the path empty; a stored value that is not a
            // string throws InvalidCastException.
            ApplicationPath = (string)Application.Current.Properties["InTouchAppPath"];
            // Validity is set only here; the ApplicationPath setter does not recompute it, so a
            // later edit leaves the flag unchanged.
            this.IsApplicationPathValid = !string.IsNullOrEmpty(this.ApplicationPath);
        }

        public bool IsApplicationPathValid
        {
            get
            {
                return this.isApplicationPathValid;
            }
            set
            {
                this.isApplicationPathValid = value;
                OnPropertyChanged("IsApplicationPathValid");
            }
        }

        public bool IsPublishAlarmsVisible
        {
            get
            {
                return this.isPublishAlarmsVisible;
            }
            set
            {
                // Under a Basic subscription any assigned value becomes false, and the
                // notification still fires so bindings read false.
                if(App.SubscriptionType == SubscriptionType.Basic)
                {
                    this.isPublishAlarmsVisible = false;
                }
                else
                {
                    this.isPublishAlarmsVisible = value;
                }
                OnPropertyChanged("IsPublishAlarmsVisible");
            }
        }

        /// <summary>
        /// Gets or sets the <see cref=" application Path "/>.
        /// </summary>
        ///
        /// <value>
        /// The <see cref=" application Path "/>.
        /// </value>
        public string ApplicationPath
        {
            get
            {
                return applicationPath;
            }
            set
            {
                applicationPath = value;

                OnPropertyChanged("ApplicationPath");
            }
        }

        public bool IncludeAlarmsAndEvents
        {
            get
            {
                return includeAlarmsAndEvents;
            }
            set
            {
                includeAlarmsAndEvents = value;

                OnPropertyChanged("IncludeAlarmsAndEvents");
            }
        }
        #endregion

        #region Commands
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
                // Subscription type is reset before leaving, so a later visit starts from
                // SubscriptionType.None.
                return _goToPrevious ?? (_goToPrevious = new RelayCommand(x => { App.SubscriptionType = SubscriptionType.None; Mediator.Notify(App.NavigatePreviousViewModels.Pop(), string.Empty); }));
            }
        }

        /// <summary>
        /// Gets the <see cref=" on Click Continue "/>.
        /// </summary>
        ///
        /// <value>
        /// The <see cref=" on Click Continue "/> ICommand.
        /// </value>
        public ICommand OnClickContinue
        {
            get
            {
                return _goToNext ?? (_goToNext = new RelayCommand(
                    x =>
                    {
                        // Save for later
                        Application.Current.Properties["InTouchAppPath"] = ApplicationPath;
                        // Stores the backing field, which holds the same value as
                        // IncludeAlarmsAndEvents.
                        Application.Current.Properties["IncludeAlarmsAndEvents"] = includeAlarmsAndEvents;

                        // Pushed before navigating, so Back on the prerequisite page pops this
                        // page's entry.
                        App.NavigatePreviousViewModels.Push(ViewModelNavigate.GoToInTouchAppSelection);
                        Mediator.Notify(ViewModelNavigate.GoToPrerequisiteSelection, string.Empty);
                    }));
            }
        }
        #endregion
    }
}
