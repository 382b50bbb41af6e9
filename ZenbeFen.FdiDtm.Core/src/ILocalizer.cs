namespace ZenbeFen.FdiDtm.Core
{
    /// <summary>Translates text keys into the DTM language.</summary>
    public interface ILocalizer
    {
        /// <summary>The text of <paramref name="key"/> in the current language, or a fallback.</summary>
        string Localize(string key);

        /// <summary>Sets the culture name (for example "de-DE") used by later calls.</summary>
        void SetLanguage(string language);
    }
}
