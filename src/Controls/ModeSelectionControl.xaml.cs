/*
 * A WPF user control with no behaviour in code; its constructor builds the elements its XAML
 * declares.
 */
namespace ElleLix.Historian.CloudConfigurator.Controls
{
    /// <summary>
    /// Interaction logic for ModeSelectionControl.xaml
    /// </summary>
    public partial class ModeSelectionControl : System.Windows.Controls.UserControl
    {
        public ModeSelectionControl()
        {
            InitializeComponent();
        }
    }
}
