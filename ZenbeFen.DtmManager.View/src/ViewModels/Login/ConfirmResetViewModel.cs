/*
 * Backs a reset confirmation screen: confirming calls the reset service and reports the outcome
 * through published events, and cancelling publishes "ShowEnterPasswordView". While the reset
 * runs, IsWaiting is true and both commands are disabled; the finally block restores them on every
 * path, including the early return. A successful reset publishes "ResetWithSuccess". A locked
 * package that carries a cause publishes "ResetFailed", with the cause left in ResetFailedDetails
 * for handlers to read.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.Infrastructure;
using ZenbeFen.DtmManager.Interfaces.Services;

namespace ZenbeFen.DtmManager.View.ViewModels.Login
{
    public class ConfirmResetViewModel : BaseNavigationViewModel
    {
        private readonly IResetService _ResetService;

        private bool _IsWaiting;
        public bool IsWaiting
        {
            get { return _IsWaiting; }
            set { SetProperty(ref _IsWaiting, value); }
        }

        public Command CancelCommand { get; }
        public Command ConfirmCommand { get; }

        /// <summary>
        /// This is a public field, not a property, so writing it raises no change notification. It
        /// is set just before "ResetFailed" is published, so handlers that receive this instance
        /// can read it.
        /// </summary>
        public string ResetFailedDetails;

        //======================================================================
        public ConfirmResetViewModel(IResetService resetService,
                                     ILoggerFacade loggerFacade,
                                     IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            _ResetService = resetService;

            ConfirmCommand = new Command(OnConfirmCommand) { IsEnabled = true };
            CancelCommand = new Command(OnCancelCommand) { IsEnabled = true };
        }

        private void OnCancelCommand()
        {
            EventAggregator.Publish("ShowEnterPasswordView", this);
        }

        private async void OnConfirmCommand()
        {
            IsWaiting = true;
            ConfirmCommand.IsEnabled = false;
            CancelCommand.IsEnabled = false;

            bool isError = false;
            try
            {
                // ConfigureAwait(true) resumes on the captured context, so the property and
                // command updates after the await run there, on the UI thread when the command is
                // invoked from the UI.
                await _ResetService.ResetAsync().ConfigureAwait(true);
            }
            catch (PackageLockedException e)
            {
                // A locked package is always an error; only one with a cause publishes
                // "ResetFailed".
                isError = true;
                if (e.Cause != null)
                {
                    ResetFailedDetails = e.Cause;
                    EventAggregator.Publish("ResetFailed", this);
                }
            }
            catch (DtmException) { return; }
            finally
            {
                IsWaiting = false;
                ConfirmCommand.IsEnabled = true;
                CancelCommand.IsEnabled = true;
            }

            // Reached only when no exception escaped or a lock was caught; a DtmException
            // returns before this without publishing anything.
            if (!isError) EventAggregator.Publish("ResetWithSuccess", this);
        }
    }
}
