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

        UsePassword = 2,

        /// <summary>
        /// The catalog database is encrypted, so every way of opening it uses the password. ReadOnlyCache holds no
        /// ReadOnly bit: the data access service starts with it and falls back to read-only.
        /// </summary>
        Defaults = UsePassword,
        ReadOnlyCache = UsePassword,
        WithoutCache = UsePassword
    }
}
