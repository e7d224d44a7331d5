using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace Matrox.Utilities.Device
{
	/// <summary>
	/// TAG info IDs
	/// </summary>
	public enum TagIdentifier : ushort
	{
		/// <summary>
		/// This tag contains the zero-terminated ASCII string that specifies the production SKU for the device. This can be PXXXXXXX,AXXXXXXX or MXXXXXXX.
		/// </summary>
		TAG_SKU 		= 0x5400,	
		/// <summary>
		/// This tag contains the zero-terminated ASCII string that specifies the Production Lot Number for the device. Each production lot is initialized to 001, and incremented with each additional lot produced. This can be AAA, PROTO, 001, 002, etc.
		/// </summary>
		TAG_PROD_LOT 	= 0x5401,	
		/// <summary>
		/// This tag contains the zero-terminated ASCII string that specifies the production serial number for the device. This value is globally unique as long as there is under 1 million PCB assemblies of a single SKU. This can be AAA-X, AAA_AA-X, AAA_BB-X, AAA_CC-X, 0001, 0002, etc.
		/// </summary>
		TAG_SERIALNO 	= 0x5402,	
		/// <summary>
		/// This tag contains the zero-terminated ASCII string that specifies the PCB revision information for the device. This can be REV X, REV X.X, REV X.XX for core REV A1, A2, B1 or battery REV 00.
		/// </summary>
		TAG_PCBINFO 	= 0x5403,	
		/// <summary>
		/// This tag contains the zero-terminated ASCII string specifying the production date for the device. This can be MAY 4 2012.
		/// </summary>
		TAG_PRODDATE 	= 0x5404,	
		/// <summary>
		/// This tag contains the zero-terminated ASCII string specifying the product line revision bulk deployment filename. The format used is MX_PL_REV_SW_REV_Z-XXX_PP.bin
		/// </summary>
		TAG_PLREV 		= 0x5405,	
		/// <summary>
		/// This tag specifies the intended unscaled default frequency for the A8 cpu in Hz. 
		/// </summary>
		TAG_FREQ_A8 	= 0x5406,	
		/// <summary>
		/// This tag specifies the intended unscaled default frequency for the M3 cpu in Hz. 
		/// </summary>
		TAG_FREQ_M3 	= 0x5407,	
		/// <summary>
		/// This tag specifies the intended unscaled default frequency for the memory interface in Hz. 
		/// </summary>
		TAG_FREQ_MEM 	= 0x5408,	
		TAG_DISPNAME 	= 0x5409,	
		/// <summary>
		/// This tag specifies the preferred USB host port for device detachment mode.  (Used with Creator SoM only. Default is 0x04 for USB port 2)
		/// </summary>
		TAG_USBCNT		= 0x540A,	
		/// <summary>
		/// This tag contains the zero-terminated ASCII string specifying the svn revision that the parfile was exported from. This can be r01.
		/// </summary>
		TAG_FILEREV 	= 0x540F,	
		/// <summary>
		/// This tag specifies a 16-bit word that contains the Byte Offset to jump to in the parameter file when searching for tag information. This can be GOTO 0x0000
		/// </summary>
		TAG_GOTO 		= 0x54FE,	
		/// <summary>
		/// Controls successive eMMC devices with different regions.  1 = use old A7 region (appended to end of partition), 2 = use new A8 NAND region (Appended to A8 partition, default)
		/// </summary>
		TAG_FORCEREGION = 0x54FF,	
		/// <summary>
		/// This tag specifies a 16-bit word that contains a 1's complement checksum value of all adjacent bytes and words in the parameter file. Calculated using the function BlockCheckSum in parfileMaker.c provided in the source
		/// </summary>
		TAG_CHECKSUM 	= 0x5454,	
	};

	/// <summary>
	/// Manages the device Parfile content and provides a central point to retrieve device info
	/// </summary>
	public static class GarvevikParfile
	{
		/// <summary>
		/// Compared through BitConverter, so it uses the host byte order.
		/// </summary>
		private const ushort GarvevikPInSStart = 0x412E;

		private const long ParfileOffset = 0x04;

		private static bool tagsLoaded = false;
		
		private static ushort structureRevision;
		
		/// <summary>
		/// Without a serial tag in the parfile, this GUID is returned, so the reported serial
		/// number changes with every process start.
		/// </summary>
		private static string serialNumber = Guid.NewGuid().ToString();

		private static string pcbrevision = string.Empty;

		private static string productSKU = string.Empty;
		
		private static Dictionary<TagIdentifier, byte[]> tags = new Dictionary<TagIdentifier, byte[]>();
		
		/// <summary>
		/// Gets the production serial number from the device Parfile. If the Parfile is not present, we return a random string
		/// </summary>
		public static string SerialNumber
		{
			get
			{
				// Load runs at most once per process, even when the file is absent. Each call then
				// re-reads the tag from Tags.
				if (!tagsLoaded)
				{
					Load(DeviceHelper.EEPROMFilePath);
				}

				if (Tags.ContainsKey(TagIdentifier.TAG_SERIALNO))
				{
					serialNumber = GetStringFromBytes(Tags[TagIdentifier.TAG_SERIALNO]);
				}
				return serialNumber;
			}
		}

		/// <summary>
		/// Gets the PCB revision name from the device Parfile. If the Parfile is not present, value is empty.
		/// </summary>
		public static string PCBRevision
		{
			get
			{
				if (!tagsLoaded)
				{
					Load(DeviceHelper.EEPROMFilePath);
				}

				if (Tags.ContainsKey(TagIdentifier.TAG_PCBINFO))
				{
					pcbrevision = GetStringFromBytes(Tags[TagIdentifier.TAG_PCBINFO]);
				}
				return pcbrevision;
			}
		}
		
		/// <summary>
		/// Returns the base SKU specified in the parfile, otherwise null
		/// </summary>
		public static string ProductSKU
		{
			get
			{
				if (!tagsLoaded)
				{
					Load(DeviceHelper.EEPROMFilePath);
				}

				if (Tags.ContainsKey(TagIdentifier.TAG_SKU))
				{
					productSKU = GetStringFromBytes(Tags[TagIdentifier.TAG_SKU]);
				}
				return productSKU;
			}
		}
		
		private static Dictionary<TagIdentifier, byte[]> Tags
		{
			get
			{
				return tags;
			}
			
			set
			{
				tags = value;
			}
		}

		/// <summary>
		/// Layout from offset 4: a 2-byte marker, a 2-byte structure revision, then tags of 2-byte
		/// id, 1-byte count and count data bytes, ending at TAG_CHECKSUM.
		/// </summary>
		private static void Load(string path)
		{
			bool checksumTagEncountered = false;
			
			if (File.Exists(path))	
			{
				using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					byte[] bytes = new byte[2];

					stream.Seek(GarvevikParfile.ParfileOffset, SeekOrigin.Begin);

					if (stream.Read(bytes, 0, 2) == 2)
					{
						// PInS
						if (BitConverter.ToUInt16(bytes, 0) == GarvevikPInSStart)
						{
							bool readMoreTags = true;
							
							// Parfile structure revision
							if (stream.Read(bytes, 0, 2) != 2)
							{
								readMoreTags = false;
							}
							else
							{
								structureRevision = BitConverter.ToUInt16(bytes, 0);
							}
							
							// Parsing stops at the checksum tag, at a short read, or at a tag with
							// zero count or incomplete data.
							while (readMoreTags && stream.Read(bytes, 0, 2) == 2)
							{
								TagIdentifier tagIdentifier = (TagIdentifier)BitConverter.ToUInt16(bytes, 0);
							
								switch (tagIdentifier)
								{			
								case TagIdentifier.TAG_CHECKSUM:
									readMoreTags = false;
									checksumTagEncountered = true;
									break;
								case TagIdentifier.TAG_GOTO:
									byte[] destinationBytes;
									// A GOTO destination is an absolute offset from the start of
									// the file. A GOTO whose data is not exactly 2 bytes is
									// skipped, and parsing continues after it.
									if ((readMoreTags = ReadTag(stream, out destinationBytes)) == true)
									{
										if (destinationBytes.Length == 2)
										{
											ushort destination = BitConverter.ToUInt16(destinationBytes, 0);
											stream.Seek(destination, SeekOrigin.Begin);
										}
									}
									break;
								default:
									byte[] data;
									if ((readMoreTags = ReadTag(stream, out data)) == true)
									{
										// Dictionary.Add throws if the same tag id appears twice.
										Tags.Add(tagIdentifier, data);	
									}
									break;
								}
							}
						}
					}
				}
			}

			// Only the PCB revision and SKU fall back to device.xml, and only when no checksum tag
			// was reached. Tags read before a stop still win in the getters, and the serial keeps
			// its GUID.
			if (!checksumTagEncountered)
			{
				// If we don't have a Parfile, use these parameters
				pcbrevision = DeviceStaticInfoSource.PcbRevision;
				productSKU = DeviceStaticInfoSource.DeviceSku;
			}

			// Set even when the file is missing, so later property reads do not retry.
			tagsLoaded = true;
		}
		
		/// <summary>
		/// Returns false with null data on a short read or a zero count, which ends parsing. The
		/// count is one byte, so a tag holds at most 255 bytes.
		/// </summary>
		private static bool ReadTag(FileStream fs, out byte[] data)
		{
			byte[] countByte = new byte[1];
		
			// Number of bytes in this tag's data field
			if (fs.Read(countByte, 0, 1) == 1)
			{
				if (countByte[0] != 0)	// Count should never be zero
				{
					data = new byte[countByte[0]];
					
					// Pieces of data that are <2 bytes are stored in an 16-bit word space
					// However, the total number of bytes in the tag does not count the pad byte
					// when the data is 1 byte wide. Therefore if we are reading this, we need to
					// read it by the amount of bytes particular to the tag and not the pad size	
					if (fs.Read(data, 0, countByte[0]) == countByte[0])	// Read the data piece into the array of bytes
					{
						return true;
					}
				}	
			}
			
			data = null;
			return false;
		}
		
		/// <summary>
		/// Returns the text up to the first zero byte, or the whole array if there is none. For
		/// example, 'R','E','V',0,'x' gives "REV". Bytes above 0x7F decode as '?'.
		/// </summary>
		private static string GetStringFromBytes(byte[] asciiBytes)
		{
			string result = string.Empty;
			
			int index = Array.IndexOf(asciiBytes, (byte)0);
			
			if (index != -1)
			{
				result = Encoding.ASCII.GetString(asciiBytes, 0, index);
			}
			else
			{
				result = Encoding.ASCII.GetString(asciiBytes);
			}
			
			return result;
		}
	}
}
