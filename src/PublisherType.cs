namespace ElleLix.Historian.CloudConfigurator
{
    /// <summary>
    /// The kind of publishing the wizard is run for.
    /// </summary>
    public enum PublisherType
    {
        Historian,

        InTouch,

        System,

        InTouchMode,

        ImportMode,

        RegisterMode,

        AzureStandAlone,

        AwsStandAlone
    }
}
