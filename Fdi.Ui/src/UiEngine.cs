using Fdi;
using Fdi.DeviceAccess;
using Fdi.Frame;
using Fdi.Ui;
using Fdi.Ui.DataModel;
using Fdi.Ui.DefaultDeviceWindowFactory;
using Fdi.Ui.DefaultUipManager;
using Fdi.Ui.Presentation;
using Fdi.Ui.View;
using System;
using System.IO;
using System.Reflection;
using System.Xml.Schema;

namespace Fdi.Ui
{
	/// <summary>
	/// This class acts as a global access point to standard UIEngine objects.
	/// </summary>
	public sealed class UiEngine
	{
		/// <summary>
		/// The UID schema is read once from the embedded resource when the type is first used. Any
		/// failure propagates as a TypeInitializationException, and every later access to UiEngine
		/// then fails the same way.
		/// </summary>
		static UiEngine()
		{
			try
			{
				// The resource name must match the embedded file's namespace and name; if it does
				// not, the stream is null and XmlSchema.Read throws.
				using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Fdi.Ui.DataModel.Client_UID_schema.xsd"))
				{
					// The empty handler ignores schema warnings and errors reported through the
					// callback, so a damaged schema may still load.
					XmlSchema schema = XmlSchema.Read(resource, (sender, args) =>
						{
						});

					XmlSchemaSet uidSchemaSet = new XmlSchemaSet();
					uidSchemaSet.Add(schema);

					UidSchemaSet = uidSchemaSet;
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		
		/// <summary>
		/// Only static members are used; no instance can be created.
		/// </summary>
		private UiEngine()
		{
			
		}

		/// <summary>
		/// Creates and initializes an instance of the device instance manager.
		/// </summary>
		/// <param name="clientSite">
		/// Must not be null
		/// </param>
		/// <param name="uidSettings">
		/// Must not be null
		/// </param>
		/// <param name="currentCountry">
		/// Referes to the country that will be used to localize timestamps. The default is null which means use the system default location.
		/// </param>
		/// <param name="currentCulture">
		/// Refers to the culture of the locale. The default is null which means use the system default locale.
		/// </param>
		/// <returns>
		/// Initialized object that implements IDeviceManager.
		/// </returns>
		public static IDeviceInstanceUiManager CreateDeviceInstanceUiManager(IDeviceInstanceUiManagerClientSite clientSite, UidSettings uidSettings,
			System.Globalization.RegionInfo currentCountry = null, System.Globalization.CultureInfo currentCulture = null)
		{
			// The argument order differs from this method's parameters: country and culture go
			// before the settings.
			return new DeviceInstanceUiManager(clientSite, currentCountry, currentCulture, uidSettings);
		}

		/// <summary>
		/// Creates and initializes an instance of the default device window manager.
		/// </summary>
		/// <param name="editContextProvider">
		/// Must not be null
		/// </param>
		/// <param name="trace">
		/// Must not be null
		/// </param>
		/// <returns>
		/// Initialized object that implements IDeviceWindowFactory.
		/// </returns>
		[Obsolete("This method will be removed in the next release - use CreateDefaultDeviceWindowFactory with 4 parameters instead")]
		public static IDeviceWindowFactory CreateDefaultDeviceWindowFactory(EditContextProvider editContextProvider, Fdi.Frame.ITrace trace)
		{
			// An empty caption and a null culture are passed, so the thread's current culture is
			// used.
			return CreateDefaultDeviceWindowFactory(editContextProvider, trace, String.Empty, (System.Globalization.CultureInfo)null);
		}

		/// <summary>
		///  Creates and initializes an instance of the default device window manager.
		/// </summary>
		/// <param name="editContextProvider">
		/// Must not be null
		/// </param>
		/// <param name="trace">
		/// Must not be null
		/// </param>
		/// <param name="captionOfMessageBox">
		/// String to display as caption to be displayed on message boxes.
		/// </param>
		/// <param name="currentCulture">
		/// If null, this methods uses the thread's current culture.
		/// </param>
		/// <returns></returns>
		public static IDeviceWindowFactory CreateDefaultDeviceWindowFactory(EditContextProvider editContextProvider, Fdi.Frame.ITrace trace,
			string captionOfMessageBox, System.Globalization.CultureInfo currentCulture = null)
		{
			return new DeviceWindowFactory(editContextProvider, trace, captionOfMessageBox, currentCulture);
		}

		/// <summary>
		/// Create a UIP manager with the specified, customViewFactory, Up manager client site, and device window manager. The default UIP hostin settings will be used.
		/// </summary>
		/// <param name="uipManagerClientSite">
		/// Must not be null
		/// </param>
		/// <param name="windowManager">
		/// Must not be null
		/// </param>
		/// <param name="customViewFactory">
		/// </param>
		/// <returns></returns>
		[Obsolete("This method will be removed in the next version. Use another overload instead.")]
		public static IUipManager CreateDefaultUipManager(IDefaultUipManagerClientSite uipManagerClientSite, IDeviceWindowFactory windowManager, ViewsFactory customViewFactory)
		{
            // customViewFactory is never used; the manager is built with null hosting settings,
            // the same as the default overload.
            return new UipManager(uipManagerClientSite, windowManager, null);
		}

		/// <summary>
		///  Create the default UIP manager with the specified viewsFactory, Up manager client site, device window manager and the UIP hosting settings.
		///  <param name="uipManagerClientSite">
		///  Must not be null
		///  </param>
		/// <param name="windowManager">
		/// Must not be null
		/// </param>
		/// <param name="uipHostingSettings">
		/// </param>
		/// <returns></returns>
		public static IUipManager CreateDefaultUipManager(IDefaultUipManagerClientSite uipManagerClientSite, IDeviceWindowFactory windowManager, UipHostingSettings uipHostingSettings = null)
		{
			// A null uipHostingSettings is passed through to the manager as is.
			return new UipManager(uipManagerClientSite, windowManager, uipHostingSettings);
		}

		/// <summary>
		/// An XmlSchemaSet object that contains the UID schema.
		/// </summary>
		public static System.Xml.Schema.XmlSchemaSet UidSchemaSet { get; private set; }
	}
}
