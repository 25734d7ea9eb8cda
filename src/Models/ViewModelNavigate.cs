/*
 * Holds the message keys that view models pass to Mediator.Notify to ask for a screen change or an
 * error page. Each key's text equals its field name.
 */
namespace ElleLix.Historian.CloudConfigurator.Models
{
    internal static class ViewModelNavigate
    {
        internal static string GoToModeSelection = "GoToModeSelection";

        internal static string GoToRegionSelection = "GoToRegionSelection";

        internal static string GoToProxyConfigurationSelection = "GoToProxyConfigurationSelection";

        internal static string GoToIEEnhancedSecuritySelection = "GoToIEEnhancedSecuritySelection";

        internal static string GoToDiagnosticScreenSelection = "GoToDiagnosticScreenSelection";

        internal static string GoToInsightAccountSelection = "GoToInsightAccountSelection";

        internal static string GoToBasicOnboardingSelection = "GoToBasicOnboardingSelection";

        internal static string GoToInTouchAppSelection = "GoToInTouchAppSelection";

        internal static string GoToPrerequisiteSelection = "GoToPrerequisiteSelection";

        internal static string GoToRegistrationScreenSelection = "GoToRegistrationScreenSelection";

        internal static string GoToRegistrationSuccessScreenSelection = "GoToRegistrationSuccessScreenSelection";

        /// <summary>
        /// The GoTo keys are sent with an empty string as payload. This key is sent with a
        /// PublisherError as its payload, and that model holds the title, message and optional
        /// Retry actions to show.
        /// </summary>
        internal static string ShowPublisherError = "ShowPublisherError";
    }
}
