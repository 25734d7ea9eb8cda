using System;
using System.Windows.Input;

namespace ElleLix.Historian.CloudConfigurator.Commands
{
    /// <summary>
    /// A command whose sole purpose is to 
    /// relay its functionality to other
    /// objects by invoking delegates. The
    /// default return value for the CanExecute
    /// method is 'true'.
    /// </summary>
    /// <typeparam name="T">
    /// Type of the command parameter
    /// </typeparam>
    public class DelegateCommand<T> : ICommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="executeMethod"></param>
        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="executeMethod"></param>
        /// <param name="canExecuteMethod"></param>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            // Only one delegate is required. With no execute delegate Execute does nothing, and
            // with no predicate CanExecute always returns true.
            if (executeMethod == null && canExecuteMethod == null) {
                throw new ArgumentNullException("executeMethod", "Both the executeMethod and canExecuteMethod delegates cannot be null.");
            }

            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        /// <summary>
        /// Defines the method that determines
        /// whether the command can execute in
        /// its current state.
        /// </summary>
        /// <param name="parameter">
        /// Data used by the command.
        /// If the command does not require data
        /// to be passed, this object can be set to null.
        /// </param>
        public bool CanExecute(object parameter)
        {
            // The cast requires parameter to be a T, or InvalidCastException is thrown. A null
            // parameter works only when T is a reference or nullable type.
            return this.CanExecute((T)parameter);
        }

        /// <summary>
        /// Defines the method to be called when
        /// the command is invoked.
        /// </summary>
        /// <param name="parameter">
        /// Data used by the command. If the command
        /// does not require data to be passed, this
        /// object can be set to null.
        /// </param>
        public void Execute(object parameter)
        {
            // Same cast rule as CanExecute: a wrong type throws, and null throws when T is a
            // non-nullable value type.
            this.Execute((T)parameter);
        }

        /// <summary>
        /// Occurs when the CanExecute property changes on the DelegateCommand<T> class.
        /// </summary>
        /// <remarks>
        /// The ICommand interface demands this event.  It's the standard event to which anyone
        /// may assign a delegate so that the delegate receives change notifications for the
        /// <see cref="ICommand.CanExecute"></see> method of this command. The delegate is hooked
        /// to <see cref="CommandManager.RequerySuggested"></see>, so it runs whenever WPF requeries.
        /// </remarks>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        #region Infrastructure

        #region Private Methods

        private bool CanExecute(T parameter)
        {
            // A missing predicate means the command is always enabled.
            if (this.canExecuteMethod == null) {
                return true;
            }

            return this.canExecuteMethod(parameter);
        }

        private void Execute(T parameter)
        {
            if (this.executeMethod == null) {
                return;
            }

            this.executeMethod(parameter);
        }

        #endregion Private Methods

        #region Private Members

        private readonly Action<T> executeMethod;
        private readonly Func<T, bool> canExecuteMethod;

        #endregion Private Members

        #endregion Infrastructure
    }
}
