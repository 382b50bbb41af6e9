using System;
using System.Globalization;

using Fdi.Frame;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.ViewModel.Layout;

namespace Fdi.Ui.ViewModel.Content
{
    /// <summary>
    /// A parameter with a DATE, TIME or DATE_AND_TIME template (and a TIME_VALUE larger than four
    /// bytes). The value is a DateTime shown in the culture's format; input is parsed with the
    /// edit format, and the parts the format lacks are kept from the current value.
    /// </summary>
    internal sealed class DateTimeParameterViewModel : DateTimeOrTimestampParameterViewModelBase
    {
        /// <summary>
        /// The parts of a date and time a format string carries.
        /// </summary>
        [Flags]
        internal enum DateTimeParts
        {
            None = 0,
            Year = 0x1,
            Month = 0x2,
            Day = 0x4,
            Hour = 0x8,
            Minute = 0x10,
            Second = 0x20,
            Millisecond = 0x40,
        }

        private string _formatString;
        private DateTime? _currentValue;

        internal DateTimeParameterViewModel(ParameterT uidParameter, DeviceContext deviceContext, LayoutViewModelBase parentLayoutViewModel, IUidRendererState rendererState, bool isParameterInputRequest)
            : base(uidParameter, deviceContext, parentLayoutViewModel, rendererState, isParameterInputRequest)
        {
            if (IsDoomed)
            {
                return;
            }

            UpdateFormatString();
        }

        public override string FormatString => _formatString;

        internal override void Update(object updatedLayout)
        {
            base.Update(updatedLayout);

            if (IsDoomed)
            {
                return;
            }

            UpdateFormatString();

            IsUpdatingServerValue = true;
            ValueUpdatedByServer(_currentValue);
            IsUpdatingServerValue = false;

            var isModified = ModificationState != ModificationState.None && ModificationState != ModificationState.ModificationFailed && ModificationState != ModificationState.CompletingModification;
            UpdateChangeStateAndStatusInfo(DisplayValue, isModified);
        }

        protected override void ValueUpdatedByServer(object serverValue)
        {
            if (serverValue is DateTime dateTime)
            {
                _currentValue = dateTime;
                DisplayValue = dateTime.ToString(_formatString, CurrentCulture);
            }
            else if (ModificationState != ModificationState.ModificationPending)
            {
                DisplayValue = string.Empty;
                if (serverValue != null)
                {
                    Trace(TraceEventTypes.Error, "Expected value of type DateTime. Recieved value of type " + serverValue.GetType().FullName);
                }
            }
        }

        /// <summary>
        /// Returns the parsed DateTime, or null with isTypeMismatch set. isOutOfRange is set when
        /// the value lies outside the parameter's range list.
        /// </summary>
        public override object ParseValue(string text, out bool isTypeMismatch, out bool isOutOfRange)
        {
            isOutOfRange = false;
            if (string.IsNullOrEmpty(text) || !ParseDateTime(text, _formatString, _currentValue, GetTimeParts(_formatString, CurrentCulture), CurrentCulture, out DateTime? parsed))
            {
                isTypeMismatch = true;
                return null;
            }

            isTypeMismatch = false;
            _currentValue = parsed;
            isOutOfRange = !DataValidator.CheckRanges(parsed.Value, UidParameter.RangeList);
            IsUiEdit = true;
            return parsed.Value;
        }

        /// <summary>
        /// Finds the parts a format carries: a sample value whose parts all differ from the
        /// defaults is formatted and parsed back, and the parts that survive are the ones the
        /// format holds.
        /// </summary>
        internal static DateTimeParts GetTimeParts(string format, CultureInfo culture)
        {
            var parts = DateTimeParts.None;
            try
            {
                int year = culture.Calendar.TwoDigitYearMax - 98;
                var sample = new DateTime(year, 2, 3, 4, 5, 6, 7);
                if (!DateTime.TryParseExact(sample.ToString(format, culture), format, culture, DateTimeStyles.NoCurrentDateDefault, out DateTime parsed))
                {
                    return parts;
                }

                if (parsed.Year == sample.Year) parts |= DateTimeParts.Year;
                if (parsed.Month == sample.Month) parts |= DateTimeParts.Month;
                if (parsed.Day == sample.Day) parts |= DateTimeParts.Day;
                if (parsed.Hour == sample.Hour) parts |= DateTimeParts.Hour;
                if (parsed.Minute == sample.Minute) parts |= DateTimeParts.Minute;
                if (parsed.Second == sample.Second) parts |= DateTimeParts.Second;
                if (parsed.Millisecond == sample.Millisecond) parts |= DateTimeParts.Millisecond;
            }
            catch (FormatException)
            {
            }

            return parts;
        }

        /// <summary>
        /// Parses text with the format; the parts the format does not carry are taken from the
        /// reference value (when there is one). Returns false for text that does not fit the
        /// format.
        /// </summary>
        internal static bool ParseDateTime(string text, string format, DateTime? reference, DateTimeParts parts, CultureInfo culture, out DateTime? result)
        {
            result = null;
            if (!DateTime.TryParseExact(text, format, culture, DateTimeStyles.NoCurrentDateDefault, out DateTime parsed))
            {
                return false;
            }

            if (!reference.HasValue)
            {
                result = parsed;
                return true;
            }

            var r = reference.Value;
            try
            {
                result = new DateTime(
                    parts.HasFlag(DateTimeParts.Year) ? parsed.Year : r.Year,
                    parts.HasFlag(DateTimeParts.Month) ? parsed.Month : r.Month,
                    parts.HasFlag(DateTimeParts.Day) ? parsed.Day : r.Day,
                    parts.HasFlag(DateTimeParts.Hour) ? parsed.Hour : r.Hour,
                    parts.HasFlag(DateTimeParts.Minute) ? parsed.Minute : r.Minute,
                    parts.HasFlag(DateTimeParts.Second) ? parsed.Second : r.Second,
                    parts.HasFlag(DateTimeParts.Millisecond) ? parsed.Millisecond : r.Millisecond,
                    r.Kind);
                return true;
            }
            catch (ArgumentOutOfRangeException)
            {
                // e.g. day 31 taken over into a month with 30 days
                return false;
            }
        }

        private void UpdateFormatString()
        {
            var dateTimeFormat = CurrentCulture.DateTimeFormat;
            switch (UiTemplateType)
            {
                case UiTemplateType.Date:
                    _formatString = dateTimeFormat.ShortDatePattern;
                    break;
                case UiTemplateType.Time:
                    _formatString = dateTimeFormat.LongTimePattern;
                    break;
                default:
                    _formatString = dateTimeFormat.ShortDatePattern + " " + dateTimeFormat.LongTimePattern;
                    break;
            }

            OnPropertyChanged(nameof(FormatString));
        }
    }
}
