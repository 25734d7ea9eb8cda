namespace ElleLix.Historian.CloudConfigurator.Models
{
    /// <summary>
    /// Contract of the publisher's licensing, loaded from the StatisticsAssembly setting.
    /// </summary>
    public interface IPublisherLicensing
    {
        /// <summary>
        /// Gets the licence found on this system.
        /// </summary>
        /// <returns>The licensing response.</returns>
        LicensingResponse GetLicensingInfo();
    }
}
