/*
 * Checks RelayCommand from the caller's side: Execute hands its parameter to the action,
 * CanExecute answers from the optional predicate and is true when there is none, and the
 * constructor rejects a null action.
 */
using System;
using Xunit;

namespace DragAndDrop.Tests
{
    public class RelayCommandTests
    {
        [Fact]
        public void Execute_calls_the_action_with_the_parameter()
        {
            object received = null;
            new RelayCommand(p => received = p).Execute("go");

            Assert.Equal("go", received);
        }

        [Fact]
        public void CanExecute_follows_the_predicate_and_is_true_without_one()
        {
            var command = new RelayCommand(p => { }, p => (int)p > 0);

            Assert.True(command.CanExecute(1));
            // Zero fails the predicate p > 0, so CanExecute is false.
            Assert.False(command.CanExecute(0));
            Assert.True(new RelayCommand(p => { }).CanExecute(null));
        }

        [Fact]
        public void A_null_action_throws()
        {
            Assert.Throws<ArgumentNullException>(() => new RelayCommand(null));
        }
    }
}
