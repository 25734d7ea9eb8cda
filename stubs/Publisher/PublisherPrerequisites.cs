// Stand-in for the publisher's prerequisite checker, which the configurator loads through the
// PublisherPrerequisite setting.
using System.Globalization;
using ElleLix.Historian.CloudConfigurator.Models;

namespace ElleLix.Historian.InTouchTagImport
{
    /// <summary>
    /// Checks the InTouch application folder given as PublisherData, and explains the publisher's
    /// exit codes.
    /// </summary>
    public class PublisherPrerequisites : IPublisherContract
    {
        public object PublisherData { get; set; }

        public string ErrorMessageTitle { get; private set; }

        public string ErrorMessage { get; private set; }

        public bool ArePrerequisitesMeet()
        {
            var applicationPath = this.PublisherData as string;
            if (!InTouchHelper.CanAccessTagNameFile(applicationPath))
            {
                this.ErrorMessageTitle = "InTouch application not accessible";
                this.ErrorMessage = string.Format(
                    CultureInfo.CurrentCulture,
                    "The tag file of the InTouch application in '{0}' cannot be read, or the application is open for editing.",
                    applicationPath);
                return false;
            }

            var version = -1;
            if (!InTouchHelper.IsValidInTouchVersionInstalled(applicationPath, ref version))
            {
                this.ErrorMessageTitle = "InTouch version not supported";
                this.ErrorMessage = string.Format(
                    CultureInfo.CurrentCulture,
                    "The InTouch application in '{0}' has tag file version {1}; version 5 (InTouch 10.0) or later is needed.",
                    applicationPath,
                    version);
                return false;
            }

            return true;
        }

        public void SetErrorMessageBasedOnCode(int errorCode)
        {
            if (errorCode == Program.MissingRegistrationDetails)
            {
                this.ErrorMessageTitle = "Registration details missing";
                this.ErrorMessage = "The publisher was given no registration details.";
                return;
            }

            this.ErrorMessageTitle = "Publisher error";
            this.ErrorMessage = string.Format(CultureInfo.CurrentCulture, "The publisher ended with exit code {0}.", errorCode);
        }
    }
}
