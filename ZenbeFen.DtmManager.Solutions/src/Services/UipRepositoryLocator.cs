/*
 * Returns the UIPs folder under the environment's DTM data path, creating the folder first if it
 * does not exist, so callers get a directory that is there.
 */
using System.IO;
using ZenbeFen.DtmManager.Interfaces;

namespace ZenbeFen.DtmManager.Solutions.Services
{
    class UipRepositoryLocator : IUipRepositoryLocator
    {
        private readonly IDtmServiceEnvironment _DTMServiceEnvironment;

        public UipRepositoryLocator(IDtmServiceEnvironment dtmServiceEnvironment)
        {
            _DTMServiceEnvironment = dtmServiceEnvironment;
        }

        public string GetLocation()
        {
            var uipRepositoryFolder = Path.Combine(_DTMServiceEnvironment.DtmDataPath, "UIPs");
            // The check runs on every call, so a folder deleted between calls is created again on
            // the next one.
            if (!Directory.Exists(uipRepositoryFolder))
            {
                Directory.CreateDirectory(uipRepositoryFolder);
            }
            return uipRepositoryFolder;
        }

    }
}
