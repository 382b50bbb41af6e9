/*
 * Tests BuiltinDialogSupport for actions on one shared online edit context. One test checks that
 * an error thrown while showing a dialog reaches the caller's callback as a failure. The other
 * checks that the same context can be force-cancelled in two actions in a row. ActionStarted is
 * called before any dialog or cancel on the context.
 */
using System;
using Fdi.DeviceModelServices.Managed;
using Fdi.DeviceModelServices.Managed.Errors;
using Xunit;
using ZenbeFen.FdiDtm.FdiLayer.ActionManagement;

namespace ZenbeFen.FdiDtm.Tests
{
    /// <summary>The built-in dialogs an EDD method opens while one of its actions runs on an edit context.</summary>
    public sealed class BuiltinDialogSupportTests
    {
        /// <summary>
        /// The edit context has id 5 and is shared by every action in a test.
        /// </summary>
        private readonly EditContext _EditContext = new EditContext(5, EditContextType.Online);

        [Fact]
        public void A_dialog_the_user_interface_fails_to_show_completes_as_failed()
        {
            // Every request to show a dialog throws.
            var support = new BuiltinDialogSupport(null) { HandleActionRequestCallback = (sender, args) => throw new InvalidOperationException("no window") };
            // The action has to be started on the context before a dialog can be opened on it.
            support.ActionStarted(Guid.NewGuid(), _EditContext);
            var callback = new Callback();

            support.StartShowSelectionDialog(_EditContext, new CallIdentifier("method"), "<selection/>", callback);

            // The exception is reported through OnFailed instead of escaping the call.
            Assert.NotNull(callback.Error);
        }

        [Fact]
        public void An_edit_context_can_be_force_cancelled_again_in_a_later_action()
        {
            var support = new BuiltinDialogSupport(null);
            var completions = 0;
            // Two actions with distinct ids run on the same edit context, one after the other.
            foreach (var invokeActionId in new[] { Guid.NewGuid(), Guid.NewGuid() })
            {
                support.ActionStarted(invokeActionId, _EditContext);
                support.ForceCancelAction(_EditContext, () => completions++);
                // Completing the action ends the cancel, so the next action can cancel the context
                // again.
                support.ActionCompleted(invokeActionId, _EditContext);
            }

            // Each force-cancel invokes its completion callback once: two actions give 2.
            Assert.Equal(2, completions);
        }

        private sealed class Callback : ICallback<uint>
        {
            public Error Error { get; private set; }

            public void OnFinished(CallIdentifier callIdentifier, uint result)
            {
            }

            public void OnFailed(CallIdentifier callIdentifier, Error error) => Error = error;
        }
    }
}
