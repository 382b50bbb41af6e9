/*
 * Keeps at most one HostImplementation alive for the adapter's server lifetime.
 * InitializeDASServer creates the host on the first call and starts its business object. Later
 * calls return true without restarting anything. TerminateDASServer stops the host and drops the
 * reference, so the next initialization builds a fresh one. GetApplicationInformation supplies a
 * fixed table that maps configuration keys to process names.
 */
using System.Collections;

using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces;
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.ExecutionEngineComponents;
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.OutgoingScheduler;
using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;
using ZenbeFen.Infrastructure.LightInject;


namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Adaptions
{
   internal sealed class ApplicationLifetimeManager
   {
      /// <summary>
      /// The container is handed to every HostImplementation created here. No host exists until
      /// InitializeDASServer runs.
      /// </summary>
      public ApplicationLifetimeManager(IServiceContainer ioC)
      {
         _IoC = ioC;
         _HostImplementation = null;
      }

      public bool InitializeDASServer(FrameApplicationReference frameApplication, FDT12HostConnector hostConnector, ExecutionEngine engine, Hashtable fdtHostConfigurationInformation, DtmReference dtmReference)
      {
         bool return_value;

         // already initialized
         if (_HostImplementation != null)        
         {
            return_value = true;            
         }
         else
         {
            // The engine passed on this call is bound to the new host. On repeated calls the
            // existing host is kept, so the engine argument has no effect.
            _HostImplementation = new HostImplementation(engine, _IoC);

            // Whatever StartBusinessObject reports becomes the result of the first initialization.
            return_value = _HostImplementation.StartBusinessObject(hostConnector, dtmReference);
         }

         return return_value;
      }      

      public bool TerminateDASServer()
      {
         bool return_value;
        
         // Returns false when nothing was initialized, so callers can tell a stop that did nothing
         // from a real one.
         if (_HostImplementation == null)
         { 
            return_value = false;
         }
         else
         {
            return_value = _HostImplementation.StopBusinessObject();
         }

         // Cleared even when stopping reported false, so a later InitializeDASServer always
         // creates a new host instead of taking the early-return path.
         _HostImplementation = null;

         return return_value;
      }      

      public Hashtable GetApplicationInformation()
      {
         // Each value is a semicolon-separated list of process names for its key. A new Hashtable
         // is built on every call, so callers may change it without affecting later calls.
         return new Hashtable() { 
                    {"FrameApplications.Process.Composer", "Composer;ComposerMelody"},
                    {"FrameApplications.Process.fdtContainer", "fdtCONTAINER;DDP.EngineeringDesktop;Fdt1Surrogate"},
                    {"FrameApplications.Process.ABB_CBF", "CBF"},
                    {"FrameApplications.Process.ABB_800xA", "DeviceManagementServer"},
                    {"FrameApplications.Process.Invensys_Archestra", "aaIDE"},
                    {"FrameApplications.Process.Pactware", "PACTware"},
                    {"FrameApplications.Process.dtmInspector", "dtmINSPECTOR;ExtDtm"},
					{"FrameApplications.Process.Honeywell_FDM", "HCMClient"},
					{"FrameApplications.Process.FieldMate", "FMFdtContainer"},
               {"FrameApplications.Process.FieldCare", "FMPFrame"},
               {"FrameApplications.Process.CPSFrame", "CPS.DeviceDataService.Components.Frame"}
                };
      }

      #region FIELDS

      private IServiceContainer _IoC;
      /// <summary>
      /// Null means not initialized. It is the only state InitializeDASServer and
      /// TerminateDASServer check.
      /// </summary>
      private HostImplementation _HostImplementation;      

      #endregion
   }
}
