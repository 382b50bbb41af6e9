using System;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Text;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
using Microsoft.Win32;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract
{
	/// <summary>
	/// This class provides design by contract support for all BrinoLin components
	/// </summary>
	/// <remarks>
	/// This design by contract support utility provides DBC support
	/// standalone as well as in distributed environments. Additionally
	/// the use of assertions instead of exception for testing and development
	/// purposes is supported.
	/// The support of distributed environments is enabled by exception
	/// transmission between server and client modules. In this case only
	/// the exceptions are used as medium.
	/// The use of assertions is environment dependent and can be done by
	/// setting the UseAssertions flag. The use of assertions is only possible
	/// in local environments. In field the exceptions medium has to be used.
	/// Because local environments typically don't have a server/client distribution
	/// all testing and development activities should be done via assertion whereas
	/// field use and production should be done via exception medium.
	/// Note that the assertion options do not supply persistence in future implementations
	/// every failed check will result in the same behaviour - namely the throwing of an
	/// appropriate design by contract exception. So the UseAssertions flag should not be
	/// toggled during the runtime of a single application. This is not checked explicitly
	/// such that toggling of the flag can lead to undefined behaviour of the component
	/// under test.
	/// </remarks>
	internal sealed class DbC
	{
		// flags
		private static bool useAssertions;


		/// <summary>
		/// The message is built only when the check fails, so passing checks pay nothing for
		/// formatting.
		/// </summary>
		public static void Require(object o, bool assertion, LazyString message)
		{
			if ((assertion == false)) {
				Require(o, assertion, message.ToString());
			}
		}
		public static void Require(object o, bool assertion, string message)
		{
			if ((assertion == false)) {
				// The debugger break always happens before the choice between throwing and
				// returning, so it fires in assertion mode too.
				BreakIntoDebugger();
				if (UseExceptions) {
					throw new PreconditionException(message);
				}
				else {
					// In assertion mode a failed check returns, and the caller continues with the
					// violated condition.
					return;
				}
			}
		}

		/// <summary>
		/// This method will check an array of objects to not equal null.
		/// </summary>
		/// <param name="o">The object instance that will be referenced in the BreakIntoDebugger function.</param>
		/// <param name="parameters">An array of objects to check.</param>
		public static void RequireParameterNotNull(object o, params object[] parameters)
		{
			// A null params array throws NullReferenceException here instead of a
			// PreconditionException.
			foreach (object parameter in parameters)
			{
				RequireParameterNotNull(o, parameter);
			}
		}
		
		public static void RequireParameterNotNull(object o, object parameter)
		{
			if ((parameter == null)) {
				BreakIntoDebugger();
				if (UseExceptions) {
					throw new PreconditionException("DbC Precondition failed: Parameter is null");
				}
				else {
					return;
				}
			}
		}

		/// <summary>
		/// This method will check an array of objects to not equal null.
		/// </summary>
		/// <param name="o">The object instance that will be referenced in the BreakIntoDebugger function.</param>
		/// <param name="members">An array of objects to check.</param>
		public static void RequireMemberNotNull(object o, params object[] members)
		{
			// Checking stops at the first null member; later members are not examined.
			foreach (object member in members)
			{
				if (member == null)
				{
					BreakIntoDebugger();
					if (UseExceptions)
					{
						throw new PreconditionException("DbC Precondition failed: Member is null");
					}
					else
					{
						return;
					}
				}
			}
		}

		public static void RequireNotDisposed(object o, bool isDisposed)
		{
			if ((isDisposed == true)) {
				BreakIntoDebugger();
				if (UseExceptions) {
					throw new PreconditionException("DbC Precondition failed: Object already disposed");
				}
				else {
					return;
				}
			}
		}

		public static void Ensure(object o, bool assertion, string message)
		{
			if ((assertion == false)) {
				BreakIntoDebugger();
				if (UseExceptions) {
					throw new PostconditionException(message);
				}
				else {
					return;
				}
			}
		}
		public static void Ensure(object o, bool assertion, LazyString message)
		{
			if ((assertion == false)) {
				BreakIntoDebugger();
				if (UseExceptions) {
					throw new PostconditionException(message.ToString());
				}
				else {
					return;
				}
			}
		}
		public static void Ensure(object o, bool assertion, string message, Exception inner)
		{
			if ((assertion == false)) {
				BreakIntoDebugger();
				if (UseExceptions) {
					throw new PostconditionException(message, inner);
				}
				else {
					return;
				}
			}
		}

		public static void Invariant(object o, bool assertion, string message)
		{
			if ((assertion == false)) {
				BreakIntoDebugger();
				if (UseExceptions) {
					throw new InvariantException(message);
				}
				else {
					return;
				}
			}
		}
		public static void Invariant(object o, bool assertion, string message, Exception inner)
		{
			if ((assertion == false)) {
				BreakIntoDebugger();
				if (UseExceptions) {
					throw new InvariantException(message, inner);
				}
				else {
					return;
				}
			}
		}

		public static void Assert(object o, bool assertion, string message)
		{
			if ((assertion == false)) {
				BreakIntoDebugger();
				if (UseExceptions) {
					throw new AssertionException(message);
				}
				else {
					return;
				}
			}
		}
		public static void Assert(object o, bool assertion, LazyString message)
		{
			if ((assertion == false)) {
				BreakIntoDebugger();
				if (UseExceptions) {
					throw new AssertionException(message.ToString());
				}
				else {
					return;
				}
			}
		}
		public static void Assert(object o, bool assertion, LazyString message, Exception inner)
		{
			if ((assertion == false)) {
				BreakIntoDebugger();
				if (UseExceptions) {
					throw new AssertionException(message.ToString(), inner);
				}
				else {
					return;
				}
			}
		}
		public static void Assert(object o, BrinoLinException assertion, string message)
		{
			if ((assertion.IsSuccess() == false)) {
				BreakIntoDebugger();
				if (UseExceptions) {
					throw new AssertionException(message, assertion);
				}
				else {
					return;
				}
			}
		}

		/// <summary>
		/// This overload ignores UseAssertions and always throws once the check fails.
		/// </summary>
		public static void Assert(object o, bool assertion, Type exType, string message, Exception innerException)
		{
			if ((assertion == false)) {
				// try to instantiate the specific exception
				Exception ex = null;
				try {
					// find constructor with matching parameter list
					object[] paramList = new object[] { message, innerException };


					// instantiate specific exception for given type
					ex = Activator.CreateInstance(exType, paramList) as Exception;
				}
				catch (Exception) {
					// ignore exceptions
				}
				// fall back to a generic exception if the specific one could not be created
				if ((ex == null)) {
					ex = new Exception(message, innerException);
				}
				BreakIntoDebugger();
				throw ex;
			}
		}
		public static void Assert(object o, bool assertion, Type exType, LazyString message, Exception innerException)
		{
			if ((assertion == false)) {
				// try to instantiate the specific exception
				Exception ex = null;
				try {
					// find constructor with matching parameter list
					object[] paramList = new object[] { message.ToString(), innerException };


					// instantiate specific exception for given type
					ex = Activator.CreateInstance(exType, paramList) as Exception;
				}
				catch (Exception) {
					// ignore exceptions
				}
				// fall back to a generic exception if the specific one could not be created
				if ((ex == null)) {
					ex = new Exception(message.ToString(), innerException);
				}
				BreakIntoDebugger();
				throw ex;
			}
		}

		public static void Assert(object o, bool assertion, Type exType, string message)
		{
			Assert(o, assertion, exType, message, null);
		}
		public static void Assert(object o, bool assertion, Type exType, LazyString message)
		{
			Assert(o, assertion, exType, message, null);
		}

		public static void Assert(object o, bool assertion, string message, Exception inner)
		{
			if ((assertion == false)) {
				BreakIntoDebugger();
				if (UseExceptions) {
					throw new AssertionException(message, inner);
				}
				else {
					return;
				}
			}
		}

		public static void Fail(object o, string message)
		{
			// Fail is an Assert with a fixed false condition, so in assertion mode it returns
			// after the optional debugger break.
			Assert(o, false, message);
		}
		public static void Fail(object o, Type exType, string message)
		{
			Assert(o, false, exType, message);
		}
		public static void Fail(object o, string message, Exception inner)
		{
			Assert(o, false, message, inner);
		}
		public static void Fail(object o, Type exType, string message, Exception inner)
		{
			Assert(o, false, exType, message, inner);
		}

		/// <summary>
		/// Setter and Getter for status of DbC use
		/// </summary>
		public static bool UseAssertions
		{
			get {
				return useAssertions;
			}
			set {
				useAssertions = value;
			}
		}

		/// <summary>
		/// Hide constructor, this class provides static members only.
		/// </summary>
		private DbC()
		{
		}

		/// <summary>
		/// Getter for oppsoite status of assertions
		/// </summary>
		private static bool UseExceptions
		{
			get {
				// Exceptions are the default, because the flag starts as false.
				return !useAssertions;
			}
		}
		/// <summary>
		/// internal helper method for debugging backtrace.
		/// </summary>
		private static void BreakIntoDebugger()
		{
			// The registry is read on every failed check, so the switch can be changed while the
			// program runs.
			RegistryKey regKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ZenbeFen\\BrinoLin\\Infrastructure\\DesignByContract",
				false
				);
            bool debug = false;

			if ((regKey != null)) {
				// The value must be a string; a DWORD value would make the cast fail, and text
				// other than true or false makes Convert throw.
				debug = Convert.ToBoolean((string)regKey.GetValue("EnableDebuggerBeforeThrow"));
				regKey.Close();
			}
			// Call the Break method only if it is enabled in the registry
			if (debug) {
				System.Diagnostics.Debugger.Break();
			}
		}
	}
}
