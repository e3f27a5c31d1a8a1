/*
 * Keeps an IRuntime reference but exposes no properties over it.
 */
using SoltaNor.Core;

namespace SoltaNor.WinApp.PropertyWrapper
{
    class RuntimeWrapper : AbstractWrapper
    {
        private readonly IRuntime runtime;

        public RuntimeWrapper(IRuntime runtime)
        {
            this.runtime = runtime;
        }
    }
}
