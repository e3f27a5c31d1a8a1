/*
 * Declares a callback signature that receives a port and an integer count.
 */
namespace SoltaNor.Core {
    public delegate void ConnectionChangedHandler(Port port, int count);
}
