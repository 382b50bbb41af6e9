/*
 * Gives step view models a State property that raises StateChanged whenever SetProperty reports a
 * change, and Init resets that state to Uncomplete.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.View.ViewModels.Import;

using System;

namespace ZenbeFen.DtmManager.View.ViewModels {
    internal abstract class BaseStepViewModel : BaseTabViewModel {
        #region Fields {

        StepState _State;

        #endregion }

        #region Constructor {

        protected BaseStepViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator) {
        }
        #endregion }

        #region Properties {

        public StepState State {
            get { return _State; }
            protected set {
                // StateChanged is raised only when SetProperty returns true.
                if(SetProperty(ref _State, value, "State")) {
                    OnStateChanged();
                }
            }
        }

        #endregion }

        #region Events {

        public event EventHandler StateChanged;

        #endregion}

        #region Methods {


        /// <summary>
        /// An override that skips this base call stops StateChanged from being raised.
        /// </summary>
        protected virtual void OnStateChanged() {
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        internal virtual void Init() {
            // Assigning through the setter means StateChanged fires here if the step was in
            // another state.
            State = StepState.Uncomplete;
        }


        #endregion }
    }
}
