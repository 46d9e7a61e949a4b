using System.Linq;
using Caliburn.Micro;
using IXDEFEN.RocketApp;
using IXDEFEN.RocketApp.Commands;
using Xunit;

namespace MacDrive.Tests.RocketApp
{
    public interface IGreeter { }

    /// <summary>
    /// Registered as one shared instance under IGreeter rather than under its own type.
    /// </summary>
    [Singleton(typeof(IGreeter))]
    public class Greeter : IGreeter { }

    [PerRequest]
    public class Page { }

    /// <summary>
    /// With both attributes, the type still resolves to one shared instance.
    /// </summary>
    [Singleton, PerRequest]
    public class SingletonAndPerRequest { }

    public class Refreshed { }

    /// <summary>
    /// Tests in one xUnit collection run one at a time; this class sets the static IoC.GetInstance.
    /// </summary>
    [Collection("IoC")]
    public class ContainerTests : IHandle<Refreshed>
    {
        int _refreshes;

        public System.Threading.Tasks.Task HandleAsync(Refreshed message, System.Threading.CancellationToken cancellationToken)
        {
            _refreshes++;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        [Fact]
        public void RegistersAttributedTypesAndFactories()
        {
            var container = new Container();
            container.Configure(new[] { typeof(ContainerTests).Assembly });
            int made = 0;
            // The factory runs once: both reads below return the first value, 1.
            container.AddSingleton<object>(() => ++made);

            Assert.IsType<Greeter>(container.GetInstance(typeof(IGreeter), null));
            Assert.Same(container.GetInstance(typeof(IGreeter), null), container.GetInstance(typeof(IGreeter), null));
            Assert.NotSame(container.GetInstance(typeof(Page), null), container.GetInstance(typeof(Page), null));
            Assert.Same(container.GetInstance(typeof(SingletonAndPerRequest), null), container.GetInstance(typeof(SingletonAndPerRequest), null));
            Assert.Equal(1, container.GetInstance(typeof(object), null));
            Assert.Equal(1, container.GetInstance(typeof(object), null));
            // Each object a factory made is listed once, however often it was resolved.
            Assert.Equal(new object[] { 1 }, container.InstantiatedFromFactories.ToArray());
        }

        [Fact]
        public void CommandsExecuteWhenTheyCan()
        {
            var container = new Container();
            container.Configure(new System.Reflection.Assembly[0]);
            // IoC.Get below resolves through this container.
            IoC.GetInstance = container.GetInstance;
            // Handlers subscribed on the published thread run during Execute, so _refreshes is
            // already counted when it returns.
            IoC.Get<IEventAggregator>().SubscribeOnPublishedThread(this);

            var refresh = new MessageCommand<Refreshed>();
            refresh.Execute(null);
            refresh.Execute(null);
            Assert.Equal(2, _refreshes);

            string opened = null;
            bool allowed = false;
            // The predicate is read at each CanExecute call, so changing `allowed` changes the
            // answer at once.
            var open = new DelegateCommand<string>(path => opened = path, path => allowed && path.Length > 0);
            Assert.False(open.CanExecute("D:"));
            allowed = true;
            Assert.True(open.CanExecute("D:"));
            ((System.Windows.Input.ICommand)open).Execute("D:");
            Assert.Equal("D:", opened);
        }
    }
}
