/*
 * Lets markup supply a fixed boolean through the generic SimpleExtension base.
 */
using System;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI.MarkupExtensions
{
	public class BooleanExtension : SimpleExtension<Boolean>
	{
		public BooleanExtension(bool value) : base(value) { }
	}
}
