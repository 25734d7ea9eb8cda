namespace ElleLix.Historian.CloudConfigurator.Models
{
    /// <summary>
    /// The subscription type a registration is made for.
    /// </summary>
    public enum SubscriptionType
    {
        None,

        Unknown,

        Basic,

        Trial,

        Paid
    }
}
