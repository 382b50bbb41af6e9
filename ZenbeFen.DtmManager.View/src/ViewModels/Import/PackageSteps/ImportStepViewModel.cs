/*
 * Tracks import progress over the package list. Packages added to Items are subscribed to
 * ResolveStateChanged, and each collection or resolve change recounts Allow packages as successes
 * and Deny packages as failures. Their sum becomes CurrentItemNumber, from which PercentageDone is
 * derived.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;

namespace ZenbeFen.DtmManager.View.ViewModels.Import.PackageSteps
{
    internal class ImportStepViewModel : BaseStepViewModel
    {
        /// <summary>
        /// A public delegate field, raised by SetCurrentItem with the package to show.
        /// </summary>
        public System.Action<PackageInfoViewModel> CurrentItemChanged;

        private int _CurrentItemNumber;
        private int _SuccessCount;
        private int _FailureCount;
        private int _PercentageDone;

        public override int OrderHint
        {
            // Returns 3, against 1 and 2 for the location and preparations steps.
            get { return 3; }
        }

        public ObservableCollection<PackageInfoViewModel> Items { get; }
        public int CurrentItemNumber
        {
            get { return _CurrentItemNumber; }
            private set
            {
                if(SetProperty(ref _CurrentItemNumber, value))
                {
                    UpdatePercentage();
                }
            }
        }

        public int PercentageDone
        {
            get { return _PercentageDone; }
            set { SetProperty(ref _PercentageDone, value); }
        }

        public int SuccessCount
        {
            get { return _SuccessCount; }
            // Each count setter recomputes CurrentItemNumber, so ValidateState, which sets
            // SuccessCount before FailureCount, can pass through a partial sum before reaching the
            // final one.
            set
            {
                if(SetProperty(ref _SuccessCount, value))
                {
                    CurrentItemNumber = SuccessCount + FailureCount;
                }
            }
        }

        public int FailureCount
        {
            get { return _FailureCount; }
            set
            {
                if(SetProperty(ref _FailureCount, value))
                {
                    CurrentItemNumber = SuccessCount + FailureCount;
                }
            }
        }

        public ImportStepViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator) : base(loggerFacade, eventAggregator)
        {
            Text = LocalizationHelper.L("Import");
            Items = new ObservableCollection<PackageInfoViewModel>();
            Items.CollectionChanged += Items_CollectionChanged;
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
            
            SuccessCount = Items.Count(x=> x.ResolveState == ZenbeFen.DtmManager.Interfaces.Services.TriState.Allow);
            FailureCount = Items.Count(x => x.ResolveState == ZenbeFen.DtmManager.Interfaces.Services.TriState.Deny);
        }

        public void SetCurrentItem(PackageInfoViewModel item)
        {
            CurrentItemChanged?.Invoke(item);
        }

        private void UpdatePercentage()
        {
            // An empty list gives 0 and avoids dividing by zero.
            if(Items.Count == 0)
            {
                PercentageDone = 0;
                return;
            }
            // For example 3 of 4 done gives 75, and 1 of 3 gives 33 because the cast truncates;
            // Math.Min caps the value at 100.
            PercentageDone = (int)Math.Min(((double)CurrentItemNumber / Items.Count) * 100, 100);
        }

        internal override void Init()
        {
            base.Init();
            // Handlers are removed before Clear because the Reset event from Clear carries no old
            // items; Clear then recounts to zero anyway.
            UnSubscribePackages(Items);
            Items.Clear();
            CurrentItemNumber = 0;
            SuccessCount = 0;
            FailureCount = 0;
        }
    }
}
