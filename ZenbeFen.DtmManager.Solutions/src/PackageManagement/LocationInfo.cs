/*
 * Holds a generated folder name together with its full path.
 */
namespace ZenbeFen.DtmManager.Solutions.PackageManagement
{
	class LocationInfo
	{
		public string LocationName { get; set; }
		public string LocationPath { get; set; }
	}
}
