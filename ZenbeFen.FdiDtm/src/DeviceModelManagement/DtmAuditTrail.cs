/*
 * Reports device functions (upload, download, methods, UIPs, print reports) and parameter changes
 * to the frame application's audit trail. Each Start/Finish pair builds a one-element FdtList
 * holding a FunctionStartNotification or FunctionEndNotification and passes it to the frame's
 * IAuditTrail.Notify together with a text and an online flag. Parameter changes take two steps:
 * PrepareModifiedParameterNotification starts a DMS call that turns the modified parameters into
 * "node = value" notifications, and SendModifiedParameterNotification later sends that operation's
 * result once it has completed. Localized function names are computed once, in the constructor.
 */
using System;
using ZenbeFen.FdiDtm.CommunicationManagement;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.DeviceModelManagement.Extensions;
using ZenbeFen.FdiDtm.FdiLayer.Extensions;
using ZenbeFen.Infrastructure.LightInject;
using Fdi.DeviceModelServices.Managed;
using Fdt;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Frame;
using Fdt.Frame.AuditTrail;

namespace ZenbeFen.FdiDtm.DeviceModelManagement
{
  internal sealed class DtmAuditTrail : DtmServiceComponent, IDtmAuditTrail
  {
    private readonly DeviceModelManager _DeviceModelManager;
    private readonly IAuditTrail _FdtAuditTrail;
    private readonly string _UploadName;
    private readonly string _DownloadName;
    private readonly string _PrintName;

    public DtmAuditTrail(
        [Inject] IDtmEnvironment environment,
        [Inject] DeviceModelManager deviceModelManager) : base(environment)
    {
      _DeviceModelManager = deviceModelManager;
      // The frame's audit trail is fetched once here, and every Notify call in this class goes to
      // this instance.
      _FdtAuditTrail = DtmComponent.FrameApplication.AuditTrail;
      // The localized names serve both as the notification name and as the Notify text, so the
      // start and end entries of one upload or download carry identical text.
      _UploadName = "upload".Loc(Alize);
      _DownloadName = "download".Loc(Alize);
      _PrintName = "Generate report document".Loc(Alize);
    }

    private DeviceModelManager DeviceModelManager => _DeviceModelManager;

    private IDeviceModelServices Dms => _DeviceModelManager.Dms;

    public void SendModifiedParameterNotification(DtmOperation<FdtList<AuditTrailNotification>> dtmOperation, bool isOnline)
    {
      // Nothing is sent for a cancelled operation. An operation that is neither cancelled nor
      // completed also sends nothing, because the only sending path is under IsCompleted.
      if (dtmOperation.IsCancelled) return;

      if (dtmOperation.IsCompleted)
      {
        var nodes = dtmOperation.GetResult();
        // The preparing callback returns null when changes are dropped or when no parameter
        // changed, so this covers both cases.
        if (nodes == null) return;
        try
        {
          _FdtAuditTrail.Notify(nodes, "changed parameters".Loc(Alize), isOnline);
        }
        catch (VerifyException vex)
        {
          // Only VerifyException and FdtOperationFailedException are logged and swallowed. Any
          // other exception from Notify propagates to the caller.
          Logger.LogError(this, vex, "Exception catched");
        }
        catch (FdtOperationFailedException ex)
        {
          Logger.LogError(this, ex, "Exception catched");
        }
      }
    }

    public void StartUpload()
    {
      FdtList<AuditTrailNotification> nodes = new FdtList<AuditTrailNotification>()
      {
        new FunctionStartNotification(_UploadName)
      };

      // Upload entries are always flagged with false, while the download methods below always pass
      // true.
      _FdtAuditTrail.Notify(nodes, _UploadName, false);
    }

    public void FinishUpload(FunctionExecutionResultState resultState, string failureInfo)
    {
      var finishUploadAuditTrailNotification = new FunctionEndNotification(_UploadName, resultState);
      if (resultState == FunctionExecutionResultState.Error)
      {
        // FailureInfo is set only for Error. A null or empty text is replaced by a localized
        // generic message, and a given text is passed on unchanged.
        finishUploadAuditTrailNotification.FailureInfo = string.IsNullOrEmpty(failureInfo) ? "operation failed".Loc(Alize) : failureInfo;
      }

      FdtList<AuditTrailNotification> nodes = new FdtList<AuditTrailNotification>()
      {
        finishUploadAuditTrailNotification
      };

      _FdtAuditTrail.Notify(nodes, _UploadName, false);
    }

    public void StartDownload()
    {
      FdtList<AuditTrailNotification> nodes = new FdtList<AuditTrailNotification>()
      {
        new FunctionStartNotification(_DownloadName)
      };

      _FdtAuditTrail.Notify(nodes, _DownloadName, true);
    }

    public void FinishDownload(FunctionExecutionResultState resultState, string failureInfo)
    {
      var finishDownloadAuditTrailNotification = new FunctionEndNotification(_DownloadName, resultState);
      if (resultState == FunctionExecutionResultState.Error)
      {
        finishDownloadAuditTrailNotification.FailureInfo = string.IsNullOrEmpty(failureInfo) ? "operation failed".Loc(Alize) : failureInfo;
      }

      FdtList<AuditTrailNotification> nodes = new FdtList<AuditTrailNotification>()
      {
       finishDownloadAuditTrailNotification
      };

      _FdtAuditTrail.Notify(nodes, _DownloadName, true);
    }

    public void StartMethod(string nodePath, bool isOnline)
    {
      // GetNameFromNode returns the path unchanged, so the logged function name is the node path
      // itself.
      var methodName = GetNameFromNode(nodePath);
      FdtList<AuditTrailNotification> nodes = new FdtList<AuditTrailNotification>()
      {
       new FunctionStartNotification(methodName)
      };

      _FdtAuditTrail.Notify(nodes, "method started".Loc(Alize), isOnline);
    }

    public void FinishMethod(string nodePath, bool isOnline, FunctionExecutionResultState resultState, string failureInfo)
    {
      var finishMethodAuditTrailNotification = new FunctionEndNotification(GetNameFromNode(nodePath), resultState);

      // Error fills FailureInfo, and unlike the upload, download and print methods, a
      // caller-supplied text is also passed through Loc. Successful and Aborted leave it empty.
      // Any other state throws before anything is notified.
      switch (resultState)
      {
        case FunctionExecutionResultState.Error:
          if (string.IsNullOrEmpty(failureInfo))
          {
            finishMethodAuditTrailNotification.FailureInfo = "operation failed".Loc(Alize);
          }
          else
          {
            finishMethodAuditTrailNotification.FailureInfo = failureInfo.Loc(Alize);
          }
          break;
        case FunctionExecutionResultState.Successful:
        case FunctionExecutionResultState.Aborted: break;

        default:
          throw new ArgumentException("Unknown case " + resultState);
      }

      FdtList<AuditTrailNotification> nodes = new FdtList<AuditTrailNotification>()
      {
       finishMethodAuditTrailNotification
      };

      _FdtAuditTrail.Notify(nodes, "method finished".Loc(Alize), isOnline);
    }

    public void StartUip(string title, Guid functionId, bool isOnline)
    {
      // Start and Finish build this text the same way, so both entries match. For example, title
      // "Setup" gives "Setup (UipId: <functionId>, Context: <converter text for isOnline>)".
      string auditTrailText = $"{title} (UipId: {functionId}, Context: {ConnectionStateConverter.FromBool(isOnline)})";

      FdtList<AuditTrailNotification> nodes = new FdtList<AuditTrailNotification>()
      {
       new FunctionStartNotification(auditTrailText)
      };

      _FdtAuditTrail.Notify(nodes, auditTrailText, isOnline);
    }

    public void FinishUip(string title, Guid functionId, bool isOnline)
    {
      string auditTrailText = $"{title} (UipId: {functionId}, Context: {ConnectionStateConverter.FromBool(isOnline)})";

      // The end of a UIP is always recorded as Successful, and no failure information can be
      // passed.
      FdtList<AuditTrailNotification> nodes = new FdtList<AuditTrailNotification>()
      {
       new FunctionEndNotification(auditTrailText, FunctionExecutionResultState.Successful)
      };

      _FdtAuditTrail.Notify(nodes, auditTrailText, isOnline);
    }

    public void StartPrint(string title, int functionId, bool isOnline)
    {
      // Same shape as the UIP text, but prefixed with the localized print name and using an
      // integer id.
      string auditTrailText = $"{_PrintName}: {title} (Id: {functionId}, Context: {ConnectionStateConverter.FromBool(isOnline)})";

      FdtList<AuditTrailNotification> nodes = new FdtList<AuditTrailNotification>()
      {
       new FunctionStartNotification(auditTrailText)
      };

      _FdtAuditTrail.Notify(nodes, auditTrailText, isOnline);
    }

    public void FinishPrint(string title, int functionId, bool isOnline, FunctionExecutionResultState resultState, string failureInfo)
    {
      string auditTrailText = $"{_PrintName}: {title} (Id: {functionId}, Context: {ConnectionStateConverter.FromBool(isOnline)})";

      var finishPrintAuditTrailNotification = new FunctionEndNotification(auditTrailText, resultState);
      if (resultState == FunctionExecutionResultState.Error)
      {
        finishPrintAuditTrailNotification.FailureInfo = string.IsNullOrEmpty(failureInfo)
          ? "operation failed".Loc(Alize)
          : failureInfo;
      }

      FdtList<AuditTrailNotification> nodes = new FdtList<AuditTrailNotification>
      {
        finishPrintAuditTrailNotification
      };

      _FdtAuditTrail.Notify(nodes, auditTrailText, isOnline);
    }

    /// <summary>
    /// Before a commit: the parameters the edit context changed, each as a notification "node = value"; none
    /// (null) when the changes are dropped.
    /// </summary>
    public DtmOperation<FdtList<AuditTrailNotification>> PrepareModifiedParameterNotification(DtmOperationExecutionGroup exg, EditContext context, bool applyChanges)
    {
      // The DmsResult.Type call yields only null and fixes the generic types at compile time: the
      // operation returns an FdtList, and the callback receives IEnumerable<Parameter>.
      return DeviceModelManager.StartDmsCall(exg, Dms.StartGetModifiedParameters, DmsResult.Type<FdtList<AuditTrailNotification>, System.Collections.Generic.IEnumerable<Parameter>>(), context,
        parameters =>
        {
          // When changes are not applied, the parameters are ignored and null is returned, so the
          // later send does nothing.
          if (!applyChanges) return null;
          var notifications = new FdtList<AuditTrailNotification>();
          foreach (var parameter in parameters)
          {
            // For example, a parameter with NodePath "Block/Range" and Value 10 becomes
            // "Block/Range = 10", using the value's ToString.
            notifications.Add(new GeneralNotification($"{parameter.NodePath} = {parameter.Value}"));
          }
          // An empty list is turned into null, so an edit with no changed parameters produces no
          // audit entry.
          return notifications.Count == 0 ? null : notifications;
        });
    }

    private string GetNameFromNode(string nodePath)
    {
      return nodePath;
    }
  }
}
