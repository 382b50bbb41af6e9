using System;
using System.Reflection;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AssemblyUtils
{
    /// <summary>
    /// Provides utilities to use specific local operating system properties 
    /// for the given assembly.
	/// </summary>
	internal sealed class AssemblyHelper
	{
		// Do not instantiate
		private AssemblyHelper()
		{
		}

        /// <summary>
        /// Returns the fully qualified path to where the given assembly
        /// is actually located instead of the default copy that's placed
        /// into the shadow directory.
        /// </summary>
        /// <param name="assembly">
        /// The assembly to locate.
        /// </param>
        /// <returns>
        /// The fully qualified path where the assembly resides.
        /// </returns>
		public static String LocalPath(Assembly assembly)
		{
			// Works from the code base rather than Location, so the result is the original file
			// and not the shadow copy.
			return new Uri(assembly.EscapedCodeBase).LocalPath;
		}
	}
}
