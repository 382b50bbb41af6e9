using System;
using System.ComponentModel;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;


namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.Implementation
{
	/// <summary>
	/// Per-sequence settings: parent link, domain, synchronization mode and the options read from
	/// the entry point attributes.
	/// </summary>
	internal class SequenceContextInformation
	{
		//	context should be synchronized only if called from the sequence entry point
		//	(DtmMessageHandlingModule, RuleCallHandlingModule, ProxySequenceCall)
		//	i.e. context.Current == null
		private bool	_AutoDispose = false;
		private SequenceFunction	_SequenceFunction = null;
		private SequenceContext		_ParentSequenceContext = null;
		private	bool	_Synchronized;
		private	bool	_SynchronousContinueAllowed;
		private	string	_SequenceDomainName;
		private	bool	_ManualLocalVariables = false;
		private	SequenceDiagnosticThread	_DiagnosticThread = null;

		internal SequenceContextInformation (bool autoDispose, string sequenceDomainName, SequenceContext parentContext, SequenceSynchronizationType syncType)
		{
			_AutoDispose = autoDispose;
			_SequenceFunction = null;
			_ParentSequenceContext = parentContext;
			// Required synchronization starts unsynchronized; any other type starts synchronized.
			_Synchronized = (syncType != SequenceSynchronizationType.Required) ? true : false;

			if (parentContext != null)
			{
				//	Synchronization type of the children context is derived from parent context.
				//	Child context should be always synchronized in case of Required synchronization type
				_Synchronized = parentContext.ContextInformation._Synchronized;
				//	Only sequence started from the thread managed by ZenbeFen.DtmAdapter.BrinoLin can be context switched.
				_SynchronousContinueAllowed = parentContext.ContextInformation._SynchronousContinueAllowed;
			}
			_SequenceDomainName = sequenceDomainName;
			_ManualLocalVariables = false;
			// A root context starts with the continue flag false; a child keeps the flag inherited
			// above. checkEntryPoint can set it again.
			if (parentContext == null)
			{
				_SynchronousContinueAllowed = false;
			}
		}

		#region	Properties
		public bool IsChildContext
		{
			get 
			{
				return _ParentSequenceContext != null;
			}
		}	//	IsChild

		[EditorBrowsable (EditorBrowsableState.Never)]
		public bool IsManualLocalVariables
		{
			get 
			{
				return _ManualLocalVariables;
			}
		}

		internal SequenceContext ParentSequenceContext
		{
			get
			{
				return _ParentSequenceContext;
			}
		}

		/// <summary>
		/// Locking uses the instance itself, so external lock(this) on it shares the same monitor.
		/// </summary>
		internal object SyncRoot
		{
			get
			{
				return this;
			}
		}
	

		public bool IsSynchronized
		{
			get
			{
				return _Synchronized;
			}
		}	//	IsSynchronized

		[EditorBrowsable (EditorBrowsableState.Never)]
		public bool IsSynchronousContinueAllowed
		{
			get
			{
				return _SynchronousContinueAllowed;
			}
		}	//	IsSynchronousContinueAllowed


		[EditorBrowsable (EditorBrowsableState.Never)]
		public	bool IsAutoDispose
		{
			get 
			{
				return _AutoDispose;
			}
		}	//	IsAutoDispose()


		[EditorBrowsable (EditorBrowsableState.Never)]
		public SequenceFunction SequenceFunction
		{
			get
			{
				return _SequenceFunction;
			}
			set
			{
				DbC.RequireParameterNotNull (this, value);
				//	First call
				bool	bSynchronized;
				// Always re-reads the attributes, so setting a new function can also turn the
				// manual locals and synchronous continue flags on.
				checkEntryPoint (value, out bSynchronized);
				// Once unsynchronized, a context stays unsynchronized; the entry point can only
				// switch a synchronized one off.
				if (_Synchronized)
				{
					//	Synchronization type of the children context is derived from parent context.
					//	Child context should be always synchronized in case of Required synchronization type
					if (ParentSequenceContext != null)
					{
						// A child whose entry point asks for a different mode than its parent
						// fails here.
						DbC.Assert (this, ParentSequenceContext.ContextInformation.IsSynchronized == bSynchronized, "Parent and child sequence must have same synchronization type");
					}
					_Synchronized = bSynchronized;
				}
				_SequenceFunction = value;
			}	//	set()
		}	//	SequenceFunction


		[EditorBrowsable (EditorBrowsableState.Never)]
		public SequenceDiagnosticThread DiagnosticThread
		{
			get
			{
				return this._DiagnosticThread;
			}
			set
			{
				this._DiagnosticThread = value;
			}
		}	//	DiagnosticThread


		public string SequenceDomainName
		{
			get
			{
				return _SequenceDomainName;
			}
		}
		#endregion


		#region Private Methods
		/// <summary>
		/// Newer sequences carry SequenceImplementationFoundAttribute with full options; plain
		/// [Sequence] methods stay synchronized with no extra options.
		/// </summary>
		private void checkEntryPoint (SequenceFunction entryPoint, out bool bSynchronized)
		{
			//	Sequences found before ZenbeFen.DtmAdapter.BrinoLin 1.8.28	will not fail to run. For them only syncronized execution will be allowed.
			bool			bSequenceAttributeFound = false;
			bSynchronized = true;
			Object[]		attributeDesciptors = null;

			attributeDesciptors = entryPoint.Method.GetCustomAttributes (typeof (SequenceImplementationFoundAttribute), false);
			if (attributeDesciptors.Length != 0)
			{
				// Only the first attribute is used, since the lookup excludes inherited attributes
				// and takes index 0.
				SequenceImplementationFoundAttribute	scriptAttribute = attributeDesciptors[0] as SequenceImplementationFoundAttribute;
				if (scriptAttribute.SequenceSynchronizationType == SequenceSynchronizationType.Required)
				{
					bSynchronized = false;
				}
				bSequenceAttributeFound = true;

				// check for the ManualLocalVariablesStorageAttribute
				attributeDesciptors = entryPoint.Method.GetCustomAttributes (typeof (ManualLocalVariablesStorageAttribute), false);
				if (attributeDesciptors.Length != 0)
				{
					_ManualLocalVariables = true;
				}

				// check for the SynchronousExecutionAllowedAttribute
				attributeDesciptors = entryPoint.Method.GetCustomAttributes (typeof (SynchronousExecutionAllowedAttribute), false);
				if (attributeDesciptors.Length != 0)
				{
					_SynchronousContinueAllowed = true;
				}
			}
			else
			{
				attributeDesciptors = entryPoint.Method.GetCustomAttributes (typeof (SequenceAttribute), false);
				if (attributeDesciptors.Length != 0)
				{
					bSequenceAttributeFound = true;
				}
			}
			// A method without either attribute is rejected as an entry point.
			DbC.Assert (this, bSequenceAttributeFound, "The attribute [Sequence] should be applied to ExecutionEntryPoint function.");
		}	//	checkEntryPoint()
		#endregion
	}	//	class SequenceContextInformation
}
