/*
 * Holds a single DragDropEffects value, set at construction and only readable afterwards, with no
 * data, position or target.
 */
using System;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal class DroppedFromEventArgs : EventArgs
	{
		private DragDropEffects mEffects;

		public DroppedFromEventArgs(DragDropEffects effects)
		{
			mEffects = effects;
		}

		public DragDropEffects Effects { get { return mEffects; } }
	}
}
