/*
 * Base view model for time and date parameters. It converts between TimeSpan values and numbers in
 * the parameter's TIME_SCALE unit (hours, minutes or seconds), chooses between the edit and
 * display format strings, and maps C strftime-style specifiers to .NET custom format strings
 * through the static tables. Derived classes supply FormatString and ParseValue.
 * UpdateChangeStateAndStatusInfo feeds typed text to ParseValue and sets StatusCode from the
 * result. On an out-of-range result it also builds StatusInfo, with a list of ranges made from
 * RangeList via GetFormattedRangeValue and GetScaledTimeValue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.ViewModel.Layout;
using Fdi.Ui.View;
using Fdi.Ui.Common.Utilities;
using Fdi.DeviceAccess;

namespace Fdi.Ui.ViewModel.Content
{
    using StatusCode = Fdi.DeviceAccess.StatusCode;
    using Fdi.Frame;

    /// <summary>
    /// Base class for the parameters with DateTime/TimeStamp values.
    /// </summary>
    internal abstract class DateTimeOrTimestampParameterViewModelBase : ParameterViewModelBase, IDateTimeOrTimestampParameterViewModelBase
    {
        /// <summary>
        /// Backing store for DisplayValue; the getter hides it while the HideValue display option
        /// is set.
        /// </summary>
        private string _displayValue;
        private readonly IUidRendererState _rendererState;
        private readonly string _validRangesText;
        private bool _isUiEdit;

        /// <summary>
        /// Tolerance in milliseconds: Interval moves a value this far toward zero when it lies this
        /// close to the maximum.
        /// </summary>
        private const double Epsilon = 1e-05;
        /// <summary>
        /// Largest magnitude, in milliseconds, that Interval accepts after rounding; larger results
        /// give null.
        /// </summary>
        private const double EddMaxTimeValueInMilliSeconds = 134217727.96875;

        /// <summary>
        /// Maps each specifier to a .NET custom format for display. Colons are escaped so they stay
        /// literal colons rather than acting as a separator placeholder.
        /// </summary>
        protected static readonly Dictionary<string, string> TimeFormatSpecifiers = new Dictionary<string, string>
        {
            { "%M", "mm" },
            { "%S", "ss" },
            { "%I", "hh" },
            { "%X", "hh\\:mm\\:ss" },
            { "%T", "HH\\:mm\\:ss" },
            { "%R", "HH\\:mm" },
            { "%H", "HH" },
            { "%p", "tt" }
        };

        /// <summary>
        /// Edit-time variant of TimeFormatSpecifiers: single specifiers carry a "%" prefix (e.g.
        /// "%m"), so .NET accepts them alone and writes them without a leading zero.
        /// </summary>
        protected static readonly Dictionary<string, string> EditTimeFormatSpecifiers = new Dictionary<string, string>
        {
            { "%M", "%m" },
            { "%S", "%s" },
            { "%I", "%h" },
            { "%X", "%h\\:%m\\:%s" },
            { "%T", "%H\\:%m\\:%s" },
            { "%R", "%H\\:%m" },
            { "%H", "%H" },
            { "%p", "tt" }
        };

        /// <summary>
        /// "%e" maps to "%d", the day without a leading zero, unlike "%d", which maps to the
        /// zero-padded "dd".
        /// </summary>
        protected static readonly Dictionary<string, string> DateFormatSpecifiers = new Dictionary<string, string>
        {
            { "%a", "ddd" },
            { "%A", "dddd" },
            { "%b", "MMM" },
            { "%B", "MMMM" },
            { "%c", "" },
            { "%d", "dd" },
            { "%D", "MM/dd/y" },
            { "%e", "%d" },
            { "%F", "yyyy-MM-dd" },
            { "%g", "yy" },
            { "%G", "yyyy" },
            { "%h", "MMM" },
            { "%m", "MM" },
            { "%x", "" },
            { "%y", "%y" },
            { "%Y", "yyyy" }
        };

        public abstract string FormatString { get; }

        /// <summary>
        /// Reports problems through the two out flags; this base class reads only the flags, never
        /// the returned object.
        /// </summary>
        public abstract object ParseValue(string text, out bool isTypeMismatch, out bool isOutOfRange);

        internal DateTimeOrTimestampParameterViewModelBase(ParameterT uidParameter, DeviceContext deviceContext, LayoutViewModelBase parentLayoutViewModel, IUidRendererState rendererState, bool isParameterInputRequest)
            : base(uidParameter, deviceContext, parentLayoutViewModel, rendererState, isParameterInputRequest)
        {
            _rendererState = rendererState;
            // Used as a composite format whose {0} receives the list of ranges built by
            // BuildRangesText.
            _validRangesText = this.GetLocalizedString(ResourceKey.ValidRangesTextKey);
        }

        /// <summary>
        /// The setter raises the change notification even when the value is unchanged.
        /// </summary>
        public string DisplayValue
        {
            get
            {
                return DisplayOptions.HasFlag(DisplayOptions.HideValue) ? string.Empty : _displayValue;
            }
            set
            {
                _displayValue = value;
                OnPropertyChanged("DisplayValue");
            }
        }

        /// <summary>
        /// Non-empty only for a TimeValue template whose parameter has a time scale and a non-empty
        /// edit format; DisplayFormat applies the same conditions.
        /// </summary>
        public string EditFormat
        {
            get
            {
                if (UidParameter != null && UiTemplateType == UiTemplateType.TimeValue && UidParameter.TimeScaleSpecified && !string.IsNullOrEmpty(UidParameter.EditFormat))
                {
                    return UidParameter.EditFormat;
                }
                return string.Empty;
            }
        }

        public string DisplayFormat
        {
            get
            {
                if (UidParameter != null && UiTemplateType == UiTemplateType.TimeValue && UidParameter.TimeScaleSpecified && !string.IsNullOrEmpty(UidParameter.DisplayFormat))
                {
                    return UidParameter.DisplayFormat;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Besides driving the view, this flag makes UnScaleFrom100ns divide its input.
        /// </summary>
        public bool IsUiEdit
        {
            get { return _isUiEdit; }
            set
            {
                _isUiEdit = value;
                OnPropertyChanged("IsUiEdit");
            }
        }

        /// <summary>
        /// Entry point for user edits, so status is always updated.
        /// </summary>
        public void UpdateChangeStateAndStatusInfoAfterModification(string text)
        {
            UpdateChangeStateAndStatusInfo(text, true);
        }

        /// <summary>
        /// HideValue changes what DisplayValue returns, so bindings must re-read it.
        /// </summary>
        protected override void OnDisplayOptionsChanged()
        {
            base.OnDisplayOptionsChanged();
            OnPropertyChanged("DisplayValue");
        }

        /// <summary>
        /// Empty or null text counts as a type mismatch without calling ParseValue. A mismatch wins
        /// over out-of-range, and StatusInfo is only set in the out-of-range case.
        /// </summary>
        protected void UpdateChangeStateAndStatusInfo(string text, bool isUserModification)
        {
            bool isTypeMismatch;
            bool isOutOfRange;
            if (string.IsNullOrEmpty(text))
            {
                isTypeMismatch = true;
                isOutOfRange = false;
            }
            else
            {
                ParseValue(text, out isTypeMismatch, out isOutOfRange);
            }

            // Server-driven updates still run ParseValue but leave StatusCode and StatusInfo
            // untouched.
            if (!isUserModification)
            {
                return;
            }

            if (isTypeMismatch)
            {
                StatusCode = StatusCode.BadTypeMismatch;
                return;
            }

            if (isOutOfRange)
            {
                string rangesText = BuildRangesText();
                StatusCode = StatusCode.BadOutOfRange;
                // With two ranges, 1 to 5 and 10 to 20, the appended text gets "[1-5], [10-20]" in
                // place of {0}.
                StatusInfo = this.StatusInfoFromStatusCode(StatusCode) + Environment.NewLine + string.Format(_validRangesText, rangesText);
                return;
            }

            StatusCode = StatusCode.Good_Edited;
        }

        /// <summary>
        /// When focused and editable, priority is EditFormat, then DisplayFormat, then the
        /// formatter's default Double edit format. Otherwise EditFormat is skipped.
        /// </summary>
        protected string GetFormatSpecifier()
        {
            string defaultFormat = Formatter.GetDefaultEditFormat(TypeCode.Double);
            if (IsFocused && !IsReadOnly)
            {
                if (!string.IsNullOrEmpty(EditFormat))
                {
                    return EditFormat;
                }
                return string.IsNullOrEmpty(DisplayFormat) ? defaultFormat : DisplayFormat;
            }

            return string.IsNullOrEmpty(DisplayFormat) ? defaultFormat : DisplayFormat;
        }

        /// <summary>
        /// Expresses a TimeSpan in the parameter's unit: 90 minutes gives 1.5 for HOURS and 90 for
        /// MINUTES. An unsupported scale is traced, and it and any exception give null.
        /// </summary>
        protected double? GetScaledTimeValue(TimeSpan timeSpan)
        {
            try
            {
                switch (UidParameter.TimeScale)
                {
                    case TimeScaleT.HOURS:
                        return timeSpan.TotalHours;
                    case TimeScaleT.MINUTES:
                        return timeSpan.TotalMinutes;
                    case TimeScaleT.SECONDS:
                        return timeSpan.TotalSeconds;
                    default:
                        Trace(TraceEventTypes.Error, "Unsupported TIME_SCALE type: " + UidParameter.TimeScale);
                        return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Divides by 10 only while a modification is completing or a UI edit is active; a null
        /// input stays null. Example: 50 becomes 5.
        /// </summary>
        protected double? UnScaleFrom100ns(double? newValue)
        {
            if (ModificationState == ModificationState.CompletingModification || IsUiEdit)
            {
                return newValue / 10;
            }
            return newValue;
        }

        /// <summary>
        /// Reverse of GetScaledTimeValue. Out-of-limit values and unsupported scales give null
        /// rather than throwing.
        /// </summary>
        protected TimeSpan? GetTimeSpanValue(double scaledTimeValue)
        {
            try
            {
                switch (UidParameter.TimeScale)
                {
                    case TimeScaleT.HOURS:
                        return FromHours(scaledTimeValue);
                    case TimeScaleT.MINUTES:
                        return FromMinutes(scaledTimeValue);
                    case TimeScaleT.SECONDS:
                        return FromSeconds(scaledTimeValue);
                    default:
                        Trace(TraceEventTypes.Error, "unsupported TIME_SCALE type: " + UidParameter.TimeScale);
                        return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Round-trips a sample date through the format. The year is TwoDigitYearMax - 99, which is
        /// the start of the culture's two-digit year window. Only a thrown exception counts as
        /// invalid; the parsed value is not compared.
        /// </summary>
        protected bool IsFormatStringValid(string formatString)
        {
            try
            {
                int year = CurrentCulture.Calendar.TwoDigitYearMax - 99;
                var sample = new DateTime(year, 2, 2, 2, 2, 2, 2);
                DateTime.ParseExact(sample.ToString(formatString, CurrentCulture), formatString, CurrentCulture);
                return true;
            }
            catch (Exception ex)
            {
                Trace(TraceEventTypes.Warning, "Invalid TIME_VALUE format string received. Choosing default formatstrirng. Message :" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Each range adds "[min-max], " and the trailing comma and space are trimmed. A missing
        /// bound prints empty, as in "[5-]". Ranges with no usable bound, or whose conversion
        /// throws, are skipped. With no ranges the result is empty.
        /// </summary>
        private string BuildRangesText()
        {
            string rangesText = string.Empty;
            if (UidParameter.RangeList != null && UidParameter.RangeList.Range != null && UidParameter.RangeList.Range.Any())
            {
                foreach (RangeT range in UidParameter.RangeList.Range)
                {
                    try
                    {
                        object minimum = null;
                        object maximum = null;
                        if (range != null && range.MinimumValue != null)
                        {
                            minimum = GetFormattedRangeValue(range.MinimumValue);
                        }
                        if (range != null && range.MaximumValue != null)
                        {
                            maximum = GetFormattedRangeValue(range.MaximumValue);
                        }
                        if (minimum == null && maximum == null)
                        {
                            continue;
                        }
                        rangesText += string.Format("[{0}-{1}], ", minimum, maximum);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return rangesText.TrimEnd(',', ' ');
        }

        /// <summary>
        /// Parses the XML text according to the variant's element type. Parse failure or a
        /// parameter without a time scale gives null. A DateTime is turned into a TimeSpan of its
        /// full tick count, so the date part counts too.
        /// </summary>
        private object GetFormattedRangeValue(VariantT variant)
        {
            object parsedValue;
            string itemText = Convert.ToString(variant.Item, CultureInfo.InvariantCulture);
            if (!Formatter.TryParseXmlStringToValue(itemText, variant.ItemElementName, out parsedValue) || !UidParameter.TimeScaleSpecified)
            {
                return null;
            }

            var timeSpan = parsedValue as TimeSpan?;
            if (!timeSpan.HasValue)
            {
                var dateTime = parsedValue as DateTime?;
                if (dateTime.HasValue)
                {
                    timeSpan = new TimeSpan(dateTime.Value.Ticks);
                }
            }

            return timeSpan.HasValue ? GetScaledTimeValue(timeSpan.Value) : null;
        }

        /// <summary>
        /// The scale factors are milliseconds per unit: 1000 for a second, 60000 for a minute,
        /// 3600000 for an hour.
        /// </summary>
        private static TimeSpan? FromSeconds(double seconds)
        {
            return Interval(seconds, 1000);
        }

        private static TimeSpan? FromMinutes(double minutes)
        {
            return Interval(minutes, 60000);
        }

        private static TimeSpan? FromHours(double hours)
        {
            return Interval(hours, 3600000);
        }

        /// <summary>
        /// Example: 1.5 minutes gives 90000 ms, which passes both limit checks. The value is
        /// rounded to five decimals, then ScaleTo100ns multiplies it by 100000 and truncates toward
        /// zero to form the tick count.
        /// </summary>
        private static TimeSpan? Interval(double value, int scale)
        {
            double milliseconds = value * scale;
            // Rejects magnitudes beyond this bound before any further arithmetic.
            if (milliseconds > 9.22337203685477E+14 || milliseconds < -9.22337203685477E+14)
            {
                return null;
            }

            // A value within Epsilon of the maximum magnitude is moved Epsilon toward zero before
            // rounding.
            if (Math.Abs(Math.Abs(milliseconds) - EddMaxTimeValueInMilliSeconds) < Epsilon)
            {
                milliseconds += milliseconds < 0d ? Epsilon : -Epsilon;
            }

            double rounded = Math.Round(milliseconds, 5);
            // Only the positive maximum is checked after rounding; negative values are bounded
            // only by the earlier check.
            if (rounded > EddMaxTimeValueInMilliSeconds)
            {
                return null;
            }

            return new TimeSpan(ScaleTo100ns(rounded));
        }

        private static long ScaleTo100ns(double input)
        {
            return (long)(input * 100000d);
        }
    }
}
