/*
 * Declares one operation that takes script text and returns a string result.
 */
namespace SoltaNor.Core {

    public interface IApplicationContext {
        string ExecuteScript(string script);
    }
}
