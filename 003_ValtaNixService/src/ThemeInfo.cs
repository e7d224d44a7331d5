/*
 * Supplies a manufacturer name and a software name, starting from built-in defaults and overriding
 * them once, in the static constructor, from a XAML file beside the application if one exists. The
 * file is scanned as a stream of XAML nodes: a value node equal to a key string arms a flag, and
 * the next value node becomes that field's value. Any failure while locating or reading the file
 * is swallowed, leaving whichever values were already set.
 */
namespace ValtaNix.Service
{
    using System;
    using System.IO;
    using System.Xaml;

    internal static class ThemeInfo
    {
        static ThemeInfo()
        {
            ManufacturerName = "Matrox Graphics";
            SoftwareName = "ValtaNix";

            try
            {
                string customThemePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValtaNixThemeCustom.xaml");

                if (File.Exists(customThemePath))
                {
                    try
                    {
                        using (var reader = new XamlXmlReader(customThemePath))
                        {
                            var nextNodeIsManufacturerNodeValue = false;
                            var nextNodeIsApplicationNameNodeValue = false;
                            var fieldsFound = 0;

                            // Reading stops once two values have been assigned or the file ends; a
                            // key appearing twice counts twice, so the other field can stay at its
                            // default.
                            while (fieldsFound < 2 && reader.Read())
                            {
                                if (reader.NodeType == XamlNodeType.Value)
                                {
                                    // The armed flag is checked before the key match, so the value
                                    // following a key is taken as-is, even if it equals a key
                                    // string.
                                    if (nextNodeIsManufacturerNodeValue)
                                    {
                                        ManufacturerName = (string)reader.Value;
                                        nextNodeIsManufacturerNodeValue = false;
                                        fieldsFound++;
                                        continue;
                                    }
                                    else if (nextNodeIsApplicationNameNodeValue)
                                    {
                                        SoftwareName = (string)reader.Value;
                                        nextNodeIsApplicationNameNodeValue = false;
                                        fieldsFound++;
                                        continue;
                                    }

                                    switch ((string)reader.Value)
                                    {
                                        case "CompleteManufacturerName":
                                            nextNodeIsManufacturerNodeValue = true;
                                            break;

                                        case "SoftwareName":
                                            nextNodeIsApplicationNameNodeValue = true;
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public static string ManufacturerName { get; private set; }
        public static string SoftwareName { get; private set; }
    }
}
