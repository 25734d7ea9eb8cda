using System;

namespace ElleLix.Historian.CloudConfigurator.Commands
{
    /// <summary>
    /// A DelegateCommand that takes any parameter.
    /// </summary>
    public class RelayCommand : DelegateCommand<object>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="executeMethod"></param>
        public RelayCommand(Action<object> executeMethod)
            : base(executeMethod)
        {
        }
    }
}
