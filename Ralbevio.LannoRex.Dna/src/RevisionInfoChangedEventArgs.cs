/*
 * Event data that carries one Section, given at construction and exposed read-only.
 */
using System;

namespace Ralbevio.LannoRex.Dna
{
	public class RevisionInfoChangedEventArgs : EventArgs
	{
		Section mSection;

		public RevisionInfoChangedEventArgs(Section section)
		{
			mSection = section;
		}

		public Section Section
		{
			get { return mSection; }
		}
	}
}
