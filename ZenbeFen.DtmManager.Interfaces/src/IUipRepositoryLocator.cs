namespace ZenbeFen.DtmManager.Interfaces
{
    /// <summary>
    /// Locates the folder the UIPs are deployed to.
    /// </summary>
    public interface IUipRepositoryLocator : ILocator
    {
    }
}
