using System.Linq;
using System.Reflection;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.DataObjects;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.Tests
{
    /// <summary>
    /// The package import as the import wizard runs it: read the package, confirm its fixable conflicts, store it.
    /// Reading starts behind the licence check of PackageService.ReadPackageAsync (the EDD GUID version of
    /// ProductSettings.idtml): the read step after the check is called with the EDD GUID version 1.
    /// </summary>
    internal static class Packages
    {
        public static PackageInfo Read(Catalog catalog, string packagePath)
        {
            var service = catalog.Get<IPackageService>();
            var read = service.GetType().GetMethod("ReadPackage", BindingFlags.Instance | BindingFlags.NonPublic);
            try
            {
                return (PackageInfo)read.Invoke(service, new object[] { packagePath, 1 });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public static StoreDeviceTypeResult Import(Catalog catalog, string packagePath)
        {
            var package = Read(catalog, packagePath);
            var conflicts = catalog.Get<IPackageConflictsService>().FindConflicts(package);
            foreach (var fixable in conflicts.OfType<FixableConflict>())
                fixable.ResolveState = TriState.True;
            return catalog.Get<IPackageService>().StoreDeviceTypeAsync(new StoreDeviceTypeArg
            {
                Package = package,
                DeviceType = package.Devices.Single(),
                Conflicts = conflicts
            }).Result;
        }
    }
}
