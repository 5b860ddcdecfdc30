// Stand-in for Ninject's bindings and their fluent syntax: To, ToSelf, ToMethod, the singleton,
// transient and thread scopes, and constructor arguments by name or by type.
using System;
using System.Collections.Generic;
using System.Threading;
using Ninject.Activation;
using Ninject.Parameters;

namespace Ninject
{
    public enum BindingScope { Transient, Singleton, Thread }

    /// <summary>One binding: the services it answers for (one shared instance in singleton scope)
    /// and how the instance is made.</summary>
    public class Binding
    {
        internal readonly List<Type> Services;
        internal Type Implementation;
        internal Func<IContext, object> Method;
        internal BindingScope Scope = BindingScope.Transient;
        internal readonly List<ConstructorArgument> Arguments = new List<ConstructorArgument>();
        internal bool HasInstance;
        internal object Instance;
        internal ThreadLocal<object> ThreadInstance;

        public Binding(IEnumerable<Type> services, Type implementation)
        {
            Services = new List<Type>(services);
            Implementation = implementation;
        }
    }

    public class BindingSyntax<T>
    {
        private readonly IKernel _kernel;
        private readonly Binding _binding;

        internal BindingSyntax(IKernel kernel, params Type[] services)
        {
            _kernel = kernel;
            _binding = new Binding(services, null);
        }

        public BindingConfig To<TImplementation>() where TImplementation : T => Complete(typeof(TImplementation), null);

        public BindingConfig ToSelf() => Complete(typeof(T), null);

        public BindingConfig ToMethod(Func<IContext, T> method) => Complete(null, c => method(c));

        private BindingConfig Complete(Type implementation, Func<IContext, object> method)
        {
            _binding.Implementation = implementation;
            _binding.Method = method;
            // In this stub, a Bind left without To, ToSelf or ToMethod adds no binding, unlike
            // Ninject, which adds it at Bind.
            _kernel.AddBinding(_binding);
            return new BindingConfig(_binding);
        }
    }

    public class BindingConfig
    {
        private readonly Binding _binding;

        internal BindingConfig(Binding binding) { _binding = binding; }

        public BindingConfig InSingletonScope() { _binding.Scope = BindingScope.Singleton; return this; }
        public BindingConfig InTransientScope() { _binding.Scope = BindingScope.Transient; return this; }
        public BindingConfig InThreadScope() { _binding.Scope = BindingScope.Thread; return this; }

        public BindingConfig WithConstructorArgument(string name, object value)
        {
            _binding.Arguments.Add(new ConstructorArgument(name, value));
            return this;
        }

        public BindingConfig WithConstructorArgument(Type type, object value)
        {
            _binding.Arguments.Add(new ConstructorArgument(type, value));
            return this;
        }

        public BindingConfig WithConstructorArgument<TValue>(TValue value) => WithConstructorArgument(typeof(TValue), value);
    }
}
