/*
 * Represents one status-bar entry with a header, messages, a type and an optional details
 * callback. Each instance removes itself over time: 120 seconds after construction, it sets
 * IsDeleted on the UI dispatcher. The parent StatusBarViewModel watches for that change to take
 * the item out of its list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.View.ViewModels
{
	public class StatusBarItemViewModel : BaseViewModel
	{
		const int FadeTimeSeconds = 120;
        bool _IsDeleted;

        public string Header { get; set; }

        public StatusMessageType MessageType { get; set; }

        public List<string> Messages { get; set; } = new List<string>();

        public Action ShowDetailsAction { get; set; }

        public bool IsDeleted
        {
            get { return _IsDeleted; }
            set
            {
                _IsDeleted = value;
                // Raises PropertyChanged on every assignment, including setting it to false.
                OnPropertyChanged(nameof(IsDeleted));
            }
        }

        /// <summary>
        /// ShowDetailsCommand does not check this flag; it is only exposed for binding.
        /// </summary>
        public bool CanShowDetails { get; set; }
        public ICommand ShowDetailsCommand { get; private set; }

        public StatusBarItemViewModel()
		{
			ShowDetailsCommand = new Command(OnShowDetailsCommand)
			{
				IsEnabled = true
			};

            // The countdown starts in the constructor, not when the item is shown. The property
            // change is marshalled to the dispatcher so bindings update on the UI thread.
            Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromSeconds(FadeTimeSeconds));
                await Application.Current.Dispatcher.BeginInvoke(new Action(() => IsDeleted = true));
            });
        }

		private void OnShowDetailsCommand()
		{
			// Does nothing when no details action was given.
			ShowDetailsAction?.Invoke();
		}
	}
}
