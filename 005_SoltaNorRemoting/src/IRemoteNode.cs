/*
 * Node contract read by NodeService: identity and type text, a command map with command entry
 * points, activation, and the in and out port contracts that the port services wrap.
 */
using System.Collections.Generic;

namespace SoltaNor.Remoting
{
    public interface IRemoteNode
    {
        int Id { get; }
        string Name { get; }
        string Description { get; }
        bool IsDisposed { get; }

        IDictionary<string, string> Commands { get; }

        void OnCommand(string command);
        void OnDefaultCommand();
        void Activate();

        IRemoteInPort[] InPorts { get; }
        IRemoteOutPort[] OutPorts { get; }

        bool IsActive { get; }
        string TypeCaption { get; }
        string TypeDescription { get; }
        string TypeGroup { get; }
    }
}
