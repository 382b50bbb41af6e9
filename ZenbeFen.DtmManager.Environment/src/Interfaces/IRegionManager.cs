/*
 * Interface for requesting that a named region navigate to a given type.
 */
using System;

namespace ZenbeFen.DtmManager.Environment.Interfaces
{
	public interface IRegionManager
	{
		void RequestNavigate( string regionName, Type type );
	}
}
