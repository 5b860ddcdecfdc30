// Stand-in for Ninject's StandardKernel: constructor injection (the longest constructor whose
// parameters can all be had), implicit self-binding of concrete classes, [Inject] properties,
// lists of all bindings for IEnumerable/array parameters, and disposal of the singletons it made.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Ninject.Activation;
using Ninject.Modules;

namespace Ninject
{
    public class StandardKernel : IKernel
    {
        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly List<IDisposable> _disposables = new List<IDisposable>();
        private bool _disposed;

        public StandardKernel(params NinjectModule[] modules)
        {
            foreach (NinjectModule module in modules)
            {
                module.Kernel = this;
                module.Load();
            }
        }

        public BindingSyntax<T> Bind<T>() => new BindingSyntax<T>(this, typeof(T));

        public BindingSyntax<T1> Bind<T1, T2>() => new BindingSyntax<T1>(this, typeof(T1), typeof(T2));

        public void AddBinding(Binding binding)
        {
            lock (_bindings) _bindings.Add(binding);
        }

        public T Get<T>() => (T)Get(typeof(T));

        public object Get(Type service)
        {
            List<Binding> bindings = BindingsFor(service);
            if (bindings.Count == 1) return Resolve(bindings[0]);
            if (bindings.Count > 1) throw new ActivationException($"More than one matching bindings are available for {service}.");
            if (service == typeof(IKernel)) return this;
            Type element = ElementType(service);
            if (element != null) return MakeList(service, element);
            if (IsSelfBindable(service)) return Construct(service, new Binding(new[] { service }, service));
            throw new ActivationException($"No matching bindings are available, and the type is not self-bindable: {service}.");
        }

        public IEnumerable<T> GetAll<T>() => BindingsFor(typeof(T)).Select(b => (T)Resolve(b)).ToList();

        public void Dispose() => Dispose(true);

        public void Dispose(bool disposing)
        {
            if (_disposed || !disposing) return;
            _disposed = true;
            List<IDisposable> items;
            lock (_disposables) items = Enumerable.Reverse(_disposables).Distinct().ToList();
            foreach (IDisposable item in items) item.Dispose();
        }

        private List<Binding> BindingsFor(Type service)
        {
            lock (_bindings) return _bindings.Where(b => b.Services.Contains(service)).ToList();
        }

        private object Resolve(Binding binding)
        {
            switch (binding.Scope)
            {
                case BindingScope.Singleton:
                    lock (binding)
                    {
                        if (!binding.HasInstance)
                        {
                            binding.Instance = Track(Create(binding));
                            binding.HasInstance = true;
                        }
                        return binding.Instance;
                    }
                case BindingScope.Thread:
                    lock (binding) binding.ThreadInstance ??= new ThreadLocal<object>(() => Track(Create(binding)));
                    return binding.ThreadInstance.Value;
                default:
                    return Create(binding);
            }
        }

        private object Track(object instance)
        {
            if (instance is IDisposable disposable && !ReferenceEquals(instance, this))
            {
                lock (_disposables) _disposables.Add(disposable);
            }
            return instance;
        }

        private object Create(Binding binding) =>
            binding.Method != null ? binding.Method(new Context(this)) : Construct(binding.Implementation, binding);

        private object Construct(Type type, Binding binding)
        {
            // This stub gives an [Inject] constructor no preference, unlike Ninject, which picks
            // it over the others.
            ConstructorInfo ctor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p, binding)));
            if (ctor == null) throw new ActivationException($"No constructor of {type} can be satisfied.");

            object[] args = ctor.GetParameters().Select(p => ResolveParameter(p, binding)).ToArray();
            object instance = ctor.Invoke(args);
            InjectProperties(instance);
            return instance;
        }

        private void InjectProperties(object instance)
        {
            for (Type t = instance.GetType(); t != null; t = t.BaseType)
            {
                // This stub also sets non-public [Inject] properties, unlike Ninject, which by
                // default injects public ones only.
                foreach (PropertyInfo property in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (property.GetCustomAttribute<InjectAttribute>() == null) continue;
                    property.GetSetMethod(true)?.Invoke(instance, new[] { Get(property.PropertyType) });
                }
            }
        }

        private bool CanResolve(ParameterInfo parameter, Binding binding)
        {
            Type type = parameter.ParameterType;
            return binding.Arguments.Any(a => a.Matches(parameter)) || BindingsFor(type).Count > 0 || type == typeof(IKernel)
                || ElementType(type) != null || IsSelfBindable(type) || parameter.HasDefaultValue;
        }

        private object ResolveParameter(ParameterInfo parameter, Binding binding)
        {
            var argument = binding.Arguments.FirstOrDefault(a => a.Matches(parameter));
            if (argument != null) return argument.Value;
            Type type = parameter.ParameterType;
            if (parameter.HasDefaultValue && BindingsFor(type).Count == 0 && ElementType(type) == null && !IsSelfBindable(type))
            {
                return parameter.DefaultValue;
            }
            return Get(type);
        }

        private static bool IsSelfBindable(Type type) =>
            type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type != typeof(string)
            && !typeof(Delegate).IsAssignableFrom(type);

        private static Type ElementType(Type type)
        {
            if (type.IsArray) return type.GetElementType();
            if (!type.IsGenericType) return null;
            Type definition = type.GetGenericTypeDefinition();
            return definition == typeof(IEnumerable<>) || definition == typeof(List<>) || definition == typeof(IList<>)
                || definition == typeof(ICollection<>) || definition == typeof(IReadOnlyList<>) || definition == typeof(IReadOnlyCollection<>)
                ? type.GetGenericArguments()[0] : null;
        }

        private object MakeList(Type listType, Type element)
        {
            List<object> items = BindingsFor(element).Select(Resolve).ToList();
            Array array = Array.CreateInstance(element, items.Count);
            for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
            if (listType.IsArray || listType.IsAssignableFrom(array.GetType())) return array;
            return Activator.CreateInstance(typeof(List<>).MakeGenericType(element), array);
        }
    }
}
