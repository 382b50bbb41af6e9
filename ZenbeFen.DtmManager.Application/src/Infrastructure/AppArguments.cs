/*
 * Holds the command-line switches: -u or -Upgrade sets Upgrade, and -l or -Localization gives the
 * localization file path. Validate adds no checks, so any combination is accepted.
 */
using System.Reflection;
using ZenbeFen.DtmManager.Environment.ArgumentsParser;

namespace ZenbeFen.DtmManager.Application.Infrastructure
{
    [Obfuscation(Exclude =true)]
    internal class AppArguments : BaseArguments
    {
        [ArgumentDetails("-u|-Upgrade", "Upgrade the existing database")]
        public bool Upgrade { get; set; }
        [ArgumentDetails("-l|-Localization", "Import localization file from location")]
        public string LocalizationFile { get; set; }
        public override void Validate()
        {
            
        }
    }
}
