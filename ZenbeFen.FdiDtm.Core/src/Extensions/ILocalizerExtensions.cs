namespace ZenbeFen.FdiDtm.Core.Extensions
{
    /// <summary>Localization shortcuts; a missing localizer leaves the text as it is.</summary>
    public static class ILocalizerExtensions
    {
        public static string Loc(this string key, ILocalizer localizer)
        {
            return localizer == null ? key : localizer.Localize(key);
        }

        public static string Loc(this ILocalizer localizer, string key)
        {
            return key.Loc(localizer);
        }
    }
}
