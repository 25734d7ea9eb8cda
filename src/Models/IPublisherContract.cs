namespace ElleLix.Historian.CloudConfigurator.Models
{
    /// <summary>
    /// Contract of the publisher's prerequisite checker, loaded from the PublisherPrerequisite setting.
    /// </summary>
    public interface IPublisherContract
    {
        /// <summary>
        /// Gets or sets the data the check runs on.
        /// </summary>
        object PublisherData { get; set; }

        /// <summary>
        /// Gets the Error Message Title.
        /// </summary>
        string ErrorMessageTitle { get; }

        /// <summary>
        /// Gets the Error Message.
        /// </summary>
        string ErrorMessage { get; }

        /// <summary>
        /// Checks whether Prerequisites are meet.
        /// </summary>
        /// <returns>true if Prerequisites are meet, otherwise false.</returns>
        bool ArePrerequisitesMeet();

        /// <summary>
        /// Sets the error title and message for an exit code of the publisher.
        /// </summary>
        /// <param name="errorCode">The exit code.</param>
        void SetErrorMessageBasedOnCode(int errorCode);
    }
}
