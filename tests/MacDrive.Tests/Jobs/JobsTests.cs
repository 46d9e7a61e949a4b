using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using IXDEFEN.Jobs.Client;
using IXDEFEN.Jobs.Client.Transports;
using IXDEFEN.Jobs.Core;
using IXDEFEN.Jobs.Core.Transports;
using IXDEFEN.Jobs.WellKnown;
using IXDEFEN.Jobs.Worker;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace MacDrive.Tests.Jobs
{
    /// <summary>One end of a loopback socket, framed like every stream transport.</summary>
    sealed class SocketTransport : StreamTransportBase
    {
        readonly Stream _stream;
        /// <summary>
        /// A network stream reads and writes on one socket, so the same stream serves both
        /// directions.
        /// </summary>
        SocketTransport(Stream stream) { _stream = stream; }
        protected override Stream ReadingStream => _stream;
        protected override Stream WritingStream => _stream;
        public override void Start() => StartReadLoop();
        /// <summary>
        /// The stream is closed first so the read loop ends before the base disposes.
        /// </summary>
        protected override void Dispose(bool disposing) { _stream.Dispose(); base.Dispose(disposing); }

        public static (SocketTransport, SocketTransport) Pair()
        {
            // Port 0 lets the system pick a free port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = new TcpClient();
            client.Connect((IPEndPoint)listener.LocalEndpoint);
            var server = listener.AcceptTcpClient();
            // Only one connection is needed; stopping the listener leaves the accepted socket
            // open.
            listener.Stop();
            return (new SocketTransport(client.GetStream()), new SocketTransport(server.GetStream()));
        }
    }

    class UpperHandler : IJobHandler<StringValue>
    {
        public async Task<IMessage> HandleAsync(StringValue request, IJobContext context)
        {
            if (request.Value == "throw")
                throw new InvalidDataException("bad input");
            if (request.Value == "wait")
                await Task.Delay(Timeout.Infinite, context.CancellationToken);
            context.Progress.Start();
            // Start then Update(1, 2) is what yields normalized progress of 0 and then 0.5.
            context.Progress.Update(1, 2, null);
            await context.SendStatusUpdateAsync(new StringValue { Value = "half" });
            return new StringValue { Value = request.Value.ToUpperInvariant() };
        }
    }

    public class JobsTests
    {
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        /// <summary>Runs a JobsWorker over a loopback socket and hands a started client to the test.</summary>
        internal static async Task WithWorker(Action<IServiceCollection> register, Func<JobsClient, Task> test)
        {
            var (clientSide, workerSide) = SocketTransport.Pair();
            var services = new ServiceCollection().AddSingleton<ITransport>(workerSide);
            register(services);
            var worker = new JobsWorker(new string[0], services);
            // Run blocks until the transport closes, so it runs on a pool thread while the test
            // drives the client.
            var run = Task.Run(() => worker.Run());
            using (var client = new JobsClient(clientSide))
            {
                client.Start();
                await test(client);
            }
            // Closing the client side of the socket is what lets the worker's Run return.
            clientSide.Dispose();
            // Up to 20 s is allowed for the worker to notice the closed socket.
            Assert.True(run.Wait(Wait), "the worker keeps running after its client closed");
            worker.Dispose();
        }

        [Fact]
        public async Task JobRunsOnWorkerWithProgressStatusAndReply()
        {
            await WithWorker(s => s.AddSingletonJobHandler<StringValue, UpperHandler>(), async client =>
            {
                var progress = new List<IXDEFEN.Jobs.Client.IProgress>();
                var statuses = new List<StringValue>();
                var job = client.Job(new StringValue { Value = "abc" })
                    .OnProgress((p, _) => progress.Add(p))
                    .OnStatus<StringValue>(statuses.Add)
                    .Start<StringValue>();
                Assert.Equal("ABC", (await job.Task).Value);
                Assert.Equal(new[] { 0, 0.5 }, progress.ConvertAll(p => p.NormalizedPercent));
                Assert.Equal(IXDEFEN.Jobs.Framework.ProgressMessage.Types.State.Active, progress[1].State);
                Assert.Equal("half", Assert.Single(statuses).Value);
                // Echo is served although only UpperHandler was registered.
                Assert.Equal("hi", ((EchoResult)await client.Job(new Echo { Value = "hi" }).Start<EchoResult>().Task).Value);
            });
        }

        [Fact]
        public async Task FailuresAndCancellationReachTheCaller()
        {
            await WithWorker(s => s.AddKeyedSingletonJobHandler<StringValue, UpperHandler>("upper"), async client =>
            {
                // The handler's exception reaches the caller as a JobException with its message
                // and full type name.
                var thrown = await Assert.ThrowsAsync<JobException>(() => client.Job(new StringValue { Value = "throw" }).Start().Task);
                Assert.Equal("bad input", thrown.Message);
                Assert.Equal(typeof(InvalidDataException).FullName, thrown.Error.Type);

                // A payload type with no handler fails the job instead of hanging it.
                var unknown = await Assert.ThrowsAsync<JobException>(() => client.Job(new Duration()).Start().Task);
                Assert.EndsWith("PayloadTypeNotFoundException", unknown.Error.Type);

                var waiting = client.Job(new StringValue { Value = "wait" }).Start();
                waiting.Cancel();
                // Cancellation may surface as TaskCanceledException, which derives from
                // OperationCanceledException, hence ThrowsAny.
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => waiting.Task);

                // A handler registered under a key still serves unkeyed jobs of its type.
                Assert.Equal("KEYED", ((StringValue)await client.Job(new StringValue { Value = "keyed" }).Start<StringValue>().Task).Value);
            });
        }

        [Fact]
        public async Task DedicatedProcessWorkerAnswersStopsWhenIdleAndStartsAgain()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExampleWorker.exe");
            using (var transport = new DedicatedProcessTransport(path, TimeSpan.FromSeconds(10)))
            using (var client = new JobsClient(transport, null, TimeSpan.FromMilliseconds(500)))
            {
                client.Start();
                await client.Job(new Ping()).Start().Task;
                var echo = await client.Job(new Echo { Value = "over stdio" }).Start<EchoResult>().Task;
                Assert.Equal("over stdio", echo.Value);
                // Idle after 500 ms: the worker's input is closed and it ends.
                for (var i = 0; i < 100 && RunningWorkers() > 0; i++)
                    Thread.Sleep(100);
                Assert.Equal(0, RunningWorkers());
                // A job after the idle stop must start a fresh worker process.
                await client.Job(new Ping()).Start().Task;
            }
        }

        /// <summary>
        /// This reads Linux /proc; every process directory has a cmdline file naming its program.
        /// </summary>
        static int RunningWorkers() => Array.FindAll(Directory.GetDirectories("/proc"), d =>
        {
            try { return File.ReadAllText(d + "/cmdline").Contains("ExampleWorker.exe"); }
            catch (IOException) { return false; }
        }).Length;

        [Fact]
        public void CommandLineExecutesOneJobOnTheConsole()
        {
            var output = new StringWriter();
            var stdout = Console.Out;
            // Console output is captured to compare what the worker prints; the finally block
            // restores it even when a run fails.
            Console.SetOut(output);
            try
            {
                foreach (var args in new[] {
                    new[] { "execute", "Echo", "-value", "plain" },
                    new[] { "execute", "-format", "json", "IXDEFEN.Jobs.WellKnown.Echo", "{\"value\":\"json\"}" } })
                {
                    using (var worker = new JobsWorker(args, new ServiceCollection()))
                        worker.Run();
                }
            }
            finally { Console.SetOut(stdout); }
            // Newlines are replaced with "|" so the check does not depend on the platform's line
            // ending.
            Assert.Equal("Result: Succeeded.|  value: plain|Result: Succeeded.|  value: json|", output.ToString().Replace(Environment.NewLine, "|"));

            // Unknown option values are rejected when the worker is built, not when it runs.
            Assert.Throws<ArgumentException>(() => new JobsWorker(new[] { "log", "-format", "xml", "console" }, new ServiceCollection()));
            Assert.Throws<ArgumentException>(() => new JobsWorker(new[] { "transport", "pipe" }, new ServiceCollection()));
        }
    }
}
