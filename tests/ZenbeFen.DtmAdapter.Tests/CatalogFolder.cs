using System;
using System.Data.SQLite;
using System.IO;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Constants;
using IOPath = System.IO.Path;

namespace ZenbeFen.DtmAdapter.Tests;

/// <summary>
/// A DTM data folder in a temporary directory: Core/ holds a copy of the catalog template database that the build puts
/// beside the assemblies, with one HART device type in it.
/// </summary>
internal sealed class CatalogFolder : IDisposable
{
    public const string DeviceTypeGuid = "26000000-1234-0100-0101-010100000000";

    public string Path { get; } = IOPath.Combine(IOPath.GetTempPath(), "dtmadapter-test-" + Guid.NewGuid().ToString("N"));

    public CatalogFolder()
    {
        Directory.CreateDirectory(IOPath.Combine(Path, "Core"));
        var database = IOPath.Combine(Path, "Core", DatabaseConstants.DatabaseName);
        File.Copy(IOPath.Combine(AppDomain.CurrentDomain.BaseDirectory, DatabaseConstants.DatabaseName), database);
        using (var connection = new SQLiteConnection(DatabaseConnectionStringProvider.GetConnectionString(false, true, database)).OpenAndReturn())
        {
            Execute(connection, "INSERT INTO DeviceManufacturer (idManufacturer, ManufacturerCode, ManufacturerName, idProtocol) VALUES (1, @Code, @Name, @Protocol)",
                ("@Code", 0x26), ("@Name", "Test Manufacturer"), ("@Protocol", (int)CommunicationProtocol.HART));
            Execute(connection, "INSERT INTO Package (idPackage, idPackageType, PackageGuid, FdiTechVersion, PackageVersion, PackageFileName) VALUES (7, 1, @Guid, @Tech, @Version, @File)",
                ("@Guid", "3F2504E0-4F89-11D3-9A0C-0305E82C3301"), ("@Tech", "1.3.0"), ("@Version", "1.2.0"), ("@File", "Test.fdix"));
            Execute(connection, @"INSERT INTO DeviceType (idDeviceType, idManufacturer, DeviceTypeCode, DeviceTypeGuid, DeviceTypeName, DeviceTypeDate, idDeviceClassification, DeploymentLocation, EddFilePath, idPackage)
                VALUES (3, 1, @Code, @Guid, @Name, @Date, (SELECT idDeviceClassification FROM DeviceClassification WHERE DeviceClassificationName = 'SENSOR'), @Location, @Edd, 7)",
                ("@Code", 0x1234), ("@Guid", DeviceTypeGuid), ("@Name", "Test Transmitter"), ("@Date", new DateTime(2024, 5, 6, 0, 0, 0, DateTimeKind.Utc)),
                ("@Location", "0001"), ("@Edd", "edd/device.fm8"));
            Execute(connection, "INSERT INTO DeviceTypeRevision (idDeviceType, DeviceTypeRevision) VALUES (3, @R1)", ("@R1", "1"));
            Execute(connection, "INSERT INTO CommunicationProfile (idCommunicationProfile, CommunicationProfileName, idProtocol) VALUES (1, @Name, 1)", ("@Name", "hart_fsk"));
            Execute(connection, "INSERT INTO CommunicationInterface (Version, idDeviceType, idCommunicationProfile) VALUES (@Version, 3, 1)", ("@Version", "7.0"));
        }
    }

    private static void Execute(SQLiteConnection connection, string sql, params (string Name, object Value)[] parameters)
    {
        using (var command = new SQLiteCommand(sql, connection))
        {
            foreach (var (name, value) in parameters)
            {
                command.Parameters.AddWithValue(name, value);
            }

            command.ExecuteNonQuery();
        }
    }

    public void Dispose()
    {
        SQLiteConnection.ClearAllPools();
        try
        {
            Directory.Delete(Path, true);
        }
        catch (IOException)
        {
        }
    }
}
