using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;

namespace ZenbeFen.DtmAdapter.Managers
{
	/// <summary>
	/// The rest of the calls to the frame: a changed channel function, and the channel's sequence calls.
	/// </summary>
	internal sealed partial class OutgoingCallManager
	{
		/// <summary>
		/// The frame learns the path of the channel whose functions changed; the channel's protocol is not known here.
		/// </summary>
		public void OnChannelFunctionChanged(string systemTag, string channelPath)
		{
			var channel = new DtmChannel(channelPath, DtmReference, DtmChannelType.Unknown, DtmChannelType.Unknown.ToString(), channelPath);
			OutgoingCallAdapter.FrameApplicationCallbacks.OnChannelFunctionChangedRequest(null, DtmReference, channel);
		}

		/// <summary>
		/// The sequence calls only fill IFdtCommunication, which this class implements; nothing calls them. Each
		/// answers false.
		/// </summary>
		public bool SequenceBegin(string fieldbusFrame)
		{
			return false;
		}

		public bool SequenceStart(string fieldbusFrame)
		{
			return false;
		}

		public bool SequenceEnd(string fieldbusFrame)
		{
			return false;
		}
	}
}
