/*
 * The root region's name, as a constant whose value equals its name.
 */
namespace ZenbeFen.DtmManager.Infrastructure
{
    public static class RegionNames
    {
        public const string RootRegion = "RootRegion";
    }
}
