// Stand-in for Ninject.Activation.IContext: what a ToMethod binding receives.
namespace Ninject.Activation
{
    public interface IContext
    {
        IKernel Kernel { get; }
    }

    internal class Context : IContext
    {
        public Context(IKernel kernel) { Kernel = kernel; }

        public IKernel Kernel { get; }
    }
}
