/*
 * Marks a catalog package or a UIP as in use by creating a lock file, named after an instance id,
 * in that package's "Instances" folder. The file is opened with DeleteOnClose, so it disappears
 * when Release closes the stream. Acquire builds the folder path and takes the lock on a new
 * object, and Release is the matching step.
 */
using System;
using System.IO;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Data;
using ZenbeFen.Infrastructure.LightInject;
using Fdt;
using Fdt.Dtm.CommonComponent.Contract;

namespace ZenbeFen.FdiDtm.DeviceModelManagement
{
  internal class PackageLock
  {
    private readonly IDtmLogger _Logger;

    private readonly string _InstanceFolder;

    private FileStream _PackageLockFileStream;

    private PackageLock(IDtmLogger logger, string instanceFolder)
    {
      _Logger = logger;
      _InstanceFolder = instanceFolder;
      _PackageLockFileStream = null;
    }

    public static PackageLock Acquire(IDtmServiceEnvironment env, EddGuid activeDeviceType)
    {
      var dbDeviceType = env.IoC.GetInstance<IDbEngine>().GetDeviceType(activeDeviceType);
      // Example layout: <DtmDataPath>\Catalog\<device type DeploymentLocation>\Instances.
      var instanceFolder = Path.Combine(env.DtmDataPath, "Catalog", dbDeviceType.DeploymentLocation, "Instances");
      var packageLock = new PackageLock(env.Logger, instanceFolder);

      // The environment's instance id names the file, so a second Acquire for the same instance in
      // the same folder finds the file while the first lock is held, and fails.
      packageLock.LockFdiPackage(env.InstanceId.ToString());

      return packageLock;
    }

    public static PackageLock Acquire(IDtmServiceEnvironment env, Guid uipId, string uipVersion)
    {
      var uipFolder = CreateUipFolderName(uipId, uipVersion);
      var instanceFolder = Path.Combine(env.DtmDataPath, "UIPs", uipFolder, "Instances");
      var packageLock = new PackageLock(env.Logger, instanceFolder);

      // A fresh Guid is used for every UIP lock, so two UIP locks never share a file name.
      packageLock.LockFdiPackage(Guid.NewGuid().ToString());

      return packageLock;
    }

    public static void Release(PackageLock packageLock)
    {
      packageLock.UnlockFdiPackage();
    }

    private void LockFdiPackage(string instanceId)
    {
      try
      {
        if (!Directory.Exists(_InstanceFolder))
        {
          Directory.CreateDirectory(_InstanceFolder);
        }

        var lockFilePath = Path.Combine(_InstanceFolder, instanceId);
        if (File.Exists(lockFilePath))
        {
          // An existing file that this object does not hold a stream for belongs to another
          // holder. The resulting exception is wrapped by the catch below.
          if (_PackageLockFileStream == null)
          {
            throw new FdtInvalidValueException("A lock file for the instance already exists.");
          }

          _Logger.LogVerbose(this, $"Re-using lock file for package at {_InstanceFolder}.");
        }
        else
        {
          // The stream is kept open for the lifetime of the lock, and closing it deletes the file.
          _PackageLockFileStream = File.Create(lockFilePath, 512, FileOptions.DeleteOnClose);
          _Logger.LogVerbose(this, $"Created lock file for package at {_InstanceFolder}.");
        }
      }
      catch (Exception ex)
      {
        // Every failure, including folder creation and the already-exists case, reaches the caller
        // as an FdtOperationFailedException wrapping the cause.
        var message = $"Could not create the lock for the FdiPackage at {_InstanceFolder}.";
        _Logger.LogError(this, ex, message);
        throw new FdtOperationFailedException(message, ex);
      }
    }

    private void UnlockFdiPackage()
    {
      // A repeated Release finds the stream null and does nothing.
      if (_PackageLockFileStream != null)
      {
        _PackageLockFileStream.Close();
        _PackageLockFileStream = null;
        _Logger.LogVerbose(this, $"Released lock file for package at {_InstanceFolder}.");
      }
    }

    private static string CreateUipFolderName(Guid uipId, string uipVersion)
    {
      // For example, version "2.1" gives "<uipId>_v2.1".
      return $"{uipId}_v{uipVersion}";
    }
  }
}
