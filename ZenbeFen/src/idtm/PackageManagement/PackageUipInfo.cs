/*
 * Describes one UIP by its assembly path, system label, style and restriction flag, all fixed at
 * construction. Its two runtime constants are the strings that AssemblyInfoRetriever.GetInfo
 * switches on to decide how assembly details are obtained.
 */
namespace ZenbeFen.idtm.PackageManagement
{
    public sealed class PackageUipInfo
    {
        public const string RuntimeHtml1 = "FdiHtml1";
        public const string RuntimeClr4 = ".NET Framework CLR4";

        public PackageUipInfo(string assemblyPath, string systemLabel, 
            FdiDtm.Common.UipStyle style, bool isRestricted)
        {
            SystemLabel = systemLabel;
            Style = style;
            AssemblyPath = assemblyPath;
            IsRestricted = isRestricted;
        }

        /// <summary>
        /// path to the assembly
        /// </summary>
        public string AssemblyPath
        {
            get; private set;
        }
        public string SystemLabel { get; private set; }

        public FdiDtm.Common.UipStyle Style { get; private set; }

        public bool IsRestricted { get; private set; }
    }
}
