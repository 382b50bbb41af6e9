using System;

using Fdi.Frame;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.ViewModel.Layout;

namespace Fdi.Ui.ViewModel.Content
{
    using StatusCode = Fdi.DeviceAccess.StatusCode;

    /// <summary>
    /// A parameter with the OCTET string template: a byte string shown and edited with the
    /// parameter's display and edit formats (the protocol's octet format by default).
    /// </summary>
    internal sealed class OctetParameterViewModel : ParameterViewModelBase, IOctetParameterViewModel
    {
        private string _displayValue;
        private byte[] _currentValue;

        internal OctetParameterViewModel(ParameterT uidParameter, DeviceContext deviceContext, LayoutViewModelBase parentLayoutViewModel, IUidRendererState rendererState, bool isParameterInputRequest)
            : base(uidParameter, deviceContext, parentLayoutViewModel, rendererState, isParameterInputRequest)
        {
        }

        public string DisplayValue
        {
            get
            {
                return DisplayOptions.HasFlag(DisplayOptions.HideValue) ? string.Empty : _displayValue;
            }
            set
            {
                _displayValue = value;
                OnPropertyChanged(nameof(DisplayValue));
            }
        }

        public string EditFormat => UidParameter.EditFormat ?? string.Empty;

        public string DisplayFormat => UidParameter.DisplayFormat ?? string.Empty;

        public void UpdateChangeStateAndStatusInfoAfterModification(string text)
        {
            ParseValue(text, out bool isTypeMismatch);
            StatusCode = isTypeMismatch ? StatusCode.Bad_TypeMismatch : StatusCode.Good_Edited;
        }

        /// <summary>
        /// Parses the text with the edit format (hex octets when none is given). Text that does
        /// not fit the format, or that is longer than the template size, gives null with
        /// isTypeMismatch set.
        /// </summary>
        public byte[] ParseValue(string text, out bool isTypeMismatch)
        {
            byte[] bytes = null;
            try
            {
                bytes = Formatter.ParseOctetString(text ?? string.Empty, EditFormat, DefaultOctetFormat);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
            {
                bytes = null;
            }

            if (bytes == null
                || (UidParameter.UITemplate != null && UidParameter.UITemplate.UiTemplateSizeSpecified && bytes.Length > UidParameter.UITemplate.UiTemplateSize))
            {
                isTypeMismatch = true;
                return null;
            }

            isTypeMismatch = false;
            _currentValue = bytes;
            return bytes;
        }

        protected override void ValueUpdatedByServer(object serverValue)
        {
            switch (serverValue)
            {
                case null:
                    _currentValue = null;
                    DisplayValue = string.Empty;
                    break;
                case byte[] bytes:
                    _currentValue = bytes;
                    DisplayValue = Formatter.FormatOctet(bytes, DisplayFormat, DefaultOctetFormat);
                    break;
                default:
                    Trace(TraceEventTypes.Error, "Parameter value recevied with invalid type. Expected Type :byte[]. Actual Type: " + serverValue.GetType());
                    break;
            }
        }

        protected override void OnDisplayOptionsChanged()
        {
            base.OnDisplayOptionsChanged();
            OnPropertyChanged(nameof(DisplayValue));
        }

        /// <summary>
        /// The protocol's octet format, used when the layout gives none.
        /// </summary>
        private string DefaultOctetFormat => LayoutSettings.DefaultOctetFormatString;
    }
}
