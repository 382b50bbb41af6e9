using Fdi.DeviceAccess;

using System.Collections.Generic;


namespace Fdi.Ui.Web.Backend.Services
{
	/// <summary>
	/// Maps web UIP handles, starting at 1, to FDI invoke ids; all access goes through the lock.
	/// </summary>
	internal class OpenedUipMappings : IOpenedUipMappings
	{
		private readonly Dictionary<uint, InvokeId> _mappings = new Dictionary<uint, InvokeId>();
		private readonly object _lockMappings = new object();
		private uint _nextWebUipHandle = 1;

		/// <summary>
		/// Adds a new UIP opened mapping and returns the associated uip handle (which is used by the server for communication).
		/// </summary>
		public uint AddOpendUip(InvokeId fdiInvokeId)
		{
			uint newUipHandle;
			lock (_lockMappings)
			{
				newUipHandle = _nextWebUipHandle++;
				_mappings.Add(newUipHandle, fdiInvokeId);

			}
			return newUipHandle;
		}
		/// <summary>
		/// Returns FDI InvokeId assicoated with the specified uip handle.
		/// </summary>
		public InvokeId GetFdiInvokeId(uint uipHandle)
		{
			lock (_lockMappings)
			{
				if (_mappings.ContainsKey(uipHandle))
				{
					return _mappings[uipHandle];
				}
			}
			// Returns null for an unknown or already removed handle.
			return null;
		}
		/// <summary>
		/// Removes a web UIP handle and its corresponding UIP invoke id from the opened uip mapping.
		/// </summary>
		public void RemoveOpenedUip(uint webUipHandle)
		{
			lock (_lockMappings)
			{
				if (_mappings.ContainsKey(webUipHandle))
				{
					_mappings.Remove(webUipHandle);
				}
			}
		}
	}
}
