namespace Fdi.Ui
{
    /// <summary>
    /// Contains all values that are supported for <see cref="Fdi.HartComm.HartRuntimeInformation.RuntimeIdentifier"/>.
    /// </summary>
    /// <remarks>If you want to encapsulate a new native runtime you should first contact FDI to add chosen RuntimeIdentifier into this field.
    /// Otherwise it can lead to collisions to RuntimeIdentifiers different runtime providers have defined.</remarks>
    public class FdiRuntimeIdentifier
    {
        /// <summary>
        /// Value that identifies the HTML-based runtime.
        /// </summary>
        public const string FdiHtml1 = "FdiHtml1";

        /// <summary>
        /// This value is used if fdi.ui is integrated in the native call chain running .NET CLR 4.0.
        /// </summary>
        public const string NetFrameworkClr4 = ".NET Framework CLR4";
    }
}
