/*
 * Answers license questions for device types from a license string parsed from the product
 * settings. It also holds a host-application check that compares the current process's name and
 * main-module folder with a list built from the HostApplication setting plus fixed development
 * tool names. The current process is read once per type, in the static constructor. Construction
 * fails if the device type license cannot be parsed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Data;
using ZenbeFen.Infrastructure.LightInject;
using System.Diagnostics;
using System.Linq;


namespace ZenbeFen.FdiDtm.DeviceModelManagement.Licensing
{
  internal sealed class LicenseValidator : ILicenseValidator
  {
    /// <summary>
    /// Built from the process name and the directory of the main module. AllowedProcess lower-cases
    /// both, and the directory is stored as the folder ending to be tested.
    /// </summary>
    private static readonly AllowedProcess CurrentProcess;
    private const string HostApplicationAny = "any";
    private readonly IDbLogger _Logger;
    private readonly List<AllowedProcess> _HostApplications;
    private readonly bool _AnyHostApplicationAllowed;
    private readonly DeviceTypeLicense _DeviceTypeLicense;

    static LicenseValidator()
    {
      var currentProcess = Process.GetCurrentProcess();
      var currentFolder = System.IO.Path.GetDirectoryName(currentProcess.MainModule.FileName);
      CurrentProcess = new AllowedProcess(currentProcess.ProcessName, currentFolder);
    }

    public LicenseValidator(
      [Inject] IDbLogger logger,
      [Inject] ProductSettings productSettings)
    {
      _Logger = logger;

      var hostApplicationsRaw = productSettings.HostApplication;
      _Logger.LogVerbose(this, $"CurrentProcess Name='{CurrentProcess.ProcessName}', MainModuleFolderEnding='{CurrentProcess.MainModuleFolderEnding}'");

      _HostApplications = new List<AllowedProcess>();

      // A null setting or the exact value "any" turns off the list check. The list is still filled
      // with the development names below, but the check ignores it.
      if (hostApplicationsRaw == null)
      {
        _AnyHostApplicationAllowed = true;
      }
      else if (hostApplicationsRaw == HostApplicationAny)
      {
        _AnyHostApplicationAllowed = true;
      }
      else
      {
        // The setting is a comma-separated list whose entries are "name" or
        // "name|folder|subfolder". Entries are not trimmed, so spaces become part of the name.
        var hostApplicationsSplitByComma = hostApplicationsRaw.Split(',');
        foreach (var s in hostApplicationsSplitByComma)
        {
          var splitByAdditionalFolders = s.Split('|');
          if (splitByAdditionalFolders.Length == 1)
          {
            var allowedProcess = new AllowedProcess(s);
            _HostApplications.Add(allowedProcess);
          }
          else
          {
            var additionalFolder = string.Empty;
            for (var i = 1; i < splitByAdditionalFolders.Length; i++)
            {
              // Each extra segment is prefixed with the directory separator. For example,
              // "app|bin|x64" gives the name "app" and, on Windows, the ending "\bin\x64", so the
              // first segment must match a whole folder name.
              additionalFolder += Path.DirectorySeparatorChar + splitByAdditionalFolders[i].ToLower();
            }

            var allowedProcessWithAdditionalFolder = new AllowedProcess(splitByAdditionalFolders[0].ToLower(), additionalFolder);
            _HostApplications.Add(allowedProcessWithAdditionalFolder);
          }
        }

      }

      try
      {
        // A parse error is rethrown as a plain Exception that keeps only the original message.
        _DeviceTypeLicense = DeviceTypeLicenseParser.Parse(productSettings.DeviceTypeLicense);
      }
      catch (Exception e)
      {
        throw new Exception($"Error parsing device type license: {e.Message}");
      }

      // Runs after the settings entries, so these names are always added, without a folder ending.
      AllowFdtHostApplicationsForDevelopment();
    }

    private void AllowFdtHostApplicationsForDevelopment()
    {
      var fdtHostApplicationNames = new[]
      {
        "fdtREGEDIT",
        "ExDtmStr", // exemplary frame
        "ExDtmHst", // exemplary host
        "TestFrameApp",
        "TestFrameServer",
        "dtmINSPECTOR",
        "dtmINSPECTOR.TestEngine"
      };

      _HostApplications.AddRange(fdtHostApplicationNames.Select(name => new AllowedProcess(name)));
    }

    public bool IsLicensed(EddGuid deviceType)
    {
      return _DeviceTypeLicense.IsLicensed(deviceType);
    }

    private LicenseType CheckHostApplication()
    {
      var result = LicenseType.NotLicensed;

      // The first entry whose name matches and whose folder condition holds decides the result. If
      // none matches, the result stays NotLicensed.
      if (_AnyHostApplicationAllowed)
      {
        result = LicenseType.Licensed;
      }
      else
      {
        foreach (var hostApplication in _HostApplications)
        {
          if (hostApplication.ProcessName != CurrentProcess.ProcessName)
          {
            _Logger.LogVerbose(this, $"'{hostApplication.ProcessName}' != '{CurrentProcess.ProcessName}'");
          }
          else
          {
            // A matching name with no folder ending is accepted from any folder.
            if (hostApplication.MainModuleFolderEnding == null)
            {
              result = LicenseType.Licensed;
              _Logger.LogVerbose(this, $"hostApplication.MainModuleFolderEnding == null");
              break;
            }


            // Example: the current folder "c:\tools\app\bin\x64" ends with "\bin\x64" and is
            // accepted. A mismatch logs the reason and moves on to the next entry.
            if (CurrentProcess.MainModuleFolderEnding.EndsWith(hostApplication.MainModuleFolderEnding))
            {
              _Logger.LogVerbose(this, $"'{CurrentProcess.MainModuleFolderEnding}' ends with '{hostApplication.MainModuleFolderEnding}'");
              result = LicenseType.Licensed;
              break;
            }

            _Logger.LogVerbose(this, $"{CurrentProcess.MainModuleFolderEnding} does not end with '{hostApplication.MainModuleFolderEnding}'");
          }
        }
      }

      _Logger.LogVerbose(this, $"licenseType='{result}'");

      return result;
    }
  }
}
