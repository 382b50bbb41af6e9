/*
 * Keeps the loaded DTM wrappers and forwards requests to them. DtmCollection holds two hashtables,
 * both keyed by the SystemTag of the instance's DtmReference, so a Dtm can be found from either a
 * DtmReference or a DtmInstance. Add stamps the instance id on the Dtm before storing it, and
 * Remove(DtmInstance) clears both tables. Dtm wraps an IDtm plus an instance id and a counter, and
 * Execute maps a RequestSignal onto one of four calls on the wrapped object.
 */
using System;
using System.Collections;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using Jigfdt.Fdt100;
using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;
using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology.DtmAccessService;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host
{
	/// <summary>
	/// This class is used by NET client to get access to the topology settings.  
	/// See class Dtm
	/// </summary>	
	internal class DtmCollection
	{
		#region Constructor

		public DtmCollection()
		{
			_InstanceIdToDtm = new Hashtable();
			_ReferenceIdToDtm = new Hashtable();
		}

		#endregion

		#region Methods

		/// <summary>
		/// The Dtm is stamped with its id before either insert, and Hashtable.Add throws on a
		/// duplicate SystemTag, so a second Add with the same tag fails but still leaves the new id
		/// set.
		/// </summary>
		public void Add(DtmInstance instanceId, Dtm dtm)
		{
			dtm.SetInstanceId(instanceId);

			DtmReference referenceId = instanceId.DtmReference;
			
			_ReferenceIdToDtm.Add(referenceId.SystemTag, dtm);
			_InstanceIdToDtm.Add(instanceId.DtmReference.SystemTag, dtm);
		}

		public Dtm GetDtm(DtmReference id)
		{
			// The Hashtable indexer returns null for an unknown tag, so this lookup returns null
			// instead of throwing.
			return (Dtm) _ReferenceIdToDtm[id.SystemTag];
		}

		public Dtm GetDtm(DtmInstance id)
		{
			return (Dtm) _InstanceIdToDtm[id.DtmReference.SystemTag];
		}

		/// <summary>
		/// Private; it is reached only through Remove(DtmInstance), and Hashtable.Remove does
		/// nothing for a missing key.
		/// </summary>
		private void Remove(DtmReference id)
		{
			_ReferenceIdToDtm.Remove(id.SystemTag);
		}

		public void Remove(DtmInstance id)
		{
			_InstanceIdToDtm.Remove(id.DtmReference.SystemTag);

			this.Remove(id.DtmReference);
		}
		#endregion

		#region Private Fields

		private Hashtable _ReferenceIdToDtm;
		private Hashtable _InstanceIdToDtm;

		#endregion
	}

    /// <summary>
    /// This class is used by NET client to get access to the parameter settings.
    /// The host maintains one instance of this class.
    /// </summary>
    internal class Dtm
    {
        #region Constructor

        /// <summary>
        /// This constructor is invoked from DtmFactory whenever a new DTM is loaded/created.
        /// </summary>
        /// <param name="dtm"></param>
        internal Dtm(IDtm dtm)
        {
            _Dtm = dtm;
            _InstanceId = null;
            _Count = 0;
        }

        #endregion
       
        #region Public Methods

        public DtmInstance GetInstanceId()
        {
            return _InstanceId;
        }

        public void SetInstanceId(DtmInstance instanceId)
        {
            _InstanceId = instanceId;
        }

        /// <summary>
        /// GetCount returns the net number of Increment calls minus Decrement calls since
        /// construction.
        /// </summary>
        public void Increment()
        {
            _Count++;
        }

        public void Decrement()
        {
            _Count--;
        }

        public int GetCount()
        {
            return _Count;
        }

        /// <summary>
        /// args[0] is never read; the payload starts at args[1]. A signal not matched below goes to
        /// DbC.Fail, and null is returned if that call comes back.
        /// </summary>
        public Object Execute(RequestSignal requestSignal, params object[] args)
        {
            object result = null;

            if (requestSignal == FDTSignals.IDtm.InvokeFunctionRequest.Request)
            {
                result = _Dtm.InvokeFunctionRequest((String)args[1], (String)args[2]);
            }
            else if (requestSignal == FDTSignals.IDtmParameter.Outgoing.GetParameters.Request)
            {
                // The wrapped IDtm is cast to the needed interface at call time, so a DTM that
                // does not implement IDtmParameter throws InvalidCastException here.
                result = ((IDtmParameter)_Dtm).GetParameters((string)args[1]);
            }
            else if (requestSignal == FDTSignals.IDtmParameter.Outgoing.SetParameters.Request)
            {
                result = ((IDtmParameter)_Dtm).SetParameters((string)args[1], (string)args[2]);
            }
            else if (requestSignal == FDTSignals.IDtmChannel.Outgoing.GetChannels.Request)
            {
                // GetChannels takes no arguments, so args is ignored for this signal.
                result = ((IDtmChannel)_Dtm).GetChannels();
            }
            else
            {
                DbC.Fail(this, "Method not supported");
            }

            return result;
        }
        #endregion

        #region Private Fields

        private IDtm _Dtm;
        private DtmInstance _InstanceId;
        private int _Count;

        #endregion
    }
}
