namespace ZenbeFen.DtmAdapter.Managers.FunctionManagement
{
    /// <summary>
    /// Device health states, which are also reported to the status bar.
    /// </summary>
    public enum DeviceHealth
    {
        Ok,
        FunctionCheck,
        OutOfSpecification,
        MaintenanceRequired,
        Invalid,
        Passive,
        /// <summary>
        /// Other names of the same values, as 002's status bar converters read them.
        /// </summary>
        DeviceOk = Ok,
        DeviceUnderTest = FunctionCheck,
        DeviceOutOfSpecification = OutOfSpecification,
        DeviceMaintenanceRequired = MaintenanceRequired,
        DeviceFailure = Invalid,
        DiagnosticPassive = Passive
    }
}
