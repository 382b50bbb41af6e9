using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;

namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals
{
     #region FDTSignals

     /// <summary>
     /// This classes contains all the FDT signals.
     /// </summary>
     internal abstract class FDTSignals
     {
          #region Protected Members.

          /// <summary>
          /// Can't be created, since all the members are static.
          /// </summary>
          protected FDTSignals()
          {
          }

          #endregion Protected Members.

          #region IDtm

          /// <summary>
          /// IDtm Asynchronous signals.
          /// </summary>
          public abstract class IDtm
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IDtm()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IDtm.GetFunctions.
               /// </summary>
               public static readonly AsyncHostSignal GetFunctions = new HostFdtSignal("GetFunctions", typeof(IDtm), null);

               /// <summary>
               /// IDtm.SetLanguage.
               /// </summary>
               public static readonly AsyncHostSignal SetLanguage = new HostFdtSignal("SetLanguage", typeof(IDtm), null);

               /// <summary>
               /// IDtm.Config.
               /// </summary>
               public static readonly AsyncHostSignal Config = new HostFdtSignal("Config", typeof(IDtm), null);

               /// <summary>
               /// IDtm.ReleaseCommunication.
               /// </summary>
               public static readonly AsyncHostSignal ReleaseCommunication = new HostFdtSignal("ReleaseCommunication", typeof(IDtm), null);

               /// <summary>
               /// IDtm.PrepareToDelete.
               /// </summary>
               public static readonly AsyncHostSignal PrepareToDelete = new HostFdtSignal("PrepareToDelete", typeof(IDtm), null);

               /// <summary>
               /// IDtm.InitNew.
               /// </summary>
               public static readonly AsyncHostSignal InitNew = new HostFdtSignal("InitNew", typeof(IDtm), null);

               /// <summary>
               /// IDtm.PrepareToRelease.
               /// </summary>
               public static readonly AsyncHostSignal PrepareToRelease = new HostFdtSignal("PrepareToRelease", typeof(IDtm), null);

               /// <summary>
               /// IDtm.Environment.
               /// </summary>
               public static readonly AsyncHostSignal Environment = new HostFdtSignal("Environment", typeof(IDtm), null);

               /// <summary>
               /// IDtm.PrepareToReleaseCommunication.
               /// </summary>
               public static readonly AsyncHostSignal PrepareToReleaseCommunication = new HostFdtSignal("PrepareToReleaseCommunication", typeof(IDtm), null);

               /// <summary>
               /// IDtm.PrivateDialogEnabled.
               /// </summary>
               public static readonly AsyncHostSignal PrivateDialogEnabled = new HostFdtSignal("PrivateDialogEnabled", typeof(IDtm), null);

               /// <summary>
               /// IDtm.SetCommunication.
               /// </summary>
               public static readonly AsyncHostSignal SetCommunication = new HostFdtSignal("SetCommunication", typeof(IDtm), null);

               /// <summary>
               /// IDtm.InvokeFunctionRequest.
               /// </summary>
               public static readonly AsyncHostSignal InvokeFunctionRequest = new HostFdtSignal("InvokeFunctionRequest", typeof(IDtm), null);

               #endregion Public Members.
          }

          #endregion IDtm

          #region IDtm2

          /// <summary>
          /// IDtm2 signals.
          /// </summary>
          public abstract class IDtm2
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IDtm2()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IDtm2.Environment.
               /// </summary>
               public static readonly AsyncHostSignal Environment2 = new HostFdtSignal("Environment2", typeof(IDtm2), null);

               /// <summary>
               /// IDtm2.SetSystemGuiLabel.
               /// </summary>
               public static readonly AsyncHostSignal SetSystemGuiLabel = new HostFdtSignal("SetSystemGuiLabel", typeof(IDtm2), null);

               #endregion Public Members.
          }

          #endregion IDtm2

          #region IDtmActiveXControl

          /// <summary>
          /// IDtmActiveXControl signals.
          /// </summary>
          public abstract class IDtmActiveXControl
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IDtmActiveXControl()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IDtmActiveXControl.PrepareToRelease.
               /// </summary>
               public static readonly AsyncHostSignal PrepareToRelease = new HostFdtSignal("PrepareToRelease", typeof(IDtmActiveXControl), null);

               /// <summary>
               /// IDtmActiveXControl.Init.
               /// </summary>
               public static readonly AsyncHostSignal Init = new HostFdtSignal("Init", typeof(IDtmActiveXControl), null);

               #endregion Public Members.
          }

          #endregion IDtmActiveXControl

          #region IDtmAuditTrailEvents

          /// <summary>
          /// IDtmAuditTrailEvents signals.
          /// </summary>
          public abstract class IDtmAuditTrailEvents
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IDtmAuditTrailEvents()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IDtmAuditTrailEvents.OnStartTransaction.
               /// </summary>
               public static readonly AsyncHostSignal OnStartTransaction = new HostFdtSignal("OnStartTransaction", typeof(IDtmAuditTrailEvents), new System.Type[] { typeof(string) });

               /// <summary>
               /// IDtmAuditTrailEvents.OnEndTransaction.
               /// </summary>
               public static readonly AsyncHostSignal OnEndTransaction = new HostFdtSignal("OnEndTransaction", typeof(IDtmAuditTrailEvents), new System.Type[] { typeof(string) });

               /// <summary>
               /// IDtmAuditTrailEvents.OnAuditTrailEvent.
               /// </summary>
               public static readonly AsyncHostSignal OnAuditTrailEvent = new HostFdtSignal("OnAuditTrailEvent", typeof(IDtmAuditTrailEvents), new System.Type[] { typeof(string) });
               #endregion Public Members.
          }

          #endregion

          #region IFdtBulkData

          /// <summary>
          /// IFdtBulkData signals.
          /// </summary>
          public abstract class IFdtBulkData
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IFdtBulkData()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IFdtBulkData.GetInstanceRelatedPath.
               /// </summary>
               public static readonly AsyncHostSignal GetInstanceRelatedPath = new HostFdtSignal("GetInstanceRelatedPath", typeof(IFdtBulkData), new System.Type[] { typeof(string) });

               /// <summary>
               /// IFdtBulkData.GetProjectRelatedPath.
               /// </summary>
               public static readonly AsyncHostSignal GetProjectRelatedPath = new HostFdtSignal("GetProjectRelatedPath", typeof(IFdtBulkData), new System.Type[] { typeof(string) });

               #endregion Public Members.
          }

          #endregion IFdtBulkData

          #region IDtmDiagnosis

          /// <summary>
          /// IDtmDiagnosis signals.
          /// </summary>
          public abstract class IDtmDiagnosis
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IDtmDiagnosis()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IDtmDiagnosis.Verify.
               /// </summary>
               public static readonly AsyncHostSignal Verify = new HostFdtSignal("Verify", typeof(IDtmDiagnosis), new System.Type[] { typeof(string) });

               /// <summary>
               /// IDtmDiagnosis.Compare.
               /// </summary>
               public static readonly AsyncHostSignal Compare = new HostFdtSignal("Compare", typeof(IDtmDiagnosis), new System.Type[] { typeof(string) });

               /// <summary>
               /// IDtmDiagnosis.InitCompare.
               /// </summary>
               public static readonly AsyncHostSignal InitCompare = new HostFdtSignal("InitCompare", typeof(IDtmDiagnosis), new System.Type[] { typeof(string) });

               /// <summary>
               /// IDtmDiagnosis.ReleaseCompare.
               /// </summary>
               public static readonly AsyncHostSignal ReleaseCompare = new HostFdtSignal("ReleaseCompare", typeof(IDtmDiagnosis), new System.Type[] { typeof(string) });

               #endregion Public Members.
          }

          #endregion IDtmDiagnosis

          #region IDtmOnlineDiagnosis

          /// <summary>
          /// This class contains all the signals for interface IDtmOnlineDiagnosis.
          /// </summary>
          public abstract class IDtmOnlineDiagnosis
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IDtmOnlineDiagnosis()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IDtmOnlineDiagnosis.GetDeviceStatus.
               /// </summary>
               public static readonly AsyncHostSignal GetDeviceStatus = new HostFdtSignal("GetDeviceStatus", typeof(IDtmOnlineDiagnosis), new System.Type[] { typeof(string) });

               /// <summary>
               /// IDtmOnlineDiagnosis.Compare.
               /// </summary>
               public static readonly AsyncHostSignal Compare = new HostFdtSignal("Compare", typeof(IDtmOnlineDiagnosis), new System.Type[] { typeof(string) });
               #endregion Public Members.
          }

          #endregion IDtmOnlineDiagnosis

          #region IDtmInformation

          /// <summary>
          /// IDtmInformation signals.
          /// </summary>
          public abstract class IDtmInformation
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IDtmInformation()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IDtmInformation.GetInformation.
               /// </summary>
               public static readonly AsyncHostSignal GetInformation = new HostFdtSignal("GetInformation", typeof(IDtmInformation), null);

               #endregion Public Members.
          }

          #endregion IDtmInformation

          #region IDtmInformation2

          /// <summary>
          /// IDtmInformation2 signals.
          /// </summary>
          public abstract class IDtmInformation2
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IDtmInformation2()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IDtmInformation2.GetDeviceIdentificationInformation.
               /// </summary>
               public static readonly AsyncHostSignal GetDeviceIdentificationInformation = new HostFdtSignal("GetDeviceIdentificationInformation", typeof(IDtmInformation2), new System.Type[] { typeof(string), typeof(string) });

               #endregion Public Members.
          }

          #endregion IDtmInformation2

          #region IDtmOnlineParameter

          /// <summary>
          /// This class contains all the signals for interface IDtmOnlineParameter.
          /// </summary>
          public abstract class IDtmOnlineParameter
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IDtmOnlineParameter()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IDtmOnlineParameter.UploadRequest.
               /// </summary>
               public static readonly AsyncHostSignal UploadRequest = new HostFdtSignal("UploadRequest", typeof(IDtmParameter), new System.Type[] { typeof(string) });

               /// <summary>
               /// IDtmOnlineParameter.DownloadRequest.
               /// </summary>
               public static readonly AsyncHostSignal DownloadRequest = new HostFdtSignal("DownloadRequest", typeof(IDtmParameter), new System.Type[] { typeof(string) });

               /// <summary>
               /// IDtmOnlineParameter.CancelAction.
               /// </summary>
               public static readonly AsyncHostSignal CancelAction = new HostFdtSignal("CancelAction", typeof(IDtmParameter), new System.Type[] { typeof(string) });

               #endregion Public Members.
          }

          #endregion IDtmOnlineParameter

          #region IDtmParameter

          /// <summary>
          /// This class contains all the signals for interface IDtmParameter.
          /// </summary>
          public abstract class IDtmParameter
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IDtmParameter()
               {
               }

               #endregion Protected Members.

               #region Incoming

               /// <summary>
               /// Incoming signals for IDtmParameter.
               /// </summary>
               public abstract class Incoming
               {
                    #region Protected Members.

                    /// <summary>
                    /// Can't be created, since all the members are static.
                    /// </summary>
                    protected Incoming()
                    {
                    }

                    #endregion Protected Members.

                    #region Public Members.

                    /// <summary>
                    /// IDtmParameter.GetParameters.
                    /// </summary>
                    public static readonly AsyncHostSignal GetParameters = new HostFdtSignal("GetParameters", typeof(Incoming), null);

                    /// <summary>
                    /// IDtmParameter.SetParameters.
                    /// </summary>
                    public static readonly AsyncHostSignal SetParameters = new HostFdtSignal("SetParameters", typeof(Incoming), null);

                    #endregion Public Members.
               }

               #endregion Incoming

               #region Outgoing

               /// <summary>
               /// Outgoing signals for IDtmParameter.
               /// </summary>
               public abstract class Outgoing
               {
                    #region Protected Members.

                    /// <summary>
                    /// Can't be created, since all the members are static.
                    /// </summary>
                    protected Outgoing()
                    {
                    }

                    #endregion Protected Members.

                    #region Public Members.

                    /// <summary>
                    /// IDtmParameter.GetParameters.
                    /// </summary>
                    public static readonly AsyncHostSignal GetParameters = new HostFdtSignal("GetParameters", typeof(Outgoing), null);

                    /// <summary>
                    /// IDtmParameter.SetParameters.
                    /// </summary>
                    public static readonly AsyncHostSignal SetParameters = new HostFdtSignal("SetParameters", typeof(Outgoing), null);

                    #endregion Public Members.
               }

               #endregion Outgoing
          }

          #endregion IDtmParameter

          #region IDtmDocumentation

          /// <summary>
          /// IDtmDocumentation signals.
          /// </summary>
          public abstract class IDtmDocumentation
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IDtmDocumentation()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IDtmDocumentation.GetDocumentation.
               /// </summary>
               public static readonly AsyncHostSignal GetDocumentation = new HostFdtSignal("GetDocumentation", typeof(IDtmDocumentation), null);

               #endregion Public Members.
          }

          #endregion IDtmDocumentation

          #region IDtmActiveXInformation

          /// <summary>
          /// IDtmActiveXInformation signals.
          /// </summary>
          public abstract class IDtmActiveXInformation
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IDtmActiveXInformation()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IDtmActiveXInformation.GetActiveXProgId.
               /// </summary>
               public static readonly AsyncHostSignal GetActiveXProgId = new HostFdtSignal("GetActiveXProgId", typeof(IDtmActiveXInformation), null);

               /// <summary>
               /// IDtmActiveXInformation.GetActiveXGuid.
               /// </summary>
               public static readonly AsyncHostSignal GetActiveXGuid = new HostFdtSignal("GetActiveXGuid", typeof(IDtmActiveXInformation), null);

               #endregion Public Members.
          }

          #endregion IDtmActiveXInformation

          #region IFdtContainer

          /// <summary>
          /// This class contains all the signals for interface IFdtContainer.
          /// </summary>
          public abstract class IFdtContainer
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IFdtContainer()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IFdtContainer.SaveRequest.
               /// </summary>
               public static readonly AsyncHostSignal SaveRequest = new HostFdtSignal("SaveRequest", typeof(IFdtContainer), new System.Type[] { typeof(string) });

               /// <summary>
               /// IFdtContainer.InternalSaveRequest.
               /// </summary>
               public static readonly AsyncHostSignal InternalSaveRequest = new HostFdtSignal("InternalSaveRequest", typeof(IFdtContainer), null);

               /// <summary>
               /// IFdtContainer.CheckPersistencyStateSaveRequest.
               /// </summary>
               public static readonly AsyncHostSignal CheckPersistencyStateSaveRequest = new HostFdtSignal("CheckPersistencyStateSaveRequest", typeof(IFdtContainer), null);

               /// <summary>
               /// IFdtContainer.LockDataSet.
               /// </summary>
               public static readonly AsyncHostSignal LockDataSet = new HostFdtSignal("LockDataSet", typeof(IFdtContainer), new System.Type[] { typeof(string) });

               /// <summary>
               /// IFdtContainer.UnlockDataSet.
               /// </summary>
               public static readonly AsyncHostSignal UnlockDataSet = new HostFdtSignal("UnlockDataSet", typeof(IFdtContainer), new System.Type[] { typeof(string) });

               /// <summary>
               /// IFdtContainer.GetXmlSchemaPath.
               /// </summary>
               public static readonly AsyncHostSignal GetXmlSchemaPath = new HostFdtSignal("GetXmlSchemaPath", typeof(IFdtContainer), null);

               #endregion Public Members.
          }

          #endregion IFdtContainer

          #region IDtmEvents

          /// <summary>
          /// This class contains all the signals for interface IDtmEvens.
          /// </summary>
          public abstract class IDtmEvents
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IDtmEvents()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IDtmEvents.OnApplicationClosed.
               /// </summary>
               public static readonly AsyncHostSignal OnApplicationClosed = new HostFdtSignal("OnApplicationClosed", typeof(IDtmEvents), new System.Type[] { typeof(string) });

               /// <summary>
               /// IDtmEvents.OnParameterChanged.
               /// </summary>
               public static readonly AsyncHostSignal OnParameterChanged = new HostFdtSignal("OnParameterChanged", typeof(IDtmEvents), new System.Type[] { typeof(string), typeof(string) });

               /// <summary>
               /// IDtmEvents.OnScanResponse.
               /// </summary>
               public static readonly AsyncHostSignal OnScanResponse = new HostFdtSignal("OnScanResponse", typeof(IDtmEvents), new System.Type[] { typeof(string), typeof(string) });

               /// <summary>
               /// IDtmEvents.OnOnlineStateChanged.
               /// </summary>
               public static readonly AsyncHostSignal OnOnlineStateChanged = new HostFdtSignal("OnOnlineStateChanged", typeof(IDtmEvents), new System.Type[] { typeof(string), typeof(bool) });

               /// <summary>
               /// IDtmEvents.OnChannelFunctionChanged.
               /// </summary>
               public static readonly AsyncHostSignal OnChannelFunctionChanged = new HostFdtSignal("OnChannelFunctionChanged", typeof(IDtmEvents), new System.Type[] { typeof(string), typeof(string) });

               /// <summary>
               /// IDtmEvents.OnFunctionChanged.
               /// </summary>
               public static readonly AsyncHostSignal OnFunctionChanged = new HostFdtSignal("OnFunctionChanged", typeof(IDtmEvents), new System.Type[] { typeof(string) });

               /// <summary>
               /// IDtmEvents.OnPrint.
               /// </summary>
               public static readonly AsyncHostSignal OnPrint = new HostFdtSignal("OnPrint", typeof(IDtmEvents), new System.Type[] { typeof(string), typeof(string) });

               /// <summary>
               /// IDtmEvents.OnProgress.
               /// </summary>
               public static readonly AsyncHostSignal OnProgress = new HostFdtSignal("OnProgress", typeof(IDtmEvents), new System.Type[] { typeof(string), typeof(string), typeof(short), typeof(bool) });

               /// <summary>
               /// IDtmEvents.OnNavigation.
               /// </summary>
               public static readonly AsyncHostSignal OnNavigation = new HostFdtSignal("OnNavigation", typeof(IDtmEvents), new System.Type[] { typeof(string) });

               /// <summary>
               /// IDtmEvents.OnErrorMessage.
               /// </summary>
               public static readonly AsyncHostSignal OnErrorMessage = new HostFdtSignal("OnErrorMessage", typeof(IDtmEvents), new System.Type[] { typeof(string), typeof(string) });

               /// <summary>
               /// IDtmEvents.OnInvokedFunctionFinished.
               /// </summary>
               public static readonly AsyncHostSignal OnInvokedFunctionFinished = new HostFdtSignal("OnInvokedFunctionFinished", typeof(IDtmEvents), new System.Type[] { typeof(string), typeof(bool) });

               /// <summary>
               /// IDtmEvents.OnPreparedToRelease.
               /// </summary>
               public static readonly AsyncHostSignal OnPreparedToRelease = new HostFdtSignal("OnPreparedToRelease", typeof(IDtmEvents), new System.Type[] { typeof(string) });

               /// <summary>
               /// IDtmEvents.OnUploadFinished.
               /// </summary>
               public static readonly AsyncHostSignal OnUploadFinished = new HostFdtSignal("OnUploadFinished", typeof(IDtmEvents), new System.Type[] { typeof(string), typeof(bool) });

               /// <summary>
               /// IDtmEvents.OnPreparedToReleaseCommunication.
               /// </summary>
               public static readonly AsyncHostSignal OnPreparedToReleaseCommunication = new HostFdtSignal("OnPreparedToReleaseCommunication", typeof(IDtmEvents), new System.Type[] { typeof(string) });

               /// <summary>
               /// IDtmEvents.OnDownloadFinished.
               /// </summary>
               public static readonly AsyncHostSignal OnDownloadFinished = new HostFdtSignal("OnDownloadFinished", typeof(IDtmEvents), new System.Type[] { typeof(string), typeof(bool) });

               #endregion Public Members.
          }

          #endregion IDtmEvents

          #region IFdtCommunicationEvents

          /// <summary>
          /// This class contains all the signals for interface IFdtCommunicationEvents.
          /// </summary>
          public abstract class IFdtCommunicationEvents
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IFdtCommunicationEvents()
               {
               }

               #endregion Protected Members.

               #region Incoming

               /// <summary>
               /// This class contains all the signals for incoming interface  IFdtCommunicationEvents.
               /// </summary>
               public abstract class Incoming
               {
                    #region Protected Members.

                    /// <summary>
                    /// Can't be created, since all the members are static.
                    /// </summary>
                    protected Incoming()
                    {
                    }

                    #endregion Protected Members.

                    #region Public Members.

                    /// <summary>
                    /// IFdtCommunicationEvents.Incoming.OnAbort.
                    /// </summary>
                    public static readonly AsyncHostSignal OnAbort = new HostFdtSignal("OnAbort", typeof(Incoming), null);

                    /// <summary>
                    /// IFdtCommunicationEvents.Incoming.OnDisconnectResponse.
                    /// </summary>
                    public static readonly AsyncHostSignal OnDisconnectResponse = new HostFdtSignal("OnDisconnectResponse", typeof(Incoming), null);

                    /// <summary>
                    /// IFdtCommunicationEvents.Incoming.OnConnectResponse.
                    /// </summary>
                    public static readonly AsyncHostSignal OnConnectResponse = new HostFdtSignal("OnConnectResponse", typeof(Incoming), null);

                    /// <summary>
                    /// IFdtCommunicationEvents.Incoming.OnTransactionResponse.
                    /// </summary>
                    public static readonly AsyncHostSignal OnTransactionResponse = new HostFdtSignal("OnTransactionResponse", typeof(Incoming), null);

                    #endregion Public Members.
               }

               #endregion Incoming

               #region Outgoing

               /// <summary>
               /// This class contains all the signals for outgoing interface  IFdtCommunicationEvents.
               /// </summary>
               public abstract class Outgoing
               {
                    #region Protected Members.

                    /// <summary>
                    /// Can't be created, since all the members are static.
                    /// </summary>
                    protected Outgoing()
                    {
                    }

                    #endregion Protected Members.

                    #region Public Members.

                    /// <summary>
                    /// IFdtCommunicationEvents.Outgoing.OnAbort.
                    /// </summary>
                    public static readonly AsyncHostSignal OnAbort = new HostFdtSignal("OnAbort", typeof(Outgoing), null);

                    /// <summary>
                    /// IFdtCommunicationEvents.Outgoing.OnDisconnectResponse.
                    /// </summary>
                    public static readonly AsyncHostSignal OnDisconnectResponse = new HostFdtSignal("OnDisconnectResponse", typeof(Outgoing), null);

                    /// <summary>
                    /// IFdtCommunicationEvents.Outgoing.OnConnectResponse.
                    /// </summary>
                    public static readonly AsyncHostSignal OnConnectResponse = new HostFdtSignal("OnConnectResponse", typeof(Outgoing), null);

                    /// <summary>
                    /// IFdtCommunicationEvents.Outgoing.OnTransactionResponse.
                    /// </summary>
                    public static readonly AsyncHostSignal OnTransactionResponse = new HostFdtSignal("OnTransactionResponse", typeof(Outgoing), null);

                    #endregion Public Members.
               }

               #endregion Outgoing
          }

          #endregion IFdtCommunicationEvents

          #region IDtmChannel

          /// <summary>
          /// This class contains all the signals for interface IDtmChannel.
          /// </summary>
          public abstract class IDtmChannel
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IDtmChannel()
               {
               }

               #endregion Protected Members.

               #region Incoming

               /// <summary>
               /// This class contains all the signals for incoming interface IDtmChannel.
               /// </summary>
               public abstract class Incoming
               {
                    #region Protected Members.

                    /// <summary>
                    /// Can't be created, since all the members are static.
                    /// </summary>
                    protected Incoming()
                    {
                    }

                    #endregion Protected Members.

                    #region Public Members.

                    /// <summary>
                    /// IDtmChannel.Incoming.GetChannels.
                    /// </summary>
                    public static readonly AsyncHostSignal GetChannels = new HostFdtSignal("GetChannels", typeof(Incoming), null);

                    #endregion Public Members.
               }

               #endregion Incoming

               #region Outgoing

               /// <summary>
               /// This class contains all the signals for outgoing interface IDtmChannel.
               /// </summary>
               public abstract class Outgoing
               {
                    #region Protected Members.

                    /// <summary>
                    /// Can't be created, since all the members are static.
                    /// </summary>
                    protected Outgoing()
                    {
                    }

                    #endregion Protected Members.

                    #region Public Members.

                    /// <summary>
                    /// IDtmChannel.Outgoing.GetChannels.
                    /// </summary>
                    public static readonly AsyncHostSignal GetChannels = new HostFdtSignal("GetChannels", typeof(Outgoing), null);

                    #endregion Public Members.
               }

               #endregion Outgoing
          }

          #endregion IDtmChannel

          #region IFdtChannel

          /// <summary>
          /// This class contains all the signals for interface IFdtChannel.
          /// </summary>
          public abstract class IFdtChannel
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IFdtChannel()
               {
               }

               #endregion Protected Members.

               #region Incoming

               /// <summary>
               /// This class contains all the signals for incoming interface IFdtChannel.
               /// </summary>
               public abstract class Incoming
               {
                    #region Protected Members.

                    /// <summary>
                    /// Can't be created, since all the members are static.
                    /// </summary>
                    protected Incoming()
                    {
                    }

                    #endregion Protected Members.

                    #region Public Members.

                    /// <summary>
                    /// IFdtChannel.Incoming.GetChannelParameters.
                    /// </summary>
                    public static readonly AsyncHostSignal GetChannelParameters = new HostFdtSignal("GetChannelParameters", typeof(Incoming), null);

                    /// <summary>
                    /// IFdtChannel.Incoming.SetChannelParameters.
                    /// </summary>
                    public static readonly AsyncHostSignal SetChannelParameters = new HostFdtSignal("SetChannelParameters", typeof(Incoming), null);

                    #endregion Public Members.
               }

               #endregion Incoming

               #region Outgoing

               /// <summary>
               /// This class contains all the signals for outgoing interface IFdtChannel.
               /// </summary>
               public abstract class Outgoing
               {
                    #region Protected Members.

                    /// <summary>
                    /// Can't be created, since all the members are static.
                    /// </summary>
                    protected Outgoing()
                    {
                    }

                    #endregion Protected Members.

                    #region Public Members.

                    /// <summary>
                    /// IFdtChannel.Outgoing.GetChannelParameters.
                    /// </summary>
                    public static readonly AsyncHostSignal GetChannelParameters = new HostFdtSignal("GetChannelParameters", typeof(Outgoing), null);

                    /// <summary>
                    /// IFdtChannel.Outgoing.SetChannelParameters.
                    /// </summary>
                    public static readonly AsyncHostSignal SetChannelParameters = new HostFdtSignal("SetChannelParameters", typeof(Outgoing), null);

                    #endregion Public Members.
               }

               #endregion Outgoing
          }

          #endregion IFdtChannel

          #region IFdtChannelScan

          /// <summary>
          /// This class contains all the signals for interface IFdtChannelScan.
          /// </summary>
          public abstract class IFdtChannelScan
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IFdtChannelScan()
               {
               }

               #endregion Protected Members.

               #region Incoming

               /// <summary>
               /// This class contains all the signals for incoming interface IFdtChannelScan.
               /// </summary>
               public abstract class Incoming
               {
                    #region Protected Members.

                    /// <summary>
                    /// Can't be created, since all the members are static.
                    /// </summary>
                    protected Incoming()
                    {
                    }

                    #endregion Protected Members.

                    #region Public Members.

                    /// <summary>
                    /// IFdtChannelScan.Incoming.ScanRequest
                    /// </summary>
                    public static readonly AsyncHostSignal ScanRequest = new HostFdtSignal("ScanRequest", typeof(Incoming), null);

                    /// <summary>
                    /// IFdtChannelScan.Incoming.CancelAction
                    /// </summary>
                    public static readonly AsyncHostSignal CancelAction = new HostFdtSignal("CancelAction", typeof(Incoming), null);

                    #endregion Public Members.
               }

               #endregion Incoming

               #region Outgoing

               /// <summary>
               /// This class contains all the signals for outgoing interface IFdtChannelScan.
               /// </summary>
               public abstract class Outgoing
               {
                    #region Protected Members.

                    /// <summary>
                    /// Can't be created, since all the members are static.
                    /// </summary>
                    protected Outgoing()
                    {
                    }

                    #endregion Protected Members.

                    #region Public Members.

                    /// <summary>
                    /// IFdtChannelScan.Outgoing.GetChannelParameters.
                    /// </summary>
                    public static readonly AsyncHostSignal GetChannelParameters = new HostFdtSignal("GetChannelParameters", typeof(Outgoing), null);

                    /// <summary>
                    /// IFdtChannelScan.Outgoing.SetChannelParameters.
                    /// </summary>
                    public static readonly AsyncHostSignal SetChannelParameters = new HostFdtSignal("SetChannelParameters", typeof(Outgoing), null);

                    #endregion Public Members.
               }

               #endregion Outgoing
          }

          #endregion IFdtChannelScan

          #region IFdtChannelSubTopology

          /// <summary>
          /// This class contains all the signals for interface IFdtChannelSubTopology.
          /// </summary>
          public abstract class IFdtChannelSubTopology
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IFdtChannelSubTopology()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IFdtChannelSubTopology.OnRemoveChild.
               /// </summary>
               public static readonly AsyncHostSignal OnRemoveChild = new HostFdtSignal("OnRemoveChild", typeof(IFdtChannelSubTopology), null);

               /// <summary>
               /// IFdtChannelSubTopology.ScanRequest.
               /// </summary>
               public static readonly AsyncHostSignal ScanRequest = new HostFdtSignal("ScanRequest", typeof(IFdtChannelSubTopology), null);

               /// <summary>
               /// IFdtChannelSubTopology.OnAddChild.
               /// </summary>
               public static readonly AsyncHostSignal OnAddChild = new HostFdtSignal("OnAddChild", typeof(IFdtChannelSubTopology), null);

               /// <summary>
               /// IFdtChannelSubTopology.ValidateAddChild.
               /// </summary>
               public static readonly AsyncHostSignal ValidateAddChild = new HostFdtSignal("ValidateAddChild", typeof(IFdtChannelSubTopology), null);

               /// <summary>
               /// IFdtChannelSubTopology.ValidateRemoveChild.
               /// </summary>
               public static readonly AsyncHostSignal ValidateRemoveChild = new HostFdtSignal("ValidateRemoveChild", typeof(IFdtChannelSubTopology), null);

               #endregion Public Members.
          }

          #endregion IFdtChannelSubTopology

          #region IFdtCommunication

          /// <summary>
          /// This class contains all the signals for interface IFdtCommunication.
          /// </summary>
          public abstract class IFdtCommunication
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IFdtCommunication()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IFdtCommunication.SequenceStart.
               /// </summary>
               public static readonly AsyncHostSignal SequenceStart = new HostFdtSignal("SequenceStart", typeof(IFdtCommunication), new System.Type[] { typeof(string) });

               /// <summary>
               /// IFdtCommunication.SequenceBegin.
               /// </summary>
               public static readonly AsyncHostSignal SequenceBegin = new HostFdtSignal("SequenceBegin", typeof(IFdtCommunication), new System.Type[] { typeof(string) });

               /// <summary>
               /// IFdtCommunication.SequenceEnd.
               /// </summary>
               public static readonly AsyncHostSignal SequenceEnd = new HostFdtSignal("SequenceEnd", typeof(IFdtCommunication), new System.Type[] { typeof(string) });

               #endregion Public Members.

               #region Incoming

               /// <summary>
               /// This class contains all the signals for incoming interface IFdtCommunication.
               /// </summary>
               public abstract class Incoming
               {
                    #region Protected Members.

                    /// <summary>
                    /// Can't be created, since all the members are static.
                    /// </summary>
                    protected Incoming()
                    {
                    }

                    #endregion Protected Members.

                    #region Public Members.

                    /// <summary>
                    /// IFdtCommunication.ConnectRequest.
                    /// </summary>
                    public static readonly AsyncHostSignal ConnectRequest = new HostFdtSignal("ConnectRequest", typeof(Incoming), null);

                    /// <summary>
                    /// IFdtCommunication.DisconnectRequest.
                    /// </summary>
                    public static readonly AsyncHostSignal DisconnectRequest = new HostFdtSignal("DisconnectRequest", typeof(Incoming), null);

                    /// <summary>
                    /// IFdtCommunication.Abort.
                    /// </summary>
                    public static readonly AsyncHostSignal Abort = new HostFdtSignal("Abort", typeof(Incoming), null);

                    /// <summary>
                    /// IFdtCommunication.TransactionRequest.
                    /// </summary>
                    public static readonly AsyncHostSignal TransactionRequest = new HostFdtSignal("TransactionRequest", typeof(Incoming), null);

                    /// <summary>
                    /// IFdtCommunication.GetSupportedProtocols.
                    /// </summary>
                    public static readonly AsyncHostSignal GetSupportedProtocols = new HostFdtSignal("GetSupportedProtocols", typeof(Incoming), null);

                    #endregion Public Members.
               }

               #endregion Incoming

               #region Outgoing

               /// <summary>
               /// This class contains all the signals for outgoing interface IFdtCommunication.
               /// </summary>
               public abstract class Outgoing
               {
                    #region Protected Members.

                    /// <summary>
                    /// Can't be created, since all the members are static.
                    /// </summary>
                    protected Outgoing()
                    {
                    }

                    #endregion Protected Members.

                    #region Public Members.

                    /// <summary>
                    /// IFdtCommunication.ConnectRequest.
                    /// </summary>
                    public static readonly AsyncHostSignal ConnectRequest = new HostFdtSignal("ConnectRequest", typeof(Outgoing), null);

                    /// <summary>
                    /// IFdtCommunication.DisconnectRequest.
                    /// </summary>
                    public static readonly AsyncHostSignal DisconnectRequest = new HostFdtSignal("DisconnectRequest", typeof(Outgoing), null);

                    /// <summary>
                    /// IFdtCommunication.Abort.
                    /// </summary>
                    public static readonly AsyncHostSignal Abort = new HostFdtSignal("Abort", typeof(Outgoing), null);

                    /// <summary>
                    /// IFdtCommunication.TransactionRequest.
                    /// </summary>
                    public static readonly AsyncHostSignal TransactionRequest = new HostFdtSignal("TransactionRequest", typeof(Outgoing), null);

                    /// <summary>
                    /// IFdtCommunication.GetSupportedProtocols.
                    /// </summary>
                    public static readonly AsyncHostSignal GetSupportedProtocols = new HostFdtSignal("GetSupportedProtocols", typeof(Outgoing), null);

                    #endregion Public Members.
               }

               #endregion Outgoing
          }

          #endregion IFdtCommunication

          #region IFdtChannelActiveXInformation

          /// <summary>
          /// This class contains all the signals for interface IFdtChannelActiveXInformation.
          /// </summary>
          public abstract class IFdtChannelActiveXInformation
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IFdtChannelActiveXInformation()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IFdtChannelActiveXInformation.GetChannelFunctions.
               /// </summary>
               public static readonly AsyncHostSignal GetChannelFunctions = new HostFdtSignal("GetChannelFunctions", typeof(IFdtChannelActiveXInformation), null);

               #endregion Public Members.
          }

          #endregion IFdtChannelActiveXInformation

          #region IFdtDialog

          /// <summary>
          /// This class contains all the signals for interface IFdtDialog.
          /// </summary>
          public abstract class IFdtDialog
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IFdtDialog()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IFdtDialog.UserDialog
               /// </summary>
               public static readonly AsyncHostSignal UserDialog = new HostFdtSignal("UserDialog", typeof(IFdtDialog), new System.Type[] { typeof(string), typeof(string) });

               #endregion Public Members.
          }

          #endregion IFdtDialog

          #region IFdtTopology

          /// <summary>
          /// This class contains all the signals for interface IFdtTopology.
          /// </summary>
          public abstract class IFdtTopology
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IFdtTopology()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IFdtTopology.DeleteChild.
               /// </summary>
               public static readonly AsyncHostSignal DeleteChild = new HostFdtSignal("DeleteChild", typeof(IFdtTopology), new System.Type[] { typeof(string), typeof(string) });

               /// <summary>
               /// IFdtTopology.MoveChild.
               /// </summary>
               public static readonly AsyncHostSignal MoveChild = new HostFdtSignal("MoveChild", typeof(IFdtTopology), new System.Type[] { typeof(string), typeof(string), typeof(string) });

               /// <summary>
               /// IFdtTopology.CreateChild.
               /// </summary>
               public static readonly AsyncHostSignal CreateChild = new HostFdtSignal("CreateChild", typeof(IFdtTopology), new System.Type[] { typeof(string), typeof(string), typeof(string) });

               /// <summary>
               /// IFdtTopology.GetParentNodes.
               /// </summary>
               public static readonly AsyncHostSignal GetParentNodes = new HostFdtSignal("GetParentNodes", typeof(IFdtTopology), new System.Type[] { typeof(string) });

               /// <summary>
               /// IFdtTopology.GetDtmForSystemTag.
               /// </summary>
               public static readonly AsyncHostSignal GetDtmForSystemTag = new HostFdtSignal("GetDtmForSystemTag", typeof(IFdtTopology), new System.Type[] { typeof(string) });

               /// <summary>
               /// IFdtTopology.GetChildNodes.
               /// </summary>
               public static readonly AsyncHostSignal GetChildNodes = new HostFdtSignal("GetChildNodes", typeof(IFdtTopology), new System.Type[] { typeof(string), typeof(string), typeof(string) });

               /// <summary>
               /// IFdtTopology.GetDtmInfoList.
               /// </summary>
               public static readonly AsyncHostSignal GetDtmInfoList = new HostFdtSignal("GetDtmInfoList", typeof(IFdtTopology), null);

               /// <summary>
               /// IFdtTopology.ReleaseDtmForSystemTag.
               /// </summary>
               public static readonly AsyncHostSignal ReleaseDtmForSystemTag = new HostFdtSignal("ReleaseDtmForSystemTag", typeof(IFdtTopology), new System.Type[] { typeof(string) });

               #endregion Public Members.
          }

          #endregion IFdtTopology

          #region IFdtEvents

          /// <summary>
          /// This class contains all the signals for interface IFdtEvens.
          /// </summary>
          public abstract class IFdtEvents
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IFdtEvents()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IFdtEvents.OnLockDataSet.
               /// </summary>
               public static readonly AsyncHostSignal OnLockDataSet = new HostFdtSignal("OnLockDataSet", typeof(IFdtEvents), null);

               /// <summary>
               /// IFdtEvents.OnChildParameterChanged.
               /// </summary>
               public static readonly AsyncHostSignal OnChildParameterChanged = new HostFdtSignal("OnChildParameterChanged", typeof(IFdtEvents), null);

               /// <summary>
               /// IFdtEvents.OnUnlockDataSet.
               /// </summary>
               public static readonly AsyncHostSignal OnUnlockDataSet = new HostFdtSignal("OnUnlockDataSet", typeof(IFdtEvents), null);

               /// <summary>
               /// IFdtEvents.OnParameterChanged.
               /// </summary>
               public static readonly AsyncHostSignal OnParameterChanged = new HostFdtSignal("OnParameterChanged", typeof(IFdtEvents), null);

               #endregion Public Members.
          }

          #endregion IFdtEvents

          #region IFdtActiveX

          /// <summary>
          /// This class contains all the signals for interface IFdtActiveX.
          /// </summary>
          public abstract class IFdtActiveX
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IFdtActiveX()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IFdtActiveX.OpenActiveXControlRequest.
               /// </summary>
               public static readonly AsyncHostSignal OpenActiveXControlRequest = new HostFdtSignal("OpenActiveXControlRequest", typeof(IFdtActiveX), new System.Type[] { typeof(string), typeof(string) });

               /// <summary>
               /// IFdtActiveX.CloseActiveXControlRequest.
               /// </summary>
               public static readonly AsyncHostSignal CloseActiveXControlRequest = new HostFdtSignal("CloseActiveXControlRequest", typeof(IFdtActiveX), new System.Type[] { typeof(string) });

               #endregion Public Members.
          }

          #endregion IFdtActiveX

          #region IDtmApplication

          /// <summary>
          /// IDtmApplication signals.
          /// </summary>
          public abstract class IDtmApplication
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IDtmApplication()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IDtmApplication.StartApplication.
               /// </summary>
               public static readonly AsyncHostSignal StartApplication = new HostFdtSignal("StartApplication", typeof(IDtmApplication), null);

               /// <summary>
               /// IDtmApplication.ExitApplication.
               /// </summary>
               public static readonly AsyncHostSignal ExitApplication = new HostFdtSignal("ExitApplication", typeof(IDtmApplication), null);
               #endregion Public Members.
          }

          #endregion IDtmApplication

          #region IPersistXXX

          /// <summary>
          /// IPersistXXX Interface signals.
          /// </summary>
          public abstract class IPersistXXX
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IPersistXXX()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IPersistXXX.InitNew.
               /// </summary>
               public static readonly AsyncHostSignal InitNew = new HostFdtSignal("InitNew", typeof(IPersistXXX), null);

               /// <summary>
               /// IPersistXXX.Load.
               /// </summary>
               public static readonly AsyncHostSignal Load = new HostFdtSignal("Load", typeof(IPersistXXX), null);

               /// <summary>
               /// IPersistXXX.Save.
               /// </summary>
               public static readonly AsyncHostSignal Save = new HostFdtSignal("Save", typeof(IPersistXXX), null);

               /// <summary>
               /// IPersistXXX.GetSizeMax.
               /// </summary>
               public static readonly AsyncHostSignal GetSizeMax = new HostFdtSignal("GetSizeMax", typeof(IPersistXXX), null);

               #endregion Public Members.
          }

          #endregion IPersistXXX

          #region IDtmImportExport Members

          /// <summary>
          /// IDtmImportExport signals.
          /// </summary>
          public abstract class IDtmImportExport
          {
               #region Protected Members.

               /// <summary>
               /// Can't be created, since all the members are static.
               /// </summary>
               protected IDtmImportExport()
               {
               }

               #endregion Protected Members.

               #region Public Members.

               /// <summary>
               /// IDtmImportExport.Import.
               /// </summary>
               public static readonly AsyncHostSignal Import = new HostFdtSignal("Import", typeof(IDtmImportExport), null);

               /// <summary>
               /// IDtmImportExport.Export.
               /// </summary>
               public static readonly AsyncHostSignal Export = new HostFdtSignal("Export", typeof(IDtmImportExport), null);

               #endregion Public Members.
          }

          #endregion IDtmImportExport Members
     }

     #endregion FDTSignals
}
