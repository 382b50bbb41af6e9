/*
 * Orders package files by the integer before the first dot of their names. Both sorting methods
 * parse that integer with GetSerialNumber, skip files without one, key an ascending SortedList by
 * it and return the files in key order. The directory extension applies this to a folder's *.fdix
 * files.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZenbeFen.DtmManager.Infrastructure.PackageManagement
{
	public sealed class UserPackageComparer : IComparer<int>
	{
		public int Compare(int x, int y)
		{
			if (x == y)
				return 0;
			if (x > y)
				return 1;
			return -1;
		}

        public static List<FileInfo> SortPackages(IEnumerable<FileInfo> unsortedFiles)
		{
		    var sortedList = new List<FileInfo>();

            var sortDict = new SortedList<int, FileInfo>(new UserPackageComparer());
            foreach (var ufile in unsortedFiles)
            {
                int serialNumber;
                if (GetSerialNumber(ufile.Name, out serialNumber))
                {
                    // A repeated number keeps the first file seen and drops later ones; e.g.
                    // 3.a.fdix and 03.b.fdix both parse to 3.
                    if (!sortDict.ContainsKey(serialNumber))
                        sortDict.Add(serialNumber, ufile);
                }
            }

            foreach (var file in sortDict.Values)
            {
                sortedList.Add(file);
            }

		    return sortedList;
		}

        public static List<FileInfo> GetSortedPackages(IEnumerable<FileInfo> unsortedFiles)
		{
            var sortedList = new List<FileInfo>();
            
            var sortDict = new SortedList<int, FileInfo>(new UserPackageComparer());
            foreach (var ufile in unsortedFiles)
            {
                int serialNumber;
                if (GetSerialNumber(ufile.Name, out serialNumber))                
                {
                    // Unlike SortPackages, a repeated number makes SortedList.Add throw
                    // ArgumentException.
                    sortDict.Add(serialNumber, ufile);
                }
            }

            foreach (var file in sortDict.Values)
            {
                sortedList.Add(file);
            }

		    return sortedList;
		}

		public static bool GetSerialNumber(string name, out int number)
		{
		    number = -1;
            bool flag = false;
            // E.g. 12.pkg.fdix yields 12. A name with no dot returns false with number -1, and a
            // non-numeric prefix such as v2.fdix returns false with number 0 from TryParse.
            int nameEndPos = name.IndexOf(".");
            if ((nameEndPos != -1) && int.TryParse(name.Substring(0, nameEndPos), out number))
			{
				flag = true;
			}
			
            return flag;
		}
	}

	public static class DirectoryInfoExtensions
	{
        public static List<FileInfo> ToSortedPackagesList(this DirectoryInfo directoryInfo)
		{
			var unsortedFiles = directoryInfo.GetFiles("*.fdix");
			if (unsortedFiles.Length > 0)
			{
				return UserPackageComparer.SortPackages(unsortedFiles);
			}
			return new List<FileInfo>();
		}
	}
}
