// Stand-in for Ninject.Modules.NinjectModule: a group of bindings loaded by the kernel.
namespace Ninject.Modules
{
    public abstract class NinjectModule
    {
        public IKernel Kernel { get; internal set; }

        public abstract void Load();

        protected BindingSyntax<T> Bind<T>() => Kernel.Bind<T>();
    }
}
