namespace ElleLix.Historian.CloudConfigurator.ViewModels
{
    using System.Windows;
    using System.Windows.Input;

    using ElleLix.Historian.CloudConfigurator.Commands;
    using ElleLix.Historian.CloudConfigurator.Models;

    /// <summary>
    /// This page is shown when IE enhanced security is on, and it only offers the way back.
    /// </summary>
    public class IESecurityControlViewModel : BaseViewModel, IPageViewModel
    {
        #region Declarations

        // Command to go to viewmodel
        private ICommand _goToPrevious;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="IESecurityControlViewModel"/> class.
        /// </summary>
        public IESecurityControlViewModel()
        {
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
                // Pop throws on an empty stack. The region page pushes itself before navigating
                // here.
                return _goToPrevious ?? (_goToPrevious = new RelayCommand(x => { Mediator.Notify(App.NavigatePreviousViewModels.Pop(), string.Empty); }));
            }
        }
        #endregion
    }
}
