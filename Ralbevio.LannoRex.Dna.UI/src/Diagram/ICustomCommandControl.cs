/*
 * A ribbon control that runs its command itself (for example when its value is committed) and
 * reports that through Executed, so the DiagramUI can route the command to its command table.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal interface ICustomCommandControl
	{
		event EventHandler<CustomCommandEventArgs> Executed;
	}
}
