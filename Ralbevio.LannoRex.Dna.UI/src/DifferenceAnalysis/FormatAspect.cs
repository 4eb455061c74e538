/*
 * Base for named, serializable formatting properties that can compare their new values, with twip
 * conversions: 20 twips per point and 1440 twips per inch.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis {
	[Serializable]
	internal abstract class FormatAspect {
		public abstract string Name { get; }
		public abstract bool HasSameNewValues(FormatAspect obj);

		protected static float TwipsToPoints(int twips) {
			return twips / 20f;
		}

		protected static float TwipsToInches(int twips) {
			return twips / 1440f;
		}
	}
}
