/*
 * Fills the base pattern matrix with uniform random bytes, creating a new Random on every run.
 */
using SoltaNor.Core;
using SoltaNor.Types.Base;
using System;

namespace SoltaNor.Lib.Imaging.Pattern
{
	[StaticNodeInfo(typeof(NPatternNoise), "GetNodeInfo")]
	public class NPatternNoise : NPatternBase
	{
		public static NodeInfoAttribute GetNodeInfo()
		{
			return new NodeInfoAttribute(
				Properties.Resources.NPatternNoise_Caption,
				Properties.Resources.Group_Imaging_Pattern,
				Properties.Resources.NPatternNoise_Description);
		}

		protected override void PatternWork(TokenSet ts, Matrix<byte> pattern)
		{
			int width = pattern.Width;
			int height = pattern.Height;
			byte[,] data = (byte[,])pattern;

			Random rnd = new Random();

			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					// Every cell is written, so nothing from the reused matrix survives the run.
					data[x, y] = (byte)rnd.Next(0, 255);
				}
			}
		}
	}
}
