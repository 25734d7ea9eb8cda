// Stand-in for the publisher's licensing. A licence check stays in force: it always answers
// that this system has no licence.
using ElleLix.Historian.CloudConfigurator.Models;

namespace ElleLix.Historian.Licensing
{
    /// <summary>
    /// Licensing that finds no licence.
    /// </summary>
    public class PublisherLicensing : IPublisherLicensing
    {
        public LicensingResponse GetLicensingInfo()
        {
            return new LicensingResponse { LicenseType = LicenseType.NoLicense };
        }
    }
}
