using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using IXDEFEN.Jobs.Client;
using IXDEFEN.Jobs.Worker;
using IXDEFEN.Telemetry;
using IXDEFEN.Telemetry.Client;
using IXDEFEN.Telemetry.Messages;
using MacDrive.Tests.Jobs;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using Xunit;
using ClientTelemetry = IXDEFEN.Telemetry.Client.ITelemetryService;
using WorkerTelemetry = IXDEFEN.Telemetry.ITelemetryService;

namespace MacDrive.Tests.Telemetry
{
    /// <summary>
    /// Client-side telemetry whose IsEnabled is fixed at true, so the client always passes the
    /// event on to the worker.
    /// </summary>
    class EnabledTelemetry : TelemetryServiceBase
    {
        public EnabledTelemetry(IJobsClient jobsClient) : base(jobsClient) { }
        protected override bool IsEnabled => true;
    }

    public class TelemetryTests
    {
        [Fact]
        public async Task EventTravelsAsJobToApplicationInsights()
        {
            // Port 0 lets the OS pick a free port. The listener is stopped again so HttpListener
            // can claim that port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var ingestion = new HttpListener();
            ingestion.Prefixes.Add($"http://127.0.0.1:{port}/");
            ingestion.Start();
            // GetContext blocks until the request arrives, so it runs on a background task while
            // the event is sent.
            var received = Task.Run(() =>
            {
                var context = ingestion.GetContext();
                // The request body arrives gzip-compressed and must be decompressed before the
                // text checks below can match.
                using (var body = new StreamReader(new GZipStream(context.Request.InputStream, CompressionMode.Decompress)))
                {
                    var text = body.ReadToEnd();
                    context.Response.StatusCode = 200;
                    context.Response.Close();
                    return text;
                }
            });
#pragma warning disable CS0618
            // The constructor is marked obsolete, so the CS0618 warning is silenced for this one
            // call. The connection string sends ingestion to the local listener under a random
            // key.
            var telemetry = new TelemetryService($"InstrumentationKey={Guid.NewGuid()};IngestionEndpoint=http://127.0.0.1:{port}/", Registry.CurrentUser, @"Software\IXDEFEN\MacDrive.Tests") { Enabled = true };
#pragma warning restore CS0618
            await JobsTests.WithWorker(s => s.AddSingleton<WorkerTelemetry>(telemetry).AddTransientJobHandler<SendEvent, SendEventHandler>(), async client =>
            {
                await ((ClientTelemetry)new EnabledTelemetry(client)).SendEventAsync("Mounted", e => e.AddProperty("FileSystem", "APFS").AddMetric("Volumes", 2));
                // Without the flush the event could stay buffered, and the wait below would time
                // out.
                await telemetry.FlushAsync(CancellationToken.None);
            });
            // The wait is bounded so a request that never arrives fails the test instead of
            // hanging it.
            Assert.True(received.Wait(TimeSpan.FromSeconds(30)));
            ingestion.Stop();
            Assert.Contains("\"name\":\"Mounted\"", received.Result);
            Assert.Contains("\"FileSystem\":\"APFS\"", received.Result);
            Assert.Contains("\"Volumes\":2", received.Result);
        }

        [Fact]
        public async Task LicenceFactsGoWithEventsWhileTheSwitchIsOn()
        {
            var record = Path.GetTempFileName();
            // The expiry lies in the past, so the licence reads as Expired and the days-after
            // count exceeds 300.
            File.WriteAllLines(record, new[] { "HasBeenActivated=true", "LicenseExpirationDate=2020-01-01T00:00:00Z" });
            var sent = new List<SendEvent>();
            await JobsTests.WithWorker(s => s.AddSingletonJobHandler<SendEvent>((e, c) => { sent.Add(e); return Task.FromResult<IMessage>(null); }), async client =>
            {
                var telemetry = (ClientTelemetry)new TelemetryLibrary.TelemetryService(client, new IXDEFEN.Licenses.License(record));
                using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\IXDEFEN\MacDrive\12\Telemetry"))
                {
                    // The earlier value is kept and put back afterwards, or removed if there was
                    // none.
                    var was = key.GetValue("IsEnabled");
                    key.SetValue("IsEnabled", 1);
                    await telemetry.SendEventAsync("On", e => e.AddMetric("Volumes", 2));
                    // With the switch off, the second event must be dropped; only "On" may reach
                    // the handler.
                    key.SetValue("IsEnabled", 0);
                    await telemetry.SendEventAsync("Off");
                    if (was == null) key.DeleteValue("IsEnabled"); else key.SetValue("IsEnabled", was);
                }
            });
            File.Delete(record);
            Assert.Equal("On", Assert.Single(sent).EventName);
            Assert.Equal("Expired", sent[0].Properties["License: State"]);
            Assert.True(double.Parse(sent[0].Properties["License: Days after license expiration"]) > 300);
            Assert.Equal(2, sent[0].Measurements["Volumes"]);
        }

        [Fact]
        public void PropertiesAndMetricsKeepTheirLimits()
        {
            var properties = (IProperties)new Properties();
            // 150 characters for a key and 8192 for a value are the largest accepted. Each check
            // below goes one over or repeats the key.
            properties.Add(new string('k', 150), new string('v', 8192));
            Assert.Throws<InvalidOperationException>(() => properties.Add(new string('k', 151), "v"));
            Assert.Throws<InvalidOperationException>(() => properties["key"] = new string('v', 8193));
            Assert.Throws<ArgumentException>(() => properties.Add(new string('k', 150), "again"));

            var metrics = (IMetrics)new Metrics();
            metrics.Add(new string('k', 150), 1);
            Assert.Throws<InvalidOperationException>(() => metrics[new string('k', 151)] = 1);
        }
    }
}
