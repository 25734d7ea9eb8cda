/*
 * A WPF user control that adds no code: the constructor loads the elements and bindings its XAML
 * declares.
 */
namespace ElleLix.Historian.CloudConfigurator.Controls
{
    /// <summary>
    /// Interaction logic for ProxyConfigurationControl.xaml
    /// </summary>
    public partial class ProxyConfigurationControl : System.Windows.Controls.UserControl
    {
        public ProxyConfigurationControl()
        {
            InitializeComponent();
        }
    }
}
