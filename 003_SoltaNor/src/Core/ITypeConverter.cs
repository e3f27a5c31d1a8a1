using System;

namespace SoltaNor.Core
{
	/// <summary>
	/// Provides a type conversion technique to convert specific types.
	/// </summary>
	public interface ITypeConverter
	{
		/// <summary>
		/// Checks to support specific type.
		/// </summary>
		/// <param name="to">The to.</param>
		/// <param name="from">From.</param>
		/// <returns>
		/// 	<c>true</c> if to support specific type; otherwise, <c>false</c>.
		/// </returns>
		bool CheckSupport(Type to, Type from);

		/// <summary>
		/// Does the conversion.
		/// </summary>
		/// <param name="o">The o.</param>
		/// <param name="to">To.</param>
		/// <returns></returns>
		object DoConversion(object o, Type to);
	}
}
