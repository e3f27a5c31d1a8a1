using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics
{
	/// <summary>	Represents a simple binary boolean operation, which has 2 input ports [a, b] and 1 output port [result], all of type bool (Boolean)  </summary>
	public abstract class BinaryBooleanOperation : BinaryOperation<bool, bool, bool>
	{
		/// <summary>
		/// An unconnected Boolean input reads as false, so an unconnected NAnd outputs false and an
		/// unconnected NOr outputs false.
		/// </summary>
		protected override bool Operand1DefaultValue { get { return false; } }
		protected override bool Operand2DefaultValue { get { return false; } }

		/// <summary>
		/// Every pair of bools gives a defined bool, so the only thing that can lower the output
		/// state is the inputs' own state.
		/// </summary>
		protected override bool IsResultValid(bool a, bool b, bool result)
		{	//'Always valid
			return true;
		}
	}
}
