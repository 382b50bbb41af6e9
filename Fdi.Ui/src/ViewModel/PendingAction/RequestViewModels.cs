using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Threading;
using System.Xml;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DataModel;

namespace Fdi.Ui.ViewModel.PendingAction
{
	/// <summary>
	/// The action aborts: its message is shown with an OK button that answers the request.
	/// </summary>
	public class AbortRequestViewModel : ActionRequestViewModel
	{
		internal AbortRequestViewModel(PendingActionViewModel pendingActionViewModel, AbortRequestT abortRequest)
			: base(pendingActionViewModel.RendererState)
		{
			Prompt = abortRequest.Message;
			Buttons = new[] { new ButtonViewModel(pendingActionViewModel.OkText, pendingActionViewModel.NextCommand) };
		}

		internal override string CreateResponseUidXml()
		{
			return CreateResponseUidXmlHelper(ActionResponseType.AbortResponse, new ResponseT());
		}
	}

	/// <summary>
	/// The action shows a message and waits until the user goes on (or aborts).
	/// </summary>
	public class AcknowledgeRequestViewModel : ActionRequestViewModel
	{
		internal AcknowledgeRequestViewModel(PendingActionViewModel pendingActionViewModel, AcknowledgementRequestT acknowledgementRequest)
			: base(pendingActionViewModel.RendererState)
		{
			Prompt = acknowledgementRequest.Message;
			Buttons = new[]
			{
				new ButtonViewModel(pendingActionViewModel.AbortText, pendingActionViewModel.AbortCommand),
				new ButtonViewModel(pendingActionViewModel.NextText, pendingActionViewModel.NextCommand)
			};
		}

		internal override string CreateResponseUidXml()
		{
			return CreateResponseUidXmlHelper(ActionResponseType.AcknowledgementResponse, new ResponseT());
		}
	}

	/// <summary>
	/// The action shows a message for the given number of seconds; then the request is answered
	/// by itself. Only Abort is offered meanwhile.
	/// </summary>
	public class DelayRequestViewModel : ActionRequestViewModel
	{
		private readonly PendingActionViewModel _pendingActionViewModel;
		private readonly uint _delaySeconds;
		private DispatcherTimer _timer;

		internal DelayRequestViewModel(PendingActionViewModel pendingActionViewModel, DelayMessageRequestT delayMessageRequest)
			: base(pendingActionViewModel.RendererState)
		{
			_pendingActionViewModel = pendingActionViewModel;
			_delaySeconds = delayMessageRequest.Delay;
			Prompt = delayMessageRequest.Message;
			Buttons = new[] { new ButtonViewModel(pendingActionViewModel.AbortText, pendingActionViewModel.AbortCommand) };
		}

		internal override void Initialize(Action<UiEngineException> continuation)
		{
			_timer = new DispatcherTimer(TimeSpan.FromSeconds(_delaySeconds), DispatcherPriority.Normal, OnDelayElapsed, OwnerThread);
			_timer.Start();
			continuation(null);
		}

		private void OnDelayElapsed(object sender, EventArgs e)
		{
			StopTimer();
			if (ReferenceEquals(_pendingActionViewModel.CurrentActionRequest, this))
			{
				_pendingActionViewModel.FinishCurrentActionRquest();
			}
		}

		private void StopTimer()
		{
			if (_timer != null)
			{
				_timer.Stop();
				_timer = null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			StopTimer();
			base.Dispose(disposing);
		}

		internal override string CreateResponseUidXml()
		{
			return CreateResponseUidXmlHelper(ActionResponseType.DelayMessageResponse, new ResponseT());
		}
	}

	/// <summary>
	/// The action asks the user to pick one of its options; the answer is the 0-based index.
	/// </summary>
	public class SelectionRequestViewModel : ActionRequestViewModel
	{
		private int _selectedIndex;

		internal SelectionRequestViewModel(PendingActionViewModel pendingActionViewModel, SelectionRequestT selectionRequest)
			: base(pendingActionViewModel.RendererState)
		{
			Prompt = selectionRequest.Prompt;
			Options = selectionRequest.OptionList?.Option?.Select(option => option?.Label).ToArray() ?? new string[0];
			Buttons = new[]
			{
				new ButtonViewModel(pendingActionViewModel.AbortText, pendingActionViewModel.AbortCommand),
				new ButtonViewModel(pendingActionViewModel.NextText, pendingActionViewModel.NextCommand)
			};
		}

		public IEnumerable<string> Options { get; }

		public int SelectedIndex
		{
			get => _selectedIndex;
			set
			{
				_selectedIndex = value;
				OnPropertyChanged(nameof(SelectedIndex));
			}
		}

		internal override string CreateResponseUidXml()
		{
			return CreateResponseUidXmlHelper(ActionResponseType.SelectionResponse, new SelectionResponseT { SelectedOption = (ulong)Math.Max(0, _selectedIndex) });
		}
	}

	/// <summary>
	/// Base of the input requests whose value is typed as text: the text is checked on every
	/// change and Next is enabled only while it is valid.
	/// </summary>
	public abstract class TextInputRequestViewModelBase : InputRequestViewModelBase
	{
		private string _value;
		private bool _isValid;

		internal TextInputRequestViewModelBase(PendingActionViewModel pendingActionViewModel, InputRequestT inputRequest)
			: base(pendingActionViewModel, inputRequest)
		{
			RangeList = inputRequest.InputValue.RangeList;
		}

		internal RangeListT RangeList { get; }

		/// <summary>
		/// The text the user typed.
		/// </summary>
		public string Value
		{
			get => _value;
			set
			{
				_value = value;
				IsValid = TryParse(value, out _);
				NextCommandEnabled = IsValid;
				OnPropertyChanged(nameof(Value));
			}
		}

		/// <summary>
		/// Whether the text is a valid value within the ranges of the request.
		/// </summary>
		public bool IsValid
		{
			get => _isValid;
			private set
			{
				_isValid = value;
				OnPropertyChanged(nameof(IsValid));
			}
		}

		/// <summary>
		/// Parses the text into the value of the request (in the type of its VariantT item).
		/// </summary>
		internal abstract bool TryParse(string text, out object value);

		/// <summary>
		/// The element of the VariantT that carries the answer.
		/// </summary>
		internal abstract FdiVariantType ValueType { get; }

		/// <summary>
		/// Converts a value of the initial VariantT to the text shown.
		/// </summary>
		internal virtual string Format(object value) => Convert.ToString(value, CurrentCulture);

		internal void SetInitialValue(VariantT initialValue)
		{
			// Typed items (numbers, dates) are taken as they are; texts (integers, durations)
			// are parsed in their XML notation.
			object value = initialValue?.Item;
			if (value is string text && !Formatter.TryParseXmlStringToValue(text, initialValue.ItemElementName, out value))
			{
				value = null;
			}

			Value = value == null ? string.Empty : Format(value);
		}

		internal override VariantT GetInputValue()
		{
			TryParse(_value, out object value);
			return new VariantT { Item = value, ItemElementName = ValueType };
		}
	}

	/// <summary>
	/// The action asks for a number (integer, unsigned, float, double or boolean).
	/// </summary>
	public class NumericInputRequestViewModel : TextInputRequestViewModelBase
	{
		private readonly FdiVariantType _valueType;

		internal NumericInputRequestViewModel(PendingActionViewModel pendingActionViewModel, InputRequestT inputRequest)
			: base(pendingActionViewModel, inputRequest)
		{
			_valueType = GetNumericValueType(inputRequest.InputValue);
			SetInitialValue(inputRequest.InputValue.InitialValue);
		}

		internal override FdiVariantType ValueType => _valueType;

		private static FdiVariantType GetNumericValueType(InputValueT inputValue)
		{
			if (inputValue.Type?.Item is NumericDataT numericDataType)
			{
				switch (numericDataType)
				{
					case NumericDataT.SignedInteger: return FdiVariantType.Integer;
					case NumericDataT.UnsignedInteger: return FdiVariantType.UnsignedInteger;
					case NumericDataT.FloatingPoint: return FdiVariantType.Float;
					case NumericDataT.Boolean: return FdiVariantType.Boolean;
					default: return FdiVariantType.Double;
				}
			}

			return inputValue.InitialValue?.ItemElementName ?? FdiVariantType.Double;
		}

		internal override bool TryParse(string text, out object value)
		{
			value = null;
			if (string.IsNullOrWhiteSpace(text))
			{
				return false;
			}

			text = text.Trim();
			object comparable;
			switch (_valueType)
			{
				case FdiVariantType.Integer:
					if (!long.TryParse(text, NumberStyles.Integer, CurrentCulture, out long signed)) return false;
					value = XmlConvert.ToString(signed);
					comparable = signed;
					break;
				case FdiVariantType.UnsignedInteger:
					if (!ulong.TryParse(text, NumberStyles.Integer, CurrentCulture, out ulong unsigned)) return false;
					value = XmlConvert.ToString(unsigned);
					comparable = unsigned;
					break;
				case FdiVariantType.Float:
					if (!float.TryParse(text, NumberStyles.Float, CurrentCulture, out float single)) return false;
					value = single;
					comparable = single;
					break;
				case FdiVariantType.Boolean:
					if (bool.TryParse(text, out bool boolean)) { }
					else if (long.TryParse(text, NumberStyles.Integer, CurrentCulture, out long number)) boolean = number != 0;
					else return false;
					value = boolean;
					return true;
				default:
					if (!double.TryParse(text, NumberStyles.Float, CurrentCulture, out double d)) return false;
					value = d;
					comparable = d;
					break;
			}

			return DataValidator.CheckRanges(comparable, RangeList);
		}
	}

	/// <summary>
	/// The action asks for a text.
	/// </summary>
	public class StringInputRequestViewModel : TextInputRequestViewModelBase
	{
		internal StringInputRequestViewModel(PendingActionViewModel pendingActionViewModel, InputRequestT inputRequest)
			: base(pendingActionViewModel, inputRequest)
		{
			SetInitialValue(inputRequest.InputValue.InitialValue);
		}

		internal override FdiVariantType ValueType => FdiVariantType.String;

		internal override bool TryParse(string text, out object value)
		{
			value = text ?? string.Empty;
			return true;
		}
	}

	/// <summary>
	/// The action asks for a date, a time, a date and time, or a duration.
	/// </summary>
	public class DateTimeInputRequestViewModel : TextInputRequestViewModelBase
	{
		private readonly FdiVariantType _valueType;

		internal DateTimeInputRequestViewModel(PendingActionViewModel pendingActionViewModel, InputRequestT inputRequest)
			: base(pendingActionViewModel, inputRequest)
		{
			_valueType = GetDateTimeValueType(inputRequest.InputValue);
			SetInitialValue(inputRequest.InputValue.InitialValue);
		}

		internal override FdiVariantType ValueType => _valueType;

		/// <summary>
		/// The format the value is shown and typed in.
		/// </summary>
		public string FormatString
		{
			get
			{
				var format = CurrentCulture.DateTimeFormat;
				switch (_valueType)
				{
					case FdiVariantType.Date: return format.ShortDatePattern;
					case FdiVariantType.Time: return format.LongTimePattern;
					case FdiVariantType.Duration: return @"d\:hh\:mm\:ss\.fff";
					default: return format.ShortDatePattern + " " + format.LongTimePattern;
				}
			}
		}

		private static FdiVariantType GetDateTimeValueType(InputValueT inputValue)
		{
			if (inputValue.Type?.Item is DateTimeDataT dateTimeDataType)
			{
				switch (dateTimeDataType)
				{
					case DateTimeDataT.Date: return FdiVariantType.Date;
					case DateTimeDataT.Time: return FdiVariantType.Time;
					case DateTimeDataT.Duration: return FdiVariantType.Duration;
					default: return FdiVariantType.DateTime;
				}
			}

			return inputValue.InitialValue?.ItemElementName ?? FdiVariantType.DateTime;
		}

		internal override string Format(object value)
		{
			switch (value)
			{
				case TimeSpan timeSpan: return timeSpan.ToString(FormatString, CurrentCulture);
				case DateTime dateTime: return dateTime.ToString(FormatString, CurrentCulture);
				default: return base.Format(value);
			}
		}

		internal override bool TryParse(string text, out object value)
		{
			value = null;
			if (string.IsNullOrWhiteSpace(text))
			{
				return false;
			}

			if (_valueType == FdiVariantType.Duration)
			{
				if (!TimeSpan.TryParseExact(text.Trim(), FormatString, CurrentCulture, out TimeSpan duration)) return false;
				value = XmlConvert.ToString(duration);
				return DataValidator.CheckRanges(duration, RangeList);
			}

			if (!DateTime.TryParseExact(text.Trim(), FormatString, CurrentCulture, DateTimeStyles.None, out DateTime dateTime)) return false;
			value = dateTime;
			return DataValidator.CheckRanges(dateTime, RangeList);
		}
	}

	/// <summary>
	/// The action asks the user to pick one value of an enumeration.
	/// </summary>
	public class EnumInputRequestViewModel : InputRequestViewModelBase
	{
		private EnumerationItemT _selectedItem;

		internal EnumInputRequestViewModel(PendingActionViewModel pendingActionViewModel, InputRequestT inputRequest)
			: base(pendingActionViewModel, inputRequest)
		{
			var enumerationItemList = (EnumerationItemListT)inputRequest.InputValue.Type.Item;
			if (enumerationItemList?.EnumerationItem == null || enumerationItemList.EnumerationItem.Length == 0)
				throw new InvalidOperationException("No enumeration items provided for enumeration request.");

			Enumerations = enumerationItemList.EnumerationItem.Where(item => item != null && item.Label != null).ToArray();
			var initialValue = inputRequest.InputValue.InitialValue;
			SelectedItem = initialValue?.Item != null && ulong.TryParse(Convert.ToString(initialValue.Item, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out ulong value)
				? Enumerations.FirstOrDefault(item => item.Value == value)
				: null;
		}

		public IEnumerable<EnumerationItemT> Enumerations { get; }

		public EnumerationItemT SelectedItem
		{
			get => _selectedItem;
			set
			{
				_selectedItem = value;
				NextCommandEnabled = value != null;
				OnPropertyChanged(nameof(SelectedItem));
			}
		}

		internal override VariantT GetInputValue() => new VariantT { Item = XmlConvert.ToString(_selectedItem?.Value ?? 0), ItemElementName = FdiVariantType.UnsignedInteger };
	}
}
