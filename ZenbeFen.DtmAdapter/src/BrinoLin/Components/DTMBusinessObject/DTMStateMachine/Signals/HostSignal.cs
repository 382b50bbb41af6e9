using System;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.RequestIdentifiers;

namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals
{
	#region HostSignal
	internal abstract class HostSignal
	{
		#region Private static members
		/// <summary>
		/// Unique Identifier Factory, which assigns identifiers to all DtmHostEvents.
		/// </summary>
		private static RequestIdentifierFactory _IdentifierFactory = new RequestIdentifierFactory();
		#endregion
		
		private static System.Collections.Hashtable _s_ReverseLookup = new System.Collections.Hashtable();

		private int						_SignalId;
		private System.Type				_SignalInterface;
		private string					_SignalName;
		private System.Type[]			_MethodArgumentsTypes;

		/// <summary>
		/// The id of no signal: every signal's id (which it converts to) compares above it.
		/// </summary>
		public const int None = ActiveIdentifiersStorage.InvalidIdentifier;

		public abstract HostSignalType		GetSignalType();

		/// <summary>
		/// Name must be non-null and non-empty and the interface non-null; argument types may be
		/// null when the method takes no arguments.
		/// </summary>
		protected	HostSignal( string signalName, Type signalInterface, Type[] methodArgumentsTypes )
		{
			DbC.RequireParameterNotNull( this, signalName );
			DbC.Require( this, signalName != string.Empty, "Value cannot be empty." );
			DbC.RequireParameterNotNull( this, signalInterface );

			// Each construction takes a fresh id, so a signal and its Request and Response
			// sub-signals get three distinct ids even though they share one name stem.
			_SignalId			= _IdentifierFactory.Create();
			_SignalInterface		= signalInterface;
			_SignalName			= signalName;
			_MethodArgumentsTypes	= methodArgumentsTypes;

			// Registers the signal for GetHostSignal before any derived constructor runs; a later
			// signal with the same id would overwrite the entry, so ids must stay unique.
			_s_ReverseLookup[ _SignalId ] = this;
		}

		/// <summary>
		/// Lets a signal be used directly where an int id is expected; a null signal fails the
		/// contract instead of yielding an id.
		/// </summary>
		public static implicit operator int ( HostSignal signal )
		{
			DbC.RequireParameterNotNull( typeof( HostSignal ), signal );

			return signal.SignalId;
		}

		/// <summary>
		/// Gives the "Type.Interface.Name" form unless a subclass overrides ToString, as
		/// ResponseSignal and AsyncHostSignal do.
		/// </summary>
		public static implicit operator string ( HostSignal signal )
		{
			DbC.RequireParameterNotNull( typeof( HostSignal ), signal );

			return signal.ToString();
		}

		public override string	ToString()
		{
			// Example: an Internal signal named "Start" on interface IDtm prints
			// "Internal.IDtm.Start".
			return string.Format( "{0}.{1}.{2}", GetSignalType().ToString(), _SignalInterface.Name, _SignalName );
		}

		internal int	SignalId
		{
			get
			{
				return _SignalId;
			}
		}

		public Type			GetInterfaceType()
		{
			return _SignalInterface;
		}

		public Type[]		GetMethodArgumentsTypes()
		{
			return _MethodArgumentsTypes;
		}

		/// <summary>
		/// Returns null when no signal was registered under the id, or when the stored entry is not
		/// a HostSignal.
		/// </summary>
		public static HostSignal	GetHostSignal( int signalId )
		{
			return _s_ReverseLookup[ signalId ] as HostSignal;
		}

		public string	Name
		{
			get
			{
				return _SignalName;
			}
		}
	}
	#endregion

	#region HostSubSignal
	/// <summary>
	/// Implementation of HostSignals
	/// </summary>
	internal abstract class HostSubSignal : HostSignal
	{
		private HostSignal	_ParentSignal;

		/// <summary>
		/// The base call reads parentSignal before the null check below runs, so a null parent
		/// throws from the member access rather than failing the contract.
		/// </summary>
		protected	HostSubSignal( string signalName, HostSignal parentSignal )
			: base ( parentSignal.Name + "." + signalName, parentSignal.GetInterfaceType(), parentSignal.GetMethodArgumentsTypes() )
		{
			DbC.RequireParameterNotNull( this, parentSignal );

			_ParentSignal		= parentSignal;
		}

		/// <summary>
		/// Sub-signals have no type of their own and report the parent's type, so ToString output
		/// groups them with their parent.
		/// </summary>
		public override HostSignalType		GetSignalType()
		{
			return _ParentSignal.GetSignalType();
		}

		public HostSignal	Parent
		{
			get
			{
				return _ParentSignal;
			}
		}
	}
	#endregion

	#region RequestSignal
	/// <summary>
	/// Class that represents a Request in a Request-Response HostSignal.
	/// </summary>
	internal class RequestSignal : HostSubSignal
	{
		#region Construction
		/// <summary>
		/// Constructor of the RequestSignal class.
		/// </summary>
		/// <param name="signalName"></param>
		/// <param name="parentSignal"></param>
		internal RequestSignal( string signalName, HostSignal parentSignal )
			: base( signalName, parentSignal )
		{
			// Request signals are only built for request-response pairs, so the parent must be an
			// AsyncHostSignal for the typed Parent property to be non-null.
			DbC.Require( this, parentSignal is AsyncHostSignal, "Parent signal should be derived from AsyncHostSignal." );
		}
		#endregion

		#region Properties.

		/// <summary>
		/// Parent signal of this RequestSignal.
		/// </summary>
		public AsyncHostSignal	Parent
		{
			get
			{
				return base.Parent as AsyncHostSignal;
			}
		}

		#endregion Properties
	}
	#endregion RequestSignal

	#region ResponseSignal
	/// <summary>
	/// Class that represents a Response in a Request-Response HostSignal.
	/// </summary>
	internal class ResponseSignal : HostSubSignal
	{
		#region Construction
		/// <summary>
		/// Constructor of the ResponseSignal class.
		/// </summary>
		/// <param name="signalName"></param>
		/// <param name="parentSignal"></param>
		internal ResponseSignal( string signalName, HostSignal parentSignal )
			: base( signalName, parentSignal )
		{
			// Same rule as for requests: the typed Parent property relies on the parent being an
			// AsyncHostSignal.
			DbC.Require( this, parentSignal is AsyncHostSignal, "Parent signal should be derived from AsyncHostSignal." );
		}
		#endregion

		#region .NET

		/// <summary>
		/// Override of the method ToString().
		/// </summary>
		/// <returns>Text representation of the HostSignal.</returns>
		public override string		ToString()
		{
			return "ResponseSignal(" + Name + ", SignalId: " + SignalId + ")";
		}

		#endregion

		#region Properties.

		/// <summary>
		/// Parent signal of this ResponseSignal.
		/// </summary>
		public AsyncHostSignal		Parent
		{
			get
			{
				return base.Parent as AsyncHostSignal;
			}
		}

		#endregion Properties
	}
	#endregion ResponseSignal

	#region AsyncHostSignal
	/// <summary>
	/// Implementation of Request-Response pattern.
	/// </summary>
	internal abstract class AsyncHostSignal : HostSignal
	{
		#region Private members
		private RequestSignal	_RequestSignal;
		private ResponseSignal	_ResponseSignal;
		#endregion

		#region Construction
		/// <summary>
		/// Constructor of the AsyncHostSignal class.
		/// </summary>
		/// <param name="signalName"></param>
		/// <param name="signalInterface"></param>
		/// <param name="methodArgumentsTypes"></param>
		protected	AsyncHostSignal( string signalName, Type signalInterface, Type[] methodArgumentsTypes )
			: base( signalName, signalInterface, methodArgumentsTypes )
		{
			// Creating the sub-signals here runs the HostSignal constructor twice more, so every
			// AsyncHostSignal registers itself plus "Name.Request" and "Name.Response" in the
			// reverse lookup.
			_RequestSignal				= new RequestSignal( "Request", this );
			_ResponseSignal				= new ResponseSignal( "Response", this );
		}
		#endregion

		#region Properties.
		/// <summary>
		/// Request HostSignal of the current Request-Response HostSignal pair.
		/// </summary>
		public RequestSignal	Request
		{
			get
			{
				return _RequestSignal;
			}
		}

		/// <summary>
		/// Response HostSignal of the current Request-Response HostSignal pair.
		/// </summary>
		public ResponseSignal	Response
		{
			get
			{
				return _ResponseSignal;
			}
		}
		#endregion

		#region Public members.

		#region Public static methods.

		/// <summary>
		/// Determines whether the specified HostSignal is a Request HostSignal which belongs to the Request-Response HostSignal pair or not.
		/// </summary>
		/// <param name="signal"><see cref="HostSignal"/> for determination</param>
		/// <returns>True if the signal is a Request HostSignal which belongs to the Request-Response HostSignal pair and false otherwise.</returns>
		public static bool	IsRequest( HostSignal signal )
		{
			// A pure type test; a null signal gives false.
			return signal is RequestSignal;
		}

		/// <summary>
		/// Determines whether the specified HostSignal is a Response HostSignal which belongs to the Request-Response HostSignal pair or not.
		/// </summary>
		/// <param name="signal"><see cref="HostSignal"/> for determination</param>
		/// <returns>True if the signal is a Response HostSignal which belongs to the Request-Response HostSignal pair and false otherwise.</returns>
		public static bool	IsResponse( HostSignal signal )
		{
			return signal is ResponseSignal;
		}

		/// <summary>
		/// Gets a string representation for the current <see cref="HostSignal"/>.
		/// </summary>
		/// <returns>A <see cref="string"/> representation for the current <see cref="HostSignal"/>.</returns>
		public override string	ToString()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();

			builder.Append( "AsyncHostSignal(" );
			builder.Append( ", Name: " + Name );
			builder.Append( ", SignalId: " + SignalId );
			builder.Append( ")" );

			return builder.ToString();
		}

		#endregion

		#endregion
	}
	#endregion AsyncHostSignal

	#region HostInternalSignal
	/// <summary>
	/// Internal signals carry no method arguments, so the argument type list is always null.
	/// </summary>
	internal sealed class HostInternalSignal : AsyncHostSignal
	{
		internal	HostInternalSignal( string signalName, Type signalInterface )
			: base( signalName, signalInterface, null )
		{
		}

		public override HostSignalType		GetSignalType()
		{
			return HostSignalType.Internal;
		}
	}
	#endregion
}
