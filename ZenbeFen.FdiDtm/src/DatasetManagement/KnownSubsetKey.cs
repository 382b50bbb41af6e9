/*
 * Holds the string keys of persisted data subsets: host data, per-UIP user settings and device
 * parameters. Current and V1 share the same layout but spell the final word differently,
 * Persistence versus Persistency. This lets data stored under V1 keys still be located.
 */
using System;
using ZenbeFen.FdiDtm.FdiLayer.ActionManagement;
using ZenbeFen.FdiDtm.ReportManagement;
using Fdi.DeviceModelServices.Managed;
using Fdt.Datatypes;
using Fdt.Dtm.DataAccess;
using JetBrains.Annotations;

namespace ZenbeFen.FdiDtm.DatasetManagement
{
	internal static class KnownSubsetKey
	{
		public static class Persistence
		{
			public static class Current
			{
				public const string HostData = "iDTM.FDI.Host.Persistence";
				public const string UipUserSettingsPrefix = "iDTM.FDI.UserSettings.Persistence.";
				/// <summary>
				/// Concatenation uses the Guid's default format, 32 hex digits in hyphenated
				/// groups, so each UIP gets a distinct key.
				/// </summary>
				public static string UipUserSettings(Guid uipId) => UipUserSettingsPrefix + uipId;
				public const string DeviceParameter = "iDTM.FDI.DeviceSettings.Persistence";
			}

			public static class V1
			{
				public const string HostData = "iDTM.FDI.Host.Persistency";
				public const string UipUserSettingsPrefix = "iDTM.FDI.UserSettings.Persistency.";
				public static string UipUserSettings(Guid uipId) => UipUserSettingsPrefix + uipId;
				public const string DeviceParameter = "iDTM.FDI.DeviceSettings.Persistency";
			}
		}
	}
}
