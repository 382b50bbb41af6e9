/*
 * Forwards every IFrame property read to a frame supplied at construction, so this proxy can be
 * handed to an embedded function in place of that frame. Release clears the stored reference. Once
 * it has run, each property read dereferences null and throws a NullReferenceException, cutting
 * the embedded function off from the frame.
 */
using System;

using Fdt;
using Fdt.Frame;
using Fdt.Frame.Ui;

using ZenbeFen.FdiDtm.Core;

namespace ZenbeFen.FdiDtm.UserInterface.EmbeddedWindowManagement
{
    /// <summary>
    /// Proxy class for embedding DTM services to another Function.
    /// </summary>
    internal class EmbeddedFunctionManagerFdtFrameProxy : IFrame, IDtmService
    {
        #region Fields

        /// <summary>
        /// The wrapped frame every property forwards to; null after Release.
        /// </summary>
        private IFrame _Frame;

        #endregion Fields

        #region Constructors

        public EmbeddedFunctionManagerFdtFrameProxy(IFrame frame)
        {
            _Frame = frame;
        }

        #endregion Constructors
        #region Public interface

        /// <summary>
        /// Reads after this call fail rather than reach the frame, so call it only once the
        /// embedded function no longer uses the proxy.
        /// </summary>
        public void Release()
        {
            _Frame = null;
        }

        #endregion Public interface

        #region IFrame Members

        public IFrameUi FrameUi
        {
            get { return _Frame.FrameUi; }
        }

        public ITopology Topology
        {
            get { return _Frame.Topology; }
        }

        public ITrace Trace
        {
            get { return _Frame.Trace; }
        }

        public IAuditTrail AuditTrail
        {
            get { return _Frame.AuditTrail; }
        }

        public IProcessImageValidation ProcessImageValidation
        {
            get { return _Frame.ProcessImageValidation; }
        }

        public IPhysicalTopology PhysicalTopology
        {
            get { return _Frame.PhysicalTopology; }
        }

        public System.Version FdtVersion
        {
            get { return _Frame.FdtVersion; }
        }

        #endregion IFrame Members
    }
}
