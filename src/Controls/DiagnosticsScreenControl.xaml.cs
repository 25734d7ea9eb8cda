/*
 * A WPF user control without code of its own: the constructor loads everything the XAML declares,
 * and nothing more.
 */
namespace ElleLix.Historian.CloudConfigurator.Controls
{
    /// <summary>
    /// Interaction logic for DiagnosticsScreenControl.xaml
    /// </summary>
    public partial class DiagnosticsScreenControl : System.Windows.Controls.UserControl
    {
        public DiagnosticsScreenControl()
        {
            InitializeComponent();
        }
    }
}
