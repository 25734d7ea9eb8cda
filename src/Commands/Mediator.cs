using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace ElleLix.Historian.CloudConfigurator.Commands
{
    /// <summary>
    /// Mediator implementation.
    /// </summary>
    public static class Mediator
    {
        /// <summary>
        /// Dictionary of lists of subscribers
        /// </summary>
        private static IDictionary<string, List<Action<object>>> _subscribers
            = new Dictionary<string, List<Action<object>>>();

        /// <summary>
        /// Function to allow an object's method (callback)
        /// the ability to be called when a specific key is notified.
        /// </summary>
        /// <param name="token">The key</param>
        /// <param name="callback">The object's method</param>
        public static void Subscribe(string token, Action<object> callback)
        {
            // The first subscriber to a token creates its list. Tokens use the dictionary's
            // default comparer, so they are case-sensitive, and a null token throws
            // ArgumentNullException.
            if (!_subscribers.ContainsKey(token)) {
                var list = new List<Action<object>>();
                list.Add(callback);
                _subscribers.Add(token, list);
            }
            else {
                bool found = false;
                // A callback is not added when the same method of the same target object is
                // already listed; another object's callback is added.
                foreach (Action<object> a in _subscribers[token]) {
                    if (a.Method.ToString() == callback?.Method.ToString() && a.Target == callback?.Target) {
                        found = true;
                    }
                }

                if (!found) {
                    _subscribers[token].Add(callback);
                }
            }
        }

        /// <summary>
        /// Unsubscribe the object's method from the key
        /// </summary>
        /// <param name="token">The key</param>
        /// <param name="callback">The object's method</param>
        public static void Unsubscribe(string token, Action<object> callback)
        {
            if (_subscribers.ContainsKey(token)) {
                _subscribers[token].Remove(callback);
            }
        }

        /// <summary>
        /// Notify all objects subscribed to a key
        /// </summary>
        /// <param name="token">The key</param>
        /// <param name="args">Notification arguments</param>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        public static void Notify(string token, object args = null)
        {
            if (_subscribers.ContainsKey(token)) {
                // Callbacks run synchronously in subscription order. Subscribing or unsubscribing
                // on the same token from inside a callback changes the list mid-enumeration, and
                // the foreach then throws.
                foreach (var item in _subscribers[token]) {
                    item(args);
                }
            }
        }
    }
}
