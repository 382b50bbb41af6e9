/*
 * Part of the frame interface that exposes the frame's UI, trace and audit-trail services as
 * properties, along with inheriting those interfaces, plus the frame's version and a settable
 * closed flag.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Fdi.Frame.Ui;
using Fdi.Frame;
using ITrace = Fdi.Frame.ITrace;

namespace ZenbeFen.FdiDtm.UserInterface.FdiLayer
{
    [SuppressMessage("Performance","HAA0302:Display class allocation to capture closure")]
    [SuppressMessage("Performance","HAA0301:Closure Allocation Source")]
    internal partial interface IFdiFrame : ITrace, IAuditTrail, IFrameUi
    {
        IFrameUi FrameUi { get; }
        ITrace Trace { get; }
        IAuditTrail AuditTrail { get; }
        Version Version { get; }
        bool IsClosed { get; set; }
    }
}
