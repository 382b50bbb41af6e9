/*
 * Defines value equality for the parameter objects exchanged between services: Equals, GetHashCode
 * and the == and != operators all branch on the subclass-supplied UseCustomHashData flag. When it
 * is true, instances are compared through the ordered array a subclass fills in OnGetHashData,
 * which GetValidHashData collects and checks. When it is false, they are compared only by the
 * InternalObjectReference string. Equals and GetHashCode are sealed, so subclasses shape equality
 * only through these three members.
 */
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
	internal abstract class ServiceParameterBase
	{
		#region Constructor

		protected ServiceParameterBase()
		{
			
		}

		#endregion
	
		#region Abstract and virtual member functions

		protected abstract void OnGetHashData(ArrayList customHashFields);
		protected abstract string InternalObjectReference { get; }
		protected abstract bool UseCustomHashData { get; }

		#endregion
	
		#region Private/Protected Utilities

		/// <summary>
		/// Builds a fresh list on every call and lets the subclass fill it; an exception inside the
		/// callback, or a list left empty, is reported through DbC.Fail.
		/// </summary>
		private Object[] GetValidHashData()
		{
			ArrayList customHashFields = new ArrayList();
			try
			{
				OnGetHashData(customHashFields);
			}
			catch(Exception exception)
			{
				DbC.Fail(this, "Internal exception catched during the OnGetHashData function call. Exceptions are not allowed inside this call.", exception);
			}
			if (customHashFields.Count <= 0)
			{
				DbC.Fail(this, String.Format("The array with hash data cannot be left empty. Please fill the \"customHashFields\" array in function OnGetHashData with data fields or set the parameter \"useCustomHash\" in constructor to false. In this case the function OnGetHashData will be not called." +
					"Check type \"{0}\"", this.GetType().FullName));
			}
			return customHashFields.ToArray();
		}

		#endregion
	
		#region object's member functions overriden (redefined) here
		public sealed override bool Equals(object obj)
		{
			Boolean result = false;

			result = !object.Equals(obj, null);
			if (result)
			{
				// The runtime types must match exactly, so instances of two different subclasses
				// are never equal, even with identical hash data.
				result = this.GetType().Equals(obj.GetType());
				if (result)
				{
					ServiceParameterBase toCompare = (ServiceParameterBase)obj;

					if (UseCustomHashData)
					{
						Object[] thisHashData = this.GetValidHashData();
						Object[] otherHashData = toCompare.GetValidHashData();

						// Arrays are compared in order, element by element, with Object.Equals, so
						// [1, "a"] and ["a", 1] are unequal even though their XOR hash codes
						// match.
						result = (thisHashData.Length == otherHashData.Length);

						if (result)
						{
							for (int i = 0; i < thisHashData.Length; i++)
							{
								result = Object.Equals(thisHashData[i], otherHashData[i]);
								if (!result)
									break;
							}
						}
					}
					else
					{
						result = InternalObjectReference.Equals(toCompare.InternalObjectReference);
					}
				}
			}
			return result;
		}

		public sealed override int GetHashCode()
		{
			Int32 hashCode = 0;

			if (UseCustomHashData)
			{
				Object[] hashData = this.GetValidHashData();

				// Null elements are skipped and the rest are XORed, which ignores order and
				// cancels equal values: data [5, 5] gives 0.
				for (int i = 0; i < hashData.Length; i++)
				{
					if (hashData[i] != null)
						hashCode ^= hashData[i].GetHashCode();
				}
				// A zero result, such as from [5, 5] or an all-null array, is replaced by the
				// type's hash code.
				if (hashCode == 0)
					hashCode = this.GetType().GetHashCode();
			}
			else
			{
				hashCode = InternalObjectReference.GetHashCode();
			}
			return hashCode;
		}


		#endregion

		#region Operators

		/// <summary>
		/// Overrides operator == for correct comparison of class instances based on ITypes hash data.
		/// </summary>
		public static bool operator ==(ServiceParameterBase x, ServiceParameterBase y)
		{
			Boolean result = false;

			//Check if both are null
			Boolean bothAreNull = false;
			// Two null operands compare equal.
			if (Object.Equals(x, null) && Object.Equals(y, null))
			{
				bothAreNull = true;
				result = true;
			}

			if (!bothAreNull)
			{
				// With x not null, x.Equals(y) also covers y being null, which yields false.
				if (!Object.Equals(x, null))
				{
					result = x.Equals(y);
					bothAreNull = true;
				}
				else if (!Object.Equals(y, null))
				{
					// Here x is null and y is not, so y.Equals(null) yields false.
					result = y.Equals(x);
				}
			}
			return result;
		}

		/// <summary>
		/// Overrides operator != for correct comparison of class instances based on ITypes hash data.
		/// </summary>
		public static bool operator !=(ServiceParameterBase x, ServiceParameterBase y)
		{
			return !(x == y);
		}
		#endregion
	}
}
