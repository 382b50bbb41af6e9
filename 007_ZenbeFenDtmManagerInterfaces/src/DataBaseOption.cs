namespace ZenbeFen.DtmManager.Interfaces
{
    using System;

    /// <summary>
    /// [Flags]: options combine bitwise. For example, ReadOnly | UsePassword == 3.
    /// </summary>
    [Flags]
    public enum DataBaseOption
    {
        /// <summary>
        /// Zero means no option set, so a HasFlag(Default) check is always true.
        /// </summary>
        Default = 0,

        ReadOnly = 1,

        UsePassword = 2
    }
}
