using System.Text;
using Fdt;

namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    /// <summary>
    /// Provides logging helpers for bus categories.
    /// </summary>
    public static class ProtocolSupportExtensions
    {
        /// <summary>
        /// Appends the <see cref="BusCategory"/> list to a logging message.
        /// </summary>
        /// <param name="busCategories"> The list of <see cref="BusCategory"/>. </param>
        /// <param name="builder"> The builder the logging message is appended to. </param>
        public static void AddLogInfo(this  FdtList<BusCategory> busCategories, StringBuilder builder)
        {
            // Writes the count and then one line per entry. A null list throws here.
            builder.AppendFormat("busCategories.Count = {0}{1}", busCategories.Count, System.Environment.NewLine);

            for (int i = 0; i < busCategories.Count; i++)
            {
                BusCategory busCategory = busCategories[i];
                builder.AppendFormat("busCategory [{0}]: ProtocolId = {1} ({2}){3}", i, busCategory.ProtocolId, busCategory.ProtocolName, System.Environment.NewLine);
            }
        }
    }
}
