namespace ZenbeFen.FdiDtm.Data.Tests
{
    /// <summary>The catalog reader's settings for the folder's database: read-only, with the catalog password.</summary>
    internal sealed partial class CatalogFolder : IDbEngineSettings
    {
        public bool ReadOnly => true;

        public bool UsePassword => true;
    }
}
