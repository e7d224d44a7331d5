/*
 * Saves and restores a docking window's size and layout in one UTF-8 file with three parts,
 * written in this order: an XML Size element, an XML SimpleVersion element holding 1, then the
 * DockLayoutManager layout. Restore reads the file back line by line through a single reader and
 * splits off the first two parts at their closing-tag lines. It deserializes each part from an
 * in-memory copy, applies the size to the window, and restores the layout only when the version is
 * 1. Both methods log the exception types they catch instead of throwing.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using log4net;
using ValtaNix.UI;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Xml.Serialization;

namespace Matrox.Utilities
{
    public static class DockWindowSizeAndLayout
    {
        /// <summary>
        /// A null control writes nothing, not even the size, and skips creating the data folders.
        /// </summary>
        public static void Save(DockLayoutManager control, string fileLocation, double width, double height)
        {
            if (control == null)
            {
                return;
            }

            FileLocations.EnsureDataFilePathsExist();

            FileStream layoutStream = null;
            StreamWriter layoutWriter = null;
            try
            {
                // OpenOrCreate keeps an existing file's bytes, which is why the stream is
                // truncated after the layout is written.
                layoutStream = new FileStream(fileLocation, FileMode.OpenOrCreate, FileAccess.Write);

                Size size = new Size(width, height);
                layoutWriter = new StreamWriter(layoutStream, System.Text.Encoding.UTF8);

                XmlSerializer sizeSerializer = new XmlSerializer(size.GetType());
                sizeSerializer.Serialize(layoutWriter, size);
                // The newline after each XML part puts the next part on its own line, which
                // Restore's line reading relies on.
                layoutWriter.WriteLine();

                SimpleVersion simpleVersion = new SimpleVersion(1);
                XmlSerializer simpleVersionSerializer = new XmlSerializer(simpleVersion.GetType());
                simpleVersionSerializer.Serialize(layoutWriter, simpleVersion);
                layoutWriter.WriteLine();
                // Flushing pushes the buffered text into layoutStream before the layout manager
                // writes to that stream directly; without it the layout bytes would land ahead of
                // the size and version text.
                layoutWriter.Flush();

                control.SaveLayoutToStream(layoutStream);
                // For example, an old 5,000-byte file rewritten with 3,000 bytes would otherwise
                // keep 2,000 stale bytes after the layout.
                layoutStream.SetLength(layoutStream.Position); // truncate to current position
            }
            catch (System.IO.IOException ex)
            {
                // Only IOException is caught here; other exception types propagate to the caller.
                Log.Error("Failed to save encoder window size and layout", ex);
            }
            finally
            {
                if (layoutWriter != null)
                {
                    layoutWriter.Dispose();
                    layoutWriter = null;
                }

                if (layoutStream != null)
                {
                    layoutStream.Dispose();
                    layoutStream = null;
                }
            }
        }

        /// <summary>
        /// A missing file leaves the window and layout unchanged. The size is applied before the
        /// version is read, so a file with a valid size but an unknown version still resizes the
        /// window.
        /// </summary>
        public static void Restore(DXWindow window, DockLayoutManager control, string fileLocation)
        {
            FileInfo fileInfo = new FileInfo(fileLocation);
            if (!fileInfo.Exists)
            {
                return;
            }

            FileStream layoutStream = null;
            StreamReader layoutReader = null;
            try
            {
                layoutStream = new FileStream(fileLocation, FileMode.Open, FileAccess.Read);
                layoutReader = new StreamReader(layoutStream, System.Text.Encoding.UTF8);

                StringBuilder sizeBuilder = new StringBuilder(1024);
                string readLine = null;
                // Collects lines up to and including the first line that trims to the Size closing
                // tag, stopping early at end of file or at an empty line; the serializer's
                // indented output puts that tag on its own line.
                do
                {
                    readLine = layoutReader.ReadLine();
                    if (readLine != null)
                    {
                        sizeBuilder.AppendLine(readLine);
                    }
                }
                while (!String.IsNullOrEmpty(readLine) && readLine.Trim() != SizeIdentifier);

                // The collected text is re-encoded into a MemoryStream and rewound to position 0,
                // because the serializer reads from a stream.
                using (MemoryStream sizeStream = new MemoryStream(1024))
                {
                    using (StreamWriter sizeWriter = new StreamWriter(sizeStream, System.Text.Encoding.UTF8))
                    {
                        string sizeString = sizeBuilder.ToString();
                        if (!String.IsNullOrEmpty(sizeString))
                        {
                            sizeWriter.Write(sizeString);
                            sizeWriter.Flush();

                            sizeStream.Position = 0;

                            XmlSerializer sizeSerializer = new XmlSerializer(typeof(Size));
                            Size size = (Size)sizeSerializer.Deserialize(sizeStream);
                            window.SetSize(size);
                        }
                    }
                }

                {
                    StringBuilder simpleVersionBuilder = new StringBuilder(1024);
                    // Continues from where the reader stopped and collects lines up to the
                    // SimpleVersion closing tag.
                    do
                    {
                        readLine = layoutReader.ReadLine();
                        if (readLine != null)
                        {
                            simpleVersionBuilder.AppendLine(readLine);
                        }
                    }
                    while (!String.IsNullOrEmpty(readLine) && readLine.Trim() != SimpleVersionIdentifier);

                    SimpleVersion simpleVersion = null;
                    using (MemoryStream layoutVersionStream = new MemoryStream(1024))
                    {
                        using (StreamWriter layoutVersionWriter = new StreamWriter(layoutVersionStream, System.Text.Encoding.UTF8))
                        {
                            string simpleVersionString = simpleVersionBuilder.ToString();
                            if (!String.IsNullOrEmpty(simpleVersionString))
                            {
                                layoutVersionWriter.Write(simpleVersionString);
                                layoutVersionWriter.Flush();

                                layoutVersionStream.Position = 0;

                                XmlSerializer simpleVersionSerializer = new XmlSerializer(typeof(SimpleVersion));
                                simpleVersion = (SimpleVersion)simpleVersionSerializer.Deserialize(layoutVersionStream);
                            }
                        }
                    }

                    // A missing or unrecognized version skips the layout and leaves the docking
                    // layout as it was.
                    if (simpleVersion != null && simpleVersion.Value == 1)
                    {
                        // The rest of the file is read through layoutReader rather than
                        // layoutStream because the reader buffers ahead, so the file stream's
                        // position is already past the start of the layout.
                        string layoutString = layoutReader.ReadToEnd();
                        using (MemoryStream infoLayoutStream = new MemoryStream(1024))
                        {
                            using (StreamWriter layoutWriter = new StreamWriter(infoLayoutStream, System.Text.Encoding.UTF8))
                            {
                                layoutWriter.Write(layoutString);
                                layoutWriter.Flush();
                                infoLayoutStream.Position = 0;

                                control.RestoreLayoutFromStream(infoLayoutStream);
                            }
                        }
                    }
                }
            }
            catch (System.IO.IOException ex)
            {
                Log.Error("Failed to restore encoder window size and layout", ex);
            }
            catch (SerializationException ex)
            {
                Log.Error("Failed to restore encoder window size and layout", ex);
            }
            catch (SystemException ex)
            {
                Log.Error("Failed to restore encoder window size and layout", ex);
            }
            finally
            {
                if (layoutReader != null)
                {
                    layoutReader.Dispose();
                    layoutReader = null;
                }

                if (layoutStream != null)
                {
                    layoutStream.Dispose();
                    layoutStream = null;
                }
            }
        }

        /// <summary>
        /// Each identifier must equal the closing tag of the root element the serializer writes for
        /// its type; otherwise the line loops run on until an empty line or the end of the file.
        /// </summary>
        private const string SizeIdentifier = "</Size>";

        private const string SimpleVersionIdentifier = "</SimpleVersion>";

        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
