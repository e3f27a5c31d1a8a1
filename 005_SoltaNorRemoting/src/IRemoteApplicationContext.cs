/*
 * Contract for running a script string and returning a string result.
 */
namespace SoltaNor.Remoting
{
    public interface IRemoteApplicationContext
    {
        string ExecuteScript(string script);
    }
}
