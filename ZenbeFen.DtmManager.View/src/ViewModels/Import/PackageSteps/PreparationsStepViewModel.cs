/*
 * Gathers the packages being prepared and tracks whether every one has an answer. Each collection
 * change or package ResolveStateChanged recounts how many packages are no longer Empty and how
 * many are Allow. The step is Complete only when every package is resolved and at least one is
 * allowed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;

namespace ZenbeFen.DtmManager.View.ViewModels.Import.PackageSteps
{
    internal class PreparationsStepViewModel : BaseStepViewModel
    {
        /// <summary>
        /// A public delegate field, raised by SetCurrentItem with the package to show.
        /// </summary>
        public System.Action<PackageInfoViewModel> CurrentItemChanged;

        private int _ResolvedCount;
        private int _AllowCount;
        public override int OrderHint
        {
            get { return 2; }
        }
        public ObservableCollection<PackageInfoViewModel> Items { get; }
        

        public int ResolvedCount
        {
            get { return _ResolvedCount; }
            set { SetProperty(ref _ResolvedCount, value); }
        }

        public int AllowCount
        {
            get { return _AllowCount; }
            set { SetProperty(ref _AllowCount, value); }
        }

        public PreparationsStepViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator) : base(loggerFacade, eventAggregator)
        {
            Text = LocalizationHelper.L("Preparations");
            Items = new ObservableCollection<PackageInfoViewModel>();
            Items.CollectionChanged += Items_CollectionChanged;
        }

        public void SetCurrentItem(PackageInfoViewModel item)
        {
            CurrentItemChanged?.Invoke(item);
        }
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only added items are subscribed; every change, including Reset from Clear, recounts.
            if(e.Action == NotifyCollectionChangedAction.Add)
            {
                SubscribePackages(e.NewItems.Cast<PackageInfoViewModel>());
            }

            ValidateState();
        }

        private void SubscribePackages(IEnumerable<PackageInfoViewModel> packages)
        {
            foreach(var package in packages)
            {
                package.ResolveStateChanged += ResolveStateChanged;
            }
        }

        private void UnSubscribePackages(IEnumerable<PackageInfoViewModel> packages)
        {
            foreach(var package in packages)
            {
                package.ResolveStateChanged -= ResolveStateChanged;
            }
        }

        private void ResolveStateChanged(object sender, PackageInfoViewModel e)
        {
            ValidateState();
        }

        private void ValidateState()
        {
            ResolvedCount = Items.Count(x => x.ResolveState != ZenbeFen.DtmManager.Interfaces.Services.TriState.Empty);
            AllowCount = Items.Count(x => x.ResolveState == ZenbeFen.DtmManager.Interfaces.Services.TriState.Allow);
            // For example Allow, Deny, Allow gives 3 resolved and 2 allowed, so Complete; all Deny
            // stays Required, and an empty list also stays Required since AllowCount is 0.
            State = ResolvedCount == Items.Count && AllowCount > 0 ? StepState.Complete : StepState.Required;
        }

        internal override void Init()
        {
            base.Init();
            // Handlers are removed before Clear because the Reset event from Clear carries no old
            // items; Clear's recount also brings AllowCount to zero.
            UnSubscribePackages(Items);
            Items.Clear();
            ResolvedCount = 0;
        }
    }
}
