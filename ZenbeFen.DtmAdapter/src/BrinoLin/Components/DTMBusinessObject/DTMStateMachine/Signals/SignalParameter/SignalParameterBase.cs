namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter
{
    /// <summary>
    /// Abstract class for signal parameter.
    /// </summary>
    internal abstract class SignalParameterBase
    {
        /// <summary>
        /// Hide default constructor.
        /// </summary>
        protected SignalParameterBase()
        {
            // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
        }
    }
}
