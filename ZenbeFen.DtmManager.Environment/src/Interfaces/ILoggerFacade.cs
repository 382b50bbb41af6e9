using System;

namespace ZenbeFen.DtmManager.Environment.Interfaces
{
	/// <summary>
	/// Logging interface with error, info, warning and debug levels, each taking a message and an
	/// optional exception.
	/// </summary>
	public interface ILoggerFacade
	{
		void Error( string message, Exception exception = null );

		void Info( string message, Exception exception = null );

		void Warn(string message, Exception exception = null);

		void Debug( string message, Exception exception = null);
	}
}
