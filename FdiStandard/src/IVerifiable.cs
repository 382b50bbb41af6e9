using System.Diagnostics.CodeAnalysis;

namespace Fdi
{
    /// <summary>
    /// Interface to Verify the Objects
    /// </summary>
    [SuppressMessage( "Microsoft.StyleCop.CSharp.ReadabilityRules", "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName", Justification = "FDI Guidelines" )]
    [SuppressMessage( "Microsoft.StyleCop.CSharp.ReadabilityRules", "SA1636:FileHeaderCopyrightTextMustMatch", Justification = "This is an Organisation header" )]
    interface IVerifiable
    {
        /// <summary>
        /// Method to verify that object follows the defined rules.
        /// </summary>
        void Verify();
    }
}
