/*
 * Supplies the DTM data path, set at construction from the executing assembly's directory through
 * the ToDtmDataPath extension and replaceable afterwards through the public setter.
 */
using System.IO;
using System.Reflection;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.FdiDtm.Common.Extension;

namespace ZenbeFen.DtmManager.Solutions.Services
{
    internal class DtmServiceEnvironment : IDtmServiceEnvironment
    {
        public string DtmDataPath { get; set; }

        public DtmServiceEnvironment()
        {
            // FullName gives the absolute directory path that ToDtmDataPath converts.
            string currentExecutablePath = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)).FullName;
            DtmDataPath = currentExecutablePath.ToDtmDataPath();
        }
    }
}
