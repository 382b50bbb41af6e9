/*
 * Turns a device type's first FDT icon into an .ico file inside the Catalog folder under the DTM
 * data path and returns that file's path. An icon file that already exists is reused and not
 * rewritten.
 */
namespace ZenbeFen.DtmAdapter
{
    using System.IO;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using System;
    using System.Linq;

    internal class DtmResourceConverter
    {
        private readonly IDtmResources _dtmResources;
        private readonly string _iconFolder;

        public DtmResourceConverter(IDtmResources dtmResources, Core.IDtmAdapterServiceEnvironment env)
        {
            this._dtmResources = dtmResources;
            // The folder is fixed when the converter is built, so a later change to DtmDataPath
            // does not move the icons.
            this._iconFolder = Path.Combine(env.DtmDataPath, "Catalog");
        }

        public string GetIcon(Guid deviceTypeId)
        {
            string iconFileName = string.Empty;

            // select all icons with the ID of the selected device-type
            var icon = this._dtmResources.GetFdtIcons(deviceTypeId)?.FirstOrDefault();
            // When there is no icon, or GetFdtIcons returns null, the method returns an empty
            // string.
            if (icon != null)
            {
                var imageAsIcon = this._dtmResources.GetIcon(icon.Id);
                iconFileName = Path.Combine(this._iconFolder, icon.Id + ".ico");

                if (!File.Exists(iconFileName))
                {
                    // CreateNew throws IOException if the file appears after the Exists check. It
                    // throws DirectoryNotFoundException if the Catalog folder is missing.
                    using (var fs = new FileStream(iconFileName, FileMode.CreateNew, FileAccess.Write))
                    {
                        imageAsIcon.Save(fs);
                    }
                }
            }
            return iconFileName;
        }

    }
}
