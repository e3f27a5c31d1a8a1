using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Operators
{
	/// Represents a node which calculates the natural (base e) logarithm of a number.
	[ResourceNodeInfo("Math_Ops")]
	public class NLogarithm : UnaryDoubleOperation
	{
		/// <summary>
		/// Log of 0 gives -Infinity, which is kept as valid, while a negative input gives NaN and
		/// is flagged Invalid.
		/// </summary>
		protected override double Operation(double value) { return System.Math.Log(value); }
		/// <summary>
		/// A default of 1 gives Log(1) = 0 instead of -Infinity.
		/// </summary>
		protected override double OperandDefaultValue { get { return 1; } }
		protected override string CustomAreaSymbol { get { return "lg"; } }
			//! '⎽ₑ' = '\u208f', '₍' = '\u208d', '₎' = '\u208e', '(' = '\u0028', ')' = '\u0029',
			//! raise/lower example: 'L⎽₍₈(x⋅y)'
			//! 'x'⋅'y' = '\u2062', 'f'⋅'x' = '\u2061', ' ' = '\u205f', '∙' = '\u2219', '·' = '\u00b7', '×' = '\u00d7', '⋅' = '\u22c5', '«' = '\u00ab', '»' = '\u00bb'
			//! blockmap: http://xml.coverpages.org/milefiles/GGLMC-SupportingMaterial/entity/blockmap.pdf
			//! unicode: 'http://en.wikipedia.org/wiki/List_of_Unicode_characters'
	}
}
