/*
 * Describes one document of a device type by kind, identifier and file path, set only in the
 * constructor.
 */
namespace ZenbeFen.DtmManager.Interfaces.DataObjects
{
	public class DeviceTypeDocument
	{
		public DeviceTypeDocument(DeviceTypeDocumentType type, string id, string path)
		{
			Type = type;
			Id = id;
			Path = path;
		}

		public DeviceTypeDocumentType Type { get; private set; }
		public string Id { get; private set; }
		public string Path { get; private set; }
	}
}
