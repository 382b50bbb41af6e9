/*
 * Exposes DtmDataPath as a read-write string.
 */
namespace ZenbeFen.DtmManager.Interfaces
{
    public interface IDtmServiceEnvironment
    {
        string DtmDataPath { get; set; }
    }
}
