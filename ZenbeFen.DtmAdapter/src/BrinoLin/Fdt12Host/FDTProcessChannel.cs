/*
 * Wraps a DTM channel of process type as an FDT channel. The constructor hands the channel,
 * execution engine and XML validator to FDTChannel and then asserts the type, and ToString
 * prefixes the base text.
 */
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Entry;
using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;

namespace ZenbeFen.DtmAdapter.BrinoLin.FDT12Host
{
   internal sealed class FDTProcessChannel : FDTChannel
   {
      internal FDTProcessChannel(DtmChannel channel, ISyncCallExecution executionEngine, IFDTXmlValidator host)
          : base(channel, executionEngine, host)
      {
         // This runs after the base constructor, so a channel of another type has already been
         // handed to FDTChannel when the assertion trips.
         DbC.Assert(this, channel.ChannelType == DtmChannelType.Process, "Process channel expected");
      }

      public override string ToString()
      {
         return string.Format("FDTProcessChannel:{0}", base.ToString());
      }
   }
}
