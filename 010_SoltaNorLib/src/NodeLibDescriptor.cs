/*
 * Registers a matrix type converter when the node library is initialized.
 */
using SoltaNor.Core;

namespace SoltaNor.Lib
{
	public class NodeLibDescriptor
	{
		public static void InitializeNodeLib(NodeFactory nodeFactory)
		{
            DataTypeTools.RegisterTypeConverter(new MatrixConverter());
		}
	}
}
