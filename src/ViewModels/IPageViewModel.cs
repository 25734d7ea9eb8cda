namespace ElleLix.Historian.CloudConfigurator.ViewModels
{
    /// <summary>
    /// A page of the wizard, as MainWindowViewModel holds it.
    /// </summary>
    public interface IPageViewModel
    {
    }
}
