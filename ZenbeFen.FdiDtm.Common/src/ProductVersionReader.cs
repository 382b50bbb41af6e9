/*
 * Reads a product version from the first line and a date from the second line of a fixed-name text
 * file in a folder. Each Read overload builds the path, reads all lines once into a list, then
 * parses them from that list. When the file is missing, unreadable, too short or unparsable, the
 * version falls back to the executing assembly's version and the date falls back to that
 * assembly's compile time.
 */
using ZenbeFen.FdiDtm.Common.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace ZenbeFen.FdiDtm.Common
{
    public sealed class ProductVersionReader
    {
        public const string FileName = "ProductVersion.txt";

        public static void Read(string folderName, out Version version, out DateTime date)
        {
            var path = Path.Combine(folderName, FileName);
            var lines = ReadFile(path);
            version = ParseVersion(path, lines);
            date = ParseDate(path, lines);
        }

        public static void Read(string folderName, out Version version)
        {
            var path = Path.Combine(folderName, FileName);
            version = null;
            var lines = ReadFile(path);
            version = ParseVersion(path, lines);
        }

        /// <summary>
        /// A missing file gives an empty list, and any read error is swallowed, keeping only the
        /// lines read so far.
        /// </summary>
        private static List<string> ReadFile(string path)
        {
            var result = new List<string>();
            if (File.Exists(path))
            {
                try
                {
                    using (var reader = new StreamReader(path))
                    {
                        while (reader.Peek() >= 0)
                        {
                            result.Add(reader.ReadLine());
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        private static Version ParseVersion(string path, List<string> lines)
        {
            Version result = null;
            if (lines.Count < 1 || !Version.TryParse(lines[0].Trim(), out result))
            {
                result = Assembly.GetExecutingAssembly().GetName().Version;
            }
            return result;
        }

        private static DateTime ParseDate(string path, List<string> lines)
        {
            DateTime result;
            // DateTime.TryParse uses the current culture, so the same date text can parse
            // differently on different machines.
            if (lines.Count < 2 || !DateTime.TryParse(lines[1].Trim(), out result))
            {
                result = typeof(ProductVersionReader).Assembly.GetCompileTime();
            }
            return result;
        }
    }
}
