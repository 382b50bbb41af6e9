/*
 * Launches the given application file as a separate process without waiting for it.
 */
using System.Diagnostics;

namespace ZenbeFen.DtmManager.Application
{
    internal class DbMigrator
    {
        public void Migrate(string application)
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = application
                
            });
        }
    }
}
