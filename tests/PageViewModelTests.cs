/*
 * Checks derived state on two view models. On the region page, the environment selection filters
 * the region list, and null restores the full list. On the error page, button visibility depends
 * on whether ErrorActions has entries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ElleLix.Historian.CloudConfigurator.Commands;
using ElleLix.Historian.CloudConfigurator.Models;
using ElleLix.Historian.CloudConfigurator.ViewModels;
using Xunit;

namespace ElleLix.Historian.CloudConfigurator.Tests
{
    public class PageViewModelTests
    {
        [Fact]
        public void DefaultRegionsShowProductionAndTheEnvironmentFilters()
        {
            var regionPage = new RegionSelectionControlViewModel();

            regionPage.LoadDefaultRegions();
            Assert.Equal(new[] { "North\u00A0America", "Europe", "Australia" }, regionPage.InsightRegions.Select(r => r.Location));
            // Assert.StartsWith takes the expected start first, so each DataSourceUrl must begin
            // with its own BaseUrl.
            Assert.All(regionPage.InsightRegions, r => Assert.StartsWith(r.BaseUrl, r.DataSourceUrl));

            regionPage.SelectedEnvironment = "Quality Assurance";
            // Selecting this environment must leave exactly one region.
            var qa = Assert.Single(regionPage.InsightRegions);
            Assert.Equal("https://qa-server.example/DataSource", qa.DataSourceUrl);

            // Null clears the filter, listing all six regions rather than only the three defaults.
            regionPage.SelectedEnvironment = null;
            Assert.Equal(6, regionPage.InsightRegions.Count);
        }

        [Fact]
        public void ErrorPageShowsButtonsOnlyForActions()
        {
            var errorPage = new PublisherErrorControlViewModel();

            errorPage.ErrorObject = new PublisherError
            {
                ErrorTitle = "Title",
                ErrorActions = new List<KeyValuePair<string, ICommand>> { new KeyValuePair<string, ICommand>("Retry", new RelayCommand(x => { })) }
            };
            Assert.True(errorPage.AreButtonsShown);
            // IsShown is true once an error with a title is set.
            Assert.True(errorPage.IsShown);

            // Both a null list and an empty list must hide the buttons.
            errorPage.ErrorObject = new PublisherError { ErrorTitle = "Title", ErrorActions = null };
            Assert.False(errorPage.AreButtonsShown);

            errorPage.ErrorObject = new PublisherError { ErrorActions = new List<KeyValuePair<string, ICommand>>() };
            Assert.False(errorPage.AreButtonsShown);
        }
    }
}
