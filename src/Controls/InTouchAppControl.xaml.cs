using System.Windows;

using ElleLix.Historian.CloudConfigurator.ViewModels;

namespace ElleLix.Historian.CloudConfigurator.Controls
{
    /// <summary>
    /// Interaction logic for InTouchAppControl.xaml
    /// </summary>
    public partial class InTouchAppControl : System.Windows.Controls.UserControl
    {
        public InTouchAppControl()
        {
            InitializeComponent();
        }

        private void InTouchAppControlLoaded(object sender, RoutedEventArgs e)
        {
            // The chosen region decides whether alarms can be published; the view model is made
            // before a region is chosen, so it is told when the page is shown.
            ((InTouchAppControlViewModel)this.DataContext).IsPublishAlarmsVisible = App.AlarmsEnabled;
        }
    }
}
