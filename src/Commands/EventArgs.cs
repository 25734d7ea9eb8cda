using System;

namespace ElleLix.Historian.CloudConfigurator.Commands
{
    /// <summary>
    /// The custom event argument for event with data
    /// </summary>
    /// <typeparam name="T">Type of data returned</typeparam>
    public class EventArgs<T> : EventArgs
    {
        /// <summary>
        /// Constructor that takes the value
        /// </summary>
        /// <param name="value">Data represented by the event</param>
        public EventArgs(T value)
        {
            // Value is set only here, and the private setter keeps it fixed for the life of these
            // event arguments.
            Value = value;
        }

        /// <summary>
        /// The data represented by the event
        /// </summary>
        public T Value { get; private set; }
    }
}
