/*
 * Keeps the list of status-bar items, newest first, by turning each status message from the
 * notification service into a StatusBarItemViewModel. Each item removes itself once its IsDeleted
 * property changes: after a 0.7-second delay, it is taken out of Items on the UI dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    public class StatusBarViewModel : BaseViewModel
    {
        public ObservableCollection<StatusBarItemViewModel> Items { get; } =
            new ObservableCollection<StatusBarItemViewModel>();

        public StatusBarViewModel(INotificationService notification)
        {
            notification.SubscribeStatusMessages(AddStatusMessage);
        }

        private void AddStatusMessage(object value)
        {
            // A direct cast, so any payload that is not a StatusMessage throws
            // InvalidCastException here.
            var statusMessage = (StatusMessage)value;
            var newItem = new StatusBarItemViewModel
            {
                Header = statusMessage.Caption,
                Messages = statusMessage.Messages,
                MessageType = statusMessage.MessageType,
                CanShowDetails = statusMessage.CanShowDetails,
                ShowDetailsAction = statusMessage.ShowDetailsAction
            };

            newItem.PropertyChanged += (s, e) =>
            {
                // Reacts to any IsDeleted notification, whatever its value, then waits 0.7 seconds
                // before removing the item, which gives the view time to fade it out.
                if (e.PropertyName == PropertiesSupport.ExtractPropertyName(() => newItem.IsDeleted))
                {
                    Task.Run(async () =>
                    {
                        await Task.Delay(TimeSpan.FromSeconds(0.7));
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() => Items.Remove(newItem)));
                    });
                }
            };
            // Inserting at index 0 keeps the newest message at the top.
            Items.Insert(0, newItem);
        }
    }
}
