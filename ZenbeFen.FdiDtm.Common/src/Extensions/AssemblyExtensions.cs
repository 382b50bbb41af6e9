using System;
using System.IO;
using System.Reflection;

namespace ZenbeFen.FdiDtm.Common.Extensions
{
    /// <summary>
    /// extends <see cref="Assembly"/>.
    /// </summary>
    public static class AssemblyExtensions
    {
        /// <summary>
        /// Gets the compile time of the given assembly.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns>Returns the compile time.</returns>
        public static DateTime GetCompileTime(this Assembly assembly)
        {
            // Only the first 2048 bytes are read, so the PE header must start within that range.
            var fileBytes = new byte[2048];
            using (var fileStream = new FileStream(assembly.Location, FileMode.Open, FileAccess.Read))
            {
                fileStream.Read(fileBytes, 0, 2048);
            }
            // Offset 60 of a PE file holds the offset of the PE header; the linker timestamp sits
            // eight bytes past it, as seconds since 1970 UTC.
            var pe = BitConverter.ToInt32(fileBytes, 60);
            var linkerTimestamp = BitConverter.ToInt32(fileBytes, pe + 8);
            return TimeZoneInfo.ConvertTimeFromUtc(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(linkerTimestamp), TimeZoneInfo.Local);
        }
    }
}
