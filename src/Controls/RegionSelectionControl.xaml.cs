using System.Windows;

using ElleLix.Historian.CloudConfigurator.ViewModels;

namespace ElleLix.Historian.CloudConfigurator.Controls
{
    /// <summary>
    /// Interaction logic for RegionSelectionControl.xaml
    /// </summary>
    public partial class RegionSelectionControl : System.Windows.Controls.UserControl
    {
        public RegionSelectionControl()
        {
            InitializeComponent();
        }

        private void RegionSelectionControlLoaded(object sender, RoutedEventArgs e)
        {
            // The regions are loaded once, when the page is first shown.
            ((RegionSelectionControlViewModel)this.DataContext).LoadRegionInfo();
        }
    }
}
