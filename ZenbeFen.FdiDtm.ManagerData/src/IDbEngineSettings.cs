/*
 * Supplies the three values that DbEngine turns into each connection string.
 */
namespace ZenbeFen.FdiDtm.ManagerData
{
    internal interface IDbEngineSettings
    {
        bool ReadOnly { get; }

        bool UsePassword { get; }

        string DatabasePath { get; }
    }
}
