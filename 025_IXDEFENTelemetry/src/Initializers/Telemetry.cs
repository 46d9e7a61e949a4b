/*
 * Supplies Application Insights with per-machine context. CustomTelemetryInitializer computes the
 * UI language name and a SHA-256 hash of the machine name once, at construction. Initialize then
 * stamps these, plus optional device model, OS and extra properties from an ITelemetryData, onto
 * each telemetry item it receives. WindowsTelemetryData reads the manufacturer and model from the
 * registry and takes the last word of the OS description; MacTelemetryData runs sysctl and sw_vers
 * and parses their output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;
using CTI = IXDEFEN.Telemetry.Initializers;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Diagnostics;

namespace IXDEFEN.Telemetry.Initializers
{
	public class CustomTelemetryInitializer : ITelemetryInitializer
	{
		private readonly string _language;
		private readonly string _userId;
		private readonly ITelemetryData _hardwareInfo;

		public CustomTelemetryInitializer(ITelemetryData hardwareInfo = null)
		{
			// Captured once, so a culture change after construction is not reflected.
			_language = System.Globalization.CultureInfo.CurrentUICulture.EnglishName;
			// Hashing keeps the ID stable per machine without sending the name itself; if hashing
			// fails, the ID becomes an empty string.
			_userId = HashUsingSHA256(Environment.MachineName) ?? string.Empty;
			_hardwareInfo = hardwareInfo;
		}

		public void Initialize(Microsoft.ApplicationInsights.Channel.ITelemetry telemetry)
		{
			// Log the language that the user has configured the operating system for.
			telemetry.Context.GlobalProperties["Language"] = _language;

			// Log a generic ID for the user's machine
			telemetry.Context.User.Id = _userId;

			if (_hardwareInfo != null)
			{
				telemetry.Context.Device.Model = _hardwareInfo.Model;
				telemetry.Context.Device.OperatingSystem = _hardwareInfo.OS;

				// Extra properties are written after the fixed Language entry, so a key named
				// Language would overwrite it.
				foreach (var kvp in _hardwareInfo.AdditionalProperties)
				{
					telemetry.Context.GlobalProperties[kvp.Key] = kvp.Value;
				}
			}
		}

		private static string HashUsingSHA256(string input)
		{
			try
			{
				using (var sha256 = SHA256.Create())
				{
					byte[] bytes = Encoding.UTF8.GetBytes(input);
					byte[] hash = sha256.ComputeHash(bytes);

					var builder = new StringBuilder();
					foreach (var b in hash)
					{
						builder.Append(b.ToString("x2"));
					}

					return builder.ToString();
				}
			}
			catch (Exception ex)
			{
				// Returns null so the constructor falls back to an empty ID.
				Console.WriteLine("Error hashing User ID: " + ex.Message);
				return null;
			}
		}
	}
}

namespace IXDEFEN.Telemetry.Platforms.Windows
{
	public class WindowsTelemetryData : ITelemetryData
	{
		public string Model { get; }
		public string OS { get; }
		public Dictionary<string, string> AdditionalProperties { get; }

		public WindowsTelemetryData()
		{
			var (manufacturer, model) = GetModel();
			// A null part concatenates as empty, so a missing model leaves a trailing space.
			Model = manufacturer + " " + model;
			// Takes the last space-separated word of the description, e.g. "Microsoft Windows
			// 10.0.19045" gives "10.0.19045".
			var OSArray = RuntimeInformation.OSDescription.Trim().Split(' ');
			OS = OSArray[OSArray.Length - 1];
			AdditionalProperties = new Dictionary<string, string>();
		}

		public static (string manufacturer, string model) GetModel ()
		{
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
			{
				// https://learn.microsoft.com/en-us/windows-hardware/drivers/install/system-information-registry-keys
				var viewMode = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
				using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, viewMode))
				using (var systemBIOS = localMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\BIOS"))
				{
					string manufacturer = systemBIOS?.GetValue("SystemManufacturer") as String;
					string model = systemBIOS?.GetValue("SystemProductName") as String;
					using (var OEMInformation = localMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\OEMInformation"))
					{
						// Fallback order: BIOS values first, then OEMInformation, and for the
						// model finally the BIOS SKU.
						manufacturer ??= OEMInformation?.GetValue("Manufacturer") as String;
						model ??= OEMInformation?.GetValue("Model") as String;
						model ??= systemBIOS?.GetValue("SystemSKU") as String;

						// This placeholder text in the model field is treated as no model.
						if (string.Equals(model, "To Be Filled By O.E.M.", StringComparison.OrdinalIgnoreCase))
							model = null;

						return (manufacturer, model);
					}
				}
			}
			// Non-Windows platforms get no manufacturer or model.
			return (null, null);
		}
	}
}

namespace IXDEFEN.Telemetry.Platforms.macOS
{
	class MacTelemetryData : ITelemetryData
	{
		public String Model { get; }
		public String OS { get; }
		public Dictionary<string, string> AdditionalProperties { get; }

		public MacTelemetryData()
		{
			Model = GetMacModel();
			OS = "macOS " + GetMacOSVersionNumber();
			AdditionalProperties = new Dictionary<string, string>();
		}

		static string GetMacModel()
		{
			// The -n flag makes sysctl print only the value, without the hw.model name.
			var startInfo = new ProcessStartInfo()
			{
				FileName = "sysctl",
				Arguments = "-n hw.model",
				RedirectStandardOutput = true,
				UseShellExecute = false
			};

			using (var process = Process.Start (startInfo))
			{
				// Trim final char
				return process.StandardOutput.ReadToEnd ().Trim ();
			}
		}

		static string GetMacOSVersionNumber()
		{
			var startInfo = new ProcessStartInfo()
			{
				FileName = "sw_vers",
				RedirectStandardOutput = true,
				UseShellExecute = false
			};

			using (var process = Process.Start (startInfo))
			{
				var info = process.StandardOutput.ReadToEnd ();
				process.WaitForExit ();

				// Returns the text after the colon on the "ProductVersion:" line; with no such
				// line, OS becomes "macOS " followed by nothing.
				foreach (var line in info.Split (new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
					if (line.StartsWith ("ProductVersion:"))
						return line.Split (new char[] { ':' })[1].Trim ();

				return String.Empty;
			}
		}
	}
}
