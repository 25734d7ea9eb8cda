namespace ElleLix.Historian.CloudConfigurator.Models
{
    /// <summary>
    /// The licence the publisher's licensing reports for this system.
    /// </summary>
    public enum LicenseType
    {
        None,

        NoLicense
    }
}
