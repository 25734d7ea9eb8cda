/*
 * A WPF user control with no logic of its own; its constructor only builds the content declared in
 * the XAML.
 */
namespace ElleLix.Historian.CloudConfigurator.Controls
{
    /// <summary>
    /// Interaction logic for BasicOnboardingControl.xaml
    /// </summary>
    public partial class BasicOnboardingControl : System.Windows.Controls.UserControl
    {
        public BasicOnboardingControl()
        {
            InitializeComponent();
        }
    }
}
