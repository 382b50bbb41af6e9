using System;
using System.Globalization;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution
{
	/// <summary>
	/// This class aggregates the request identifier, result and response data from an asynchronous method call.
	/// </summary>
	internal class AsyncResult
	{
		/// <summary>
		/// The result is never null: the constructors either use the Success singleton or require a
		/// non-null value.
		/// </summary>
		private readonly BrinoLinException _Result;
		private readonly object[] _ResponseData;
		private readonly int _RequestIdentifier;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="requestIdentifier">The request identifier of this async replied request.</param>
		public AsyncResult(int requestIdentifier)
		{
			// An empty array instead of null means Length can be checked without a null test.
			_ResponseData = new object[0];
			_Result = BrinoLinException.Success;
			_RequestIdentifier = requestIdentifier;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="requestIdentifier">The request identifier of this async replied request.</param>
		/// <param name="result">The coroutine status code.</param>
		/// <param name="responseData">The response data from the component method call.</param>
		public AsyncResult(int requestIdentifier, BrinoLinException result, params object[] responseData)
		{
			DbC.RequireParameterNotNull(this, result);

			_Result = result;

			// An explicit null passed for the params array is replaced by an empty array.
			if ((responseData != null)) {
				_ResponseData = responseData;
			}
			else {
				_ResponseData = new object[0];
			}
			_RequestIdentifier = requestIdentifier;
		}

		/// <summary>
		/// Property for reading the response code.
		/// </summary>
		/// <returns>The response code from the async method call.</returns>
		public BrinoLinException ResponseCode
		{
			get { return _Result; }
		}

		/// <summary>
		/// Property for reading the response parameters.
		/// </summary>
		/// <returns>The response parameters from the async method call.</returns>
		public object[] ResponseParameters
		{
			get { return _ResponseData; }
		}

		/// <summary>
		/// Property for reading the response parameter.
		/// </summary>
		/// <returns>The response parameter from the async method call.</returns>
		protected object ResponseParameter
		{
			get {
				object parameter = null;
				// With no response data the parameter is null, so ToInt32 and ToBoolean return 0
				// or false and ToString returns an empty string.
				if ((_ResponseData.Length > 0)) {
					parameter = _ResponseData[0];
				}
				return parameter;
			}
		}

		/// <summary>
		/// Property for reading the request identifier
		/// </summary>
		/// <returns>The request identifier from the async method call.</returns>
		public int RequestIdentifier
		{
			get { return _RequestIdentifier; }
		}

		/// <summary>
		/// Check if the call was successful.
		/// </summary>
		/// <returns>True of false.</returns>
		public bool IsSuccessful()
		{
			bool isSuccsusful = false;
			if ((ResponseCode.IsSuccess() == true)) {
				isSuccsusful = true;
			}
			return isSuccsusful;
		}

		/// <summary>
		/// Returns the result data element as an int.
		/// </summary>
		/// <returns>The result as an int.</returns>
		public int ToInt32()
		{
			return Convert.ToInt32(ResponseParameter, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Returns the result data element as an object.
		/// </summary>
		/// <returns>The result as an object.</returns>
		public object ToObject()
		{
			return ResponseParameter;
		}

		/// <summary>
		/// Returns the result data element as a bool.
		/// </summary>
		/// <returns>The result as a bool.</returns>
		public bool ToBoolean()
		{
			return Convert.ToBoolean(ResponseParameter, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Returns the result data element as a string.
		/// </summary>
		/// <returns>The result as a string.</returns>
		public override string ToString()
		{
			return Convert.ToString(ResponseParameter, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Assert an expected number of response parameters in the result.
		/// </summary>
		/// <param name="expectedCount">The number of expected response parameters.</param>
		public void AssertResponseParameters(int expectedCount)
		{
			if ((expectedCount != _ResponseData.Length)) {
				// Fail follows the DbC mode, so in assertion mode a wrong count is only reported
				// and execution goes on.
				DbC.Fail(this, "amount of ResponseData inconsistent: expected: " + expectedCount + " present: " + _ResponseData.Length);
			}
		}
	}
}
