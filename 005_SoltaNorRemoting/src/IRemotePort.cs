/*
 * Members shared by input and output ports, which PortService reads through, including the token
 * from ReadCopy.
 */
namespace SoltaNor.Remoting
{
    public interface IRemotePort
    {
        int Id { get; }
        string Name { get; }
        string Description { get; }
        bool IsDisposed { get; }
        bool IsSuperPort { get; }
        string SuperName { get; }
        RemoteToken ReadCopy { get; }
        int ConnectionCount { get; }
    }
}
