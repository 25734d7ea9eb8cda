/*
 * Checks the static Mediator's token routing and the two command wrappers. Notify passes its
 * argument to every callback subscribed under that exact token, in subscription order, and ignores
 * other tokens. Subscriptions persist between calls without any instance, so Mediator state is
 * static and outlives each test. That is why every test uses its own token: reusing one would let
 * earlier callbacks fire again.
 */
using System;
using System.Collections.Generic;
using ElleLix.Historian.CloudConfigurator.Commands;
using Xunit;

namespace ElleLix.Historian.CloudConfigurator.Tests
{
    public class CommandsTests
    {
        [Fact]
        public void NotifyRoutesArgsToTheTokensSubscribersInOrder()
        {
            var calls = new List<string>();
            Mediator.Subscribe("Route.A", x => calls.Add("first " + x));
            Mediator.Subscribe("Route.A", x => calls.Add("second " + x));
            Mediator.Subscribe("Route.B", x => calls.Add("other " + x));

            Mediator.Notify("Route.A", "page");
            // A token with no subscribers must add nothing to calls and must not throw.
            Mediator.Notify("Route.None", "page");

            Assert.Equal(new[] { "first page", "second page" }, calls);
        }

        [Fact]
        public void SubscribeListsEachTargetsCallbackOnce()
        {
            var first = new Recorder();
            var second = new Recorder();
            Mediator.Subscribe("Rule.Twice", first.Record);
            // The same method on the same instance, subscribed twice, must still run once, while
            // another instance's Record is counted on its own. So duplicates are judged by target
            // and method together, giving counts of 1 and 1.
            Mediator.Subscribe("Rule.Twice", first.Record);
            Mediator.Subscribe("Rule.Twice", second.Record);

            Mediator.Notify("Rule.Twice", 1);

            Assert.Equal(1, first.Count);
            Assert.Equal(1, second.Count);
        }

        [Fact]
        public void UnsubscribedCallbackIsNotCalled()
        {
            var recorder = new Recorder();
            // Held in one variable so Unsubscribe receives a delegate equal to the one that was
            // subscribed.
            Action<object> callback = recorder.Record;
            Mediator.Subscribe("Rule.Unsubscribe", callback);
            Mediator.Unsubscribe("Rule.Unsubscribe", callback);

            // Notify also accepts a token with no argument.
            Mediator.Notify("Rule.Unsubscribe");

            Assert.Equal(0, recorder.Count);
        }

        [Fact]
        public void DelegateCommandNeedsOneDelegate()
        {
            // Passing both delegates as null must throw; one delegate is enough, as the
            // predicate-only command below shows.
            Assert.Throws<ArgumentNullException>(() => new DelegateCommand<object>(null, null));
        }

        [Fact]
        public void DelegateCommandWithoutPredicateIsEnabledAndRunsItsAction()
        {
            object received = null;
            var command = new RelayCommand(x => received = x);

            Assert.True(command.CanExecute(null));
            command.Execute("go");
            Assert.Equal("go", received);
            // This command has no action, only a predicate. CanExecute follows the predicate, and
            // "no" is not "yes", so it is false.
            Assert.False(new DelegateCommand<string>(null, x => x == "yes").CanExecute("no"));
        }

        /// <summary>
        /// Counts calls so tests can tell apart instances that share the same method.
        /// </summary>
        private sealed class Recorder
        {
            public int Count { get; private set; }

            public void Record(object args)
            {
                this.Count++;
            }
        }
    }
}
