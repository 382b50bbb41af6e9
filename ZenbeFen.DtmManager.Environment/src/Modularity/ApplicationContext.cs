using ZenbeFen.DtmManager.Environment.Interfaces;

namespace ZenbeFen.DtmManager.Environment.Modularity
{
    /// <summary>
    /// Process-wide services set at start-up: the localizer (set by the view module) and the logger (set by the bootstrapper).
    /// </summary>
    public sealed class ApplicationContext
    {
        public static ApplicationContext Instance { get; } = new ApplicationContext();

        public ILocalizer Localizer { get; set; }

        public ILoggerFacade LoggerFacade { get; set; }
    }
}
