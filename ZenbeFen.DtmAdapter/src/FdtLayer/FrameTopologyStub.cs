/*
 * Provides an ITopology implementation that supports no topology operation. Every member, whether
 * synchronous or a Begin/End asynchronous pair, throws NotImplementedException at once. Code
 * handed this object as its topology gets no parent, child, sibling or DTM list from it and must
 * handle that exception.
 */
using Fdt;
using Fdt.Dtm;
using Fdt.Frame;
using Fdt.Communication;
using System;

namespace ZenbeFen.DtmAdapter.FdtLayer
{
    internal sealed class FrameTopologyStub : ITopology
    {
        public ParentTopologyNodes GetParentNodes()
        {
            throw new NotImplementedException();
        }

        public ChildTopologyNodes GetChildNodes(ChannelReference channelReference)
        {
            throw new NotImplementedException();
        }

        public SiblingTopologyNodes GetSiblingNodes(SiblingFilter filter)
        {
            throw new NotImplementedException();
        }

        public FdtList<DtmInfo> GetDtmInfoList()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Because the Begin method throws before returning, no IAsyncResult is created and neither
        /// the progress callback nor the AsyncCallback is ever invoked. A caller must treat the
        /// thrown exception as the outcome instead of waiting for a callback.
        /// </summary>
        public IAsyncResult BeginGetSupportedTypes(DtmInfo dtmInfo, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// No IAsyncResult from BeginGetSupportedTypes can exist to pass here, and this End method
        /// throws whatever its argument.
        /// </summary>
        public FdtList<TypeInfo> EndGetSupportedTypes(IAsyncResult asyncResult)
        {
            throw new NotImplementedException();
        }

        public FdtList<DeviceIdentInfo> GetDeviceIdentInfo(Guid typeId, BusCategory busCategory = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The add, reposition, remove and move operations all follow the same pattern: Begin
        /// throws, so the matching End is never reached with a real result.
        /// </summary>
        public IAsyncResult BeginAddChild(TypeInfo dtmTypeInfo, ChannelReference destinationChannel, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState)
        {
            throw new NotImplementedException();
        }

        public Guid EndAddChild(IAsyncResult asyncResult)
        {
            throw new NotImplementedException();
        }

        public IAsyncResult BeginRepositionChild(Guid dtmSystemTagOfChildtoReposition, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState)
        {
            throw new NotImplementedException();
        }

        public void EndRepositionChild(IAsyncResult asyncResult)
        {
            throw new NotImplementedException();
        }

        public IAsyncResult BeginRemoveChild(Guid dtmSystemTag, ChannelReference sourceChannel, AsyncCallback callback, object asyncState)
        {
            throw new NotImplementedException();
        }

        public void EndRemoveChild(IAsyncResult asyncResult)
        {
            throw new NotImplementedException();
        }

        public IAsyncResult BeginMoveChild(Guid dtmSystemTag, ChannelReference sourceChannel, ChannelReference destinationChannel, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState)
        {
            throw new NotImplementedException();
        }

        public void EndMoveChild(IAsyncResult asyncResult)
        {
            throw new NotImplementedException();
        }

        public IAsyncResult BeginGetDtm(Guid dtmSystemTag, AsyncCallback callback, object asyncState)
        {
            throw new NotImplementedException();
        }

        public IDtmProxy EndGetDtm(IAsyncResult asyncResult)
        {
            throw new NotImplementedException();
        }
    }
}
