namespace ZenbeFen.DtmManager.View.ViewModels.Import
{
    /// <summary>
    /// Uncomplete is the default value, so a new step starts as not complete.
    /// </summary>
    public enum StepState
    {
        Uncomplete,
        Complete,

        /// <summary>
        /// Other names of Uncomplete, which some steps use.
        /// </summary>
        Required = Uncomplete,
        Incomplete = Uncomplete,
    }
}
