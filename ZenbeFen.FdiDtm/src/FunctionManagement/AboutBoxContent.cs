/*
 * Supplies the localized captions and the version, year and product strings that an about box
 * shows. Captions are looked up through the injected localizer each time a property is read, not
 * cached. Version values come from this assembly's metadata or from a reader given a data path.
 */
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Extensions;
using ZenbeFen.Infrastructure.LightInject;

namespace ZenbeFen.FdiDtm.FunctionManagement
{
    internal class AboutBoxContent
    {
        /// <summary>
        /// The localizer is injected by the container and kept for every later lookup.
        /// </summary>
        public AboutBoxContent([Inject] ILocalizer localizer)
        {
            Alize = localizer;
        }
        private ILocalizer Alize { get; }

        public string LabelDeviceTypeInformation => "Device Type Information".Loc(Alize);
        public string LabelManufacturer => "Manufacturer".Loc(Alize);
        public string LabelDevice => "Device".Loc(Alize);
        public string LabelManufacturerContact => "Manufacturer Contact".Loc(Alize);
        public string LabelManufacturerUrl => "Support".Loc(Alize);
        public string LabelFdiTechnologyVersionPackage => "FDI Technology Version (Package)".Loc(Alize);

        public string LabelLicense => "License".Loc(Alize);

        public string LabelDtmInformation => "DTM Information".Loc(Alize);
        public string LabelDtmPlatformVersion => "DTM Platform Version".Loc(Alize);
        public string LabelDtmProductVersion => "DTM Version".Loc(Alize);
        public string LabelFdiTechnologyVersionHost => "FDI Technology Version (Host)".Loc(Alize);
        public string LabelFdiPackageVersion => "FDI Device Package Version".Loc(Alize);
        public string FdiTechnologyVersionHost => FdiTechnology.Version.ToFdiString();
        public string LabelDtmWebsite => "Website".Loc(Alize);
        public string DtmWebsiteUrl => "www.zenbefen.de".Loc(Alize);
        public string DtmPoweredBy => "Powered by iDTM Technology".Loc(Alize);
        public string DtmCompileYear
        {
            get
            {
                var assembly = typeof(AboutBoxContent).Assembly;
                // The year is taken from the assembly's compile time, not the current date.
                return assembly.GetCompileTime().Year.ToString();
            }
        }

        public string DtmPlatformVersion => typeof(AboutBoxContent).Assembly.GetName().Version.ToString(3);
        public string GetDtmProductVersion(string dtmDataPath)
        {
            // The version read from the data path is trimmed the same way to three parts.
            ProductVersionReader.Read(dtmDataPath, out System.Version productVersion);
            return productVersion.ToString(3);
        }
    }
}
