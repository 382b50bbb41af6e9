/*
 * Groups sequence contexts by the domain name stored in their context information. Each domain's
 * contexts sit in an ArrayList inside a Hashtable, and every operation runs under the table's
 * SyncRoot lock. A domain entry is created by the first AddSequence for that name. The matching
 * RemoveSequence deletes the entry and raises OnDomainEmpty when the list empties. The queries
 * treat an unknown domain as empty.
 */
using System;
using System.Collections;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.Implementation
{
	internal sealed class SequenceDomains
	{
		/// <summary>
		/// Name used by the overloads that take no domain argument.
		/// </summary>
		private const string		DefaultSequenceDomainName = "Default";
		private	Hashtable	_SequenceDomains = null;

		#region Ctors
		internal SequenceDomains()
		{
			_SequenceDomains = new Hashtable();
		}
		#endregion

		/// <summary>
		/// Raised from inside the lock, so handlers run while the table is locked. A handler on the
		/// same thread can call back into this class, because Monitor locks are re-entrant.
		/// </summary>
		public event EmptyDomainEventHandler OnDomainEmpty = null;
		public delegate void EmptyDomainEventHandler (string domainName);


		public string DefaultDomainName
		{
			get
			{
				return DefaultSequenceDomainName;
			}
		}	// DefaultDomainName


		#region	Collection operatins
		/// <summary>
		/// The list does not check for duplicates. Adding the same context twice stores it twice,
		/// and each RemoveSequence takes out one occurrence.
		/// </summary>
		internal	void AddSequence (SequenceContext context)
		{
			DbC.RequireParameterNotNull (this, context);
			lock (_SequenceDomains.SyncRoot)
			{
				string	domainName = context.ContextInformation.SequenceDomainName;
				if (!_SequenceDomains.Contains (domainName))
				{
					// Store domain on the first access
					_SequenceDomains [domainName] = new ArrayList();
				}
				(_SequenceDomains [domainName] as ArrayList).Add (context);
			}
			return;
		}	//	AddSequence()


		internal void RemoveSequence (SequenceContext context)
		{
			DbC.RequireParameterNotNull (this, context);
			lock (_SequenceDomains.SyncRoot)
			{
				// The context's domain must currently exist. Removing from an unknown domain fails
				// this requirement.
				DbC.Require (this, _SequenceDomains.Contains (context.ContextInformation.SequenceDomainName), 
											"The specified sequence was not found in sequence domains collection.");
				string			domainName = context.ContextInformation.SequenceDomainName;
				ArrayList		contexts = _SequenceDomains [domainName] as ArrayList;
				// ArrayList.Remove does nothing when the context is not in the list. The count
				// check below still runs.
				contexts.Remove (context);
				if (contexts.Count == 0)
				{
					_SequenceDomains.Remove (domainName);
					if(OnDomainEmpty!=null)
					{
						OnDomainEmpty (domainName);
					}
				}
			}
			return;
		}	//	RemoveSequence()


		/// <summary>
		/// Returns 0 for a domain that was never added or has already been removed.
		/// </summary>
		public int	GetSequencesCount (string domainName)
		{
			Int32		count = 0;
			lock (_SequenceDomains.SyncRoot)
			{
				if (_SequenceDomains.Contains (domainName))
				{
					count = (_SequenceDomains [domainName] as ArrayList).Count;
				}
			}
			return count;
		}	//	GetSequencesCount()


		public int	GetSequencesCount ()
		{
			return GetSequencesCount(DefaultDomainName);
		}	//	GetSequencesCount()


		public bool IsEmptyDomain ()
		{
			return IsEmptyDomain (DefaultDomainName);
		}	//	IsEmptyDomain()


		/// <summary>
		/// Returns true both for an unknown domain and for one whose list is empty.
		/// </summary>
		public bool IsEmptyDomain (string domainName)
		{
			bool	result = true;
			lock (_SequenceDomains.SyncRoot)
			{
				if (_SequenceDomains.Contains (domainName))
				{
					if ((_SequenceDomains [domainName] as ArrayList).Count > 0)
					{
						result = false;
					}
				}
			}
			return result;
		}	//	IsEmptyDomain()


		/// <summary>
		/// Returns a new array copied under the lock, or an empty array for an unknown domain.
		/// Callers can iterate it while contexts are added or removed.
		/// </summary>
		internal SequenceContext[] GetDomainSequences (string domainName)
		{
			SequenceContext[]	contexts = new SequenceContext[0];
			lock (_SequenceDomains.SyncRoot)
			{
				if (_SequenceDomains.Contains (domainName))
				{
					contexts = (SequenceContext[]) (_SequenceDomains [domainName] as ArrayList).ToArray (typeof (SequenceContext));
				}
			}
			return contexts;
		}	//	GetDomainSequences()
		#endregion
	}	//	class SequenceDomains
}
