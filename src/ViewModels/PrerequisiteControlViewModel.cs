/*
 * Runs the registration prerequisite checks on a BackgroundWorker thread and moves to the
 * registration page when they pass. The check first loads the prerequisites assembly through
 * PrerequisiteService. Only for InTouch sources does it then check the application at the
 * InTouchAppPath property. Failures are reported through the Mediator as publisher errors, and a
 * failed application check gets a Retry action that reruns the whole check on the dispatcher.
 */
namespace ElleLix.Historian.CloudConfigurator.ViewModels
{
    using ElleLix.Diagnostics;
    using System;
    using System.Threading;
    using System.ComponentModel;
    using ElleLix.Historian.CloudConfigurator.Commands;
    using ElleLix.Historian.CloudConfigurator.Models;
    using System.Windows;
    using System.Windows.Input;
    using ElleLix.Historian.CloudConfigurator.Services;
    using System.Windows.Threading;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// View Model for Prerequisite Checker Control.
    /// </summary>
    public class PrerequisiteControlViewModel : ProgressControlViewModel, IPageViewModel
    {
        private ICommand _prerequisiteCheck;

        /// <summary>
        /// Gets Triggers Prerequisites Check.
        /// </summary>
        public ICommand OnPrerequisiteCheck
        {
            get
            {
                return _prerequisiteCheck ?? (_prerequisiteCheck = new RelayCommand(x =>
                {
                    Execute();
                }));
            }
        }

        /// <summary>
        /// Triggers the workflow.
        /// </summary>
        public void Execute()
        {
            // DoWork runs on a thread-pool thread, so the check and its Mediator notifications run
            // off the calling thread; the result of CheckRegistrationPrerequisites is discarded.
            using (BackgroundWorker bw = new BackgroundWorker())
            {
                bw.DoWork += new DoWorkEventHandler(DoPrerequisiteCheck);
                bw.RunWorkerAsync();
            }
        }

        /// <summary>
        ///  Checks the registration prerequisites in the background.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "ElleLix.Historian.CloudConfigurator.ViewModels.ProgressControlViewModel.set_Message(System.String)", Justification = "This is not required since Localization is not planned.")]
        public void DoPrerequisiteCheck(object sender, DoWorkEventArgs e)
        {
            CheckRegistrationPrerequisites();
        }

        /// <summary>
        /// Checks the prerequisites for registration.
        /// </summary>
        /// <returns>True or false to indicate whether the prerequisites are met or not.</returns>
        public bool CheckRegistrationPrerequisites()
        {
            PublisherError error = null;
            if (!PrerequisiteService.LoadPrerequisitesAssembly(out error))
            {
                // Only a load error stops the check; with no checker configured the
                // prerequisites count as met.
                if (error != null)
                {
                    Mediator.Notify(ViewModelNavigate.ShowPublisherError, error);

                    return false;
                }
            }

            // Register and import modes have no InTouch application to inspect, so they go to
            // registration as soon as the assembly step passes.
            if (App.Mode == PublisherType.RegisterMode || App.Mode == PublisherType.ImportMode)
            {
                Mediator.Notify(ViewModelNavigate.GoToRegistrationScreenSelection, string.Empty);
                return true;
            }

            // The as cast passes null when the property is missing or is not a string.
            if (!PrerequisiteService.ArePrerequisitesMeet(Application.Current.Properties["InTouchAppPath"] as string, out error))
            {
                // A failure without an error object gets no Retry action and is still sent as
                // ShowPublisherError, with a null payload.
                if (error != null)
                {
                    ////Add Retry.
                    error.ErrorActions = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, ICommand>>
                {
                    new System.Collections.Generic.KeyValuePair<string, ICommand>("Retry", new DelegateCommand<object>(o =>
                    {
                        // Retry passes the connecting message to the inherited Show, then queues
                        // the recheck on the dispatcher of the thread running the command. The 500
                        // ms sleep blocks that thread before rechecking, and the recheck runs
                        // there rather than on a background worker.
                        Show(Resource.ConnectingToGalletoOnline);
                        Dispatcher.CurrentDispatcher.BeginInvoke(
                            new Action(() =>
                            {
                                Thread.Sleep(500);
                                CheckRegistrationPrerequisites();
                            }),
                            DispatcherPriority.Background);
                    })),
                };
                }

                Mediator.Notify(ViewModelNavigate.ShowPublisherError, error);

                return false;
            }

            Mediator.Notify(ViewModelNavigate.GoToRegistrationScreenSelection, string.Empty);

            return true;
        }
    }
}
