/*
 * Base for tab view models. It holds a bindable availability flag, label text and a custom flag,
 * each set through the base SetProperty, and it lets a subclass ask to be activated by raising
 * ActivationRequested through Activate.
 */
using System;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Mvvm;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    internal abstract class BaseTabViewModel : BaseNavigationViewModel
    {
        public abstract int OrderHint { get; }

        /// <summary>
        /// Starts true, so a tab counts as available until something sets it false.
        /// </summary>
        private bool _IsAvailable = true;

        public bool IsAvailable
        {
            get { return _IsAvailable; }
            set { SetProperty(ref _IsAvailable, value); }
        }

        private string _Text;

        public string Text
        {
            get { return _Text; }
            set { SetProperty(ref _Text, value); }
        }

        private bool _IsCustom;

        public bool IsCustom
        {
            get { return _IsCustom; }
            set { SetProperty(ref _IsCustom, value); }
        }
        
        public event EventHandler ActivationRequested;

        protected BaseTabViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator) 
            : base(loggerFacade, eventAggregator)
        {
        }

        /// <summary>
        /// Protected, so only the subclass itself can raise the request. It goes through the
        /// virtual OnActivationRequested so that an override can add to or replace the raise.
        /// </summary>
        protected void Activate()
        {
            OnActivationRequested();
        }

        protected virtual void OnActivationRequested()
        {
            ActivationRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
