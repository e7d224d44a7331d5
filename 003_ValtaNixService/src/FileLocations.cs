/*
 * Builds a data folder path under the common application data folder, with manufacturer and
 * software name subfolders, and places the device store XML file inside it.
 * EnsureDataFilePathsExist creates that folder, including any missing parents, when it is absent.
 */
using System;
using System.IO;

namespace ValtaNix.Service
{
    internal static class FileLocations
    {
        public static readonly string LocalDataFilesFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            ThemeInfo.ManufacturerName,
            ThemeInfo.SoftwareName);

        public static readonly string DevicesStoreXmlFilePath = 
            Path.Combine(LocalDataFilesFolder, "DeviceStore.xml");

        public static void EnsureDataFilePathsExist()
        {
            if (!Directory.Exists(LocalDataFilesFolder))
                Directory.CreateDirectory(LocalDataFilesFolder);
        }
    }
}
