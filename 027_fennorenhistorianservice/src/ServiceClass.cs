/*
 * Topshelf calls Start, which builds a Ninject kernel, binds a SignalR message client factory and
 * the historian agent as singletons, and resolves the agent; Stop disposes that kernel.
 */
using MessageHubAgent.Messaging;
using Ninject;
using Topshelf;
using fennoren.historian;

namespace fennoren.historianservice
{
    public class ServiceClass : ServiceControl
    {
        StandardKernel _kernel;

        public bool Start(HostControl hostControl)
        {
            _kernel = new StandardKernel();

            ConfigureKernel();

            // Resolving here creates the singleton agent at once, and only the kernel keeps a
            // reference to it.
            _kernel.Get<HistorianServerAgent>();

            return true;
        }

        public bool Stop(HostControl hostControl)
        {
            // The null-conditional covers a Stop call with no earlier Start.
            _kernel?.Dispose();
            _kernel = null;
            return true;
        }

        void ConfigureKernel()
        {
            _kernel.Bind<IMessageClientFactory>()
                .To<SignalRMessageClientFactory>()
                .InSingletonScope();

            _kernel.Bind<HistorianServerAgent>()
                .ToSelf()
                .InSingletonScope()
                .WithConstructorArgument(typeof(string), "HistorianServerAgent");
        }
    }
}
