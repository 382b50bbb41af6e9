/*
 * Defines serializable request messages that name an embedded GUI function by its FunctionId and
 * an InvokeId. Registration and unregistration reuse the identification message's two data members
 * and add none, while activation declares its own pair and derives directly from
 * DtmRequestMessage.
 */
namespace ZenbeFen.FdiDtm.FunctionManagement.Messages.EmbeddedWindowManagement
{
	using System;
	using System.Runtime.Serialization;

	using Fdt.Dtm;

	[DataContract]
	public class EmbeddedGuiFunctionActivateRequestMessage : DtmRequestMessage
	{
		/// <summary>
		/// Activation has only this constructor, so both values must be supplied when it is created
		/// in code.
		/// </summary>
		public EmbeddedGuiFunctionActivateRequestMessage( int functionId, Guid invokeId )
		{
			FunctionId = functionId;
			InvokeId = invokeId;
		}

		[DataMember]
		public int FunctionId { get; set; }

		[DataMember]
		public Guid InvokeId { get; set; }
	}

	[DataContract]
	public class EmbeddedGuiFunctionRegistrationRequestMessage : EmbeddedGuiFunctionIdentificationRequestMessage
	{
		/// <summary>
		/// Leaves FunctionId at 0 and InvokeId at Guid.Empty until they are set through the public
		/// setters.
		/// </summary>
		public EmbeddedGuiFunctionRegistrationRequestMessage()
		{
		}

		public EmbeddedGuiFunctionRegistrationRequestMessage( int functionId, Guid invokeId )
			: base( functionId, invokeId )
		{
		}
	}

	[DataContract]
	public class EmbeddedGuiFunctionIdentificationRequestMessage : DtmRequestMessage
	{
		public EmbeddedGuiFunctionIdentificationRequestMessage()
		{
		}

		public EmbeddedGuiFunctionIdentificationRequestMessage( int functionId, Guid invokeId )
		{
			FunctionId = functionId;
			InvokeId = invokeId;
		}

		[DataMember]
		public int FunctionId { get; set; }

		[DataMember]
		public Guid InvokeId { get; set; }
	}

	[DataContract]
	public class EmbeddedGuiFunctionUnregistrationRequestMessage : EmbeddedGuiFunctionIdentificationRequestMessage
	{
		public EmbeddedGuiFunctionUnregistrationRequestMessage()
		{
		}

		public EmbeddedGuiFunctionUnregistrationRequestMessage( int functionId, Guid invokeId )
			: base( functionId, invokeId )
		{
		}
	}
}
