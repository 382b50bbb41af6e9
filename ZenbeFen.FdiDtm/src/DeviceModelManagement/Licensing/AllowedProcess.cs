/*
 * Pairs a host process name with an optional main-module folder ending. Both are lower-cased at
 * construction, so that comparisons against the current process ignore case.
 */
using System;

namespace ZenbeFen.FdiDtm.DeviceModelManagement.Licensing
{
  internal struct AllowedProcess
  {
    public readonly string ProcessName;
    public readonly string MainModuleFolderEnding;

    public AllowedProcess(string processName, string mainModuleFolderEnding = null)
    {
      ProcessName = processName.ToLower();
      MainModuleFolderEnding = mainModuleFolderEnding?.ToLower();
    }
  }
}
