using System;
using ZenbeFen.DtmAdapter.BrinoLin.BasicDataTypes.AbstractTypes;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter;
using ZenbeFen.DtmAdapter.BrinoLin.Services.DtmManagement.GenericTypes;
using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;
using ZenbeFen.InterpreterDtm.UserInterface.Interop;
using FdtChannelScanContainerRequest = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtChannelScanContainer.ScanRequest;

namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals
{
    /// <summary>
    /// Class defines all known internal signals within the DTM.
    /// </summary>
    internal abstract class InternalSignals
    {
        /// <summary>
        /// Hide default constructor.
        /// </summary>
        protected InternalSignals()
        {
            // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
        }

        /// <summary>
        /// Internal signal for sequence processing.
        /// Parameters: none
        /// </summary>
        public static readonly AsyncHostSignal ContinueSequenceExecution = new HostInternalSignal("ContinueSequenceExecution", typeof(InternalSignals));

        /// <summary>
        /// Internal signal for UserInteraction processing.
        /// Parameters: MethodArguments
        /// </summary>
        public static readonly AsyncHostSignal ContinueAsyncExecution = new HostInternalSignal("ContinueAsyncExecution", typeof(InternalSignals));

        /// <summary>
        /// Internal signal for default response.
        /// Parameters: MethodArguments
        /// </summary>
        public static readonly AsyncHostSignal ProcessDefaultResponse = new HostInternalSignal("ProcessDefaultResponse", typeof(InternalSignals));

        /// <summary>
        /// Groups the configuration signals. The class is abstract with a protected constructor, so
        /// it only namespaces its static fields. Each field is created once when the type is first
        /// used, and code elsewhere can match on that one instance.
        /// </summary>
        public abstract class Configuration
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected Configuration()
            {
                // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
            }

            /// <summary>
            /// Internal signal for Configuration.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal SetDeviceTypeInformation = new HostInternalSignal("SetDeviceTypeInformation", typeof(Configuration));

            /// <summary>
            /// Internal signal for Configuration.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal SetOperationPhase = new HostInternalSignal("SetOperationPhase", typeof(Configuration));

            /// <summary>
            /// Internal signal for Configuration.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal GetUserRole = new HostInternalSignal("GetUserRole", typeof(Configuration));

            /// <summary>
            /// Internal signal for Configuration.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal GetDeviceType = new HostInternalSignal("GetDeviceType", typeof(Configuration));

            /// <summary>
            /// Internal signal for Configuration.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal GetChannelIdentifiers = new HostInternalSignal("GetChannelIdentifiers", typeof(Configuration));

            /// <summary>
            /// Internal signal for Configuration.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal GetParentCommunicationProtocol = new HostInternalSignal("GetParentCommunicationProtocol", typeof(Configuration));

            /// <summary>
            /// Internal signal for Configuration.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal ReleaseCommunication = new HostInternalSignal("ReleaseCommunication", typeof(Configuration));

            /// <summary>
            /// Internal signal for Configuration.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal SetCommunication = new HostInternalSignal("SetCommunication", typeof(Configuration));

            /// <summary>
            /// Internal signal for Configuration.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal GetDtmType = new HostInternalSignal("GetDtmType", typeof(Configuration));

            /// <summary>
            /// Internal signal for Configuration.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal GetChannels = new HostInternalSignal("GetChannels", typeof(Configuration));
        }

        /// <summary>
        /// Groups the user interaction signals: error messages, input dialogs and the create,
        /// update and close steps of a progress display. Like its siblings it is never instantiated
        /// and only holds static signal fields.
        /// </summary>
        public abstract class UserInteraction
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected UserInteraction()
            {
                // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
            }

            /// <summary>
            /// Internal signal for UserInteraction.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal ShowErrorMessage = new HostInternalSignal("ShowErrorMessage", typeof(UserInteraction));

            /// <summary>
            /// Internal signal for UserInteraction.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal ShowInputDialog = new HostInternalSignal("ShowInputDialog", typeof(UserInteraction));

            /// <summary>
            /// Internal signal for UserInteraction.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal CreateProgress = new HostInternalSignal("CreateProgress", typeof(UserInteraction));

            /// <summary>
            /// Internal signal for UserInteraction.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal UpdateProgress = new HostInternalSignal("UpdateProgress", typeof(UserInteraction));

            /// <summary>
            /// Internal signal for UserInteraction.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal CloseProgress = new HostInternalSignal("CloseProgress", typeof(UserInteraction));
        }

        /// <summary>
        /// Communication has no signals of its own. It is kept only as a scope, so nested types or
        /// later fields can be added under the same naming pattern as the other groups.
        /// </summary>
        public abstract class Communication
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected Communication()
            {
                // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
            }
        }

        /// <summary>
        /// Groups the parameter signals. MakePersistent is the only one, and it is registered with
        /// this nested type as its owner, so its identity differs from any other signal of the same
        /// name.
        /// </summary>
        public abstract class Parameter
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected Parameter()
            {
                // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
            }

            /// <summary>
            /// Internal signal for Parameter.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal MakePersistent = new HostInternalSignal("MakePersistent", typeof(Parameter));
        }

        /// <summary>
        /// Topology has no signals of its own and is kept only as a scope, in the same way as
        /// Communication.
        /// </summary>
        public abstract class Topology
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected Topology()
            {
                // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
            }
        }

        /// <summary>
        /// Groups the function signals: documentation lookup, the application check and the
        /// running-functions query. The owner type passed to each constructor is this nested class.
        /// </summary>
        public abstract class Function
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected Function()
            {
                // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
            }

            /// <summary>
            /// Internal signal for Function.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal GetDocumentation = new HostInternalSignal("GetDocumentation", typeof(Function));

            /// <summary>
            /// Internal signal for Function.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal IsApplication = new HostInternalSignal("IsApplication", typeof(Function));

            /// <summary>
            /// Internal signal for Function.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal HasRunningFunctions = new HostInternalSignal("HasRunningFunctions", typeof(Function));
        }

        /// <summary>
        /// Groups the lifetime signals. Load and InitNew are separate signals, one for loading
        /// existing data and one for creating data the first time, and a handler that treats them
        /// alike loses that split.
        /// </summary>
        public abstract class Lifetime
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected Lifetime()
            {
                // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
            }

            /// <summary>
            /// Internal signal for engine or other manager to load initial application data.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal Load = new HostInternalSignal("Load", typeof(Lifetime));

            /// <summary>
            /// Internal signal for engine or other manager to initialize application data for first time.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal InitNew = new HostInternalSignal("InitNew", typeof(Lifetime));
        }

        /// <summary>
        /// Void is typed as HostSignal, not AsyncHostSignal. Code that reads it must not assume the
        /// async signal type.
        /// </summary>
        public abstract class ExecutionEngine
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected ExecutionEngine()
            {
                // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
            }

            /// <summary>
            /// Internal void signal for the execution engine.
            /// Parameters: none
            /// </summary>
            public static readonly HostSignal Void = new HostInternalSignal("Void", typeof(ExecutionEngine));
        }

        /// <summary>
        /// All four manager signals are typed as HostSignal, not AsyncHostSignal. Close here is a
        /// different signal from Controls.Close because its owner type differs.
        /// </summary>
        public abstract class Managers
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected Managers()
            {
                // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
            }

            /// <summary>
            /// Internal signal for starting the managers.
            /// Parameters: none
            /// </summary>
            public static readonly HostSignal Start = new HostInternalSignal("Start", typeof(Managers));

            /// <summary>
            /// Internal signal for closing the managers.
            /// Parameters: none
            /// </summary>
            public static readonly HostSignal Close = new HostInternalSignal("Close", typeof(Managers));

            /// <summary>
            /// Internal signal for activating the managers.
            /// Parameters: none
            /// </summary>
            public static readonly HostSignal Activate = new HostInternalSignal("Activate", typeof(Managers));

            /// <summary>
            /// Internal signal for deactivating the managers.
            /// Parameters: none
            /// </summary>
            public static readonly HostSignal Deactivate = new HostInternalSignal("Deactivate", typeof(Managers));
        }

        /// <summary>
        /// Groups the control signals. Controls.Close shares its name with Managers.Close. The two
        /// are told apart only by the owner type given to HostInternalSignal.
        /// </summary>
        public abstract class Controls
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected Controls()
            {
                // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
            }

            /// <summary>
            /// Internal signal for Controls.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal Initialize = new HostInternalSignal("Initialize", typeof(Controls));

            /// <summary>
            /// Internal signal for Controls.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal Open = new HostInternalSignal("Open", typeof(Controls));

            /// <summary>
            /// Internal signal for Controls.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal Close = new HostInternalSignal("Close", typeof(Controls));
        }

        /// <summary>
        /// Groups the transfer signals that pass processing to each manager area of the state
        /// machine. Each Transfer field pairs with one of the sibling groups above.
        /// </summary>
        public abstract class DTMStatemachine
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected DTMStatemachine()
            {
                // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
            }

            /// <summary>
            /// Internal signal for processing the DTM state machine.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal Processing = new HostInternalSignal("Processing", typeof(DTMStatemachine));

            /// <summary>
            /// Internal signal for processing the DTM state machine.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal TransferToConfiguration = new HostInternalSignal("TransferToConfiguration", typeof(DTMStatemachine));

            /// <summary>
            /// Internal signal for processing the DTM state machine.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal TransferToParameter = new HostInternalSignal("TransferToParameter", typeof(DTMStatemachine));

            /// <summary>
            /// Internal signal for processing the DTM state machine.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal TransferToFunction = new HostInternalSignal("TransferToFunction", typeof(DTMStatemachine));

            /// <summary>
            /// Internal signal for processing the DTM state machine.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal TransferToUserInteraction = new HostInternalSignal("TransferToUserInteraction", typeof(DTMStatemachine));

            /// <summary>
            /// Internal signal for processing the DTM state machine.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal TransferToTopology = new HostInternalSignal("TransferToTopology", typeof(DTMStatemachine));

            /// <summary>
            /// Internal signal for processing the DTM state machine.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal TransferToCommunication = new HostInternalSignal("TransferToCommunication", typeof(DTMStatemachine));

            /// <summary>
            /// Internal signal for processing the DTM state machine.
            /// Parameters: none
            /// </summary>
            public static readonly AsyncHostSignal TransferToApplicationLifetimeManager = new HostInternalSignal("TransferToApplicationLifetimeManager", typeof(DTMStatemachine));
        }

        /// <summary>
        /// GetGuiConnector is both the outer group and the name of the field inside Incoming. The
        /// signal name string is "GetGuiMessageConnector", not the field name, so lookups by string
        /// have to use that text.
        /// </summary>
        public abstract class GetGuiConnector
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected GetGuiConnector()
            {
                // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
            }

            /// <summary>
            /// Holds the incoming GUI connector signal. The owner type is given as
            /// GetGuiConnector.Incoming because inside this scope the bare name GetGuiConnector
            /// would refer to the field.
            /// </summary>
            public abstract class Incoming
            {
                /// <summary>
                /// Hide default constructor.
                /// </summary>
                protected Incoming()
                {
                    // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
                }

                /// <summary>
                /// Internal signal for negotiating the GUI connector.
                /// Parameters: none
                /// </summary>
                public static readonly AsyncHostSignal GetGuiConnector = new HostInternalSignal("GetGuiMessageConnector", typeof(GetGuiConnector.Incoming));
            }
        }

        /// <summary>
        /// Both nested groups declare a field named ExecuteDirect with the same name string. Only
        /// the owner type, Incoming or Outgoing, separates the two, so that argument must not be
        /// unified.
        /// </summary>
        public abstract class DirectExecution
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected DirectExecution()
            {
                // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
            }

            /// <summary>
            /// incoming signals that can be triggered without correlation.
            /// </summary>
            public abstract class Incoming
            {
                /// <summary>
                /// Hide default constructor.
                /// </summary>
                protected Incoming()
                {
                    // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
                }

                /// <summary>
                /// Internal signal for executing a StandardProvidedServiceBase signal without execution engine.
                /// Parameters: none
                /// </summary>
                public static readonly AsyncHostSignal ExecuteDirect = new HostInternalSignal("ExecuteDirect", typeof(DirectExecution.Incoming));
            }

            /// <summary>
            /// outgoing signals that can be triggered without correlation.
            /// </summary>
            public abstract class Outgoing
            {
                /// <summary>
                /// Hide default constructor.
                /// </summary>
                protected Outgoing()
                {
                    // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
                }

                /// <summary>
                /// Internal signal for executing a StandardUserDefinedServiceBase signal without execution engine.
                /// Parameters: none
                /// </summary>
                public static readonly AsyncHostSignal ExecuteDirect = new HostInternalSignal("ExecuteDirect", typeof(DirectExecution.Outgoing));
            }
        }
    }
}
