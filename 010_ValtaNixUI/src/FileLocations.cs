/*
 * Builds the per-user paths where the UI keeps its data files. The folder sits under
 * LocalApplicationData and is named from the CompleteManufacturerName and SoftwareName application
 * resources, and the file names inside start with SoftwareName. The static fields are computed
 * once, on first use of the class, so Application.Current and both resources must exist by then.
 * Call EnsureDataFilePathsExist before writing any of these files.
 */
using System;
using System.IO;

namespace ValtaNix.UI
{
    static class FileLocations
    {
        public static readonly String LocalDataFilesFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            (String)System.Windows.Application.Current.Resources["CompleteManufacturerName"],
            (String)System.Windows.Application.Current.Resources["SoftwareName"]); 

        /// <summary>
        /// For a SoftwareName of X this gives X.dat; the paths below follow the same pattern, for
        /// example X.Decoders.Order.txt.
        /// </summary>
        public static readonly String UserCredentialsFilePath = Path.Combine(LocalDataFilesFolder, (String)System.Windows.Application.Current.Resources["SoftwareName"] + ".dat");

        public static readonly String OrderedDecodersListFilePath = Path.Combine(LocalDataFilesFolder, (String)System.Windows.Application.Current.Resources["SoftwareName"] + ".Decoders.Order.txt");
        public static readonly String OrderedEncodersListFilePath = Path.Combine(LocalDataFilesFolder, (String)System.Windows.Application.Current.Resources["SoftwareName"] + ".Encoders.Order.txt");

        public static readonly String MainWindowLayoutFilePath = Path.Combine(LocalDataFilesFolder, (String)System.Windows.Application.Current.Resources["SoftwareName"] + ".MainWindowLayout.xml");
        public static readonly String EncoderSettingsWindowLayoutFilePath = Path.Combine(LocalDataFilesFolder, (String)System.Windows.Application.Current.Resources["SoftwareName"] + ".EncoderWindowLayout.xml");
        public static readonly String DecoderSettingsWindowLayoutFilePath = Path.Combine(LocalDataFilesFolder, (String)System.Windows.Application.Current.Resources["SoftwareName"] + ".DecoderWindowLayout.xml");

        public static void EnsureDataFilePathsExist()
        {
            if (!Directory.Exists(LocalDataFilesFolder))
            {
                // CreateDirectory also creates any missing parent folders, such as the
                // manufacturer folder.
                Directory.CreateDirectory(LocalDataFilesFolder);
            }
        }
    }
}
