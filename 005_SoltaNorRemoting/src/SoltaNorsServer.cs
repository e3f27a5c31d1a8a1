/*
 * Publishes one application context and one runtime to remoting clients: the host calls the static
 * InitServer once to store both wrappers in static fields, and every server instance returns them
 * through its properties, or null before InitServer.
 */
using System;

namespace SoltaNor.Remoting
{
    public class SoltaNorsServer : MarshalByRefObject
    {
        private static ApplicationContextService appContext = null;
        private static RuntimeService runtime = null;

        /// <summary>
        /// If either field is already set, an InvalidOperationException is thrown before anything
        /// is replaced; null arguments are not rejected.
        /// </summary>
        public static void InitServer(IRemoteApplicationContext remoteAppContext, IRemoteRuntime remoteRuntime)
        {
            if (SoltaNorsServer.appContext != null)
            {
                throw new InvalidOperationException("Es wurde bereits ein Anwendungskontext für den Server registriert.");
            }

            if (SoltaNorsServer.runtime != null)
            {
                throw new InvalidOperationException("Es wurde bereits eine Laufzeitumgebung für den Server registriert.");
            }

            SoltaNorsServer.appContext = new ApplicationContextService(remoteAppContext);
            SoltaNorsServer.runtime = new RuntimeService(remoteRuntime);
        }

        /// <summary>
        /// A null lease gives an infinite remoting lifetime, so the server object is not
        /// disconnected after idle time.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public RuntimeService Runtime
        {
            get
            {
                return SoltaNorsServer.runtime;
            }
        }

        public ApplicationContextService ApplicationContext
        {
            get
            {
                return SoltaNorsServer.appContext;
            }
        }
    }
}
