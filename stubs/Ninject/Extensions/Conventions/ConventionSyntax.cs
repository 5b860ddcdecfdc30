// Stand-in for Ninject.Extensions.Conventions: kernel.Bind(c => c.FromAssembliesInPath(dir)
// .SelectAllClasses()/.Select(...).WithAttribute(...)/.InheritedFrom<T>()
// .BindAllInterfaces().Configure(...)). Each selected class gets one binding for all its
// interfaces, so a singleton is one instance whichever interface asks for it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Ninject.Extensions.Conventions
{
    public static class ConventionKernelExtensions
    {
        public static void Bind(this IKernel kernel, Action<ConventionSyntax> configure)
        {
            var syntax = new ConventionSyntax();
            configure(syntax);
            syntax.Apply(kernel);
        }
    }

    public class ConventionSyntax
    {
        private readonly List<Type> _types = new List<Type>();
        private readonly List<Func<Type, bool>> _filters = new List<Func<Type, bool>>();
        private readonly List<Action<BindingConfig>> _configure = new List<Action<BindingConfig>>();
        private bool _bindAllInterfaces;

        public ConventionSyntax FromAssembliesInPath(string path)
        {
            foreach (string file in Directory.GetFiles(path, "*.dll"))
            {
                Assembly assembly = LoadAssembly(file);
                if (assembly != null) _types.AddRange(ExportedTypes(assembly));
            }
            return this;
        }

        public ConventionSyntax SelectAllClasses() => Where(t => t.IsClass && !t.IsAbstract);

        public ConventionSyntax Select(Func<Type, bool> selector) => Where(selector);

        public ConventionSyntax WithAttribute(Type attributeType) => Where(t => t.IsDefined(attributeType, true));

        public ConventionSyntax InheritedFrom<T>() => Where(t => typeof(T).IsAssignableFrom(t) && t != typeof(T));

        private ConventionSyntax Where(Func<Type, bool> filter)
        {
            _filters.Add(filter);
            return this;
        }

        public ConventionSyntax BindAllInterfaces()
        {
            _bindAllInterfaces = true;
            return this;
        }

        public ConventionSyntax Configure(Action<BindingConfig> configure)
        {
            _configure.Add(configure);
            return this;
        }

        internal void Apply(IKernel kernel)
        {
            if (!_bindAllInterfaces) return;
            foreach (Type type in _types.Distinct().Where(Selected))
            {
                Type[] interfaces = type.GetInterfaces();
                if (interfaces.Length == 0) continue;
                var binding = new Binding(interfaces, type);
                kernel.AddBinding(binding);
                var config = new BindingConfig(binding);
                foreach (Action<BindingConfig> configure in _configure) configure(config);
            }
        }

        private bool Selected(Type type)
        {
            try
            {
                return !type.ContainsGenericParameters && _filters.All(f => f(type));
            }
            catch (Exception)
            {
                // A type whose attributes or bases cannot be loaded is not selected.
                return false;
            }
        }

        private static Assembly LoadAssembly(string file)
        {
            AssemblyName name;
            try
            {
                name = AssemblyName.GetAssemblyName(file);
            }
            catch (Exception)
            {
                return null; // native library
            }
            try
            {
                return Assembly.Load(name);
            }
            catch (Exception)
            {
                try { return Assembly.LoadFrom(file); } catch (Exception) { return null; }
            }
        }

        private static IEnumerable<Type> ExportedTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetExportedTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null && t.IsVisible);
            }
            catch (Exception)
            {
                return Enumerable.Empty<Type>();
            }
        }
    }
}
