/*
 * Collects machine and app details once in the constructor, then stamps them onto each telemetry
 * item passed to Initialize. The details are the entry assembly's file version, a SHA-256 hash
 * identifying the machine, the last word of the OS description, the WMI manufacturer and model,
 * and the UI culture's English name. Registry, WMI and hashing work therefore runs once per
 * instance rather than once per item.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Text;
using System.Globalization;

public class DefaultTelemetryInitializer : ITelemetryInitializer
{
    private readonly string _appVersion;
    private readonly string _userId;
    private readonly string _os;
    private readonly string _model;
    private readonly string _language;
    private string _sessionId;

    private string SessionId
    {
        get
        {
            // The GUID is created on the first read and then reused, so every item stamped by this
            // instance shares one session id.
            if (string.IsNullOrEmpty(_sessionId))
            {
                _sessionId = Guid.NewGuid().ToString();
            }
            return _sessionId;
        }
        set
        {
            if (!string.IsNullOrEmpty(_sessionId))
            {
                _sessionId = value;
            }
        }
    }
    public DefaultTelemetryInitializer()
    {
        // GetEntryAssembly can return null, and in that case the calling assembly supplies the
        // version.
        var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
        _appVersion = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
        // The machine name is used when no registry GUID is found. If hashing fails, the id
        // becomes an empty string rather than null.
        _userId = HashUsingSHA256(GetMachineGuid() ?? Environment.MachineName) ?? string.Empty;
        // For example, "Microsoft Windows 10.0.19045 " is trimmed and split on spaces, which keeps
        // only "10.0.19045".
        _os = RuntimeInformation.OSDescription.Trim().Split(' ').LastOrDefault();
        _model = GetMachineModel();
        _language = CultureInfo.CurrentUICulture.EnglishName;
    }

    public void Initialize(ITelemetry telemetry)
    {
        telemetry.Context.User.Id = _userId;
        telemetry.Context.Session.Id = SessionId;
        telemetry.Context.Component.Version = _appVersion;
        telemetry.Context.Device.OperatingSystem = _os;
        telemetry.Context.Device.Model = _model;
        telemetry.Context.GlobalProperties["Language"] = _language;
    }

    private static string GetMachineModel()
    {
        try
        {
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem"))
            {
                // Only the first returned row is used. An empty result falls through to "Unknown
                // Model", and a thrown exception yields its message prefixed with "Error: " as the
                // model.
                foreach (var queryObj in searcher.Get())
                {
                    return string.Format("{0} {1}", queryObj["Manufacturer"], queryObj["Model"]);
                }
            }
        }
        catch (Exception ex)
        {
            return "Error: " + ex.Message;
        }
        return "Unknown Model";
    }


    /// <summary>
    /// Returns null when the key or value is absent or reading throws, which makes the constructor
    /// hash the machine name instead.
    /// </summary>
    private static string GetMachineGuid()
    {
        try
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
            {
                if (key != null)
                {
                    object machineGuid = key.GetValue("MachineGuid");
                    if (machineGuid != null)
                    {
                        return machineGuid.ToString();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error reading registry: " + ex.Message);
        }
        return null;
    }
    private static string HashUsingSHA256(string input)
    {
        try
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                // SHA-256 yields 32 bytes from the UTF-8 input, so equal inputs always give the
                // same lowercase hex id across runs.
                byte[] inputBytes = Encoding.UTF8.GetBytes(input);
                byte[] hashBytes = sha256.ComputeHash(inputBytes);

                // Convert the hash to a hex string (SHA256 produces 64 hex characters)
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hashBytes)
                {
                    sb.Append(b.ToString("x2")); // "x2" formats each byte as a two-digit hex string
                }
                return sb.ToString();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error hashing User ID: " + ex.Message);
            return null;
        }
    }
}
