namespace ZenbeFen.FdiDtm.Core
{
    /// <summary>A service of a DTM instance that is released with it.</summary>
    public interface IDtmService
    {
        void Release();
    }
}
