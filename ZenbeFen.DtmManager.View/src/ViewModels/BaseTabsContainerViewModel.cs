using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Mvvm;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    /// <summary>
    /// A dialog of tabs: the available tabs in OrderHint order, the first one selected when the dialog opens; each
    /// tab is navigated with the dialog's argument; a tab may ask to be selected.
    /// </summary>
    internal abstract class BaseTabsContainerViewModel : BaseNavigationViewModel
    {
        private BaseTabViewModel _SelectedTab;

        protected BaseTabsContainerViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            CloseCommand = new Command(OnCloseCommand) { IsEnabled = true };
        }

        public ObservableCollection<BaseTabViewModel> Tabs { get; } = new ObservableCollection<BaseTabViewModel>();

        public BaseTabViewModel SelectedTab
        {
            get => _SelectedTab;
            set => SetProperty(ref _SelectedTab, value);
        }

        public ICommand CloseCommand { get; }

        protected void InitializeTabs(IEnumerable<BaseTabViewModel> tabs)
        {
            foreach (var tab in tabs.Where(t => t.IsAvailable).OrderBy(t => t.OrderHint))
            {
                Tabs.Add(tab);
                tab.ActivationRequested += (sender, e) => SelectedTab = (BaseTabViewModel)sender;
            }
        }

        protected abstract void OnCloseCommand();

        public override void OnNavigateTo(object arg)
        {
            base.OnNavigateTo(arg);
            foreach (var tab in Tabs)
                tab.OnNavigateTo(arg);
            SelectedTab = Tabs.FirstOrDefault();
        }

        public override void OnNavigateFrom()
        {
            foreach (var tab in Tabs)
                tab.OnNavigateFrom();
            base.OnNavigateFrom();
        }
    }

    /// <summary>
    /// A dialog of tabs about one subject (the argument it is navigated to).
    /// </summary>
    internal abstract class BaseTabsContainerViewModel<T> : BaseTabsContainerViewModel where T : class
    {
        protected BaseTabsContainerViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
        }

        public T Subject { get; private set; }

        public override void OnNavigateTo(object arg)
        {
            Subject = arg as T;
            base.OnNavigateTo(arg);
        }
    }
}
