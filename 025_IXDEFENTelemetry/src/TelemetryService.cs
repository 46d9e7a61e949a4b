/*
 * Wraps an Application Insights TelemetryClient behind ITelemetryService. The private constructor
 * builds the configuration: connection string, the custom initializer, a processor that removes
 * the role instance, and a server channel with a 50 MB store. CreateTelemetryService decodes the
 * stored connection string for the chosen target and calls that constructor. Every send runs on
 * the thread pool under one shared lock, builds properties and metrics from caller callbacks, and
 * catches its own failures instead of throwing. The registry-backed constructor adds a persisted
 * on/off switch that Enabled reads and writes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Extensibility.Implementation;
using Microsoft.ApplicationInsights.WindowsServer.TelemetryChannel;
using Microsoft.Win32;

namespace IXDEFEN.Telemetry
{
	using IXDEFEN.Telemetry.Initializers;
	using IXDEFEN.Telemetry.Processors;

	public class TelemetryService : ITelemetryService
	{
		#region Public Properties

		public bool Enabled
		{
			get
			{
				// With a registry path, the persisted value wins: each read re-queries IsEnabled,
				// treats a missing value as off, and syncs DisableTelemetry to match.
				if (_settingsKeyPath != null)
				{
					_isEnabled = (int)(_settingsKey?.GetValue("IsEnabled") ?? 0) != 0;
					_config.DisableTelemetry = !_isEnabled;
					return _isEnabled;
				}
				else
				{
					_isEnabled = !_config.DisableTelemetry;
					return _isEnabled;
				}
			}
			set
			{
				if (_settingsKeyPath != null)
				{
					// The key is opened writable for this one write and closed right after, while
					// the read-only _settingsKey stays open for later reads. If the key is
					// missing, only the in-memory flag changes.
					var key = _settingsKeyRoot?.OpenSubKey(_settingsKeyPath, true);
					if (key != null)
						using (key)
						{
							key.SetValue("IsEnabled", value ? 1 : 0);
						}
				}
				_isEnabled = value;
				_config.DisableTelemetry = !_isEnabled;
			}
		}

		#endregion

		#region Public Methods

		public static TelemetryService CreateTelemetryService (ConnectionStrings connectionString, string StagingDir = null)
		{
			// Device details are gathered once here and shared by whichever target is chosen.
			var telemetryData = TelemetryData.GetTelemetryData();

			switch (connectionString)
			{
				case ConnectionStrings.TestApplicationInsights:
					// .Result blocks the calling thread until decoding finishes.
					return new TelemetryService (IXDEFEN.Obfuscation.StringObfuscator.DeobfuscateAsync (ObfuscatedConnectionStrings.TestApplicationInsights).Result, telemetryData, StagingDir);

				case ConnectionStrings.TestSoftRAID:
					return new TelemetryService (IXDEFEN.Obfuscation.StringObfuscator.DeobfuscateAsync (ObfuscatedConnectionStrings.TestSoftRAID).Result, telemetryData, StagingDir);

				case ConnectionStrings.TestInnergize:
					return new TelemetryService (IXDEFEN.Obfuscation.StringObfuscator.DeobfuscateAsync (ObfuscatedConnectionStrings.TestInnergize).Result, telemetryData, StagingDir);

				case ConnectionStrings.SoftRAID:
					return new TelemetryService (IXDEFEN.Obfuscation.StringObfuscator.DeobfuscateAsync (ObfuscatedConnectionStrings.SoftRAID).Result, telemetryData, StagingDir);

				case ConnectionStrings.MacDrive:
					return new TelemetryService (IXDEFEN.Obfuscation.StringObfuscator.DeobfuscateAsync (ObfuscatedConnectionStrings.MacDrive).Result, telemetryData, StagingDir);

				case ConnectionStrings.Innergize:
					return new TelemetryService (IXDEFEN.Obfuscation.StringObfuscator.DeobfuscateAsync (ObfuscatedConnectionStrings.Innergize).Result, telemetryData, StagingDir);

				default:
					throw new InvalidEnumArgumentException();
			}
		}

		[Obsolete ("Please switch to a different constructor. Apps will soon be responsible for handling if telemetry is enable.")]
		public TelemetryService (string connectionString, RegistryKey settingsKeyRoot, string settingsKeyPath) : this (connectionString)
		{
			try
			{
				_settingsKeyRoot = settingsKeyRoot;
				_settingsKeyPath = settingsKeyPath;
				// A missing subkey yields null, which the null-conditional reads treat as no
				// value, so Enabled then reads as off.
				_settingsKey = settingsKeyRoot.OpenSubKey (settingsKeyPath);
				_testValue = (string)_settingsKey?.GetValue ("TestProperty");
			}
			catch
			{
				// Disposes the half-built instance before rethrowing, so the channel and
				// configuration created by the chained constructor are released.
				Dispose();
				throw;
			}
			// Runs after the fields are set, so Enabled takes the registry path rather than the
			// configuration flag.
			_config.DisableTelemetry = !Enabled;
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Serialises all sends so only one Track call runs on the client at a time.
		/// </summary>
		readonly object _lock = new object();

		TelemetryService (string cs, ITelemetryData hwInfo = null, string StagingDir = null)
		{
			_config = new TelemetryConfiguration
			{
				ConnectionString = cs
			};

			_config.TelemetryInitializers.Add (new CustomTelemetryInitializer (hwInfo));

			// Build installs the chain in the configuration; the builder itself is not kept.
			new TelemetryProcessorChainBuilder (_config)
				.Use (next => new RemoveRoleInstanceProcessor (next))
				.Build();

			// Configure the telemetry channel with the desired storage folder
			var ch = new ServerTelemetryChannel()
			{
				MaxTransmissionStorageCapacity = 50 * 1024 * 1024, // 50 MB limit for transmission storage
			};
			if (StagingDir != null)
			{
				ch.StorageFolder = StagingDir; // Directory for storage
			}

			// Initialize the channel
			ch.Initialize(_config);
			// The channel is initialized against the configuration before it is assigned as that
			// configuration's channel, and the client is created last so it picks up the finished
			// configuration.
			_config.TelemetryChannel = ch;
			_client = new TelemetryClient (_config);
		}

		~TelemetryService()
		{
			Dispose(false);
		}
		/// <summary>
		/// Releases the registry handle opened by the registry-backed constructor, if any, and on
		/// Dispose the channel and configuration the constructor created.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (_settingsKeyPath != null)
			{
				// Only the registry-backed constructor opens this key.
				_settingsKey?.Dispose();
			}
			if (disposing)
			{
				_config.TelemetryChannel?.Dispose();
				_config.Dispose();
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public Task SendEventAsync (string name)
		{
			return SendEventAsync (name, null, null);
		}

		public Task SendEventAsync (string name, Action<IProperties> propertiesCallback)
		{
			return SendEventAsync (name, propertiesCallback, null);
		}

		public Task SendEventAsync (string name, Action<IMetrics> metricsCallback)
		{
			return SendEventAsync (name, null, metricsCallback);
		}

		public Task SendEventAsync (string name, Action<IProperties> propertiesCallback, Action<IMetrics> metricsCallback)
		{
			return Task.Run (() =>
			{
				lock (_lock)
				{
					try
					{
						_client.TrackEvent (name, GetProperties (propertiesCallback), GetMetrics (metricsCallback));
					}
					catch (Exception ex)
					{
						// A failure while sending an event is reported as an exception item on the
						// same client.
						_client.TrackException (ex);
					}
				}
			});
		}

		/// <summary>
		/// These overloads send a named event item; only the Exception overload calls
		/// TrackException.
		/// </summary>
		public Task SendExceptionAsync (string name)
		{
			return SendEventAsync (name, null, null);
		}

		public Task SendExceptionAsync (string name, Action<IProperties> propertiesCallback)
		{
			return SendEventAsync (name, propertiesCallback, null);
		}

		public Task SendExceptionAsync (string name, Action<IMetrics> metricsCallback)
		{
			return SendEventAsync (name, null, metricsCallback);
		}

		public Task SendExceptionAsync (Exception exception, Action<IProperties> propertiesCallback, Action<IMetrics> metricsCallback)
		{
			return Task.Run (() =>
			{
				lock (_lock)
				{
					try
					{
						var properties = GetProperties (propertiesCallback);
						var metrics = GetMetrics (metricsCallback);
						// Callbacks run before tracking; if one throws, GetProperties or
						// GetMetrics reports it and the exception is still sent with whatever was
						// filled.
						_client.TrackException (exception, properties, metrics);
					}
					catch (Exception ex)
					{
						Trace.TraceError ("Couldn't submit exception: " + ex.Message);
					}
				}
			});
		}

		public Task SendPageViewAsync (string name)
		{
			return Task.Run (() =>
			{
				lock (_lock)
				{

					try
					{
						_client.TrackPageView (name);
					}
					catch (Exception ex)
					{
						Trace.TraceError ("Couldn't submit page view: " + ex.Message);
					}
				}
			});
		}

		public Task SendTraceAsync (string message)
		{
			return SendTraceAsync (message, SeverityLevel.Verbose, null);
		}

		public Task SendTraceAsync (string message, SeverityLevel severityLevel)
		{
			return SendTraceAsync (message, severityLevel, null);
		}

		public Task SendTraceAsync (string message, Action<IProperties> propertiesCallback)
		{
			return SendTraceAsync (message, SeverityLevel.Verbose, propertiesCallback);
		}

		public Task SendTraceAsync (string message, SeverityLevel severityLevel, Action<IProperties> propertiesCallback)
		{
			return Task.Run (() =>
			{
				lock (_lock)
				{
					try
					{
						var properties = GetProperties (propertiesCallback);
						// Relies on SeverityLevel's members matching the Application Insights enum
						// in order.
						_client.TrackTrace (message, (Microsoft.ApplicationInsights.DataContracts.SeverityLevel)severityLevel, properties);
					}
					catch (Exception ex)
					{
						Trace.TraceError ("Coudln't submit trace: " + ex.Message);
					}
				}
			});
		}

		[Obsolete ("Please use 'FlushAsync' instead of this. This method is inconsistent and may lead to data loss.")]
		public void FlushWithDelay (int seconds)
		{
			// Flush hands buffered items to the channel; the sleep gives the channel time to
			// transmit before the caller continues.
			_client.Flush();
			System.Threading.Thread.Sleep (TimeSpan.FromSeconds (seconds));
		}

		#endregion Private Methods

		private Properties GetProperties (Action<IProperties> propertiesCallback)
		{
			var p = new Properties();

			if (propertiesCallback != null)
			{
				try
				{
					propertiesCallback (p);
				}
				catch (Exception ex)
				{
					// A throwing callback does not stop the send; the partly filled collection is
					// still used.
					_client.TrackException (ex);
				}
			}

			// Adds the registry TestProperty value to every item when it was set.
			if (_testValue != null || _testValue != null)
			{
				p.Add ("Test Property", _testValue);
			}

			return p;
		}

		private Metrics GetMetrics (Action<IMetrics> metricsCallback)
		{
			var m = new Metrics();

			if (metricsCallback != null)
			{
				try
				{
					metricsCallback (m);
				}
				catch (Exception ex)
				{
					_client.TrackException (ex);
				}
			}

			return m;
		}

		public Task<bool> FlushAsync (System.Threading.CancellationToken token)
		{
			// The returned task completes when buffered items have been handed off, or when the
			// token cancels.
			return _client.FlushAsync(token);
		}

		#region Private Members

		private readonly RegistryKey _settingsKeyRoot;
		private readonly string _settingsKeyPath;
		private readonly RegistryKey _settingsKey;
		private readonly string _testValue;
		private bool _isEnabled;
		private TelemetryClient _client { get; set; }
		private TelemetryConfiguration _config { get; set; }
		#endregion
	}
}
