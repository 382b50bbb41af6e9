using System.IO;

namespace ZenbeFen.DtmManager.Environment.CommonExtensions
{
	/// <summary>
	/// Path extension methods.
	/// </summary>
	public static class PathExtensions
	{
		/// <summary>
		/// Check String is path to directory.
		/// </summary>
		public static bool IsDirectory( this string path ) => (File.GetAttributes( path ) & FileAttributes.Directory) == FileAttributes.Directory;

		/// <summary>
		/// Check destination path exists either is file or directory.
		/// </summary>
		public static bool FileOrDirectoryExists( this string path ) => File.Exists( path ) || Directory.Exists( path );
	}
}
