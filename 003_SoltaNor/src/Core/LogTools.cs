/*
 * Builds short text for tracing. The Format overloads put a resource label before an object's
 * ToString, or before the full name for assemblies. Location names a method on the current call
 * stack as "Type.Method(ParamTypes)", optionally followed by a line number in brackets.
 */
using System.Diagnostics;
using System.Reflection;
using System.Text;
using SoltaNor.Properties;
using SoltaNor.Model;

namespace SoltaNor.Core
{
    /// <summary>
    /// Provides some useful functions for tracing, like converting objects to strings.
    /// </summary>
    public static class LogTools
    {
        public static string Format(this IGraph graph)
        {
            return Resources.Graph + ": " + graph;
        }

        public static string Format(this INode node)
        {
            return Resources.Node + ": " + node;
        }

        public static string Format(this IExtension<IGraph> ext)
        {
            return Resources.GraphExtension + ": " + ext;
        }

        public static string Format(this IExtension<INode> ext)
        {
            return Resources.NodeExtension + ": " + ext;
        }

        public static string Format(this Assembly assembly)
        {
            return Resources.Assembly + ": " + assembly.FullName;
        }

        /// <summary>
        /// depth is counted from inside Location itself: 0 is Location, 1 is its direct caller, and
        /// so on.
        /// </summary>
        public static string Location(int depth, bool lineNumber)
        {
            StackFrame curFrame = new StackTrace().GetFrame(depth);
            MethodBase meth = curFrame.GetMethod();

            if (meth == null)
            {
                return "Unknown";
            }
            else
            {
                StringBuilder sb = new StringBuilder();

                // A method with no declaring type is written as "<External>" rather than failing.
                sb.Append(meth.DeclaringType != null ? meth.DeclaringType.Name : "<External>");
                sb.Append(".");
                Format(sb, meth);

                if (lineNumber)
                {
                    sb.Append(" [");
                    sb.Append(curFrame.GetFileLineNumber());
                    sb.Append("]");
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Writes only the method name and the short type name of each parameter, leaving out
        /// parameter names. For example, Foo(int a, string b) becomes "Foo(Int32, String)".
        /// </summary>
        private static void Format(StringBuilder sb, MethodBase mb)
        {
            sb.Append(mb.Name);
            sb.Append("(");
            ParameterInfo[] param = mb.GetParameters();

            for (int i = 0; i < param.Length; i++)
            {
                // Puts a separator before every parameter except the first, so none trails.
                if (i > 0)
                {
                    sb.Append(", ");
                }

                sb.Append(param[i].ParameterType.Name);
            }

            sb.Append(")");
        }
    }
}
