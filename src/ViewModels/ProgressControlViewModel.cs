namespace ElleLix.Historian.CloudConfigurator.ViewModels
{
    /// <summary>
    /// Progress Control View Model
    /// </summary>
    public class ProgressControlViewModel : BaseViewModel
    {
        /// <summary>
        /// Flag if the control is being displaed
        /// </summary>
        private bool isShown;

        /// <summary>
        /// Message
        /// </summary>
        private string message = string.Empty;

        /// <summary>
        /// Message detail
        /// </summary>
        private string messageDetail = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressControlViewModel" /> class
        /// </summary>
        public ProgressControlViewModel()
        {
        }

        /// <summary>
        /// Gets or sets flag to specify if the busy indicator is shown
        /// </summary>
        public bool IsShown
        {
            get
            {
                return this.isShown;
            }

            set
            {
                this.isShown = value;
                this.OnPropertyChanged("IsShown");
            }
        }
        /// <summary>
        /// Gets or sets message string
        /// </summary>
        public string Message
        {
            get
            {
                return this.message;
            }

            set
            {
                this.message = value;
                this.OnPropertyChanged("Message");
            }
        }

        /// <summary>
        /// Gets or sets message detail
        /// </summary>
        public string MessageDetail
        {
            get
            {
                return this.messageDetail;
            }

            set
            {
               this.messageDetail = value;
               this.OnPropertyChanged("MessageDetail");
            }
        }

        /// <summary>
        /// Sets if the busy indicator is shown and the message display on the control
        /// </summary>
        /// <param name="messageToDisplay">Message to display</param>
        public void Show(string messageToDisplay)
        {
            // IsShown is raised before the message, so bound views see the indicator turn on and
            // then receive the text.
            this.IsShown = true;
            this.Message = messageToDisplay;
            // The detail is cleared on every Show so text from an earlier operation is not left
            // under the new message.
            this.MessageDetail = string.Empty;
        }

        /// <summary>
        /// Hides the busy indicator
        /// </summary>
        public void Hide()
        {
            // Hide leaves Message and MessageDetail as they are; the next Show replaces the
            // message and clears the detail.
            this.IsShown = false;
        }
    }
}
