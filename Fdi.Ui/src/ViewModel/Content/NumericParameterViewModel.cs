/*
 * Converts a numeric device parameter between its unscaled server value, held in the CLR type
 * picked from FdiDataType and TemplateSize, and the scaled, formatted text shown to and typed by
 * the user. Server values enter through ValueUpdatedByServer. They are cast to that CLR type and
 * shown either as a matching variant option label or as the scaled value run through Printf. User
 * text enters through ParseValue, which tries an option label first and otherwise runs Scanf,
 * unscaling, casting and validity and range checks. Both paths write the shared
 * _currentUnscaledValue, which layout updates and focus changes read back to re-render the display
 * with the current options and format.
 */
namespace Fdi.Ui.ViewModel.Content
{
    using StatusCode = Fdi.DeviceAccess.StatusCode;
    using Fdi.DeviceAccess;
    using Fdi.Frame;
    using Fdi.Ui.Common.Utilities;
    using Fdi.Ui.DataModel;
    using Fdi.Ui.Presentation;
    using Fdi.Ui.View;
    using Fdi.Ui.ViewModel.Layout;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml;

    /// <summary>
    /// Represents a View Model for NumericParameter.
    /// </summary>
    internal sealed class NumericParameterViewModel:
        ParameterViewModelBase,
        INumericParameterViewModel,
        IItemWithChangeState
    {
        /// <summary>
        /// Localized format string whose {0} placeholder is filled with the scaled valid-ranges
        /// list when a user value is out of range.
        /// </summary>
        private readonly string _validRangesText;
        /// <summary>
        /// Drives every type decision in the class: the Scanf target type, TypeCastValue, AreEqual
        /// and the float/double option checks. It stays TypeCode.Empty when the model is doomed or
        /// the type combination is unsupported.
        /// </summary>
        private readonly TypeCode _clrDataType;
        /// <summary>
        /// Null when the layout does not specify a factor. Every scaling path treats 0 and 1 the
        /// same as null, that is, as no scaling.
        /// </summary>
        private readonly double? _scalingFactor;
        private string _displayValue;
        /// <summary>
        /// Last value in the parameter's CLR type. Both ParseValue and ValueUpdatedByServer
        /// overwrite it, and null means no usable value.
        /// </summary>
        private object _currentUnscaledValue;
        /// <summary>
        /// Null when the template carries no options. Otherwise it holds only options whose values
        /// converted to the CLR type.
        /// </summary>
        private IEnumerable<VariantOptionItem> _options;

        internal NumericParameterViewModel(
            ParameterT uidParameter,
            DeviceContext deviceContext,
            LayoutViewModelBase parentLayoutViewModel,
            IUidRendererState rendererState,
            bool isParameterInputRequest)
            : base(uidParameter, deviceContext, parentLayoutViewModel, rendererState, isParameterInputRequest)
        {
            // A doomed model returns with every field at its default, so _clrDataType is
            // TypeCode.Empty and _options is null.
            if (IsDoomed)
            {
                return;
            }

            _validRangesText = GetLocalizedString(ResourceKey.ValidRangesTextKey);
            // TypeCode.Empty marks a combination this class cannot handle. The early return then
            // leaves _scalingFactor null and no options loaded.
            _clrDataType = ParameterTypeParser.GetClrDataType(FdiDataType, TemplateSize);
            if (_clrDataType == TypeCode.Empty)
            {
                return;
            }

            _scalingFactor = uidParameter.ScalingFactorSpecified ? uidParameter.ScalingFactor : (double?)null;
            // Must run after _clrDataType is set, because ConvertVariantToValue casts every option
            // value to that type.
            UpdateOptions(uidParameter);
        }

        #region Properties

        /// <summary>
        /// Gets the edit format string of the parameter.
        /// </summary>
        public string EditFormat => UidParameter.EditFormat ?? string.Empty;

        /// <summary>
        /// Gets the display format string of the parameter.
        /// </summary>
        public string DisplayFormat => UidParameter.DisplayFormat ?? string.Empty;

        /// <summary>
        /// Indicates the code of the receiving variable's data type
        /// </summary>
        public TypeCode ClrDataType => _clrDataType;

        /// <summary>
        /// Gets or sets the display value of the view model.
        /// </summary>
        public string DisplayValue
        {
            // HideValue only masks the getter and leaves _displayValue intact. Clearing the flag
            // therefore shows the old text again once OnDisplayOptionsChanged raises the
            // notification.
            get
            {
                // return string.Empty if HideValue option is specified.
                return DisplayOptions.HasFlag(DisplayOptions.HideValue) ? string.Empty : _displayValue;
            }

            set
            {
                // The notification is raised on every set, even when the text has not changed.
                _displayValue = value;
                OnPropertyChanged(nameof(DisplayValue));
            }
        }

        /// <summary>
        /// Gets the Variant Options for the Numeric parameter view model.
        /// </summary>
        public IEnumerable<VariantOptionItem> Options => _options;

        #endregion

        /// <inheritdoc />
        internal override void Update(object updatedLayout)
        {
            // Ignore this update if the parameter hasn't been updated correctly.
            if (!ValidateLayoutUpdate(updatedLayout, out ParameterT parameter))
            {
                return;
            }

            // Do not allow the change of Scaling Factor after the parameter creation.
            // Like FDM, FDI specifies that Scaling Factor shall not change after the parameter creation. FDI shall just ignore the Scaling Factor information from a new layout, like FDM does.
            var newScalingFactor = parameter.ScalingFactorSpecified ? parameter.ScalingFactor : (double?)null;
            // The nullable comparison treats a factor that appears or disappears as a change too,
            // for example 0.5 becoming unspecified. Because _scalingFactor is readonly it cannot
            // take the new value, so the model is doomed instead.
            if (newScalingFactor != _scalingFactor)
            {
                Trace(TraceEventTypes.Warning, "Unexpected change of scaling factor.");
                // Returning before base.Update means no part of this layout is applied.
                SetDoomed();
                return;
            }

            // Process the layout update common to all parameters.
            base.Update(updatedLayout);

            // Update specific to numeric.
            Update(parameter);
        }

        private void Update(ParameterT parameter)
        {
            // Options are refreshed first so that the re-render below can match the cached value
            // against the new labels.
            UpdateOptions(parameter);
            OnPropertyChanged(nameof(EditFormat));
            OnPropertyChanged(nameof(DisplayFormat));

            // Without a data item there is no server value to present and no change state to
            // compute.
            if (DataItem == null)
            {
                return;
            }

            // Present the cached server value.
            IsUpdatingServerValue = true;
            // Replays the cached unscaled value through the server path so that new options or
            // formats take effect. Like the other non-typing display refreshes in this class, it
            // is bracketed by IsUpdatingServerValue.
            ValueUpdatedByServer(_currentUnscaledValue);
            IsUpdatingServerValue = false;

            // Update the change state.
            var isUserModification = ModificationState != ModificationState.None && ModificationState != ModificationState.ModificationFailed && ModificationState != ModificationState.CompletingModification;
            // Uses the raw _displayValue field, so a value hidden by HideValue is still validated.
            // ParseValue inside also rewrites _currentUnscaledValue from this text.
            UpdateChangeStateAndStatusInfo(_displayValue, isUserModification);
        }

        private void UpdateOptions(ParameterT parameter)
        {
            // If the template is not numeric, the previous options are kept and no change
            // notification is raised.
            var template = parameter.UITemplate.Item as NumericTemplateT;
            if (template == null)
            {
                Trace(TraceEventTypes.Warning, "layout update is received with invalid UiTemplate. Nodepath: {0}", parameter.NodePath);
                return;
            }

            if (template.Options != null && template.Options.Option != null)
            {
                _options = CreateVariantOptions(template);
            }
            else
            {
                _options = null;
            }

            // The Options notification is bracketed by IsUpdatingServerValue, the same way as the
            // server-side display refreshes.
            IsUpdatingServerValue = true;
            OnPropertyChanged(nameof(Options));
            IsUpdatingServerValue = false;
        }

        /// <summary>
        /// Entry point after the user commits text. It always counts as a user modification, so the
        /// status code is always set.
        /// </summary>
        public void UpdateChangeStateAndStatusInfoAfterModification(string text)
        {
            UpdateChangeStateAndStatusInfo(text, true);
        }

        /// <inheritdoc />
        public object ParseValue(string text, out bool isTypeMismatch, out bool isOutOfRange)
        {
            isOutOfRange = false;

            // Empty or null text clears the cached value and reports a type mismatch, never an
            // out-of-range.
            if (string.IsNullOrEmpty(text))
            {
                _currentUnscaledValue = null;
                isTypeMismatch = true;
                return null;
            }

            // Get the variant option corresponding to the label.
            VariantOptionItem optionItem = null;
            if (_options != null)
            {
                // Labels are matched with ordinal, case-sensitive string equality. If labels are
                // duplicated, the first one wins.
                optionItem = _options.FirstOrDefault(x => x.Label == text);
            }

            // Update the unscaled value
            if (optionItem != null)
            {
                // The option value was already cast by ConvertVariantToValue. It therefore skips
                // Scanf, unscaling and IsValidEddValue, but still gets the range check below.
                _currentUnscaledValue = optionItem.Value;
            }
            else
            {
                try
                {
                    string specifier = GetFormatSpecifier();
                    object value;
                    // With active scaling the text is read as Double, because the scaled value can
                    // be fractional even for integer types. For example, with factor 0.5 and an
                    // Int32 parameter, "2.5" becomes 2.5 × (1/0.5) = 5.0, which is then cast to 5.
                    if (_scalingFactor.HasValue && _scalingFactor.Value != 0d && _scalingFactor.Value != 1d)
                    {
                        value = Formatter.Scanf(specifier, TypeCode.Double, text, CurrentCulture);
                    }
                    else
                    {
                        value = Formatter.Scanf(specifier, _clrDataType, text, CurrentCulture);
                    }

                    // Fails only if Scanf returned null or the unscaling threw.
                    if (!CreateUnScaledValue(value, out object unscaledValue))
                    {
                        _currentUnscaledValue = null;
                        isTypeMismatch = true;
                        return null;
                    }

                    // For integer targets, Convert rounds a fractional double to the nearest
                    // integer, ties to even. It throws OverflowException when the value does not
                    // fit. For example, with factor 2 on a Byte parameter, "600" unscales to 300.0
                    // and lands in the overflow handler below.
                    _currentUnscaledValue = TypeCastValue(unscaledValue);
                    // Null comes from the default case, or from a float value when the type is
                    // Double.
                    if (_currentUnscaledValue == null)
                    {
                        isTypeMismatch = true;
                        return null;
                    }

                    // Rejects, as a type mismatch, a value that casting accepted but
                    // IsValidEddValue does not allow for this TemplateSize. _currentUnscaledValue
                    // still holds the rejected value at this point.
                    if (!DataValidator.IsValidEddValue(_currentUnscaledValue, TemplateSize))
                    {
                        isTypeMismatch = true;
                        return null;
                    }
                }
                catch (OverflowException)
                {
                    // Overflow is reported as out of range, not as a type mismatch.
                    // _currentUnscaledValue keeps whatever it held before the cast.
                    isOutOfRange = true;
                    isTypeMismatch = false;
                    return null;
                }
                catch (Exception)
                {
                    isTypeMismatch = true;
                    return null;
                }
            }

            isTypeMismatch = false;
            // The range list is checked against the unscaled value. BuildRangesText scales the
            // same bounds only for the message text.
            isOutOfRange = !DataValidator.CheckRanges(_currentUnscaledValue, UidParameter.RangeList);
            return _currentUnscaledValue;
        }

        protected override void ValueUpdatedByServer(object serverValue)
        {
            // Without a data item, incoming values are ignored and the cache is left as it is.
            if (DataItem == null)
            {
                return;
            }

            // Unscale the server value.
            if (serverValue == null)
            {
                // A null server value clears the cache. The display is handled just below.
                _currentUnscaledValue = null;

                // Clear the display only if the display value doesn't represent the modifying value.
                if (ModificationState != ModificationState.ModificationPending)
                {
                    // While a modification is pending, the display holds the user's typed text, so
                    // it is left alone.
                    DisplayValue = string.Empty;
                }

                return;
            }

            object unscaledServerValue;
            try
            {
                // Server values are unscaled, so only a cast to the CLR type is needed before
                // caching.
                unscaledServerValue = TypeCastValue(serverValue);
                if (unscaledServerValue == null)
                {
                    Trace(TraceEventTypes.Warning, "Invalid value received for parameter. Nodepath:{0}, ExpectedType: {1}, ActualType:{2}", UidParameter.NodePath, FdiDataType, Type.GetTypeCode(serverValue.GetType()));
                    // A value that cannot be cast is traced and dropped, and both the cache and
                    // the display keep their previous contents.
                    return;
                }
            }
            catch (Exception ex)
            {
                Trace(TraceEventTypes.Warning, "Invalid value received for parameter. Nodepath:{0}, Exception:{1}", UidParameter.NodePath, ex.Message);
                return;
            }

            _currentUnscaledValue = unscaledServerValue;

            // Check whether the value corresponds to any variant options label.
            VariantOptionItem optionItem = null;
            if (_currentUnscaledValue != null && _options != null)
            {
                // AreEqual compares floats and doubles with the tolerance of
                // DataValidator.Compare, so a server value slightly off an option's value still
                // shows its label.
                optionItem = _options.FirstOrDefault(variantOption => AreEqual(variantOption.Value, _currentUnscaledValue));
            }

            if (optionItem != null)
            {
                DisplayValue = optionItem.Label;
            }
            else
            {
                if (_currentUnscaledValue == null)
                {
                    DisplayValue = string.Empty;
                }
                else
                {
                    // No label matched, so the value is scaled and printed with the current format
                    // specifier.
                    PrepareScaledValueAndUpdateDisplay();
                }
            }
        }

        /// <summary>
        /// Re-renders on focus change because GetFormatSpecifier switches between the edit format,
        /// used when focused and editable, and the display format.
        /// </summary>
        protected override void OnFocusChanged()
        {
            if (_currentUnscaledValue == null)
            {
                // With no cached value there is nothing to re-render, so the current text stays.
                return;
            }

            // Check whether the value corresponds to any variant options label.
            VariantOptionItem optionItem = null;
            if (_currentUnscaledValue != null && _options != null)
            {
                optionItem = _options.FirstOrDefault(variantOption => AreEqual(variantOption.Value, _currentUnscaledValue));
            }

            if (optionItem != null)
            {
                IsUpdatingServerValue = true;
                DisplayValue = optionItem.Label;
                IsUpdatingServerValue = false;
            }
            else if (DataItem != null)
            {
                // Skip updating the display if value is the initial value and the old display value is empty.
                if (DataItem.StatusCode == StatusCode.Uncertain_InitialValue && (_currentUnscaledValue == null))
                {
                    return;
                }

                IsUpdatingServerValue = true;
                // Re-formats the cached value with the format specifier that matches the new focus
                // state.
                PrepareScaledValueAndUpdateDisplay();
                IsUpdatingServerValue = false;
            }
        }

        protected override void OnDisplayOptionsChanged()
        {
            // The base reaction to the new display options runs before the DisplayValue
            // notification below.
            base.OnDisplayOptionsChanged();
            OnPropertyChanged(nameof(DisplayValue)); // to hide or show the parameter value whenever the "HideValue" option is set or unset.
        }

        private void PrepareScaledValueAndUpdateDisplay()
        {
            // The specifier is read before scaling and depends on the focus state at the time of
            // the call.
            string specifier = GetFormatSpecifier();
            // Apply the scaling factor assigned
            if (CreateScaledValue(_currentUnscaledValue, out object scaledValue))
            {
                // If format string is specified let it handle all
                // representations of floating point values.
                if (_clrDataType == TypeCode.Single && !IsFormatStringSpecified())
                {
                    try
                    {
                        // Check whether after applying the scaling factor, the new scaled value is within its data type's allowed range.
                        scaledValue = TypeCastValue(scaledValue);
                    }
                    catch (OverflowException ex)
                    {
                        Trace(TraceEventTypes.Warning, "After applying the scaling factor, parameter value is out of its data type allowed range. Nodepath:{0}, Datatype:{1}, Value:{2}, Exception:{3}", UidParameter.NodePath, _clrDataType, scaledValue, ex.Message);
                        scaledValue = null;
                    }
                }

                // When scaling fails, or the float cast overflowed, DisplayValue keeps its
                // previous text.
                if (scaledValue != null)
                {
                    // Arrange the value to be viewed as displayed on the display.
                    DisplayValue = Formatter.Printf(specifier, scaledValue, CurrentCulture);
                }
            }
        }

        /// <summary>
        /// Computes type-mismatch and out-of-range flags from the text. Only a user modification
        /// turns them into StatusCode and StatusInfo; otherwise status is left untouched.
        /// </summary>
        private void UpdateChangeStateAndStatusInfo(string text, bool isUserModification)
        {
            bool isTypeMismatch;
            bool isOutOfRange;
            // Empty text is flagged without calling ParseValue, so unlike ParseValue this path
            // leaves _currentUnscaledValue untouched.
            if (string.IsNullOrEmpty(text))
            {
                isTypeMismatch = true;
                isOutOfRange = false;
            }
            else
            {
                // Called for its flags and for its side effect on _currentUnscaledValue. The
                // parsed value itself is discarded.
                ParseValue(text, out isTypeMismatch, out isOutOfRange);
            }

            if (isUserModification)
            {
                // Error checking applies only to user modification.
                if (isTypeMismatch)
                {
                    // Only the code is set here. StatusInfo is rewritten only in the out-of-range
                    // branch.
                    StatusCode = StatusCode.Bad_TypeMismatch;
                }
                else if (isOutOfRange)
                {
                    // Build the valid ranges text to be shown while hovering plus the default text
                    string validRanges = BuildRangesText();
                    StatusCode = StatusCode.Bad_OutOfRange;
                    // Appends the filled-in range text under the status message. For example,
                    // factor 0.5 and a range from 0 to 200 would fill {0} with "[0-100]".
                    StatusInfo = StatusInfoFromStatusCode(StatusCode) + Environment.NewLine + string.Format(_validRangesText, validRanges);
                }
                else
                {
                    // Everything is good. There should not be any errors.
                    StatusCode = StatusCode.Good_Edited;
                }
            }
        }

        /// <summary>
        /// Options whose values fail conversion are traced and skipped. The remaining ones keep
        /// their template order, and duplicate labels or values are kept.
        /// </summary>
        private IEnumerable<VariantOptionItem> CreateVariantOptions(NumericTemplateT numericTemplateT)
        {
            var options = new List<VariantOptionItem>();
            foreach (VariantOptionT item in numericTemplateT.Options.Option)
            {
                object value = ConvertVariantToValue(item.Value);
                if (value == null)
                {
                    Trace(TraceEventTypes.Warning, "Invalid Numeric option is received!. Value: " + item.Value?.ToString());
                    continue;
                }

                options.Add(new VariantOptionItem(item.Label, item.Help, value));
            }

            return options;
        }

        private object ConvertVariantToValue(VariantT variant)
        {
            try
            {
                // Variant kinds that cannot hold a number are rejected outright.
                if (variant.ItemElementName == FdiVariantType.NotSpecified ||
                    variant.ItemElementName == FdiVariantType.Date ||
                    variant.ItemElementName == FdiVariantType.DateTime ||
                    variant.ItemElementName == FdiVariantType.Duration ||
                    variant.ItemElementName == FdiVariantType.String ||
                    variant.ItemElementName == FdiVariantType.Time)
                {
                    Trace(TraceEventTypes.Warning, "Invalid Variant value received for Numeric type parameter. Type {0}", variant.ItemElementName);
                    return null;
                }

                // A double option for a Single parameter, or a float option for a Double one, is
                // rejected. Integer kinds are accepted for any CLR type and cast below.
                if ((_clrDataType == TypeCode.Single && variant.ItemElementName == FdiVariantType.Double)
                    || (_clrDataType == TypeCode.Double && variant.ItemElementName == FdiVariantType.Float))
                {
                    Trace(TraceEventTypes.Warning, "Invalid variantoption value is received. Expected type{0}, Actual type:{1} ", _clrDataType, variant.ItemElementName);
                    return null;
                }

                // Both the invariant-culture string and XmlConvert parse in XML lexical form, so
                // the result does not depend on the user's culture.
                string stringValue = Convert.ToString(variant.Item, CultureInfo.InvariantCulture);
                if (string.IsNullOrEmpty(stringValue))
                {
                    return null;
                }

                object result = null;
                // Only the four numeric variant kinds produce a parsed value.
                switch (variant.ItemElementName)
                {
                    case FdiVariantType.Double:
                        result = XmlConvert.ToDouble(stringValue);
                        break;
                    case FdiVariantType.Float:
                        result = XmlConvert.ToSingle(stringValue);
                        break;
                    case FdiVariantType.Integer:
                        result = XmlConvert.ToInt64(stringValue);
                        break;
                    case FdiVariantType.UnsignedInteger:
                        result = XmlConvert.ToUInt64(stringValue);
                        break;
                }

                // Type cast the value to eDD Data Type, so that comparison becomes easier.
                var value = TypeCastValue(result);

                // The value is already in the CLR type, so AreEqual and ParseValue can compare it
                // directly with _currentUnscaledValue.
                return value;
            }
            catch (Exception e)
            {
                // Any parsing, overflow or cast failure drops this option only.
                Trace(TraceEventTypes.Warning, "Invalid numeric option value received. Exception:{0} Type: {1}  Value: {2}", e.Message, variant.ItemElementName, variant.Item);
                return null;
            }
        }

        /// <summary>
        /// Returns true with the value unchanged when scaling is inactive. Otherwise the result is
        /// a double, for example int 250 with factor 0.5 gives 125.0. Exceptions give false with a
        /// null value.
        /// </summary>
        private bool CreateScaledValue(object value, out object scaledValue)
        {
            try
            {
                // Scaling counts as active only when a factor is set and it is neither 0 nor 1,
                // the same test used in ParseValue and CreateUnScaledValue.
                if (_scalingFactor.HasValue && _scalingFactor.Value != 0d && _scalingFactor.Value != 1d)
                {
                    scaledValue = Multiply(value, _scalingFactor.Value);
                    return true;
                }

                scaledValue = value;
                return true;
            }
            catch (OverflowException)
            {
                scaledValue = null;
                return false;
            }
            catch (Exception)
            {
                scaledValue = null;
                return false;
            }
        }

        /// <summary>
        /// The inverse of CreateScaledValue, multiplying by the reciprocal of the factor. For
        /// example, 125.0 with factor 0.5 gives 125.0 × 2 = 250.0. A null input gives false.
        /// </summary>
        private bool CreateUnScaledValue(object value, out object unscaledValue)
        {
            if (value == null)
            {
                unscaledValue = null;
                return false;
            }

            try
            {
                if (_scalingFactor.HasValue && _scalingFactor.Value != 0d && _scalingFactor.Value != 1d)
                {
                    // This cast won't fail because it is guaranteed that the value is represented by one of these types.
                    unscaledValue = Multiply(value, 1.0 / _scalingFactor.Value);
                }
                else
                {
                    unscaledValue = value;
                }

                return true;
            }
            catch (OverflowException)
            {
                unscaledValue = null;
                return false;
            }
            catch (Exception)
            {
                unscaledValue = null;
                return false;
            }
        }

        // Converts the boxed numeric value to double and multiplies it by the factor.
        private static double? Multiply(object value, double factor)
        {
            if (value is byte byteValue) return byteValue * factor;
            if (value is sbyte sByteValue) return sByteValue * factor;
            if (value is ushort ushortValue) return ushortValue * factor;
            if (value is short shortValue) return shortValue * factor;
            if (value is uint uintValue) return uintValue * factor;
            if (value is int intValue) return intValue * factor;
            if (value is ulong ulongValue) return ulongValue * factor;
            if (value is long longValue) return longValue * factor;
            if (value is float floatValue) return floatValue * factor;
            if (value is double doubleValue) return doubleValue * factor;
            return null;
        }

        /// <summary>
        /// Casts a boxed value to _clrDataType. Convert throws OverflowException for out-of-range
        /// numbers, which ParseValue and PrepareScaledValueAndUpdateDisplay catch. Callers also
        /// catch the other conversion exceptions.
        /// </summary>
        private object TypeCastValue(object value)
        {
            switch (_clrDataType)
            {
                case TypeCode.Byte:
                    return Convert.ToByte(value);
                case TypeCode.SByte:
                    return Convert.ToSByte(value);
                case TypeCode.Int16:
                    return Convert.ToInt16(value);
                case TypeCode.UInt16:
                    return Convert.ToUInt16(value);
                case TypeCode.Int32:
                    return Convert.ToInt32(value);
                case TypeCode.UInt32:
                    return Convert.ToUInt32(value);
                case TypeCode.Int64:
                    return Convert.ToInt64(value);
                case TypeCode.UInt64:
                    return Convert.ToUInt64(value);
                case TypeCode.Single:
                    return Convert.ToSingle(value);
                case TypeCode.Double:
                    // Converting the "value" to double from float will throw OverflowException where the float value
                    // falls out side the double range.
                    // Since at the moment float values are converted to double values before passing to the FDI,
                    // Handling the float type specially.
                    return value is float ? null : Convert.ToDouble(value);
                default:
                    // Covers TypeCode.Empty and any type not listed, so nothing can be cast.
                    return null;
            }
        }

        /// <summary>
        /// Both values are expected to come from TypeCastValue, so they share the boxed CLR type
        /// that the casts and CompareTo below need. A value that is not IComparable never matches.
        /// </summary>
        private bool AreEqual(object value1, object value2)
        {
            if (!(value1 is IComparable comparable1) || !(value2 is IComparable comparable2))
            {
                return false;
            }

            // If the two values are approximately equal to a precision of one ULP, consider them as the same value.
            // Otherwise, comparison will fail for downloadable images.
            if (_clrDataType == TypeCode.Single)
            {
                return DataValidator.Compare((float)value1, (float)value2) == 0;
            }

            if (_clrDataType == TypeCode.Double)
            {
                return DataValidator.Compare((double)value1, (double)value2) == 0;
            }

            // For integer types the comparison is exact.
            return comparable1.CompareTo(comparable2) == 0;
        }

        /// <summary>
        /// Parses each range bound from its XML string and variant kind, scales it, and appends
        /// "[min-max], ". For example, factor 0.5 with ranges 0–200 and 400–600 gives "[0-100],
        /// [200-300]". A range whose bounds both fail is skipped.
        /// </summary>
        private string BuildRangesText()
        {
            string validRanges = string.Empty;
            if (UidParameter.RangeList != null && UidParameter.RangeList.Range != null && UidParameter.RangeList.Range.Any())
            {
                foreach (var range in UidParameter.RangeList.Range)
                {
                    try
                    {
                        object scaledMinValue = null;
                        object scaledMaxValue = null;

                        if (Formatter.TryParseXmlStringToValue(Convert.ToString(range.MinimumValue.Item, CultureInfo.InvariantCulture), range.MinimumValue.ItemElementName, out object minValue))
                        {
                            CreateScaledValue(minValue, out scaledMinValue);
                        }

                        if (Formatter.TryParseXmlStringToValue(Convert.ToString(range.MaximumValue.Item, CultureInfo.InvariantCulture), range.MaximumValue.ItemElementName, out object maxValue))
                        {
                            CreateScaledValue(maxValue, out scaledMaxValue);
                        }

                        if (scaledMinValue == null && scaledMaxValue == null)
                        {
                            continue;
                        }

                        // A bound that failed to parse prints as empty, for example "[-100]". The
                        // numbers are formatted with the current culture.
                        validRanges += string.Format("[{0}-{1}], ", scaledMinValue, scaledMaxValue);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Removes the trailing ", " left by the last range, and leaves an empty string when no
            // range was usable.
            validRanges = validRanges.TrimEnd(',', ' ');
            return validRanges;
        }

        /// <summary>
        /// Get the format specifier for .Net
        /// </summary>
        /// <returns></returns>
        private string GetFormatSpecifier()
        {
            string specifier;
            // always consider that edit format string is assigned if parameter is focused and not readonly.
            // It Can be inline edit(No need to relyon display state or parent layout view model).
            if (IsFocused && !IsReadOnly)
            {
                specifier = string.IsNullOrEmpty(EditFormat) ? (string.IsNullOrEmpty(DisplayFormat) ? Formatter.GetDefaultEditFormat(ClrDataType) : DisplayFormat) : EditFormat;
            }
            else
            {
                specifier = string.IsNullOrEmpty(DisplayFormat) ? Formatter.GetDefaultDisplayFormat(ClrDataType) : DisplayFormat;
            }
            return specifier;
        }

        /// <summary>
        /// Mirrors the precedence in GetFormatSpecifier and reports whether a non-default format
        /// would be chosen.
        /// </summary>
        private bool IsFormatStringSpecified()
        {
            // See the above comments
            if (IsFocused && !IsReadOnly)
            {
                return !string.IsNullOrEmpty(EditFormat) || !string.IsNullOrEmpty(DisplayFormat);
            }

            return !string.IsNullOrEmpty(DisplayFormat);
        }
    }
}
