// Stand-in for the LightCore IoC container (not served by any registry): a small working
// replacement with only the members the Player calls - ContainerBuilder, Register, ControlledBy,
// Build, IContainer.Resolve (also with arguments), ILifecycle and SingletonLifecycle.
using System;
using System.Collections.Generic;
using System.Linq;
using LightCore.Lifecycle;

namespace LightCore
{
    public interface IContainer
    {
        T Resolve<T>();
        T Resolve<T>(params object[] arguments);
        object Resolve(Type contractType);
    }

    public interface IRegistration
    {
        IRegistration ControlledBy<TLifecycle>() where TLifecycle : ILifecycle, new();
    }

    public interface IContainerBuilder
    {
        IRegistration Register<TContract, TImplementation>() where TImplementation : TContract;
        IRegistration Register<TImplementation>();
        IContainer Build();
    }

    internal class Registration : IRegistration
    {
        internal Type ImplementationType;
        internal ILifecycle Lifecycle = new TransientLifecycle();

        public IRegistration ControlledBy<TLifecycle>() where TLifecycle : ILifecycle, new()
        {
            Lifecycle = new TLifecycle();
            return this;
        }
    }

    public class ContainerBuilder : IContainerBuilder
    {
        private readonly Dictionary<Type, Registration> registrations = new Dictionary<Type, Registration>();

        public IRegistration Register<TContract, TImplementation>() where TImplementation : TContract
        {
            var registration = new Registration { ImplementationType = typeof(TImplementation) };
            registrations[typeof(TContract)] = registration;
            return registration;
        }

        public IRegistration Register<TImplementation>()
        {
            return Register<TImplementation, TImplementation>();
        }

        public IContainer Build()
        {
            return new Container(new Dictionary<Type, Registration>(registrations));
        }
    }

    internal class Container : IContainer
    {
        private readonly Dictionary<Type, Registration> registrations;

        internal Container(Dictionary<Type, Registration> registrations)
        {
            this.registrations = registrations;
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        /// <summary>
        /// Creates the registered type through its constructor that takes exactly the given arguments;
        /// nothing else is resolved and no lifecycle applies.
        /// </summary>
        public T Resolve<T>(params object[] arguments)
        {
            var implementationType = registrations.TryGetValue(typeof(T), out var registration) ? registration.ImplementationType : typeof(T);
            var constructor = implementationType.GetConstructors().First(c => c.GetParameters().Length == arguments.Length);
            return (T)constructor.Invoke(arguments);
        }

        public object Resolve(Type contractType)
        {
            if (registrations.TryGetValue(contractType, out var registration))
            {
                return registration.Lifecycle.ReceiveInstanceInLifecycle(() => Create(registration.ImplementationType));
            }
            if (!contractType.IsAbstract && !contractType.IsInterface && !contractType.IsPrimitive && contractType != typeof(string))
            {
                return Create(contractType);
            }
            throw new RegistrationNotFoundException(contractType);
        }

        /// <summary>
        /// Creates the type through its constructor with the most parameters, each resolved from the container.
        /// </summary>
        private object Create(Type implementationType)
        {
            var constructor = implementationType.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault();
            if (constructor == null)
            {
                return Activator.CreateInstance(implementationType, true);
            }
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }
    }

    public class RegistrationNotFoundException : Exception
    {
        public RegistrationNotFoundException(Type contractType)
            : base("No registration found for " + contractType.FullName)
        {
        }
    }
}

namespace LightCore.Lifecycle
{
    public interface ILifecycle
    {
        object ReceiveInstanceInLifecycle(Func<object> newInstanceResolver);
    }

    /// <summary>A new instance on each resolve (the default).</summary>
    public class TransientLifecycle : ILifecycle
    {
        public object ReceiveInstanceInLifecycle(Func<object> newInstanceResolver)
        {
            return newInstanceResolver();
        }
    }

    /// <summary>One instance for the whole container.</summary>
    public class SingletonLifecycle : ILifecycle
    {
        private readonly object syncRoot = new object();
        private object instance;

        public object ReceiveInstanceInLifecycle(Func<object> newInstanceResolver)
        {
            lock (syncRoot)
            {
                return instance ?? (instance = newInstanceResolver());
            }
        }
    }
}
