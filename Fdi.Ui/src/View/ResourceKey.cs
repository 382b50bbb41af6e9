namespace Fdi.Ui.View
{
    /// <summary>
    /// Value selector for resource strings in the view.
    /// </summary>
    public enum ResourceKey
    {
        /// <summary>
        /// An enum constant representing the modified icon key option.
        /// </summary>
        ModifiedIconKey,

        /// <summary>
        /// An enum constant representing the warning icon key option.
        /// </summary>
        WarningIconKey,

        /// <summary>
        /// An enum constant representing the error icon key option.
        /// </summary>
        ErrorIconKey,

        /// <summary>
        /// An enum constant representing the information icon key option.
        /// </summary>
        InformationIconKey,

        /// <summary>
        /// An enum constant representing the method icon key option.
        /// </summary>
        MethodIconKey,

        /// <summary>
        /// An enum constant representing the plugin icon key option.
        /// </summary>
        PluginIconKey,

        /// <summary>
        /// An enum constant representing the pending action help icon key option.
        /// </summary>
        PendingActionHelpIconKey,

        /// <summary>
        /// An enum constant representing the dependencies icon key option.
        /// </summary>
        DependenciesIconKey,

        /// <summary>
        /// An enum constant representing the Ok text key option.
        /// </summary>
        OkTextKey,

        /// <summary>
        /// An enum constant representing the Apply text key option.
        /// </summary>
        ApplyTextKey,

        /// <summary>
        /// An enum constant representing the Cancel text key option.
        /// </summary>
        CancelTextKey,

        /// <summary>
        /// An enum constant representing the Help text key option.
        /// </summary>
        HelpTextKey,

        /// <summary>
        /// An enum constant representing the Abort text key option.
        /// </summary>
        AbortTextKey,

        /// <summary>
        /// An enum constant representing the Next text key option.
        /// </summary>
        NextTextKey,

        /// <summary>
        /// An enum constant representing the Label text key option.
        /// </summary>
        LabelTextKey,

        /// <summary>
        /// An enum constant representing the Value text key option.
        /// </summary>
        ValueTextKey,

        /// <summary>
        /// An enum constant representing the Unit text key option.
        /// </summary>
        UnitTextKey,

        /// <summary>
        /// An enum constant representing the Status text key option.
        /// </summary>
        StatusTextKey,

        /// <summary>
        /// An enum constant representing the bit enumeration on text key option.
        /// </summary>
        BitEnumerationOnTextKey,

        /// <summary>
        /// An enum constant representing the bit enumeration off text key option.
        /// </summary>
        BitEnumerationOffTextKey,

        /// <summary>
        /// An enum constant representing the valid ranges text key option.
        /// </summary>
        ValidRangesTextKey,

        /// <summary>
        /// An enum constant representing the edit format text key option.
        /// </summary>
        EditFormatTextKey,

        /// <summary>
        /// An enum constant representing the unknown enumeration text key option.
        /// </summary>
        UnknownEnumerationTextKey,

        /// <summary>
        /// An enum constant representing the invalid character text key option.
        /// </summary>
        InvalidCharacterTextKey,

        /// <summary>
        /// An enum constant representing the maximum length text key option.
        /// </summary>
        MaximumLengthTextKey,

        /// <summary>
        /// An enum constant representing the change state text error key option.
        /// </summary>
        ChangeStateText_ErrorKey,

        /// <summary>
        /// An enum constant representing the change state text warning key option.
        /// </summary>
        ChangeStateText_WarningKey,


        /// <summary>
        /// An enum constant representing the status text good key option.
        /// </summary>
        StatusText_GoodKey,

        /// <summary>
        /// An enum constant representing the status text good local override key option.
        /// </summary>
        StatusText_Good_LocalOverrideKey,

        /// <summary>
        /// An enum constant representing the status text good edited key option.
        /// </summary>
        StatusText_Good_EditedKey,

        /// <summary>
        /// An enum constant representing the status text good post action failed key option.
        /// </summary>
        StatusText_Good_PostActionFailedKey,

        /// <summary>
        /// An enum constant representing the status text good dependent value changed key option.
        /// </summary>
        StatusText_Good_DependentValueChangedKey,

        /// <summary>
        /// An enum constant representing the status text bad key option.
        /// </summary>
        StatusText_BadKey,

        /// <summary>
        /// An enum constant representing the status text bad already locked key option.
        /// </summary>
        StatusText_Bad_AlreadyLockedKey,

        /// <summary>
        /// An enum constant representing the status text bad attribute invalid key option.
        /// </summary>
        StatusText_Bad_AttributeInvalidKey,

        /// <summary>
        /// An enum constant representing the status text bad configuration error key option.
        /// </summary>
        StatusText_Bad_ConfigurationErrorKey,

        /// <summary>
        /// An enum constant representing the status text bad device failure key option.
        /// </summary>
        StatusText_Bad_DeviceFailureKey,

        /// <summary>
        /// An enum constant representing the status text bad index range invalid key option.
        /// </summary>
        StatusText_Bad_IndexRangeInvalidKey,

        /// <summary>
        /// An enum constant representing the status text bad invalid state key option.
        /// </summary>
        StatusText_Bad_InvalidStateKey,

        /// <summary>
        /// An enum constant representing the status text bad max age invalid key option.
        /// </summary>
        StatusText_Bad_MaxAgeInvalidKey,

        /// <summary>
        /// An enum constant representing the status text bad node invalid key option.
        /// </summary>
        StatusText_Bad_NodeInvalidKey,

        /// <summary>
        /// An enum constant representing the status text bad not connected key option.
        /// </summary>
        StatusText_Bad_NotConnectedKey,

        /// <summary>
        /// An enum constant representing the status text bad nothing to do key option.
        /// </summary>
        StatusText_Bad_NothingToDoKey,

        /// <summary>
        /// An enum constant representing the status text bad not readable key option.
        /// </summary>
        StatusText_Bad_NotReadableKey,

        /// <summary>
        /// An enum constant representing the status text bad not supported key option.
        /// </summary>
        StatusText_Bad_NotSupportedKey,

        /// <summary>
        /// An enum constant representing the status text bad request cancelled key option.
        /// </summary>
        StatusText_Bad_RequestCancelledKey,

        /// <summary>
        /// An enum constant representing the status text bad not writable key option.
        /// </summary>
        StatusText_Bad_NotWritableKey,

        /// <summary>
        /// An enum constant representing the status text bad out of range key option.
        /// </summary>
        StatusText_Bad_OutOfRangeKey,

        /// <summary>
        /// An enum constant representing the status text bad out of service key option.
        /// </summary>
        StatusText_Bad_OutOfServiceKey,

        /// <summary>
        /// An enum constant representing the status text bad sensor failure key option.
        /// </summary>
        StatusText_Bad_SensorFailureKey,

        /// <summary>
        /// An enum constant representing the status text bad subscription identifier invalid key
        /// option.
        /// </summary>
        StatusText_Bad_SubscriptionIdInvalidKey,

        /// <summary>
        /// An enum constant representing the status text bad timeout key option.
        /// </summary>
        StatusText_Bad_TimeoutKey,

        /// <summary>
        /// An enum constant representing the status text bad too many operations key option.
        /// </summary>
        StatusText_Bad_TooManyOperationsKey,

        /// <summary>
        /// An enum constant representing the status text bad too many subscriptions key option.
        /// </summary>
        StatusText_Bad_TooManySubscriptionsKey,

        /// <summary>
        /// An enum constant representing the status text bad type mismatch key option.
        /// </summary>
        StatusText_Bad_TypeMismatchKey,

        /// <summary>
        /// An enum constant representing the status text bad uipHandle invalid key option.
        /// </summary>
        StatusText_Bad_UIPHandleInvalidKey,

        /// <summary>
        /// An enum constant representing the status text bad unexpected error key option.
        /// </summary>
        StatusText_Bad_UnexpectedErrorKey,

        /// <summary>
        /// An enum constant representing the status text bad user access denied key option.
        /// </summary>
        StatusText_Bad_UserAccessDeniedKey,

        /// <summary>
        /// An enum constant representing the status text bad waiting for initial data key option.
        /// </summary>
        StatusText_Bad_WaitingForInitialDataKey,

        /// <summary>
        /// An enum constant representing the status text bad dominant value changed key option.
        /// </summary>
        StatusText_Bad_DominantValueChangedKey,

        /// <summary>
        /// An enum constant representing the status text bad dependent value changed key option.
        /// </summary>
        StatusText_Bad_DependentValueChangedKey,

        /// <summary>
        /// An enum constant representing the status text uncertain key option.
        /// </summary>
        StatusText_UncertainKey,

        /// <summary>
        /// An enum constant representing the status text uncertain no communication last value key
        /// option.
        /// </summary>
        StatusText_Uncertain_NoCommunicationLastValueKey,

        /// <summary>
        /// An enum constant representing the status text uncertain last usable value key option.
        /// </summary>
        StatusText_Uncertain_LastUsableValueKey,

        /// <summary>
        /// An enum constant representing the status text uncertain substitute value key option.
        /// </summary>
        StatusText_Uncertain_SubstituteValueKey,

        /// <summary>
        /// An enum constant representing the status text uncertain initial value key option.
        /// </summary>
        StatusText_Uncertain_InitialValueKey,

        /// <summary>
        /// An enum constant representing the status text uncertain sensor not accurate key option.
        /// </summary>
        StatusText_Uncertain_SensorNotAccurateKey,

        /// <summary>
        /// An enum constant representing the status text uncertain engineering units exceeded key
        /// option.
        /// </summary>
        StatusText_Uncertain_EngineeringUnitsExceededKey,

        /// <summary>
        /// An enum constant representing the status text uncertain subnormal key option.
        /// </summary>
        StatusText_Uncertain_SubnormalKey,

        /// <summary>
        /// An enum constant representing the status text uncertain dominant value changed key
        /// option.
        /// </summary>
        StatusText_Uncertain_DominantValueChangedKey,

        /// <summary>
        /// An enum constant representing the status text uncertain dependent value changed key
        /// option.
        /// </summary>
        StatusText_Uncertain_DependentValueChangedKey,

        /// <summary>
        /// An enum constant representing the status text offline good dependent value changed key
        /// option.
        /// </summary>
        StatusText_Offline_Good_DependentValueChangedKey,

        /// <summary>
        /// An enum constant representing the status text offline good edited key option.
        /// </summary>
        StatusText_Offline_Good_EditedKey,

        /// <summary>
        /// An enum constant representing the status text offline bad dominant value changed key
        /// option.
        /// </summary>
        StatusText_Offline_Bad_DominantValueChangedKey,

        /// <summary>
        /// An enum constant representing the status text offline bad dependent value changed key
        /// option.
        /// </summary>
        StatusText_Offline_Bad_DependentValueChangedKey,

        /// <summary>
        /// An enum constant representing the status text offline uncertain dependent value changed
        /// key option.
        /// </summary>
        StatusText_Offline_Uncertain_DependentValueChangedKey,

        /// <summary>
        /// An enum constant representing the status text good edited dependent value changed option.
        /// </summary>
        StatusText_Good_Edited_DependentValueChanged,

        /// <summary>
        /// An enum constant representing the status text good edited dominant value changed option.
        /// </summary>
        StatusText_Good_Edited_DominantValueChanged,

        /// <summary>
        /// An enum constant representing the status text good edited dominant value changed dependent
        /// value changed option.
        /// </summary>
        StatusText_Good_Edited_DominantValueChanged_DependentValueChanged,

        /// <summary>
        /// An enum constant representing the status text bad edited out of range option.
        /// </summary>
        StatusText_Bad_Edited_OutOfRange,

        /// <summary>
        /// An enum constant representing the status text bad initial value out of range option.
        /// </summary>
        StatusText_Bad_InitialValue_OutOfRange,

        /// <summary>
        /// An enum constant representing the status text bad out of range dominant value changed
        /// option.
        /// </summary>
        StatusText_Bad_OutOfRange_DominantValueChanged,

        /// <summary>
        /// An enum constant representing the status text bad out of range dominant value changed
        /// dependent valuchanged option.
        /// </summary>
        StatusText_Bad_OutOfRange_DominantValueChanged_DependenValueChanged,

        /// <summary>
        /// An enum constant representing the status text bad edited out of range dominant value
        /// changed dependent venchanged option.
        /// </summary>
        StatusText_Bad_Edited_OutOfRange_DominantValueChanged_DependenValueChanged,

        /// <summary>
        /// An enum constant representing the zoom in text key option.
        /// </summary>
        ZoomInTextkey,

        /// <summary>
        /// An enum constant representing the zoom out text key option.
        /// </summary>
        ZoomOutTextKey,

        /// <summary>
        /// An enum constant representing the reset zoom text key option.
        /// </summary>
        ResetZoomTextKey,

        /// <summary>
        /// An enum constant representing the time text key option.
        /// </summary>
        TimeTextKey,

        /// <summary>
        /// An enum constant representing the X text key option.
        /// </summary>
        XTextKey,

        /// <summary>
        /// An enum constant representing the Y text key option.
        /// </summary>
        YTextKey,

        /// <summary>
        /// An enum constant representing the key point X text key option.
        /// </summary>
        KeyPointXTextKey,

        /// <summary>
        /// An enum constant representing the key point Y text key option.
        /// </summary>
        KeyPointYTextKey,

        /// <summary>
        /// An enum constant representing the key points text key option.
        /// </summary>
        KeyPointsTextKey,

        /// <summary>
        /// An enum constant representing the select waveform text key option.
        /// </summary>
        SelectWaveformTextKey,

        /// <summary>
        /// An enum constant representing the edit graph text key option.
        /// </summary>
        EditGraphTextKey
    }
}
