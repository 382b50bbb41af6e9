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
        Passive
    }
}
