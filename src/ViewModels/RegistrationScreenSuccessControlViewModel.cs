namespace ElleLix.Historian.CloudConfigurator.ViewModels
{
    /// <summary>
    /// Registration Success View Model
    /// </summary>
    public class RegistrationScreenSuccessControlViewModel : BaseViewModel, IPageViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrationScreenSuccessControlViewModel" /> class
        /// </summary>
        public RegistrationScreenSuccessControlViewModel()
        {
            
        }
    }
}
