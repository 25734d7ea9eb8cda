/*
 * Holds one region's location, type, addresses and feature flags as plain settable properties,
 * with no logic.
 */
namespace ElleLix.Historian.CloudConfigurator
{
    internal class Region
    {
        public string Location { get; set; }

        public string Type { get; set; }

        public string DataSourceUrl { get; set; }

        public string HelpUrl { get; set; }

        public string BaseUrl { get; set; }

        public bool EssentialEnabled { get; set; }

        public bool AlarmsEnabled { get; set; }
    }
}
