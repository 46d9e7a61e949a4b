/*
 * Appends diagnostic lines to a text file beside the executable, with a license dump that masks
 * the serial number and a check for an installed runtime. Output is gated by a static flag set to
 * false, so Write returns at once and nothing reaches the file.
 */
using System;
using System.IO;
using IXDEFEN.Licenses;

namespace MainApp.Library
{
	internal class DebugWriter
	{
		private static readonly bool _actuallyWriteOutput = false;

		private static readonly string _debugOutputPath = Path.Combine(AppContext.BaseDirectory, "MacDrive.exe.txt");
		private static bool _firstRun = true;

		public static void Write(string text)
		{
			if (!_actuallyWriteOutput)
				return;

			// The header is written only when an earlier log file is found and deleted, and the
			// flag is cleared only in that case.
			if (_firstRun && File.Exists(_debugOutputPath))
			{
				File.Delete(_debugOutputPath);
				_firstRun = false;

				using (StreamWriter tw = new StreamWriter(_debugOutputPath, append: true))
				{
					tw.WriteLine("File initialized.");

					if (IsDotNet8Installed())
					{
						tw.WriteLine(".Net 8.0 is available.");
					}
					else
					{
						tw.WriteLine(".Net 8.0 is NOT available.");
					}
				}
			}

			using (StreamWriter tw = new StreamWriter(_debugOutputPath, append: true))
			{
				tw.WriteLine(text);
			}
		}

		public static void DumpLicense(ILicense license)
		{
			if (license is null)
			{
				Write("Attempted to dump license contents, but no license was found.");
				return;
			}

			Write("Dumping license contents:");
			Write("serial - " + MaskSerial(license.SerialNumber));
			Write("state - " + license.State.ToString());
			Write("path - " + license.Path);
			Write("expires - " + license.LicenseExpirationDate.ToString());

		}

		/// <summary>
		/// Keeps the last four characters: "ABCD1234" becomes "****1234"; four or fewer become all
		/// stars, and null gives an empty string.
		/// </summary>
		private static string MaskSerial(string serial)
		{
			if (string.IsNullOrEmpty(serial) || serial.Length <= 4)
				return new string('*', serial?.Length ?? 0);

			return new string('*', serial.Length - 4) + serial.Substring(serial.Length - 4);
		}

		public static bool IsDotNet8Installed()
		{
			string dotnetPath = @"C:\Program Files\dotnet\shared\Microsoft.NETCore.App";

			if (Directory.Exists(dotnetPath))
			{
				// Any subfolder of the shared runtime folder whose name starts with "8." counts.
				var dotnet8Dirs = Directory.GetDirectories(dotnetPath, "8.*"); // Look for directories starting with "8."
				return dotnet8Dirs.Length > 0;
			}
			return false;
		}
	}
}
