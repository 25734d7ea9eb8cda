namespace ElleLix.Historian.CloudConfigurator.Models
{
    using System.Collections.Generic;
    using System.Windows.Input;

    /// <summary>
    /// Model Representing a Publisher Error.
    /// </summary>
    public class PublisherError
    {
        private IEnumerable<KeyValuePair<string, ICommand>> _errorActions;

        /// <summary>
        /// Gets or sets the Error Title.
        /// </summary>
        public string ErrorTitle
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Error Message.
        /// </summary>
        public string ErrorMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Additional Error Message.
        /// </summary>
        public string AdditionalErrorMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Error Actions.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public IEnumerable<KeyValuePair<string, ICommand>> ErrorActions
        {
            get
            {
                return this._errorActions;
            }

            set
            {
                // A null value means the error view offers no actions.
                this._errorActions = value;
            }
        }
    }
}
