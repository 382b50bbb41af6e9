// Stands in for: FDT Common Components and FDT 2 .NET standard: members the DTM's user interface (part 016) reads
// on types declared elsewhere in this stand-in (disposal of an operation).
namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
    using System;

    public partial class DtmOperation : IDisposable
    {
        /// <summary>
        /// Releases the operation's wait handle once it has completed; an operation still pending keeps it for those
        /// who wait on it.
        /// </summary>
        public void Dispose()
        {
            if (IsCompleted)
            {
                _Done.Close();
            }
        }
    }
}
