/*
 * Drives a wizard-style sequence of step view models in which the second-to-last step starts a
 * background job and the last step shows its outcome. Each time the view is navigated to, it
 * builds a collection view over Steps, reinitializes every step, listens to each step's
 * StateChanged and moves to the first step. The navigation commands move the view's current item.
 * Every move or flag change runs ValidateCommands, which recomputes whether each command is
 * enabled and whether it is offered. Subclasses supply DoWorkAsync and CancelCurrentImportAsync.
 * CompleteImport, which is protected, clears IsWaiting and sets Completed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using ZenbeFen.DtmManager.Environment;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.View.ViewModels.Import;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    internal abstract class BaseStepsViewModel : BaseNavigationViewModel
    {
        /// <summary>
        /// The list the step view is built over; OnNavigateTo takes the default view of whatever it
        /// holds at that moment. The last entry is treated as the result step and the one before it
        /// as the import step.
        /// </summary>
        public IList<BaseStepViewModel> Steps = new List<BaseStepViewModel>();

        #region Fields

        private ListCollectionView _StepsSource;
        private bool _ShowPreviousScreenCommandAvailable;
        private bool _ShowNextScreenCommandAvailable;
        private bool _StartImportCommandAvailable;
        private bool _DoneCommandAvailable;
        private bool _CloseCommandAvailable;
        private bool _Completed;
        private bool _IsWaiting;
        /// <summary>
        /// A new source is created for each import run and cancelled by OnCloseCommand; being
        /// protected, it lets subclasses read its token.
        /// </summary>
        protected CancellationTokenSource CancellationTokenSource;
        private bool _LockGui;

        #endregion

        #region Properties

        public abstract string Title { get; }

        public ListCollectionView StepsSource
        {
            get { return _StepsSource; }
            private set { SetProperty(ref _StepsSource, value); }
        }

        /// <summary>
        /// True only while OnStartImportCommand awaits DoWorkAsync; the finally block sets it back
        /// to false whatever the outcome.
        /// </summary>
        protected bool IsImportRunning { get; set; }

        public bool Completed
        {
            get { return _Completed; }
            private set
            {
                if (SetProperty(ref _Completed, value))
                    ValidateCommands();
            }
        }

        public bool IsWaiting
        {
            get { return _IsWaiting; }
            // Any real change re-runs ValidateCommands, and while true the Previous, Next and
            // Start import commands stay disabled.
            set
            {
                if (SetProperty(ref _IsWaiting, value))
                    ValidateCommands();
            }
        }

        public bool LockGui
        {
            private get { return _LockGui; }
            // Unlike the other flags, this re-validates commands on every assignment, even when
            // the value is unchanged; while true, every command is disabled.
            set
            {
                _LockGui = value;
                ValidateCommands();
            }
        }

        public Command ShowPreviousScreenCommand { get; }
        public Command ShowNextScreenCommand { get; }
        public Command StartImportCommand { get; }
        public Command CloseCommand { get; }
        public Command DoneCommand { get; }

        public bool ShowPreviousScreenCommandAvailable
        {
            get { return _ShowPreviousScreenCommandAvailable; }
            set { SetProperty(ref _ShowPreviousScreenCommandAvailable, value); }
        }

        public bool ShowNextScreenCommandAvailable
        {
            get { return _ShowNextScreenCommandAvailable; }
            set { SetProperty(ref _ShowNextScreenCommandAvailable, value); }
        }

        public bool StartImportCommandAvailable
        {
            get { return _StartImportCommandAvailable; }
            set { SetProperty(ref _StartImportCommandAvailable, value); }
        }

        public bool CloseCommandAvailable
        {
            get { return _CloseCommandAvailable; }
            set { SetProperty(ref _CloseCommandAvailable, value); }
        }

        public bool DoneCommandAvailable
        {
            get { return _DoneCommandAvailable; }
            set { SetProperty(ref _DoneCommandAvailable, value); }
        }

        /// <summary>
        /// Null when the view sits before the first or after the last item, which makes the State
        /// comparisons in the CanExecute helpers false.
        /// </summary>
        private BaseStepViewModel CurrentStep => StepsSource.CurrentItem as BaseStepViewModel;

        #endregion

        #region Constructors

        protected BaseStepsViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            ShowPreviousScreenCommand = new Command(OnShowPreviousScreenCommand);
            ShowNextScreenCommand = new Command(OnShowNextScreenCommand);
            StartImportCommand = new Command(OnStartImportCommand);
            CloseCommand = new Command(OnCloseCommand);
            DoneCommand = new Command(OnDoneCommand);
            _LockGui = false;
        }

        #endregion

        #region Methods

        protected abstract Task DoWorkAsync();

        private void InitializeStepsSource()
        {
            // GetDefaultView returns the same cached view for the same collection, so the handlers
            // are removed first; otherwise a second navigation would attach them twice and each
            // step change would run them twice.
            if (StepsSource != null)
            {
                StepsSource.CurrentChanging -= View_CurrentChanging;
                StepsSource.CurrentChanged -= View_CurrentChanged;
                UnSubscribeFromStepEvents();
            }

            StepsSource = (ListCollectionView)CollectionViewSource.GetDefaultView(Steps);
            StepsSource.CurrentChanging += View_CurrentChanging;
            StepsSource.CurrentChanged += View_CurrentChanged;

            // Init runs before subscribing, so StateChanged raised during Init is not handled
            // here; ValidateCommands then reads the resulting states once.
            InitializeSteps();
            SubscribeToStepEvents();
            ValidateCommands();
        }

        private void InitializeSteps()
        {
            foreach (var step in Steps)
            {
                step.Init();
            }
        }

        private void UnSubscribeFromStepEvents()
        {
            foreach (BaseStepViewModel item in StepsSource)
            {
                item.StateChanged -= ItemOnStateChanged;
            }
        }

        private void SubscribeToStepEvents()
        {
            foreach (BaseStepViewModel item in StepsSource)
            {
                item.StateChanged += ItemOnStateChanged;
            }
        }

        /// <summary>
        /// Only the step currently shown affects Next and Start import, and changes from other
        /// steps are ignored. Previous and Close are not re-evaluated here because they do not
        /// depend on step state.
        /// </summary>
        private void ItemOnStateChanged(object sender, EventArgs e)
        {
            var item = sender as BaseStepViewModel;
            if (item == StepsSource.CurrentItem)
            {
                ShowNextScreenCommand.IsEnabled = ShowNextScreenCommandCanExecute() && !LockGui;
                StartImportCommand.IsEnabled = StartImportCommandCanExecute() && !LockGui;
            }
        }

        private bool ShowNextScreenCommandCanExecute()
        {
            return CurrentStep?.State == StepState.Complete && IsBeforeImportStep() && !IsWaiting;
        }

        private bool ShowPreviousScreenCommandCanExecute()
        {
            return StepsSource.CurrentPosition > 0 && IsImportReady() && !IsWaiting;
        }

        private bool StartImportCommandCanExecute()
        {
            return CurrentStep?.State == StepState.Complete && IsImportStep() && !IsWaiting;
        }

        /// <summary>
        /// With four steps (positions 0 to 3), positions 0 and 1 are before the import step, 2 is
        /// the import step and 3 is the result step. IsImportReady is true for 0 to 2, so Previous
        /// is possible only at 1 and 2 and never once the result step is shown.
        /// </summary>
        private bool IsBeforeImportStep()
        {
            return StepsSource.CurrentPosition < StepsSource.Count - 2;
        }

        private bool IsImportStep()
        {
            return StepsSource.CurrentPosition == StepsSource.Count - 2;
        }

        private bool IsImportReady()
        {
            return StepsSource.CurrentPosition < StepsSource.Count - 1;
        }

        /// <summary>
        /// CurrentChanging fires before the move, so CurrentItem is still the step being left.
        /// </summary>
        private void View_CurrentChanging(object sender, CurrentChangingEventArgs e)
        {
            (StepsSource.CurrentItem as INavigationAware)?.OnNavigateFrom();
        }

        /// <summary>
        /// Raised after the move: the new step is notified first, then OnNavigateToStep receives
        /// it, or null if the view moved past either end.
        /// </summary>
        private void View_CurrentChanged(object sender, EventArgs e)
        {
            (StepsSource.CurrentItem as INavigationAware)?.OnNavigateTo(null);
            OnNavigateToStep(CurrentStep);
        }

        protected virtual void OnNavigateToStep(BaseStepViewModel stepViewModel)
        {
        }

        /// <summary>
        /// Re-runs Init on every step; the current position and Completed are left unchanged.
        /// </summary>
        protected virtual void OnDoneCommand()
        {
            InitializeSteps();
        }

        /// <summary>
        /// Cancels the token of the running import, if one was ever created, then awaits the
        /// subclass's cancellation. As async void, it does not hand exceptions from
        /// CancelCurrentImportAsync back to the caller.
        /// </summary>
        protected virtual async void OnCloseCommand()
        {
            CancellationTokenSource?.Cancel();
            await CancelCurrentImportAsync();
        }

        /// <summary>
        /// Moving to the last step and validating first hides Start import and shows the result
        /// step, and the new token source exists before DoWorkAsync can read it. IsWaiting stays
        /// true after the work returns, and only CompleteImport clears it. Cancellation ends
        /// quietly; other exceptions still pass through the finally block that unlocks the GUI.
        /// </summary>
        private async void OnStartImportCommand()
        {
            StepsSource.MoveCurrentToLast();
            ValidateCommands();

            CancellationTokenSource = new CancellationTokenSource();

            IsWaiting = true;
            IsImportRunning = true;
            LockGui = true;
            try
            {
                await DoWorkAsync();
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                LockGui = false;
                IsImportRunning = false;
            }
        }

        protected abstract Task CancelCurrentImportAsync();

        /// <summary>
        /// Each assignment re-runs ValidateCommands, which swaps Close for Done.
        /// </summary>
        protected void CompleteImport()
        {
            IsWaiting = false;
            Completed = true;
        }

        private void OnShowNextScreenCommand()
        {
            StepsSource.MoveCurrentToNext();
            ValidateCommands();
        }

        /// <summary>
        /// Enabled state is computed before availability. Both read StepsSource, so
        /// InitializeStepsSource must have run first.
        /// </summary>
        private void ValidateCommands()
        {
            ValidateIsCommandsEnabled();
            ValidateIsCommandsAvailable();
        }

        /// <summary>
        /// Close and Done depend only on Completed and LockGui, so at most one of them is enabled,
        /// and neither while locked.
        /// </summary>
        private void ValidateIsCommandsEnabled()
        {
            ShowPreviousScreenCommand.IsEnabled = ShowPreviousScreenCommandCanExecute() && !LockGui;
            ShowNextScreenCommand.IsEnabled = ShowNextScreenCommandCanExecute() && !LockGui;
            StartImportCommand.IsEnabled = StartImportCommandCanExecute() && !LockGui;
            CloseCommand.IsEnabled = !Completed && !LockGui;
            DoneCommand.IsEnabled = Completed && !LockGui;
        }

        /// <summary>
        /// Availability ignores IsWaiting, LockGui and step state, so a command can be offered yet
        /// disabled, for example Next on an incomplete step.
        /// </summary>
        private void ValidateIsCommandsAvailable()
        {
            ShowPreviousScreenCommandAvailable = StepsSource.CurrentPosition > 0 && IsImportReady();
            ShowNextScreenCommandAvailable = IsBeforeImportStep();
            StartImportCommandAvailable = IsImportStep();
            CloseCommandAvailable = !Completed;
            DoneCommandAvailable = Completed;
        }

        private void OnShowPreviousScreenCommand()
        {
            StepsSource.MoveCurrentToPrevious();
            ValidateCommands();
        }

        public override void OnNavigateTo(object arg)
        {
            // The flags are reset before the view is rebuilt. Validation runs again after
            // MoveCurrentToFirst because that move happens after InitializeStepsSource's own
            // validation.
            base.OnNavigateTo(arg);

            IsWaiting = false;
            Completed = false;

            InitializeStepsSource();
            StepsSource.MoveCurrentToFirst();

            ValidateCommands();
        }

        public override void OnNavigateFrom()
        {
            // Only step events are detached; the view's current-change handlers stay attached
            // until the next OnNavigateTo removes them.
            base.OnNavigateFrom();
            UnSubscribeFromStepEvents();
        }

        #endregion
    }
}
