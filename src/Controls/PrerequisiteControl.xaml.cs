/*
 * A WPF user control defined entirely by its XAML; the constructor only calls InitializeComponent
 * to build it.
 */
namespace ElleLix.Historian.CloudConfigurator.Controls
{
    /// <summary>
    /// Interaction logic for PrerequisiteControl.xaml
    /// </summary>
    public partial class PrerequisiteControl : System.Windows.Controls.UserControl
    {
        public PrerequisiteControl()
        {
            InitializeComponent();
        }
    }
}
