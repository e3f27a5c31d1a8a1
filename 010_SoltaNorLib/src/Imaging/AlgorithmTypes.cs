using System;
using System.Drawing;
using SoltaNor.Types.Base;
using SoltaNor.Types.Imaging;

namespace SoltaNor.Lib.Imaging
{
	/// <summary>
	/// Members have explicit numbers, so reordering them keeps each value.
	/// </summary>
	public enum CombineMethod
	{
		/// <summary>
		/// Addition, with a maximum
		/// </summary>
		Addition = 0,
		/// <summary>
		/// Subtraction, with a minimum
		/// </summary>
		Subtraction = 1,
		/// <summary>
		/// Subtraction, with a minimum of 127
		/// </summary>
		Subtraction2 = 2,
		/// <summary>
		/// Product, with maximum
		/// </summary>
		Product = 3,
		/// <summary>
		/// Promote the hell out of the contrast
		/// </summary>
		Difference = 4,
		/// <summary>
		/// The mean value
		/// </summary>
		Meanvalue = 5,
		Minimum = 6,
		Maximum = 7,
		/// <summary>
		/// Use first image where it is darker than the second, otherwise use second
		/// </summary>
		Threshold = 8
	}

	public interface IDensityFunction
	{
		Point TransferPosition(int x, int y);
		int MinX { get; }
		int MaxX { get; }
		int MinY { get; }
		int MaxY { get; }
	}

	/// <summary>
	/// Explicit numbers keep each member's value if the order changes.
	/// </summary>
	public enum SFunctionTyp
	{
		Linear = 0,
		Cosinus = 1
	}

	public enum NeighbourMethod
	{
		Median = 0,
		Minimum = 1,
		Maximum = 2,
		Random = 3,
		RandomSlow = 4
	}

	/// <summary>
	/// Channel order of pixel data.
	/// </summary>
	internal enum ColorModes
	{
		RGB, BGR
	}
}
