namespace ElleLix.Historian.CloudConfigurator.Models
{
    /// <summary>
    /// Model Representing the answer of the publisher's licensing.
    /// </summary>
    public class LicensingResponse
    {
        /// <summary>
        /// Gets or sets the License Type.
        /// </summary>
        public LicenseType LicenseType
        {
            get;
            set;
        }
    }
}
