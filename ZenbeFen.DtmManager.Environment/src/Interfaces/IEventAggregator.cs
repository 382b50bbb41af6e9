/*
 * Interface for subscribing actions to string-keyed messages and publishing an argument to them.
 */
using System;

namespace ZenbeFen.DtmManager.Environment.Interfaces
{
	public interface IEventAggregator
	{
		void Subscribe( string message, Action<object> action, bool persist = false );

		void Publish( string message, object arg );
	}
}
