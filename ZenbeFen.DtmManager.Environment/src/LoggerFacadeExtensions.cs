using System;
using System.IO;
using ZenbeFen.DtmManager.Environment.Interfaces;

namespace ZenbeFen.DtmManager.Environment
{
    public static class LoggerFacadeExtensions
    {
        /// <summary>
        /// Deletes a file if it is there; a failure is logged as a warning instead of thrown.
        /// </summary>
        public static void TryDelete(this ILoggerFacade logger, string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch (Exception e)
            {
                logger?.Warn($"Cannot delete '{path}'.", e);
            }
        }
    }
}
