/*
 * Describes one step from a source to a target database version. Upgrade takes the previous
 * content and returns new content, so steps can be chained.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using System;

    public interface IMigrationServiceStep
    {
        string ImportPackageDirectory { get; }

        Version SourceDbVersion { get; }

        Version TargetDbVersion { get; }

        IDatabaseContent ReadDatabase();

        IDatabaseContent Upgrade(IDatabaseContent previousDatabaseContent);
    }
}
