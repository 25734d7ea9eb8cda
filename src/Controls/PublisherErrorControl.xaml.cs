/*
 * A WPF user control with nothing but a constructor, which builds the content declared in its XAML
 * markup.
 */
namespace ElleLix.Historian.CloudConfigurator.Controls
{
    /// <summary>
    /// Interaction logic for PublisherErrorControl.xaml
    /// </summary>
    public partial class PublisherErrorControl : System.Windows.Controls.UserControl
    {
        public PublisherErrorControl()
        {
            InitializeComponent();
        }
    }
}
