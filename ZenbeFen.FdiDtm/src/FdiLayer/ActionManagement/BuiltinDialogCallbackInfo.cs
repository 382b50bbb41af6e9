/*
 * Turns the GUI's answer to a built-in dialog into a result or a failure on the caller's callback.
 * Each request gets one response object whose NotifyComplete checks for a missing response, then
 * for errors, then parses the UID layout XML for the answer. The base class then reports Result
 * through OnFinished or an error through OnFailed. Exceptions from the callback are swallowed, so
 * they do not reach the caller of NotifyComplete. Method debug output is finished at once through
 * ExecuteCallback.
 */
using Fdi.DeviceModelServices.Managed;
using Fdi.DeviceModelServices.Managed.Errors;
using System;

namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement
{
  #region class BuiltinDialogCallbackInfo

  /// <summary>
  /// Holds the caller's call id and callback plus the result to report; subclasses set Result
  /// before calling OnFinished, which passes it on.
  /// </summary>
  internal abstract class BuiltinDialogCallbackInfo<T>
  {
    protected readonly ICallback<T> Callback;

    public CallIdentifier CallId { get; protected set; }

    public T Result { get; protected set; }

    protected BuiltinDialogCallbackInfo(CallIdentifier callId, ICallback<T> callback)
    {
      Callback = callback;
      CallId = callId;
    }

    /// <summary>
    /// Any exception thrown by the callback is dropped, so NotifyComplete and the code that
    /// triggered it continue normally.
    /// </summary>
    protected virtual void OnFinished()
    {
      try
      {
        Callback.OnFinished(CallId, Result);
      }
      catch (Exception) { }
    }

    protected virtual void OnFailed(string error)
    {
      try
      { 
        Callback.OnFailed(CallId, new Error(error)); 
      }
      catch (Exception) { }
    }

    /// <summary>
    /// Passes the abort error as is, keeping the message and UI engine code taken from the
    /// response.
    /// </summary>
    protected virtual void OnFailed(BuiltinDialogAbortedError error)
    {
      try
      {
        Callback.OnFailed(CallId, error);
      }
      catch (Exception) { }
    }
  }

  #endregion //class BuiltinDialogCallbackInfo

  #region Built-in dialogs

  /// <summary>
  /// Base for dialogs that return no value; Result is a fresh VoidResult, so completion only
  /// signals success or failure.
  /// </summary>
  internal class BuiltinResponse : BuiltinDialogCallbackInfo<VoidResult>, INotifyComplete
  {
    public BuiltinResponse(CallIdentifier callId, ICallback<VoidResult> callback) : base(callId, callback)
    {
      Result = new VoidResult();
    }

    public void NotifyComplete(ActionResponse response)
    {
      if (response == null)
      {
        OnFailed("Action response is null");
        return;
      }

      // Ошибка из здания BuiltinDialog (если задание завершилось не конечным сообщением-ответом от GUI)
      if (response.BuiltInDialogAbortedError != null)
      {
        // Copies the message and UI engine code into a new error object, so the failure reaches
        // the callback as a BuiltinDialogAbortedError rather than a plain Error.
        var error = new BuiltinDialogAbortedError(response.BuiltInDialogAbortedError.Message, response.BuiltInDialogAbortedError.UiEngineCode);
        OnFailed(error);
        return;

      }

      // Ошибка из действия (если задание завершилось конечным сообщением-ответом от GUI)
      if (response.HasError)
      {
        OnFailed(response.Error);
        return;
      }

      // Reached only when the response exists and carries neither an abort error nor an action
      // error.
      OnFinished();
    }
  }

  /// <summary>
  /// The acknowledgement, info, abort, delay and parameter input variants add nothing to
  /// BuiltinResponse; they differ only in type name.
  /// </summary>
  internal class AcknowledgmentBuiltinResponse : BuiltinResponse
  {
    public AcknowledgmentBuiltinResponse(CallIdentifier callId, ICallback<VoidResult> callback)
      : base(callId, callback) { }
  }

  internal class InfoBuiltinResponse : BuiltinResponse
  {
    public InfoBuiltinResponse(CallIdentifier callId, ICallback<VoidResult> callback)
      : base(callId, callback) { }
  }

  internal class AbortBuiltinResponse : BuiltinResponse
  {
    public AbortBuiltinResponse(CallIdentifier callId, ICallback<VoidResult> callback)
      : base(callId, callback) { }
  }

  internal class DelayBuiltinResponse : BuiltinResponse
  {
    public DelayBuiltinResponse(CallIdentifier callId, ICallback<VoidResult> callback)
      : base(callId, callback) { }
  }

  /// <summary>
  /// Reports the selected option as a uint. Unlike BuiltinResponse, it does not look at
  /// BuiltInDialogAbortedError, only at HasError.
  /// </summary>
  internal class SelectionBuiltinResponse : BuiltinDialogCallbackInfo<uint>, INotifyComplete
  {
    public SelectionBuiltinResponse(CallIdentifier callId, ICallback<uint> callback) : base(callId, callback)
    {
    }

    public void NotifyComplete(ActionResponse response)
    {
      if (response == null)
      {
        OnFailed("Action response is null");
        return;
      }

      if (response.HasError)
      {
        OnFailed(response.Error);
        return;
      }

      try
      {
        // The Uid field holds the UI layout XML. The two casts expect an action response that
        // wraps a selection response; any other shape throws InvalidCastException, which the catch
        // below reports as a parse failure.
        var layout = SerializationUtil.DeserializeXml<UidLayoutInformation>(response.Uid);
        var selectionResponse = (SelectionResponseT)((ActionResponseT)layout.Item).Item;
        uint result;
        // The option is parsed from its text form; text that is not a uint, such as "-1" or "abc",
        // gives 0.
        if (!uint.TryParse(selectionResponse.SelectedOption.ToString(), out result))
        {
          result = 0;
        }
        Result = result;
        OnFinished();
      }
      catch (Exception exc)
      {
        OnFailed("Failed to parse selection-builtin response." + Environment.NewLine + exc);
      }
    }
  }

  /// <summary>
  /// Same flow as the selection response, but reads the selected button from a UID response; used
  /// for menu dialogs.
  /// </summary>
  internal class UidBuiltinResponse : BuiltinDialogCallbackInfo<uint>, INotifyComplete
  {
    public UidBuiltinResponse(CallIdentifier callId, ICallback<uint> callback)
      : base(callId, callback)
    {
    }

    public void NotifyComplete(ActionResponse response)
    {
      if (response == null)
      {
        OnFailed("Action response is null.");
        return;
      }

      if (response.HasError)
      {
        OnFailed(response.Error);
        return;
      }

      try
      {
        var layout = SerializationUtil.DeserializeXml<UidLayoutInformation>(response.Uid);
        var uidResponse = (UidResponseT)((ActionResponseT)layout.Item).Item;
        uint result;
        if (!uint.TryParse(uidResponse.SelectedButton.ToString(), out result))
        {
          result = 0;
        }
        Result = result;
        OnFinished();
      }
      catch (Exception exc)
      {
        OnFailed("Failed to parse uid-builtin response." + Environment.NewLine + exc);
      }
    }
  }

  /// <summary>
  /// Completes with no value even though it is an input dialog; only success or failure reaches the
  /// callback.
  /// </summary>
  internal class ParameterInputBuiltinResponse : BuiltinResponse
  {
    public ParameterInputBuiltinResponse(CallIdentifier callId, ICallback<VoidResult> callback)
      : base(callId, callback)
    {

    }
  }

  /// <summary>
  /// Returns the value the user typed, converted to a typed Value according to the variant type
  /// tag.
  /// </summary>
  internal class InputBuiltinResponse : BuiltinDialogCallbackInfo<Value>, INotifyComplete
  {
    public InputBuiltinResponse(CallIdentifier callId, ICallback<Value> callback)
      : base(callId, callback) { }

    public void NotifyComplete(ActionResponse response)
    {
      if (response == null)
      {
        OnFailed("Action response is null.");
        return;
      }

      if (response.HasError)
      {
        OnFailed(response.Error);
        return;
      }

      try
      {
        var layout = SerializationUtil.DeserializeXml<UidLayoutInformation>(response.Uid);
        var inputDataResponse = (InputResponseT)((ActionResponseT)layout.Item).Item;

        // A missing input value is reported as a failure, not as a default value.
        if (inputDataResponse.InputValue == null)
        {
          OnFailed("Input value is null.");
        }
        else
        {
          Result = GetDataValue(inputDataResponse.InputValue);
          OnFinished();
        }
      }
      catch (Exception exc)
      {
        OnFailed("Failed to parse input-builtin response." + Environment.NewLine + exc);
      }
    }

    /// <summary>
    /// Chooses the Value subtype from ItemElementName and converts Item, mostly through its text
    /// form. Text that does not parse gives a neutral value (0, a zero duration, or 1/1/0001)
    /// instead of failing. Only a null value, a null Item or an unknown tag throws, and
    /// NotifyComplete turns any of these into a failure.
    /// </summary>
    private Value GetDataValue(VariantT inputValue)
    {
      #region Входные данные

      if (inputValue == null) { throw new ArgumentNullException("inputValue"); }
      if (inputValue.Item == null)
      {
        throw new InvalidOperationException("The Item member of the item value cannot be null.");
      }

      #endregion //Входные данные

      // Определение типа входных данных и создание соответствующего экземпляра для хранения значения
      switch (inputValue.ItemElementName)
      {
        case FdiVariantType.Date:
        case FdiVariantType.DateTime:
          DateTime dtValue;
          if (!DateTime.TryParse(inputValue.Item.ToString(), out dtValue))
          {
            // Equal to DateTime.MinValue.
            dtValue = new DateTime(1, 1, 1);
          }
          // Rebuilding from parts keeps only whole milliseconds and leaves the Kind unspecified;
          // for example, 10:15:30.1234567 becomes 10:15:30.123.
          return new DateTimeValue(new DateTime(dtValue.Year, dtValue.Month, dtValue.Day, dtValue.Hour, dtValue.Minute, dtValue.Second, dtValue.Millisecond));
        case FdiVariantType.Double:
          double dblValue;
          if (!double.TryParse(inputValue.Item.ToString(), out dblValue))
          {
            dblValue = 0;
          }
          return new DoubleValue(dblValue);
        case FdiVariantType.Duration:
          TimeSpan tsValue;

          // An Item already typed as TimeSpan is used as is. Otherwise its text is read as an XML
          // duration, so "PT1H30M" gives 1:30:00 and malformed text gives zero.
          if (inputValue.Item is TimeSpan)
          {
            tsValue = (TimeSpan)inputValue.Item;
          }
          else
          {
            try
            {
              tsValue = System.Xml.XmlConvert.ToTimeSpan(inputValue.Item.ToString());
            }
            catch (FormatException)
            {
              tsValue = TimeSpan.Zero;
            }
          }
          return new TimeSpanValue(tsValue);
        case FdiVariantType.Time:
          TimeSpan time;
          // Only a DateTime Item supplies a time of day; any other Item, including text, gives
          // zero.
          if (inputValue.Item is DateTime)
          {
            // ReSharper disable once PossibleNullReferenceException
            time = ((DateTime)inputValue.Item).TimeOfDay;
          }
          else
          {
            time = TimeSpan.Zero;
          }
          return new TimeSpanValue(time);
        case FdiVariantType.Float:
          float fltValue;
          if (!float.TryParse(inputValue.Item.ToString(), out fltValue))
          {
            fltValue = 0;
          }
          return new FloatValue(fltValue);
        case FdiVariantType.Integer:
          int intValue;
          if (!int.TryParse(inputValue.Item.ToString(), out intValue))
          {
            intValue = 0;
          }
          return new IntValue(intValue);
        case FdiVariantType.String:
          return new StringValue(inputValue.Item.ToString());
        case FdiVariantType.UnsignedInteger:
          uint uintValue;
          if (!uint.TryParse(inputValue.Item.ToString(), out uintValue))
          {
            uintValue = 0;
          }
          return new UIntValue(uintValue);
        default:
          throw new InvalidOperationException("Unknown type of the item value.");
      }
    }
  }

  /// <summary>
  /// Carries the debug XML straight back as the result; it has no NotifyComplete and is finished by
  /// ExecuteCallback instead.
  /// </summary>
  internal class MethodDebugBuiltinResponse : BuiltinDialogCallbackInfo<string>
  {
    public MethodDebugBuiltinResponse(CallIdentifier callId, ICallback<string> callback, string methodDebugXmlOutput) :
      base(callId, callback)
    {
      Result = methodDebugXmlOutput;
    }

    public void ExecuteCallback()
    {
      OnFinished();
    }
  }

  #endregion // Built-in dialogs
}
