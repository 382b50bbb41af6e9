namespace ZenbeFen.DtmAdapter.Extensions
{
    using System.Globalization;

    internal static class StringExtensions
    {
        /// <summary>The name with its first letter in lower case, as FDT attribute names are written ("StorageState" gives "storageState").</summary>
        public static string ToCamelCaseString(this string name)
        {
            return string.IsNullOrEmpty(name) ? name : char.ToLower(name[0], CultureInfo.InvariantCulture) + name.Substring(1);
        }
    }
}
