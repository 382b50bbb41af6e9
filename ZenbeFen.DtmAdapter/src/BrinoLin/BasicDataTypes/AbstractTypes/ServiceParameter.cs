using System;
using System.Collections;
using System.Xml.Serialization;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;

namespace ZenbeFen.DtmAdapter.BrinoLin.BasicDataTypes.AbstractTypes
{
	/// <summary>
	/// An abstract class serves as base class for all values exchanged 
	/// between service providers and service clients.
	/// </summary>
	[Serializable()]
	internal abstract class ServiceParameter : ServiceParameterBase
	{
		#region Protected Constructors

		/// <summary>
		/// Instanciates an instance derived from the type ServiceParameter.
		/// </summary>
		/// <param name="useCustomHash">
		/// If the value is set to true the OnGetHashData function is subsequently
		/// called and all objects added to the array are used to generate the hash value
		/// for this instance.  If the value is set to false the OnGetHashData is not 
		/// called and the hash code is generated without calling this function once.
		/// </param>
		protected ServiceParameter(Boolean useCustomHash)
		{
			// When false, equality and hashing use only the per-instance GUID string, so every
			// instance equals only itself.
			_UseCustomHashData = useCustomHash;

			// A fresh GUID per instance gives reference-like identity that still compares by
			// value.
			_InternalObjectReference = Guid.NewGuid().ToString();
		}
		/// <summary>
		/// Here the subclasses can declare elements of the subclasses determine the uniqueness of an instance. 
		/// </summary>
		protected override void OnGetHashData(ArrayList customHashFields)
		{
			// Subclasses that pass true to the constructor must override this; otherwise the first
			// Equals or GetHashCode call fails.
			DbC.Fail(this, String.Format("OnGetHashData(customHashFields) must be overriden in subclass \"{0}\"", this.GetType()));
		}

		#endregion

		#region Virtual methods

		protected sealed override string InternalObjectReference
		{
			get
			{
				return _InternalObjectReference;
			}
		}

		protected sealed override bool UseCustomHashData
		{
			get
			{
				return _UseCustomHashData;
			}
		}

		#endregion

		/// <summary>
		/// Holds the reference of an internal object used 
		/// to assure the purity of a ServiceParameterBase instance. 
		/// Should the reference of this object be modified the intance will be recognized
		/// as different from the other considered equal.
		/// The counterpart of this approach is one that calculates a hascode
		/// based only on elements of the ServiceParameterBase class.
		/// </summary>
		private readonly String _InternalObjectReference;
		/// <summary>
		/// Holds the flag that controls whether custom hash data should be considered or not.
		/// </summary>
		private readonly Boolean _UseCustomHashData;

	}
}
