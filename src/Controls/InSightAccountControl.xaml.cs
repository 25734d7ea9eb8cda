/*
 * A WPF user control whose content comes wholly from its XAML, which InitializeComponent builds in
 * the constructor.
 */
namespace ElleLix.Historian.CloudConfigurator.Controls
{
    /// <summary>
    /// Interaction logic for InSightAccountControl.xaml
    /// </summary>
    public partial class InSightAccountControl : System.Windows.Controls.UserControl
    {
        public InSightAccountControl()
        {
            InitializeComponent();
        }
    }
}
