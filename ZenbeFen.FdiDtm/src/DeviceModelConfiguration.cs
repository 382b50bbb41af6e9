using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Extensions;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using ZenbeFen.FdiDtm.FunctionManagement;
using ZenbeFen.Infrastructure.Diagnostic;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;

namespace ZenbeFen.FdiDtm
{
	/// <summary>
	/// DeviceModelConfiguration is a part of the DTM Management Service and acts as a DTM getter.<br />
	/// DeviceModelConfiguration enables via the interface mechanism IDtmConfiguration by Initialize to<br />
	/// create, configure and manage new DTM instances.
	/// <para/>
	/// Nothing is known to us on the context in which the DTM Management Service is using
	/// this class and so how often it is called by the static factory
	/// <para/>
	/// Requirements:<br />
	/// DTM Management Service expects a class which can be loaded with the help
	/// of the reflection mechanism. On the other hand this class then provides via the interface
	/// mechanism IDtmConfiguration the possibility to create and configure DTM instances.
	/// </summary>
	[DtmConfiguration("ZenbeFen", "iDTM-FDI")]
	public sealed class DeviceModelConfiguration : IDtmConfiguration, IDtmResources
	{
		internal const string DtmIconId = "E266AE3B-5086-40B6-B86B-D1C821E5682A";
		internal const string DtmIconIdWildCardLicensed = "54E1A552-4666-4D55-BBBB-0CBC5431B5D6";
		private const string DtmIconPath = "ZenbeFen.FdiDtm.Resources.iDTMLogo_color.ico";
		private const string DtmIconPathCardLicensed = "ZenbeFen.FdiDtm.Resources.iDTMLogo_WildcardLicensed.ico";
		internal const string DtmBitmapId = "22050EEB-3F9F-49FE-98FA-29F29B6DA135";
		private const string DtmBitmapPath = "ZenbeFen.FdiDtm.Resources.iDTM_Color_128x128.png";
		private ProductSettings _ProductSettings;
		private IdentityInfo _DtmIdentity;
		private readonly DeviceModelManager _DeviceModelManager;

		public DeviceModelConfiguration()
		{
			var env = DtmEnvironment.NewInstance(this);
			_DeviceModelManager = env.IoC.GetInstance<DeviceModelManager>();
		}

		/// <summary>
		/// Order matters here: the data path and settings must be set before the language is
		/// detected and the identity is built. Every member that reads _ProductSettings or
		/// _DtmIdentity needs this call to have run first.
		/// </summary>
		void IDtmConfiguration.Initialize(string dtmRootPath, IDtmCustomSettings customSettings, IDtmLogger logger)
		{
			var env = _DeviceModelManager.Env;
			env.DtmRootPath = dtmRootPath;
			// A data path that is already set is kept. Only when it is null is one derived from
			// the root path.
			env.DtmDataPath = env.DtmDataPath ?? dtmRootPath.ToDtmDataPath();
			env.DtmInitData = DtmInitData.Parse(customSettings);
			env.Logger = logger;
			_ProductSettings = ProductSettings.FromFolder(env.DtmDataPath);
			// The settings are registered in the container so that objects resolved later from it
			// receive this same instance.
			env.IoC.RegisterInstance<ProductSettings>(_ProductSettings);
			env.DtmLanguage = DtmLocalization.DetectDtmLanguage(env);
			Version dtmVersion;
			ProductVersionReader.Read(env.DtmDataPath, out dtmVersion);
			_DtmIdentity = new IdentityInfo(_ProductSettings.DtmId, _ProductSettings.DtmName, _ProductSettings.DtmVendor,
				dtmVersion.ToString());
			logger.LogInfo(this, "Initialized -> DtmInstanceId[{0}]", env.InstanceId);
		}

		IEnumerable<TypeConfiguration> IDtmConfiguration.GetDeviceTypes(ProgressCallback progressCallback)
		{
			return _DeviceModelManager.GetDeviceTypeList(new ProgressConnector(progressCallback, null));
		}

		TypeConfiguration IDtmConfiguration.GetDeviceType(Guid identifierWithoutEddGuidVersion)
		{
			// The caller passes the identifier without its EDD GUID version, and the version from
			// the product settings is added here. The settings value must parse as an integer, or
			// int.Parse throws.
			EddGuid eddGuid = EddGuid.ModifiedFrom(new EddGuid(identifierWithoutEddGuidVersion),
				int.Parse(_ProductSettings.EddGuidVersion));
			return _DeviceModelManager.GetDeviceType((Guid)eddGuid);
		}

		IdentityInfo IDtmConfiguration.DtmIdentity
		{
			get { return _DtmIdentity; }
		}

		IEnumerable<CompatibleDatasetFormat> IDtmConfiguration.CompatibleDatasetFormats
		{
			get {return null; }
		}

		IEnumerable<FdtBitmapInfo> IDtmResources.GetFdtBitmaps(Guid deviceTypeId)
		{
			var ret = new List<FdtBitmapInfo>();
			FdtBitmapInfo fdtBitmapInfo = new FdtBitmapInfo(DtmBitmapId, PredefinedSemanticInfo.PhotoRealisticImage);
			ret.Add(fdtBitmapInfo);
			return ret;
		}

		IEnumerable<FdtIconInfo> IDtmResources.GetFdtIcons(Guid deviceTypeId)
		{
			return new List<FdtIconInfo>{
				new FdtIconInfo(DtmIconId) { SemanticInfo = PredefinedSemanticInfo.ConceptualImage }
			};
		}

		Icon IDtmResources.GetIcon(string iconId)
		{
			string resourceName;
			switch (iconId)
			{
				case DtmIconId:
					// An icon file in the data folder takes precedence over the embedded logo. The
					// embedded resource is used only when that file is missing or fails to load.
					Icon icon = GetIconFormFile();
					if (icon != null)
						return icon;
					resourceName = DtmIconPath;
					break;
				case DtmIconIdWildCardLicensed:
					resourceName = DtmIconPathCardLicensed;
					break;
				default:
					// Only the two icon identifiers handed out by this class are accepted. Any
					// other value is rejected.
					throw new ArgumentException("Invalid value '" + iconId + "'", "iconId");

			}
			// The icon is read from the manifest stream of this assembly. Each resource name must
			// match an embedded resource exactly.
			return new Icon(typeof(DeviceModelConfiguration).Assembly.GetManifestResourceStream(resourceName));
		}

		Bitmap IDtmResources.GetBitmap(string bitmapId)
		{
			if (bitmapId == DtmBitmapId)
			{
				return new Bitmap(typeof (DeviceModelConfiguration).Assembly.GetManifestResourceStream(DtmBitmapPath));
			}
			throw new ArgumentException(string.Format("Invalid value '{0}'", bitmapId), "bitmapId");
		}

		private Icon GetIconFormFile()
		{
			Icon ret = null;
			// The file name is fixed, so a replacement icon must be placed in the data folder
			// under exactly this name.
			string iconPath = Path.Combine(_DeviceModelManager.Env.DtmDataPath, "Dtm.ico");
			if (!File.Exists(iconPath))
            {
				_DeviceModelManager.Env.Logger.LogWarning(this, "Icon file not found '" +iconPath +"'");
				return null;
            }
            try
            {
				// A load failure is logged as a warning and is not thrown, so the caller falls
				// back to the embedded icon.
				ret = new Icon(iconPath);
            }
            catch (Exception ex)
            {
				string msg = string.Format("Error loading icon from file '{0}', {1}", iconPath, ex);
				_DeviceModelManager.Env.Logger.LogWarning(this, msg);
            }			
			return ret;
		}
	}
}
