// Stand-in for Ninject's kernel contract (IKernel) and its errors: bindings, resolution of one
// service, of all its bindings, and of a service given as a Type.
using System;
using System.Collections.Generic;

namespace Ninject
{
    public interface IKernel : IDisposable
    {
        BindingSyntax<T> Bind<T>();
        BindingSyntax<T1> Bind<T1, T2>();
        void AddBinding(Binding binding);
        T Get<T>();
        object Get(Type service);
        IEnumerable<T> GetAll<T>();
    }

    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message) { }
    }

    /// <summary>Marks a property that the kernel sets after construction (private setters too).</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class InjectAttribute : Attribute
    {
    }
}
