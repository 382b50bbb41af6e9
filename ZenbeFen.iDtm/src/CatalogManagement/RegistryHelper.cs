/*
 * Records a catalog change under a fixed key in the current user's registry by writing a new GUID
 * and a time stamp comment, creating the key when absent. Every failure is printed to the console
 * rather than thrown, so callers are not told whether the write happened.
 */
using System;
using Microsoft.Win32;

namespace ZenbeFen.iDtm.CatalogManagement;

public static class RegistryHelper
{
    public const string KeyPath = "SOFTWARE\\FDT\\DTMCatalogUpdates";
    public const string ValueNameOfModificationFlag = "ModificationFlag";

    public static void SetCatalogModificationFlag()
    {
        try
        {
            //RegistryHive.CurrentUser because FDT is in UserContext
            using var registryKey = Registry.CurrentUser.OpenSubKey(KeyPath, true);
            // OpenSubKey returns null when the key is missing; CreateSubKey then creates it and
            // opens it for writing.
            if (registryKey == null)
            {
                using var key = Registry.CurrentUser.CreateSubKey(KeyPath);
                SetValues(key);
            }
            else
            {
                SetValues(registryKey);
            }
        }
        catch (Exception exception)
        {
            Console.WriteLine(exception);
        }
    }

    private static void SetValues(RegistryKey registryKey)
    {
        try
        {
            var modificationDate = DateTime.Now;
            // The date and time text follow the current culture's formats.
            var modificationComment = "iDTM-FDI " + modificationDate.ToShortDateString() + " " + modificationDate.ToLongTimeString();
            registryKey.SetValue("ModificationComment", modificationComment);
            // A new GUID on every call makes the value differ from any earlier one, so readers
            // comparing it can tell a modification happened.
            registryKey.SetValue(ValueNameOfModificationFlag, Guid.NewGuid().ToString());
        }
        catch (Exception exception)
        {
            Console.WriteLine(exception);
        }
    }
}
