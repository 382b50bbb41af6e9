/*
 * Defines the adapter's lifecycle as a state machine over DtmState and DtmSignal; it is built once
 * in the constructor and started in DtmState.Up. Configure lists, for each state, which signals
 * are accepted. Allow pairs a signal with the state it moves to, while AllowParallel names a
 * signal with no target state. The main path runs from Up through NewCreated or ExistingCreated to
 * Running, Configured and CommunicationSet, with Zombie and Destroyed at the end of a session. The
 * logger comes from the injected adapter environment, so that environment must be resolvable
 * before this machine is built.
 */
using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;
using ZenbeFen.Infrastructure.LightInject;
using static ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging.Log;
using ZenbeFen.FdiDtm.Core;

namespace ZenbeFen.DtmAdapter.StateMaschine
{
    /// <summary>
    /// The constructor's only parameter carries the Inject attribute, so instances are expected to
    /// be created through the container rather than directly.
    /// </summary>
    internal sealed class DtmStateMachine : StateMachine<DtmState, DtmSignal>
    {

        public DtmStateMachine([Inject] IDtmAdapterEnvironment  dtmAdapterEnvironment)
        {
            // The handler is assigned before Configure and Start, so any state change raised while
            // starting already reaches it.
            CurrentStateChanged = OnStateChanged;
            // Only the environment's logger is kept; the environment itself is not stored, so
            // nothing else here depends on it after construction.
            Logger = dtmAdapterEnvironment.Logger;

            // The transition table is built before Start(DtmState.Up), so Up already has its
            // CreatePersistency, LoadPersistency and Release entries when the machine begins.
            Configure();
            //start with up
            Start(DtmState.Up);
        }

        /// <summary>
        /// Receives each new state, but the body is empty, so a state change triggers nothing in
        /// this class.
        /// </summary>
        private void OnStateChanged(DtmState state)
        {
        }

        /// <summary>
        /// Example of the new-configuration path: Up with CreatePersistency goes to NewCreated,
        /// then SetEnvironment to NewEnabled, Initialize to Running, Configure to Configured and
        /// SetCommunication to CommunicationSet, and ReleaseCommunication returns to Configured.
        /// Loading stored data takes Up with LoadPersistency to ExistingCreated, and SetEnvironment
        /// then goes straight to Running without Initialize. PrepareToRelease leads to Zombie only
        /// from NewEnabled, Configured and Destroyed. Zombie can restart through either persistency
        /// signal.
        /// </summary>
        private void Configure()
        {
            // The name is assigned before any state is configured. In the table below,
            // SetLanguage, SavePersistency, GetFunctions and InvokeFunctionRequest appear as
            // AllowParallel in several states. Online, GoingOnline and GoingOffline share an
            // identical list of such signals and have no Allow entry.
            Name = "Fdt1StateMachine";

            //UP
            Configure(DtmState.Up).Allow(DtmSignal.CreatePersistency, DtmState.NewCreated)
                                  .Allow(DtmSignal.LoadPersistency, DtmState.ExistingCreated)
                                  .Allow(DtmSignal.Release, DtmState.Zombie);

            //NEWCREATED
            Configure(DtmState.NewCreated).Allow(DtmSignal.SetEnvironment, DtmState.NewEnabled);

            //NEW enabled
            Configure(DtmState.NewEnabled).Allow(DtmSignal.Initialize, DtmState.Running)
                                          .Allow(DtmSignal.PrepareToRelease, DtmState.Zombie)
                                          .AllowParallel(DtmSignal.SetLanguage);

            //Existing created
            Configure(DtmState.ExistingCreated).Allow(DtmSignal.SetEnvironment, DtmState.Running);

            //RUNNING
            Configure(DtmState.Running).Allow(DtmSignal.Configure, DtmState.Configured)
                                       .AllowParallel(DtmSignal.GetFunctions)
                                       .AllowParallel(DtmSignal.SavePersistency)
                                       .AllowParallel(DtmSignal.InvokeFunctionRequest)
                                       .AllowParallel(DtmSignal.SetLanguage);

            //CONFIGURED
            Configure(DtmState.Configured).AllowParallel(DtmSignal.SavePersistency)
                                          .Allow(DtmSignal.PrepareToDelete, DtmState.Destroyed)
                                          .Allow(DtmSignal.PrepareToRelease, DtmState.Zombie)
                                          .AllowParallel(DtmSignal.GetFunctions)
                                          .AllowParallel(DtmSignal.InvokeFunctionRequest)
                                          .AllowParallel(DtmSignal.GetParameters)
                                          .AllowParallel(DtmSignal.SetParameters)
                                          .AllowParallel(DtmSignal.SetLanguage)
                                          .Allow(DtmSignal.SetCommunication, DtmState.CommunicationSet)
                                          .AllowParallel(DtmSignal.PassTrough)
                                          .AllowParallel(DtmSignal.GetActiveXInformation);

            //DESTROYED
            Configure(DtmState.Destroyed).Allow(DtmSignal.PrepareToRelease, DtmState.Zombie);

            //ZOMBIE
            Configure(DtmState.Zombie).Allow(DtmSignal.LoadPersistency, DtmState.ExistingCreated)
                                      .Allow(DtmSignal.CreatePersistency, DtmState.NewCreated);

            //ONLINE
            Configure(DtmState.Online).AllowParallel(DtmSignal.GetFunctions)
                                      .AllowParallel(DtmSignal.GetParameters)
                                      .AllowParallel(DtmSignal.SetParameters)
                                      .AllowParallel(DtmSignal.PrepareToReleaseCommunication)
                                      .AllowParallel(DtmSignal.PassTroughOnline)
                                      .AllowParallel(DtmSignal.SavePersistency)
                                      .AllowParallel(DtmSignal.InvokeFunctionRequest)
                                      .AllowParallel(DtmSignal.GetActiveXInformation);

            //GOING ONLINE
            Configure(DtmState.GoingOnline).AllowParallel(DtmSignal.GetFunctions)
                                           .AllowParallel(DtmSignal.GetParameters)
                                           .AllowParallel(DtmSignal.SetParameters)
                                           .AllowParallel(DtmSignal.PrepareToReleaseCommunication)
                                           .AllowParallel(DtmSignal.PassTroughOnline)
                                           .AllowParallel(DtmSignal.SavePersistency)
                                           .AllowParallel(DtmSignal.InvokeFunctionRequest)
                                           .AllowParallel(DtmSignal.GetActiveXInformation);

            //GOING OFFLINE
            Configure(DtmState.GoingOffline).AllowParallel(DtmSignal.GetFunctions)
                                            .AllowParallel(DtmSignal.GetParameters)
                                            .AllowParallel(DtmSignal.SetParameters)
                                            .AllowParallel(DtmSignal.PrepareToReleaseCommunication)
                                            .AllowParallel(DtmSignal.PassTroughOnline)
                                            .AllowParallel(DtmSignal.SavePersistency)
                                            .AllowParallel(DtmSignal.InvokeFunctionRequest)
                                            .AllowParallel(DtmSignal.GetActiveXInformation);

            //CommunicationSet
            Configure(DtmState.CommunicationSet).AllowParallel(DtmSignal.GetFunctions)
                                                .AllowParallel(DtmSignal.GetParameters)
                                                .AllowParallel(DtmSignal.SetParameters)
                                                .AllowParallel(DtmSignal.SetLanguage)
                                                .AllowParallel(DtmSignal.PrepareToReleaseCommunication)
                                                .Allow(DtmSignal.ReleaseCommunication, DtmState.Configured)
                                                .AllowParallel(DtmSignal.PassTrough)
                                                .AllowParallel(DtmSignal.PassTroughOnline)
                                                .AllowParallel(DtmSignal.SavePersistency)
                                                .AllowParallel(DtmSignal.InvokeFunctionRequest)
                                                .AllowParallel(DtmSignal.GetActiveXInformation);


        }


        /// <summary> 
        /// Set true if the Fdt2-State ist set.
        /// Used for the Fdt2-Exclisiv support.
        /// </summary>
        public bool IsFdt2StateConfiguredReached { get; set; }
    }
}
