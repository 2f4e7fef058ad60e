using LightCore;
using LightCore.Lifecycle;
using Xunit;

namespace CyvovelPlayer.Tests
{
    public class LightCoreTests
    {
        public interface IService { }
        public class Service : IService { }
        public class Consumer { public IService Service; public Consumer(IService service) { Service = service; } }

        [Fact]
        public void SingletonIsSharedAndDependenciesAreInjected()
        {
            var builder = new ContainerBuilder();
            builder.Register<IService, Service>().ControlledBy<SingletonLifecycle>();
            builder.Register<Consumer>();
            var container = builder.Build();
            var consumer = container.Resolve<Consumer>();
            Assert.Same(container.Resolve<IService>(), consumer.Service);
            Assert.NotSame(consumer, container.Resolve<Consumer>());
        }
    }
}
