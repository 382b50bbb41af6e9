using System;

using Fdi.Frame;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.ViewModel.Layout;

namespace Fdi.Ui.ViewModel.Content
{
    /// <summary>
    /// A parameter with the Boolean numeric template, shown as a check box. The value is null
    /// until the device delivers one (or while the value is hidden).
    /// </summary>
    internal sealed class BooleanParameterViewModel : ParameterViewModelBase, IBooleanParameterViewModel
    {
        private bool? _currentValue;

        internal BooleanParameterViewModel(ParameterT uidParameter, DeviceContext deviceContext, LayoutViewModelBase parentLayoutViewModel, IUidRendererState rendererState, bool isParameterInputRequest)
            : base(uidParameter, deviceContext, parentLayoutViewModel, rendererState, isParameterInputRequest)
        {
        }

        public bool? CurrentValue
        {
            get
            {
                return DisplayOptions.HasFlag(DisplayOptions.HideValue) ? null : _currentValue;
            }
            set
            {
                _currentValue = value;
                OnPropertyChanged(nameof(CurrentValue));
            }
        }

        protected override void ValueUpdatedByServer(object serverValue)
        {
            switch (serverValue)
            {
                case null:
                    CurrentValue = null;
                    break;
                case bool booleanValue:
                    CurrentValue = booleanValue;
                    break;
                default:
                    // Numbers are accepted as well: zero is false, anything else is true.
                    try
                    {
                        CurrentValue = Convert.ToDecimal(serverValue) != 0;
                    }
                    catch (Exception)
                    {
                        Trace(TraceEventTypes.Error, "Parameter value recevied with invalid type. Expected Type :bool. Actual Type: " + serverValue.GetType());
                    }
                    break;
            }
        }

        protected override void OnDisplayOptionsChanged()
        {
            base.OnDisplayOptionsChanged();
            OnPropertyChanged(nameof(CurrentValue));
        }
    }
}
