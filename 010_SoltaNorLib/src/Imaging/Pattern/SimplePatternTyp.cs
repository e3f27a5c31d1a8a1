/*
 * Names the simple pattern shapes: two circle cones, a cone, two square pyramids and a pyramid.
 */
using SoltaNor.Core;
using SoltaNor.Lib.Properties;
using SoltaNor.Model;
using SoltaNor.Persistence;
using SoltaNor.Types.Base;
using SoltaNor.Types.Imaging;

namespace SoltaNor.Lib.Imaging.Pattern
{
	public enum SimplePatternTyp
	{
		CircleCone1,
		CircleCone2,
		Cone,
		SquarePyramid1,
		SquarePyramid2,
		Pyramid
	}
}
