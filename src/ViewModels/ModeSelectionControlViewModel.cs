/*
 * Starts the publishing workflow by recording the chosen source (InTouch, an import file or
 * registration only) in App.Mode and pushing this page onto the back stack. The InTouch and
 * registration choices go straight to the diagnostics page after setting the URL it validates and
 * the region-selection page it moves on to. The import choice first opens a file dialog. A chosen
 * file leads to the same diagnostics step, a cancelled dialog pops back, and a failure is shown as
 * a publisher error with a Retry action that reopens the dialog.
 */
namespace ElleLix.Historian.CloudConfigurator.ViewModels
{
    using ElleLix.Diagnostics;
    using ElleLix.Historian.CloudConfigurator.Commands;
    using ElleLix.Historian.CloudConfigurator.Helper;
    using ElleLix.Historian.CloudConfigurator.Models;
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// View Model for Mode Selection.
    /// </summary>
    internal class ModeSelectionControlViewModel : BaseViewModel, IPageViewModel
    {
        private ICommand _publishInTouch;
        private ICommand _publishExcel;
        private ICommand _publishRegistration;

        /// <summary>
        /// Gets Public InTouch Mode on Selecting InTouch Option for Publishing or Running Diagnostics.
        /// </summary>
        public ICommand PublishInTouch
        {
            get
            {
                return _publishInTouch ?? (_publishInTouch = new RelayCommand(x =>
                {
                    App.Mode = PublisherType.InTouchMode;
                    App.NavigatePreviousViewModels.Push(ViewModelNavigate.GoToModeSelection);
                    // ToString throws if the ClientSettingsProvider.ServiceUri application
                    // property is missing, so that property must be set before this command runs.
                    App.DiagnosticsUrlValidation = Application.Current.Properties["ClientSettingsProvider.ServiceUri"].ToString();
                    App.DiagnosticsNextScreen = ViewModelNavigate.GoToRegionSelection;
                    Mediator.Notify(ViewModelNavigate.GoToDiagnosticScreenSelection, string.Empty);
                }));
            }
        }

        /// <summary>
        /// Gets Import Mode on Selecting Excel Option for Publishing.
        /// </summary>
        public ICommand PublishExcel
        {
            get
            {
                return _publishExcel ?? (_publishExcel = new RelayCommand(x =>
                {
                    App.Mode = PublisherType.ImportMode;
                    App.NavigatePreviousViewModels.Push(ViewModelNavigate.GoToModeSelection);
                    // Mode is set before the dialog opens, so it stays ImportMode even when the
                    // dialog fails or is cancelled.
                    ProcessImport();
                }));
            }
        }

        /// <summary>
        /// Gets Register Mode on Selecting Registration Option for Publishing or Running Diagnostics.
        /// </summary>
        public ICommand PublishRegistration
        {
            get
            {
                return _publishRegistration ?? (_publishRegistration = new RelayCommand(x =>
                {
                    App.Mode = PublisherType.RegisterMode;
                    App.NavigatePreviousViewModels.Push(ViewModelNavigate.GoToModeSelection);
                    App.DiagnosticsUrlValidation = Application.Current.Properties["ClientSettingsProvider.ServiceUri"].ToString();
                    App.DiagnosticsNextScreen = ViewModelNavigate.GoToRegionSelection;
                    Mediator.Notify(ViewModelNavigate.GoToDiagnosticScreenSelection, string.Empty);
                }));
            }
        }

        private static void ProcessImport()
        {
            PublisherError error = null;
            // On false, error carries the Retry action added by ProcessImportFile.
            if (!ProcessImportFile(out error))
            {
                Mediator.Notify(ViewModelNavigate.ShowPublisherError, error);
            }
        }

        /// <summary>
        /// Opens the file dialog and continues to diagnostics for the selected file, or goes back when the dialog is cancelled.
        /// </summary>
        /// <param name="error">Error.</param>
        /// <returns>False if an error occurred; otherwise true.</returns>
        private static bool ProcessImportFile(out PublisherError error)
        {
            ////Process via Excel Importer.
            if (DialogHelper.OpenFileDialog(out error))
            {
                App.DiagnosticsUrlValidation = Application.Current.Properties["ClientSettingsProvider.ServiceUri"].ToString();
                App.DiagnosticsNextScreen = ViewModelNavigate.GoToRegionSelection;
                Mediator.Notify(ViewModelNavigate.GoToDiagnosticScreenSelection, string.Empty);
                return true;
            }

            // False with no error means the dialog was cancelled. Popping takes the most recent
            // back-stack entry, which PublishExcel pushed as this page, and returning true keeps
            // ProcessImport from showing an error.
            if (error == null)
            {
                Mediator.Notify(App.NavigatePreviousViewModels.Pop(), error);
                return true;
            }
            else if (error != null)
            {
                ////Add Retry.
                error.ErrorActions = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, ICommand>>
                {
                    new System.Collections.Generic.KeyValuePair<string, ICommand>("Retry", new DelegateCommand<object>(o =>
                    {
                        // Queues ProcessImport at Background priority on the dispatcher of the
                        // thread running the Retry command, so it runs after pending input and
                        // rendering work. The back stack is not pushed again.
                        Dispatcher.CurrentDispatcher.BeginInvoke(
                            new Action(() =>
                            {
                                ProcessImport();
                            }),
                            DispatcherPriority.Background);
                    })),
                };
            }

            return false;
        }
    }
}
