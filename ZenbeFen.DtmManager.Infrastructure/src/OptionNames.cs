/*
 * Keys for session option values; each value is the upper-case, underscore form of its constant
 * name.
 */
namespace ZenbeFen.DtmManager.Infrastructure
{
    public static class OptionNames
    {
        public const string SessionManagerVersion = "SESSION_MANAGER_VERSION";
        public const string SessionVersion = "SESSION_VERSION";
        public const string SessionFdiTechnologyVersion = "SESSION_FDI_TECHNOLOGY_VERSION";
        public const string SessionCreated = "SESSION_CREATED";
    }
}
