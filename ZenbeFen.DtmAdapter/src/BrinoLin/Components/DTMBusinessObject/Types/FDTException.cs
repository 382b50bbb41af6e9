namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types
{
    using System;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;

    /// <summary>
    /// An error of an FDT call that the host reports as the call's result (e.g. a call the engine could not finish).
    /// </summary>
    [Serializable]
    internal class FDTException : BrinoLinException
    {
        public FDTException(string message)
            : base(ExceptionClassification.Error, message)
        {
        }
    }
}
