namespace ZenbeFen.FdiDtm.Core
{
    /// <summary>Localizer that translates nothing: every key is its own text.</summary>
    public sealed class NullLocalizer : ILocalizer
    {
        public string Localize(string key)
        {
            return key ?? string.Empty;
        }

        public void SetLanguage(string language)
        {
        }
    }
}
