using ElleLix.Historian.CloudConfigurator.Models;
using System.Linq;

namespace ElleLix.Historian.CloudConfigurator.ViewModels
{
    /// <summary>
    /// Publisher Error View Model
    /// </summary>
    public class PublisherErrorControlViewModel : BaseViewModel, IPageViewModel
    {
        private bool isShown;
        private bool showCommandButtons;
        private PublisherError errorObject;
        /// <summary>
        /// Initializes a new instance of the <see cref="PublisherErrorControlViewModel" /> class
        /// </summary>
        public PublisherErrorControlViewModel()
        {
        }
        /// <summary>
        /// Gets or sets flag to specify if the control is being displaed
        /// </summary>
        public bool IsShown
        {
            get
            {
                return isShown;
            }

            set
            {
                isShown = value;
                OnPropertyChanged("IsShown");
            }
        }

        public bool AreButtonsShown
        {
            get
            {
                return showCommandButtons;
            }

            set
            {
                showCommandButtons = value;
                OnPropertyChanged("AreButtonsShown");
            }
        }
        /// <summary>
        /// Gets or sets the error being displayed
        /// </summary>
        public PublisherError ErrorObject
        {
            get
            {
                return errorObject;
            }

            set
            {
                errorObject = value;
                // A null error or a null or empty action list hides the buttons, because the
                // lifted comparison with null is false.
                AreButtonsShown = (errorObject?.ErrorActions?.Count() > 0);
                // Assigning any error, null included, marks the control as shown; nothing in this
                // class sets IsShown back to false.
                IsShown = true;
                OnPropertyChanged("ErrorObject");
            }
        }
    }
}
