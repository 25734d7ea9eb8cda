namespace ElleLix.Historian.CloudConfigurator.Controls
{
    /// <summary>
    /// Interaction logic for IESecurityControl.xaml
    /// </summary>
    public partial class IESecurityControl : System.Windows.Controls.UserControl
    {
        public IESecurityControl()
        {
            InitializeComponent();
        }
    }
}
