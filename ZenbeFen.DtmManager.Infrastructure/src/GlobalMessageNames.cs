/*
 * Message keys whose values equal their own constant names, so a key reads the same as its
 * identifier.
 */
namespace ZenbeFen.DtmManager.Infrastructure
{
    public static class GlobalMessageNames
    {
        public const string UserAuthenticated = "UserAuthenticated";
        public const string ResetWithSuccess = "ResetWithSuccess";
        public const string DatabaseInReadOnlyMode = "DatabaseInReadOnlyMode";
    }
}
