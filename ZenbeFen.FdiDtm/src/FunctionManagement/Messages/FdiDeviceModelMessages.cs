/*
 * Defines serializable signal requests for the FDI device model and two type registries. The
 * requests cover committing or closing an edit context, reporting a created edit context, invoking
 * an action on a node, initializing and exiting a lock on a node, and a direct-access sequence of
 * init, transfer and exit. KnownMessages collects, by reflection and only once, every concrete
 * message type in this assembly; KnownTypes is a fixed list of result types for signal messages.
 */
namespace ZenbeFen.FdiDtm.FunctionManagement.Messages
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.Serialization;

	using ZenbeFen.FdiDtm.FdiLayer.ActionManagement;

	using Fdi;
	using Fdi.DataTypes;
	using Fdi.DeviceAccess;
	using EditContextType = Fdi.DeviceModelServices.Managed.EditContextType;

	// DataContractSerializer only accepts an object whose runtime type differs from the declared
	// type when that type is known; this list names the value, range, subscription, node and id
	// types that may appear in this message's object graph, and one missing from it fails to
	// serialize.
	[DataContract]
	[KnownType(typeof(IntValue))]
	[KnownType(typeof(ByteValue))]
	[KnownType(typeof(UIntValue))]
	[KnownType(typeof(LongValue))]
	[KnownType(typeof(ULongValue))]
	[KnownType(typeof(StringValue))]
	[KnownType(typeof(EUInfoValue))]
	[KnownType(typeof(BooleanValue))]
	[KnownType(typeof(SByteValue))]
	[KnownType(typeof(DoubleValue))]
	[KnownType(typeof(FloatValue))]
	[KnownType(typeof(ShortValue))]
	[KnownType(typeof(ArrayValue<DataValue>))]
	[KnownType(typeof(RangeValue<bool>))]
	[KnownType(typeof(RangeValue<double>))]
	[KnownType(typeof(RangeValue<byte>))]
	[KnownType(typeof(RangeValue<EnumEntry>))]
	[KnownType(typeof(RangeValue<EUInfo>))]
	[KnownType(typeof(RangeValue<DateTime>))]
	[KnownType(typeof(RangeValue<byte[]>))]
	[KnownType(typeof(RangeValue<string>))]
	[KnownType(typeof(RangeValue<float>))]
	[KnownType(typeof(RangeValue<ulong>))]
	[KnownType(typeof(RangeValue<long>))]
	[KnownType(typeof(RangeValue<uint>))]
	[KnownType(typeof(RangeValue<int>))]
	[KnownType(typeof(RangeValue<TimeSpan>))]
	[KnownType(typeof(UShortValue))]
	[KnownType(typeof(NullValue))]
	[KnownType(typeof(EnumValue))]
	[KnownType(typeof(DateTimeValue))]
	[KnownType(typeof(TimeSpanValue))]
	[KnownType(typeof(BinaryValue))]
	[KnownType(typeof(SubscriptionId))]
	[KnownType(typeof(NodeSpecifier))]
	[KnownType(typeof(MonitoredItemId))]
	[KnownType(typeof(ChangeNotificationData))]
	[KnownType(typeof(BuiltinArgs))]
	[KnownType(typeof(InvokeId))]
	[KnownType(typeof(Guid))]
	[KnownType(typeof(FdiLayer.EditContextReference))]
	internal class FdiDeviceModelCommitEditContextRequestMessage : FdiDeviceModelSignalRequestMessage
	{
		[DataMember]
		public FdiLayer.EditContextReference EditContextReference { get; private set; }

		[DataMember]
		public bool ApplyChanges { get; private set; }

		public FdiDeviceModelCommitEditContextRequestMessage( FdiLayer.EditContextReference editContextReference, bool applyChanges )
		{
			this.EditContextReference = editContextReference;
			this.ApplyChanges = applyChanges;
		}
	}

	[DataContract]
	internal class FdiDeviceModelCloseEditContextRequestMessage : FdiDeviceModelSignalRequestMessage
	{
		[DataMember]
		public FdiLayer.EditContextReference EditContextReference { get; private set; }

		public FdiDeviceModelCloseEditContextRequestMessage( FdiLayer.EditContextReference editContextReference )
		{
			this.EditContextReference = editContextReference;
		}
	}

	/// <summary>
	/// Although named a result, it derives from the signal request base; it is also listed among
	/// the result types in KnownTypes.
	/// </summary>
	[DataContract]
	internal class FdiDeviceModelBeginCreateEditContextMessageResult : FdiDeviceModelSignalRequestMessage
	{
		[DataMember]
		public uint EditContextId { get; private set; }

		/// <summary>
		/// EditContextType here is the device-model services enum aliased in the using directives.
		/// </summary>
		[DataMember]
		public EditContextType EditContextType { get; private set; }

		public FdiDeviceModelBeginCreateEditContextMessageResult( uint editContextId, EditContextType editContextType )
		{
			this.EditContextId = editContextId;
			this.EditContextType = editContextType;
		}
	}

	[DataContract]
	internal class FdiDeviceModelInvokeActionRequestMessage : FdiDeviceModelSignalRequestMessage
	{
		[DataMember]
		public int FunctionId { get; private set; }

		[DataMember]
		public FdiLayer.EditContextReference EditContext { get; private set; }

		[DataMember]
		public NodeSpecifier Node { get; private set; }

		[DataMember]
		public Guid InvokeActionId { get; private set; }
	
		/// <summary>
		/// The constructor takes invokeActionId second, before editContext and node, which differs
		/// from the order the properties are declared in.
		/// </summary>
		public FdiDeviceModelInvokeActionRequestMessage( int functionId, Guid invokeActionId, FdiLayer.EditContextReference editContext, NodeSpecifier node )
		{
			this.FunctionId = functionId;
			this.EditContext = editContext;
			this.Node = node;
			this.InvokeActionId = invokeActionId;
		}
	}

	/// <summary>
	/// Shared base for the lock messages: it holds the target node, and unlike the subclasses'
	/// members, Node has a public setter.
	/// </summary>
	[DataContract]
	internal abstract class FdiDeviceModelAccessControlRequestMessage : FdiDeviceModelSignalRequestMessage
	{
		[DataMember]
		public NodeSpecifier Node { get; set; }

		protected FdiDeviceModelAccessControlRequestMessage( NodeSpecifier node )
		{
			this.Node = node;
		}
	}

	[DataContract]
	internal class FdiDeviceModelInitLockRequestMessage : FdiDeviceModelAccessControlRequestMessage
	{
		[DataMember]
		public string Context { get; private set; }

		[DataMember]
		public Guid InstanceId { get; private set; }

		public FdiDeviceModelInitLockRequestMessage( NodeSpecifier node, string context, Guid instanceId ) : base( node )
		{
			this.Context = context;
			this.InstanceId = instanceId;
		}
	}

	[DataContract]
	internal class FdiDeviceModelExitLockRequestMessage : FdiDeviceModelAccessControlRequestMessage
	{
		[DataMember]
		public Guid InstanceId { get; private set; }

		public FdiDeviceModelExitLockRequestMessage( NodeSpecifier node, Guid instanceId ) : base( node )
		{
			this.InstanceId = instanceId;
		}
	}

	/// <summary>
	/// Empty abstract base that groups the init, transfer and exit direct-access messages under one
	/// type; its protected constructor allows creation only through them.
	/// </summary>
	[DataContract]
	internal abstract class FdiDeviceModelDirectAccessRequestMessage : FdiDeviceModelSignalRequestMessage
	{
		protected FdiDeviceModelDirectAccessRequestMessage()
		{
		}
	}

	[DataContract]
	internal class FdiDeviceModelInitDirectAccessRequestMessage : FdiDeviceModelDirectAccessRequestMessage
	{
		[DataMember]
		public string Context { get; private set; }

		public FdiDeviceModelInitDirectAccessRequestMessage( string context )
		{
			this.Context = context;
		}

	}

	[DataContract]
	internal class FdiDeviceModelTransferRequestMessage : FdiDeviceModelDirectAccessRequestMessage
	{
		[DataMember]
		public string SendData { get; private set; }

		public FdiDeviceModelTransferRequestMessage( string sendData )
		{
			this.SendData = sendData;
		}

	}

	[DataContract]
	internal class FdiDeviceModelExitDirectAccessRequestMessage : FdiDeviceModelDirectAccessRequestMessage
	{
		[DataMember]
		public bool InvalidateCache { get; private set; }

		public FdiDeviceModelExitDirectAccessRequestMessage( bool invalidateCache )
		{
			this.InvalidateCache = invalidateCache;
		}
	}

	internal static class KnownMessages
	{
		/// <summary>
		/// Runs once, before the first access to Types, so the assembly is scanned only once; an
		/// exception from the scan surfaces as a TypeInitializationException on that access.
		/// </summary>
		static KnownMessages()
		{
			Types = typeof( KnownMessages ).Assembly.GetMessageTypes().ToArray();
		}

		internal static IEnumerable<Type> GetMessageTypes( this Assembly assembly )
		{
			// IsSubclassOf excludes the three base types themselves but includes indirect
			// subclasses, and abstract types are dropped. Assembly.GetTypes throws
			// ReflectionTypeLoadException if any type fails to load; the query itself is deferred
			// until enumerated, so the static constructor's ToArray runs it once.
			return assembly.GetTypes().Where( x => !x.IsAbstract
				&& ( x.IsSubclassOf( typeof( Fdt.Dtm.DtmEventMessage ) )
					|| x.IsSubclassOf( typeof( Fdt.Dtm.DtmRequestMessage ) )
					|| x.IsSubclassOf( typeof( Fdt.Dtm.DtmResponseMessage ) ) ) );
		}

		/// <summary>
		/// Set only by the static constructor; the array is built once and shared by every caller.
		/// </summary>
		public static Type[] Types { get; private set; }
	}

	internal static class KnownTypes
	{
		/// <summary>
		/// Each closed FdiList&lt;T&gt; is a distinct Type, so every list form needed is named on
		/// its own; DataValue is listed as the base type itself.
		/// </summary>
		public static Type[] FdiDeviceModelSignalResultMessageTypes = new Type[]
		{
			typeof(FdiLayer.EditContextCommitResult),
			typeof(DataValue),
			typeof(FdiDeviceModelBeginCreateEditContextMessageResult),
			typeof(FdiDeviceModelBeginCreateSubscriptionMessageResult),
			typeof(FdiDeviceModelBeginDeleteSubscriptionMessageResult),
			typeof(FdiList<BrowseResult>),
			typeof(FdiList<ReadResult>),
			typeof(FdiList<SubscribeResult>),
			typeof(FdiList<UnsubscribeResult>),
			typeof(FdiList<WriteResult>),
			typeof(FdiList<Fdi.Frame.UserSetting>),
			typeof(FdiLayer.FdiUipInfo),
			typeof(InitResult),
			typeof(TransferResult),
			typeof(ExitResult),
			typeof(DtmFunctionInfo),
			typeof(DtmFunctionInstanceInfo),
		};
	}
}
