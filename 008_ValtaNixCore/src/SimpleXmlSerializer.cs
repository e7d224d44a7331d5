/*
 * Reads and writes objects as XML files with XmlSerializer. Both operations take one static lock,
 * so within the process a load never interleaves with a save through this class. Load returns null
 * when the file is missing or cannot be read as expectedType. Save first writes a sibling ".tmp"
 * file and only then replaces the target, so an exception during serialization leaves the earlier
 * file as it was.
 */
using System;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ValtaNix.Core
{
    public static class SimpleXmlSerializer
    {
        private static object syncLock = new object();

        /// <summary>
        /// Only XmlException and InvalidOperationException are swallowed, and XmlSerializer reports
        /// content errors as the latter. Other exceptions, such as I/O errors while reading, reach
        /// the caller.
        /// </summary>
        public static object Load(string file, Type expectedType)
        {
            var fInfo = new FileInfo(file);
            if (fInfo.Exists)
            {
                object o = null;
                lock (syncLock)
                {
                    try
                    {
                        using (var r = new XmlTextReader(file))
                        {
                            // A document with a DOCTYPE raises XmlException here, so Load returns
                            // null for it.
                            r.DtdProcessing = DtdProcessing.Prohibit;
                            var s = new XmlSerializer(expectedType);
                            o = s.Deserialize(r);
                        }
                    }
                    catch (System.Xml.XmlException)
                    {
                    }
                    catch (System.InvalidOperationException)
                    {
                    }
                }

                return o;
            }

            return null;
        }

        /// <summary>
        /// Throws for a null value or a null or empty path before taking the lock. The serializer
        /// uses the runtime type, so a derived instance is written with its own members.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Keep save with Load for symmetry. Can become useful")]
        public static void Save(object valueToSave, string file)
        {
            if (valueToSave == null)
            {
                throw new ArgumentNullException("valueToSave");
            }

            if (string.IsNullOrEmpty(file))
            {
                throw new ArgumentException("string is null or empty", "file");
            }

            lock (syncLock)
            {
                // The temp name is fixed for each target, so XmlWriter.Create overwrites a
                // leftover ".tmp" file.
                var tempFile = file + ".tmp";
                var xs = new XmlWriterSettings();
                xs.Encoding = System.Text.UTF8Encoding.UTF8;
                xs.Indent = true;
                xs.NewLineOnAttributes = true;
                xs.NewLineHandling = NewLineHandling.Replace;
                xs.NewLineChars = Environment.NewLine;
                using (var writer = XmlWriter.Create(tempFile, xs))
                {
                    var x = new XmlSerializer(valueToSave.GetType());
                    // A serialization error is passed to the caller and the old file is left in
                    // place.
                    x.Serialize(writer, valueToSave);
                }

                // The existing target is deleted first because File.Move throws when the
                // destination already exists.
                var fInfo = new FileInfo(file);
                if (fInfo.Exists)
                {
                    fInfo.Delete();
                }

                File.Move(tempFile, file);
            }
        }
    }
}
