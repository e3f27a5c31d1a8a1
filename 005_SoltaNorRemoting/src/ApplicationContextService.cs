/*
 * Exposes script execution as a by-reference remoting object, passing each script string unchanged
 * to the wrapped context and returning its result.
 */
using System;

namespace SoltaNor.Remoting
{
    public class ApplicationContextService : MarshalByRefObject
    {
        private readonly IRemoteApplicationContext appContext;

        public ApplicationContextService(IRemoteApplicationContext appContext)
        {
            this.appContext = appContext;
        }

        public string ExecuteScript(string script)
        {
            return appContext.ExecuteScript(script);
        }
    }
}
