/*
 * Declares the attributes that mark methods of the DTM business object with how a call crosses the
 * boundary: internal or FDT, incoming or outgoing; synchronous, nested-synchronous or
 * asynchronous; which thread mode it uses; and what return value it needs. Each attribute only
 * stores its constructor arguments in read-only members. FDTChannel also builds
 * NestedSynchronousAttribute instances directly and passes them along with a call.
 */
using System;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Posix;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ExecutionModes = ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ExecutionModes;
using ThreadModes = ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ThreadModes;

namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types
{
	/// <summary>
	/// Has no AttributeUsage, so it can be applied to any target; Value holds the object passed in,
	/// null included.
	/// </summary>
	sealed class DefaultReturnValueAttribute: Attribute
	{
		public readonly object Value;

		public DefaultReturnValueAttribute(object defaultReturnValue)
		{
            this.Value = defaultReturnValue;
		}
	}
 
	/// <summary>
	/// Like the marker attributes after it, it has no members, so only its presence on a method
	/// carries meaning.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	sealed class ReturnValueRequiredAttribute: Attribute
	{
		public ReturnValueRequiredAttribute()
		{
		}
	}
 
	[AttributeUsage(AttributeTargets.Method)]
	sealed class InternalIncomingAttribute: Attribute
	{
		public InternalIncomingAttribute()
		{
		}
	}
 
	[AttributeUsage(AttributeTargets.Method)]
	sealed class InternalOutgoingAttribute: Attribute
	{
		public InternalOutgoingAttribute()
		{
		}
	}
 
	[AttributeUsage(AttributeTargets.Method)]
	sealed class FDTIncomingAttribute : Attribute
	{
		public FDTIncomingAttribute()
		{
		}
	}
 
	[AttributeUsage(AttributeTargets.Method)]
	sealed class FDTOutgoingAttribute : Attribute
	{
		public FDTOutgoingAttribute()
		{
		}
	}
 
	/// <summary>
	/// Bare [Synchronous] binds to the parameterless constructor, because C# prefers an overload
	/// that needs no defaulted arguments. ForcedType then holds the zero value of ExecutionType and
	/// Rank is 0. Only the third constructor sets ForcedType and Rank, and it always uses
	/// ThreadModes.Default.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	sealed class SynchronousAttribute: Attribute
	{
		private readonly ThreadModes _ThreadMode;

		public SynchronousAttribute()
		{
            this._ThreadMode = ThreadModes.Default;
		}
		public SynchronousAttribute(ThreadModes mode)
		{
            this._ThreadMode = mode;
		}//end SynchronousAttribute

		/// <summary>
		/// A call whose execution type is fixed (whatever the frame's filters choose) and its rank among the
		/// synchronous calls of the host.
		/// </summary>
		public SynchronousAttribute(ExecutionType forcedType = ExecutionType.Synchronous, int rank = 0)
		{
            this._ThreadMode = ThreadModes.Default;
            this.ForcedType = forcedType;
            this.Rank = rank;
		}

		public ExecutionType ForcedType { get; }

		public int Rank { get; }


        public ThreadModes ThreadMode
        {
            get
            {
                return this._ThreadMode;
            }
        }//end ThreadMode
	}
    /// <summary>
    /// Construction requires a non-null array with at least one entry, so an empty params list
    /// fails the contract. The property returns the stored array itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class NestedSynchronousAttribute : Attribute
    {
        private HostSignal[] _AllowedNestedCalls;
        public NestedSynchronousAttribute(params HostSignal[] allowedNestedCalls)
        {
            DbC.RequireParameterNotNull(this, allowedNestedCalls);
            DbC.Require(this, allowedNestedCalls.Length > 0, "It should be at least one allowed nested call defined");
            this._AllowedNestedCalls = allowedNestedCalls;
        }//end NestedSynchronousAttribute


        public HostSignal[] AllowedNestedCalls
        {
            get
            {
                return this._AllowedNestedCalls;
            }
        }//end AllowedNestedCalls			
    }//end class NestedSynchronousAttribute	
 
	/// <summary>
	/// The call type is mandatory; the thread mode falls back to ThreadModes.Default when only the
	/// call type is passed.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	sealed class AsynchronousAttribute: Attribute
	{
        private readonly ThreadModes _ThreadMode;
        private AsynchronousCallType _AsynchronousCallType;
		
		public AsynchronousAttribute(AsynchronousCallType asynchronousCallType)
		{
            this._AsynchronousCallType = asynchronousCallType;
            this._ThreadMode = ThreadModes.Default;
		}

        public AsynchronousAttribute(AsynchronousCallType asynchronousCallType, ThreadModes mode)
        {
            this._AsynchronousCallType = asynchronousCallType;
            this._ThreadMode = mode;
        }//end AsynchronousAttribute


        public AsynchronousCallType AsynchronousCallType
        {
            get
            {
                return this._AsynchronousCallType;
            }
        }//end AsynchronousCallType


        public ThreadModes ThreadMode
        {
            get
            {
                return this._ThreadMode;
            }
        }//end ThreadMode	
	}
}
