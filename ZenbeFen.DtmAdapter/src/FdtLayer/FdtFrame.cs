/*
 * Supplies the frame services that a DTM reaches through IFrame. Frame UI, topology, trace and
 * audit trail each come from an injected Lazy and are created on their first property read.
 * Process image validation and physical topology are not offered and return null. Release releases
 * and clears all four lazies before the base release, so the service properties must not be read
 * afterwards.
 */
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.Infrastructure.LightInject;
using Fdt;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Frame;
using Fdt.Frame.Ui;
using System;

namespace ZenbeFen.DtmAdapter.FdtLayer
{
    internal sealed class FdtFrame : DtmAdapterService, IFrame
    {
        private System.Lazy<IAuditTrail> _AuditTrail;
        private System.Lazy<IFrameUi> _FrameUi;
        private System.Lazy<ITrace> _FrameTrace;
        private System.Lazy<ITopology> _FrameTopology;

        public FdtFrame([Inject] IDtmAdapterServiceEnvironment env
                        , [Inject] System.Lazy<IAuditTrail> auditTrail
                        , [Inject] System.Lazy<IFrameUi> frameUi
                        , [Inject] System.Lazy<ITopology> frameTopology
                        , [Inject] System.Lazy<ITrace> frameTrace
                        )
            : base(env)
        {
            _AuditTrail = auditTrail;
            _FrameUi = frameUi;
            _FrameTopology = frameTopology;
            _FrameTrace = frameTrace;
        }
        public override void Release()
        {
            // The null-conditional calls skip any field that is already cleared, so a repeated
            // Release does not touch services released before.
            _AuditTrail?.ReleaseDtmService();
            _FrameUi?.ReleaseDtmService();
            _FrameTrace?.ReleaseDtmService();
            _FrameTopology?.ReleaseDtmService();

            _AuditTrail = null;
            _FrameUi = null;
            _FrameTrace = null;
            _FrameTopology = null;
            base.Release();
        }

        #region IFrame implementatiom
        public IFrameUi FrameUi => _FrameUi.Value;
        public ITopology Topology => _FrameTopology.Value;
        public ITrace Trace => _FrameTrace.Value;
        public IAuditTrail AuditTrail => _AuditTrail.Value;
        public IProcessImageValidation ProcessImageValidation => null;
        public IPhysicalTopology PhysicalTopology => null;
        /// <summary>
        /// Reports the version held by FdtTechnology rather than a value specific to this frame.
        /// </summary>
        public System.Version FdtVersion => FdtTechnology.Version;
        #endregion
    }
}
