using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace Matrox.Utilities.Device
{
	/// <summary>
	/// Defines how the process should be spawned
	/// </summary>
	public enum ProcessStartType
	{
		/// <summary>
		/// Just launch the process and immediately return
		/// </summary>
		Launch = 0,

		/// <summary>
		/// Wait for the spawned process to return, kill it if needed
		/// </summary>
		Wait = 1,
	}

	/// <summary>
	/// Utility functions for various devices
	/// </summary>
	public static class DeviceHelper
	{
        /// <summary>
        /// The path to the Atmel EEPROM file
        /// </summary>
        public const string EEPROMFilePath = "/sys/devices/platform/omap/omap_i2c.1/i2c-1/1-0050/eeprom";

		/// <summary>
		/// The path to the file containing Apache credentials
		/// </summary>
		public const string ApacheCredentialsFilePath = "/rw/web/.htpasswd";

		private const string MonoBinPath = "/usr/bin/mono";

		// A special script to search for processes and list their PID. Scripts can be run by Mono, pidof and pgrep can't!
		private const string ProcessSearcherPath = "/usr/local/Garvevik/Scripts/ProcessSearcher.exe";
		
		/// <summary>
		/// Runs a process with specified arguments
		/// </summary>
		/// <param name="processPath">
		/// The path of the process to run
		/// </param>
		/// <param name="args">
		/// Any args
		/// </param>
		/// <param name="startType">
		/// <see cref="Matrox.Utilities.Device.ProcessStartType"/>
		/// </param>
		/// <returns>
		/// The process exit code if <see cref="Matrox.Utilities.Device.ProcessStartType.Wait"/> 
		/// was specified, otherwise it may return some undefined values but don't rely on them
		/// </returns>
		public static int ExecuteProcess(string processPath, string args, ProcessStartType startType = ProcessStartType.Launch)
		{
			// Result stays 1 when starting fails with one of the caught exceptions. Callers
			// therefore cannot tell a failed launch from a process that exited with 1.
			int result = 1;
			string message;
			
			try
			{
				using (Process process = new Process())
				{
					process.StartInfo.FileName = processPath;
					process.StartInfo.Arguments = args;
					process.StartInfo.RedirectStandardOutput = true;
        			process.StartInfo.UseShellExecute = false;

					// In Launch mode the using block disposes the Process object right after
					// start. The child keeps running, and 0 only means it started.
					process.Start();
					
					if (startType == ProcessStartType.Wait)
					{
						process.StandardOutput.ReadToEnd();
						process.WaitForExit();
						result = process.ExitCode;
						process.Close();
					}
					else
					{
						result = 0;
					}
				}
			}
			catch (Win32Exception)
			{
				message = string.Format("ProcessHelper.ExecuteProcess: Caught Win32Exception when trying to execute {0} ", processPath);
				SolvitraLog.Write(message);
			}
			catch (ObjectDisposedException)
			{
				message = string.Format("ProcessHelper.ExecuteProcess: Caught ObjectDisposedException when trying to execute {0}", processPath);
				SolvitraLog.Write(message);
			}
			catch (FileNotFoundException)
			{
				message = string.Format("ProcessHelper.ExecuteProcess: Caught FileNotFoundException when trying to execute {0}", processPath);
				SolvitraLog.Write(message);
			}
			catch (InvalidOperationException)
			{
				message = string.Format("ProcessHelper.ExecuteProcess: Caught InvalidOperationException when trying to execute {0}", processPath);
				SolvitraLog.Write(message);
			}
			
			return result;
		}

		/// <summary>
		/// Gets the existing web username. Teh username is listed in the Apache credentials file.
		/// </summary>
		/// <returns>The existing web username if found, otherwise null</returns>
		public static string GetExistingWebUsername()
		{
			// Only the first line is used, and the user name is the text before its first ':'. A
			// missing file, empty file or empty name gives null.
			if (File.Exists(ApacheCredentialsFilePath))
			{
				using (StreamReader sr = new StreamReader(ApacheCredentialsFilePath))
				{
					string line = sr.ReadLine();
					
					if (line != null)
					{
						string[] tokens = line.Split(':');
						
						if (tokens.Length > 0)
						{
							string result = tokens[0];
							
							if (result != null && result.Length > 0)
							{
								return result;
							}
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Finds and returns the PID of the mono process with the specified <paramref name="processName"/>.
		/// Only works for mono processes!
		/// </summary>
		/// <param name="processName">
		/// The process name
		/// </param>
		/// <returns>
		/// Process ID (PID) or null in case of an error
		/// </returns>
		public static int? GetMonoProcessIdFromName(string processName)
		{			
			int? result = null;
		
			StreamReader sr = null;
	
			Process process = new Process();
			process.StartInfo.FileName = ProcessSearcherPath;
			process.StartInfo.Arguments = processName;
			process.StartInfo.RedirectStandardOutput = true;
			process.StartInfo.UseShellExecute = false;

			try
			{
				process.Start();
				sr = process.StandardOutput;
			}
			catch (Win32Exception)
			{
				SolvitraLog.Write("ProcessHelper.GetMonoProcessIdFromName: Caught Win32Exception when trying to execute processSearcher script!");
				return result;
			}
			catch (ObjectDisposedException)
			{
				SolvitraLog.Write("ProcessHelper.GetMonoProcessIdFromName: Caught ObjectDisposedException when trying to execute processSearcher script!");
				return result;
			}
			
			int matchingLinesCount = 0;
			string s;
			string grepLine = string.Empty;
		
			// Only lines mentioning the mono binary count. Whitespace runs are collapsed and the
			// ends trimmed so the PID becomes the first space-separated token.
			while ((s = sr.ReadLine()) != null)
			{
				// Only consider the process running with mono exec process
				if (s.Contains(MonoBinPath))
				{
					// '\s' matches any whitespaces (space, tab, newline...)
					grepLine = Regex.Replace(s, @"\s+", " ").Trim();
					matchingLinesCount++;
				}
			}
			
			// Only accept the line if this is the only one found
			// Otherwise we risk retrieving the PID of another process because processName is a substring
			if (matchingLinesCount == 1)
			{
				// Zero matches returns null without logging.
				result = GetPidFromGrepResult(grepLine);
			}
			// Log a message if we found more than one
			else if (matchingLinesCount > 1)
			{
				SolvitraLog.Write("ProcessHelper.GetMonoProcessIdFromName: Found more than one process with the name " + processName);
			}

			return result;
		}
		
		/// <summary>
		/// Selects the partition on next boot.
		/// </summary>
		/// <returns><c>true</c>, if partition on next boot was selected, <c>false</c> otherwise.</returns>
		/// <param name="partitionSelect">Partition select (0 = indeterminate, 1=first partition, 2=second partition)</param>
		public static bool SelectPartitionOnNextBoot(byte partitionSelect)
		{
			bool result = false;
			
			// This call sits outside the try below, so exceptions from opening or writing the
			// EEPROM here reach the caller. Its result is ignored: only the PInS block write
			// decides the return value.
			SelectPartitionOnNextBootForCs1Eeprom(partitionSelect);
				
			try
			{
				using (FileStream stream = new FileStream(DeviceHelper.EEPROMFilePath, FileMode.Open, FileAccess.ReadWrite))
				{
					// 16-byte block at 0x1FF0. Bit 0 of byte 0 selects the partition, and byte 15
					// makes all 16 bytes sum to zero modulo 256.
					byte[] parfileVersionCodeBytes = new byte[16];
					
					// Only bit 0 is kept: 1 writes 1, while 0 and 2 both write 0.
					byte[] partitionSelectToWrite = { (byte)(partitionSelect & 0x1) };
					
					// Write to field D3.3
					stream.Seek(0x3, SeekOrigin.Begin);
					// Offset 3 was just written with the full byte by the CS1 call. This write
					// replaces it, so the masked value is what remains.
					stream.Write(partitionSelectToWrite, 0, partitionSelectToWrite.Length);
					
					// Read PInS
					stream.Seek(0x1FF0, SeekOrigin.Begin);
					stream.Read(parfileVersionCodeBytes, 0, parfileVersionCodeBytes.Length);
					
					// Set the partition selector to the desired value (field S0.0)
					parfileVersionCodeBytes[0] = (byte)((parfileVersionCodeBytes[0] & 0xFE) | (partitionSelect & 0x1));
					
					// Compute the two's complement of the sum
					byte sum = 0;
					// Sums bytes 0 to 14 in a byte, so it wraps modulo 256.
					for (int index = 0; index < parfileVersionCodeBytes.Length - 1; ++index)
					{
						sum += parfileVersionCodeBytes[index];
					}	
					
					// Negation then truncation gives the two's complement. For example, a sum of
					// 0x13 stores 0xED, and 0x13 + 0xED = 0x100 wraps to 0.
					parfileVersionCodeBytes[0xf] = (byte)(-sum);
					
					// Try multiple times if this gets corrupted. This value is very critical for proper operation!
					for (int i = 0; !result && i < 10; ++i)
					{
						// Write the modified info to the device
						stream.Seek(0x1ff0, SeekOrigin.Begin);
						stream.Write(parfileVersionCodeBytes, 0, parfileVersionCodeBytes.Length);
					
						byte[] newparfileHeaderBytes = new byte[16];

						stream.Seek(0x1FF0, SeekOrigin.Begin);
						stream.Read(newparfileHeaderBytes, 0, newparfileHeaderBytes.Length);
						
						result = true;
						// A write counts only if all 16 bytes read back equal. Up to 10 attempts
						// are made, stopping at the first match.
						for (int idx=0; idx<16; idx++)
						{
							if (newparfileHeaderBytes[idx] != parfileVersionCodeBytes[idx])
							{
								result = false;
								break;
							}
						}
					}
				}
			}
			catch (FileNotFoundException) { }
			catch (IOException) { }
			catch (System.Security.SecurityException) { }
			catch (UnauthorizedAccessException) { }
			catch (ObjectDisposedException) { }
			
			// Any caught file or access error inside the try leaves the result false.
			return result;
		}
		
		/// <summary>
		/// Expects the whitespace-normalised line from GetMonoProcessIdFromName, whose first token
		/// is the PID. A non-numeric first token logs and returns null.
		/// </summary>
		private static int? GetPidFromGrepResult(string line)
		{
			int result = 0;

			int offset = 0;
		
			string[] tokens = line.Split(new char[] { ' ', '\t' });
			
			if (!Int32.TryParse(tokens[offset], out result))
			{
				SolvitraLog.Write("ProcessHelper.GetPidFromGrepResult: Unable to parse Grep result! Read " + tokens[offset] + " as PID!");
				return null;
			}

			return result;	
		}
		
		/// <summary>
		/// Single attempt with no retry. File exceptions propagate, and true means the read-back
		/// bytes equal the data.
		/// </summary>
		private static bool WriteDataToEEPROM(byte[] data, long offset)
		{
            using (FileStream stream = new FileStream(DeviceHelper.EEPROMFilePath, FileMode.Open, FileAccess.ReadWrite))
            {
                // Write to EEPROM
                stream.Seek(offset, SeekOrigin.Begin);
                stream.Write(data, 0, data.Length);
			
				// Read back to check that the write operation was successful
				stream.Seek(offset, SeekOrigin.Begin);
				byte[] newdata = new byte[data.Length];
				stream.Read(newdata, 0, data.Length);
				// Compares the arrays element by element rather than by reference.
				return StructuralComparisons.StructuralEqualityComparer.Equals(data, newdata);
			}
		}

		/// <summary>
		/// Writes the partition byte unmasked at offset 3.
		/// </summary>
		private static bool SelectPartitionOnNextBootForCs1Eeprom(byte partition)
		{
			byte[] writeData = new byte[] { partition };
			long writeOffset = 3;
			
			// The CS1's AtMel eeprom is up to 200 times slower than the TI one and thus
			// it is written once here rather than retried on partition select write
			return WriteDataToEEPROM(writeData, writeOffset);
		}
	}
}
