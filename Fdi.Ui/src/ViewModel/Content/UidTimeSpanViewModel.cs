using System;
using System.Linq;
using Fdi.Frame;
using Fdi.Ui.Presentation;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DataModel;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel.Layout;

namespace Fdi.Ui.ViewModel.Content
{
    /// <summary>
    /// ViewModel for time span in edds   
    /// </summary>
    internal sealed class UidTimeSpanViewModel : DateTimeOrTimestampParameterViewModelBase
    {
        #region Fields        
        // note: edd durations cannot be greater than 65535 days
        private static readonly TimeSpan EddDurationMax = new TimeSpan(65535, 23, 59, 59, 999);
        /// <summary>
        /// Format used for display. It stays null for time values until a layout supplies one, and
        /// it is empty when a time scale is set.
        /// </summary>
        private string _formatString;
        private string _editModeFormatString;
        /// <summary>
        /// Records which parts the display format actually carries. Parsed input overwrites only
        /// these parts, and every other part is kept from the current value.
        /// </summary>
        private TimeSpanPart _timeSpanParts;
        private TimeSpan? _currentValue;
        private const string _defaultTimeFormat = @"HH\:mm\:ss";
        private const string _editModedefaultTimeFormat = @"%H\:%m\:%s";
        #endregion fields

        #region Constructor
        // ctor
        internal UidTimeSpanViewModel(ParameterT uidParameter, DeviceContext deviceContext, LayoutViewModelBase parentLayoutViewModel, IUidRendererState rendererState, bool isParameterInputRequest) : base(uidParameter, deviceContext, parentLayoutViewModel, rendererState, isParameterInputRequest)
        {
            if (IsDoomed)
            {
                return;
            }

            // Each template type fixes both the display format and the edit-mode format. Durations
            // are shown to milliseconds and other time spans to microseconds. The edit format
            // drops leading zeros from hours, minutes and seconds so that single-digit input still
            // parses.
            switch (UiTemplateType)
            {
                case UiTemplateType.Duration:
                    _formatString = @"d\:hh\:mm\:ss\.fff";
                    _editModeFormatString = @"d\:%h\:%m\:%s\.fff";
                    SetTimeSpanParts(_formatString);
                    break;
                case UiTemplateType.TimeValue:
                    // Time values take their format from the parameter's time format or time
                    // scale, so it is rebuilt again on every layout update.
                    UpdateTimeValueFormatStrings();
                    break;
                default:
                    _formatString = @"d\:hh\:mm\:ss\.ffffff";
                    _editModeFormatString = @"d\:%h\:%m\:%s\.ffffff";
                    SetTimeSpanParts(_formatString);
                    break;
            }
        }        
        #endregion Constructor

        #region Presentation Properties
        // time span format
        // not initialized for time value - actual format will be set on receiving the layout/.
        public override string FormatString
        {
            get
            {
                return _formatString;
            }
        }
        #endregion Presentation Properties

        #region Public Methods        
        // updates viewmodel according to new layout
        internal override void Update(Object updatedLayout)
        {
            base.Update(updatedLayout);

            if (IsDoomed)
            {
                return;
            }

            // reintialize format strings
            if (UiTemplateType == UiTemplateType.TimeValue)
            {
                UpdateTimeValueFormatStrings();
            }

            // Re-renders the cached value with the new format strings. The flag marks this as a
            // server-side refresh and not a user edit.
            IsUpdatingServerValue = true;
            ValueUpdatedByServer(_currentValue);
            IsUpdatingServerValue = false;

            // get changestate
            var isModified = (ModificationState != ModificationState.ModificationNone && ModificationState != ModificationState.ModificationFailed && ModificationState != ModificationState.CompletingModification);

            // update change-state andcontent status.
            UpdateChangeStateAndStatusInfo(DisplayValue, isModified);
        }

        /// <inheritdoc/>        
        protected override void ValueUpdatedByServer(object serverValue)
        {
            try
            {
                // can be null
                if (serverValue is TimeSpan ts)
                {
                    _currentValue = ts;

                    if (UiTemplateType == UiTemplateType.TimeValue)
                    {
                        // A hack to handle clr<->OPC date and time conversions
                        if (UidParameter.TimeScaleSpecified)
                        {
                            // note: since clr datetime does not support nano seconds any value above microseconds will be trucnated.
                            //       for ex: 123.777699 microsecs will be represented as .7776 microseconds.
                            //       we really want to display user value as .1236777699 microseconds. hence convert to user precision.
                            var val = GetScaledTimeValue(ts);
                            if (val == null)
                            {
                                DisplayValue = String.Empty;
                                return;
                            }

                            // With a time scale, the value is printed as a plain number in the
                            // parameter's own unit instead of a clock format.
                            var formatSpecifier = GetFormatSpecifier();
                            DisplayValue = Formatter.Printf(formatSpecifier, UnScaleFrom100ns(val), CurrentCulture);
                        }
                        else
                        {
                            // Without a scale, the value is formatted as a DateTime built from the
                            // same ticks. The time-of-day format specifiers then apply, and the
                            // tick resolution is kept.
                            var dt = new DateTime(ts.Ticks);
                            DisplayValue = dt.ToString(_formatString, CurrentCulture);
                        }
                    }
                    else
                    {
                        // A duration is shown with its day count. For example, 1 day 2 h 3 min
                        // 4.005 s under the duration format gives "1:02:03:04.005".
                        DisplayValue = ts.ToString(_formatString, CurrentCulture);
                    }                    
                }
                else if (ModificationState != ModificationState.ModificationPending)
                {
                    DisplayValue = String.Empty;
                    if (serverValue != null)
                    {
                        Trace(TraceEventTypes.Error, "Expected value of type DateTime. Recieved value of type " + serverValue.GetType().FullName);
                    }
                }
            }
            catch (Exception e)
            {
                DisplayValue = String.Empty;
                Trace(TraceEventTypes.Error, "Failed to format datetime to string. Message: " + e.Message);
            }
        }

        /// <summary>
        /// Returns the parsed TimeSpan, or null with isTypeMismatch set. isOutOfRange is only true
        /// when parsing succeeded and the value lies outside the parameter's range list. The value
        /// is cached as the current value only on success.
        /// </summary>
        public override object ParseValue(string text, out bool isTypeMismatch, out bool isOutOfRange)
        {
            // Empty content.                
            if (String.IsNullOrEmpty(text))
            {
                isTypeMismatch = true;
                isOutOfRange = false;

                return null;
            }

            try
            {
                isTypeMismatch = false;
                // Assumes out of range until the range check at the end replaces this. A failure
                // inside the try then falls to the catch, which resets both flags.
                isOutOfRange = true;
                
                TimeSpan? formattedTimeSpan;

                if (UiTemplateType == UiTemplateType.TimeValue)
                {
                    if (UidParameter.TimeScaleSpecified)
                    {
                        var simpleTimeValue = Formatter.Scanf(GetFormatSpecifier(), TypeCode.Double, text, CurrentCulture) as double?;
                        if (simpleTimeValue == null)
                        {
                            isTypeMismatch = true;
                            return null;
                        }

                        // raise type match error for negative values
                        if (simpleTimeValue < 0)
                        {
                            isTypeMismatch = true;
                            return null;
                        }

                        TimeSpan? precisionTimeSpan = GetTimeSpanValue((double)simpleTimeValue);
                        if (precisionTimeSpan == null)
                        {
                            isTypeMismatch = true;
                            return null;
                        }

                        formattedTimeSpan = precisionTimeSpan;
                    }
                    else
                    {                      
                        if (!ParseDateTime(text, out var inputDateTime))
                        {
                            // for now isOutOfRange is false by default. perform clr range check later for non scaled outofrange validations.
                            isTypeMismatch = true;
                            isOutOfRange = false;

                            return null;
                        }

                        // Convert from clr datetime to timespan without loss in resolution
                        formattedTimeSpan = new TimeSpan(inputDateTime.Value.Ticks);
                    }
                }
                else // duration
                {
                    isTypeMismatch = !TimeSpan.TryParseExact(text, _editModeFormatString, CurrentCulture, out TimeSpan inputTime);
                    if (isTypeMismatch)
                    {
                        // for now isOutOfRange is false by default. perform clr range check later for non scaled outofrange validations.
                        isOutOfRange = false;
                        return null;
                    }

                    // if current value is not avilable, we cannot preserve its other parts. user gets to enter to enter all parts
                    var numericDateTime = GetFormattedTimeSpan(_currentValue, inputTime);
                    // Anything above 65535 days 23:59:59.999 cannot be represented by the device.
                    // It is rejected as a type mismatch.
                    if (numericDateTime > EddDurationMax)
                    {
                        isTypeMismatch = true;
                        // for now isOutOfRange is false by default. perform clr range check later for non scaled out-of-range validations.
                        isOutOfRange = false;
                        return null;
                    }
                    formattedTimeSpan = numericDateTime;
                }

                _currentValue = formattedTimeSpan;
                // The value is cached before the range check, so an out-of-range entry still
                // becomes the current value.
                isOutOfRange = !DataValidator.CheckRanges(_currentValue, UidParameter.RangeList);

                IsUiEdit = true;
                return _currentValue;
            }
            catch (Exception e)
            {
                Trace(TraceEventTypes.Error, "Failed to process datetime input. Exception:" + e.Message);
                isOutOfRange = false;
                isTypeMismatch = true;
                return null;
            }
        }

        /// <summary>
        /// On focus change, a scaled time value is rewritten to the exact current value at full
        /// precision. This shows the user what the device actually holds rather than the rounded
        /// text they typed.
        /// </summary>
        protected override void OnFocusChanged()
        {
            if (!_currentValue.HasValue)
            {
                return;
            }
            // to avoid visual blinking while resetting the display.
            // blinking is actually because of a race between focus lost event and value updated by the server.
            // ignore focus lost event
            // note: scale-value loss of precision is not acceptable to device xo.
            //       hence value replacement in case input is still out of range. this may cause blinking too.
            if (DataItem == null || (int)DataItem.StatusCode == 0x40930000)
            {
                return;
            }
            // Device xo: When unscaling represent to user current value in its full precision that cannot be entered by user.
            //            for ex: if current un-rounded value is 999.999999999342 (result of a bad input like 1000), don't just let user see 1000
            //                    but represent as 999.999999999342 scaled microseconds. (to let the user know he entered a bad input.
            if (UiTemplateType == UiTemplateType.TimeValue && UidParameter.TimeScaleSpecified)
            {
                // A hack to handle clr<->OPC date and time conversions
                // note: since clr datetime does not support nano seconds any value above microseconds will be trucnated.
                //       for ex: 123.777699 microsecs will be represented as .7776 microseconds.
                //       we really want to display user value as .1236777699 microseconds. hence convert to user precision.
                var val = GetScaledTimeValue(_currentValue.Value);
                if (val == null)
                {
                    DisplayValue = String.Empty;
                    return;
                }
                var formatSpecifier = GetFormatSpecifier();

                // Both flags are raised so this assignment is treated as a display refresh and not
                // as new user input.
                IsUpdatingServerValue = true;
                IsUiEdit = true;
                DisplayValue = Formatter.Printf(formatSpecifier, UnScaleFrom100ns(val), CurrentCulture);
                IsUiEdit = false;
                IsUpdatingServerValue = false;
            }
        }                

        // update format strings for time values
        private void UpdateTimeValueFormatStrings()
        {            
            if (UidParameter.TimeScaleSpecified)
            {
                // Scaled time values use a numeric format specifier, so there is no clock format
                // string.
                _formatString = String.Empty;
                _editModeFormatString = String.Empty;
            }
            else
            {
                PrepareClrDateTimeFormatString(UidParameter.TimeFormat);
            }
            // Notifies all three format properties, because the view may bind to any of them.
            OnPropertyChanged("FormatString");
            OnPropertyChanged("EditFormat");
            OnPropertyChanged("DisplayFormat");            
        }

        // validate the eddformatstring and local clr format strings
        private void PrepareClrDateTimeFormatString(string eddTimeFormatString)
        {
            // If format string is empty or NULL or if format string does not contain standard fields reset it to default.
            if (string.IsNullOrEmpty(UidParameter.TimeFormat) || !TimeFormatSpecifiers.Keys.Any(eddTimeFormatString.Contains))
            {
                _formatString = _defaultTimeFormat;
                _editModeFormatString = _editModedefaultTimeFormat;
                return;
            }
            var clrTimeformat = UidParameter.TimeFormat;
            var editTimeformat = UidParameter.TimeFormat;
            // Specifiers are replaced in dictionary order. A key that contains another key could
            // be partly replaced first, depending on that order.
            foreach (var pair in TimeFormatSpecifiers)
            {
                clrTimeformat = clrTimeformat.Replace(pair.Key, pair.Value);
            }
            foreach (var pair in EditTimeFormatSpecifiers)
            {
                editTimeformat = editTimeformat.Replace(pair.Key, pair.Value);
            }
            // If not a valid format string revert to default
            if (string.IsNullOrEmpty(clrTimeformat) || !IsFormatStringValid(clrTimeformat) || !IsFormatStringValid(editTimeformat))
            {
                _formatString = _defaultTimeFormat;
                _editModeFormatString = _editModedefaultTimeFormat;
                return;
            }
            _formatString = clrTimeformat;
            _editModeFormatString = editTimeformat;
        }

        private void SetTimeSpanParts(string formatString)
        {
            try
            {
                // The date we are going to set is an arbitrary date with all values except BigChange is set to 1
                var sampleTime = new TimeSpan(1, 1, 1, 1, 1);
                // Serializing and retrieving the serialized value lets us know if they were initialized using default value or specified explicitly
                TimeSpan.TryParseExact(sampleTime.ToString(formatString, CurrentCulture), formatString, CurrentCulture, System.Globalization.TimeSpanStyles.None, out TimeSpan serilaizedTime);
                /// <remarks>
                /// timespan has two kinds( Some doubts on how to test this hack.)
                ///  1) days-Timespan 
                ///  2) TimeOfDay -TimeSpan
                /// for 1): deserializing timespan should retain all the values ( eg: if 1 is serilaized 1 will be deserialzed) So no need to do any 'hacks'. 
                /// for 2): deserializing timespan value will convert days(ignore version) to its remainder.so days will always be zero. (eg: if 1D02:30:25 is serialized , 02:30:25 is deserialized- D1 lost)
                /// As a hack during setting date time we convert timespan to timeofday and there by losing days too. (eg: 1D02:30:25 is set, 01:02:30:25 displayed)
                /// </remarks>
                if (serilaizedTime.Days == 1)
                {
                    _timeSpanParts |= TimeSpanPart.Days;
                }
                if (serilaizedTime.Hours == 1)
                {
                    _timeSpanParts |= TimeSpanPart.Hours;
                }
                if (serilaizedTime.Minutes == 1)
                {
                    _timeSpanParts |= TimeSpanPart.Minutes;
                }
                if (serilaizedTime.Seconds == 1)
                {
                    _timeSpanParts |= TimeSpanPart.Seconds;
                }
                if (serilaizedTime.Milliseconds == 1)
                {
                    _timeSpanParts |= TimeSpanPart.Milliseconds;
                }
            }
            catch (Exception e)
            {
                this.Trace(TraceEventTypes.Error, "Invalid time format string.Message :" + e.Message);
            }
        }

        // Get simulated timespan, this takes server time span & user input time-span to produce new timespan.
        // User supplied values overrites exsting server values.
        private TimeSpan? GetFormattedTimeSpan(TimeSpan? serverTimeSpan, TimeSpan? modifiedTimeSpan)
        {
            // server did not send any value
            if (!serverTimeSpan.HasValue)
            {
                return modifiedTimeSpan;
            }

            // With no input to merge, the result is null. The caller's comparison against the
            // maximum is then false, and null is returned as the value.
            if (!modifiedTimeSpan.HasValue)
            {
                return null;
            }

            // Example: the format lacks days, the current value is 3.01:00:00 and the input is
            // 0.02:30:00. The result is 3.02:30:00.
            var days = (_timeSpanParts & TimeSpanPart.Days) == TimeSpanPart.Days ? modifiedTimeSpan.Value.Days : serverTimeSpan.Value.Days;
            var hours = (_timeSpanParts & TimeSpanPart.Hours) == TimeSpanPart.Hours ? modifiedTimeSpan.Value.Hours : serverTimeSpan.Value.Hours;
            var minutes = (_timeSpanParts & TimeSpanPart.Minutes) == TimeSpanPart.Minutes ? modifiedTimeSpan.Value.Minutes : serverTimeSpan.Value.Minutes;
            var seconds = (_timeSpanParts & TimeSpanPart.Seconds) == TimeSpanPart.Seconds ? modifiedTimeSpan.Value.Seconds : serverTimeSpan.Value.Seconds;
            var milliseconds = (_timeSpanParts & TimeSpanPart.Milliseconds) == TimeSpanPart.Milliseconds ? modifiedTimeSpan.Value.Milliseconds : serverTimeSpan.Value.Milliseconds;
            var subMillisecondTicks = ((_timeSpanParts & TimeSpanPart.Milliseconds) == TimeSpanPart.Milliseconds ? modifiedTimeSpan.Value : serverTimeSpan.Value).Ticks % TimeSpan.TicksPerMillisecond;

            return new TimeSpan(new TimeSpan(days, hours, minutes, seconds, milliseconds).Ticks + subMillisecondTicks);
        }

        // basic check for dayltime is parsed in this method. rest of the checks (invalid dayligh transition , invalid scale values) are with caller.
        private bool ParseDateTime(string text, out DateTime? formattedDateTime)
        {
            // The current value serves as the reference, so date or time parts missing from the
            // input can be taken from it.
            var timeReference = _currentValue == null ? (DateTime?)default : new DateTime(_currentValue.Value.Ticks);
            var timeParts = DateTimeParameterViewModel.GetTimeParts(_editModeFormatString, CurrentCulture);

            return DateTimeParameterViewModel.ParseDateTime(text, _editModeFormatString, timeReference, timeParts, CurrentCulture, out formattedDateTime);
        }
        #endregion Private Methods
                
        // ReSharper disable InconsistentNaming
        [Flags]
        enum TimeSpanPart
        {
            Days = 0x1,
            Hours = 0x2,
            Minutes = 0x4,
            Seconds = 0x8,
            Milliseconds = 0x10,
        }
        // ReSharper restore InconsistentNaming
    }   
}
