/*
 * Lets XAML attach an ICommand to any element so that the command runs when the element finishes
 * loading. Setting the attached value triggers a change callback, and that callback subscribes to
 * the element's Loaded event. When Loaded fires, the handler reads the current value back from the
 * same element and executes it. The command that runs is therefore the one set when Loaded fires,
 * not the one set when the handler was added.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

namespace ElleLix.Historian.CloudConfigurator.Commands
{
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Behaviours", Justification = "Spelling is ok")]
    public static class AttachedBehaviours
    {
        /// <summary>
        /// The field is the attached property's registration, and the change callback passed here
        /// is what connects the command to Loaded.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2211:NonConstantFieldsShouldNotBeVisible", Justification = "Attached behaviour pattern")]
        public static DependencyProperty LoadedCommandProperty =
            DependencyProperty.RegisterAttached("LoadedCommand", typeof(ICommand),
            typeof(AttachedBehaviours),
            new PropertyMetadata(null, (d, e) => OnLoadedCommandChanged(d, e)));


        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "dep", Justification = "Ok with spelling")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Ok a per framework")]
        public static ICommand GetLoadedCommand(DependencyObject depObj)
        {
            return (ICommand)depObj.GetValue(LoadedCommandProperty);
        }

        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "dep", Justification = "Ok with spelling")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Ok a per framework")]
        public static void SetLoadedCommand(DependencyObject depObj, ICommand value)
        {
            depObj.SetValue(LoadedCommandProperty, value);
        }

        private static void OnLoadedCommandChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var element = depObj as FrameworkElement;
            // Only FrameworkElement targets raise Loaded, so other objects and values that are not
            // commands are ignored. The command set at the time runs with a null parameter each
            // time Loaded fires; the handler is added once, so a new command replaces the old one.
            if (element != null && e.NewValue is ICommand) {
                element.Loaded -= OnElementLoaded;
                element.Loaded += OnElementLoaded;
            }
        }

        private static void OnElementLoaded(object sender, RoutedEventArgs args)
        {
            // The sender is the element that raised Loaded, so its own attached command is read
            // here.
            GetLoadedCommand((DependencyObject)sender)?.Execute(null);
        }
    }
}
