// The README's example worker: a JobsWorker with no handlers, answering the built-in Ping and Echo.
using Microsoft.Extensions.DependencyInjection;
using IXDEFEN.Jobs.Worker;

using (var worker = new JobsWorker(args, new ServiceCollection()))
	worker.Run();
